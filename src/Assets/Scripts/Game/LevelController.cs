/*
 * Tracks the player's experience and level against a table of experience thresholds kept in
 * descending order. The level is worked out only after both InitPlayer and
 * ApplyLevelsConfiguration have run, in either order, and these initial calculations never record
 * level-ups. Restore loads level-up items held in storage into LelelUpItems and then overwrites
 * the stored list with an empty one, so Save must be called to keep them. AddExperience needs the
 * configuration applied and Restore finished first. It appends a LevelUpItem for each level
 * crossed.
 */
using System;
using System.Collections.Generic;
using TalreBex;
using TalreBex.AssetsManagment;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.Helpers;

namespace Assets.Scripts.Game
{
	public class LevelController
	{
		private readonly IStorager storager;
		private const string StoragerKey = "CollectLevelUpItems";

		private bool isInitePlayer = false;
		private bool isInitConfig = false;
		private bool isRestored = false;
		private List<LevelConfigItem> levelConfig;

		public LevelController(IStorager storager)
		{
			this.storager = storager;
			LelelUpItems = new List<LevelUpItem>();
		}

		private Task<List<LevelUpItem>> GetLevelUpCollectItems()
		{
			return storager.GetData<List<LevelUpItem>>(StoragerKey);
		}

		private Task SaveLevelUpCollectItems(List<LevelUpItem> levelUpcollectItems)
		{
			return storager.SaveData<List<LevelUpItem>>(levelUpcollectItems, StoragerKey);
		}

		public List<LevelUpItem> LelelUpItems { get; private set; }
		public int Experience { get; private set; }
		public int ExperienceFrom { get; private set; }
		public int Level { get; private set; }
		public int ExperienceTo { get; private set; }
		public bool IsInited
		{
			get
			{
				return isInitePlayer && isInitConfig;
			}
		}

		/// <summary>
		/// With the table sorted by descending threshold, the first entry at or below Experience
		/// gives the level. For thresholds L3 200, L2 100, L1 0 and 150 experience, L2 matches at
		/// index 1, so ExperienceFrom is 100 and ExperienceTo is 200. The top level gets
		/// ExperienceTo 0.
		/// </summary>
		private void UpdateLevel(bool coldStart)
		{
			if (levelConfig == null || levelConfig.Count == 0)
			{
				SetLevel(1, 0, 0, coldStart);
			}
			else
			{
				for (int i = 0; i < levelConfig.Count; i++)
				{
					LevelConfigItem configData = levelConfig[i];
					if (configData.Experience <= Experience)
					{
						SetLevel(configData.Level, configData.Experience, (i > 0) ? levelConfig[i - 1].Experience : 0, coldStart);
						break;
					}
				}
			}
		}

		private void SetLevel(int level, int experienceFrom, int experienceTo, bool coldStart)
		{
			// Outside a cold start, a rise queues one item per configured level in the range from
			// the old level (exclusive) to the new one (inclusive), for example 1 to 3 adds 2 and
			// 3. Scanning from the lowest threshold upwards adds them in ascending threshold
			// order.
			if (!coldStart && level > Level)
			{
				for (int i = levelConfig.Count - 1; i >= 0; i--)
				{
					LevelConfigItem configData = levelConfig[i];
					if (configData.Level <= level && configData.Level > Level)
					{
						LevelUpItem levelUpItem = new LevelUpItem
						{
							Level = configData.Level
						};
						LelelUpItems.Add(levelUpItem);
					}
				}
			}
			ExperienceFrom = experienceFrom;
			ExperienceTo = experienceTo;
			Level = level;
		}

		/// <summary>
		/// Runs the restore only once. Loaded items are appended to those already queued, and then
		/// an empty list is saved over the stored copy.
		/// </summary>
		private Task CheckLevelUps()
		{
			if (isRestored)
			{
				return Task.FromResult<object>(null);
			}
			else
			{
				return GetLevelUpCollectItems()
					.OkVoid((List<LevelUpItem> levelUps) =>
						{
							isRestored = true;
							if (levelUps != null)
							{
								foreach (LevelUpItem item in levelUps)
								{
									LelelUpItems.Add(item);
								}
							}
						}
					)
					.OkVoid(() => SaveLevelUpCollectItems(new List<LevelUpItem>()));
			}
		}

		/// <summary>
		/// Sorts the supplied list in place and may append to it, so the caller's list is changed
		/// too. A zero-experience entry is made sure to exist, one level below the lowest entry
		/// when that entry's threshold is above zero (for example L1 at 50 adds L0 at 0), so
		/// UpdateLevel always finds a match for non-negative experience.
		/// </summary>
		public void ApplyLevelsConfiguration(List<LevelConfigItem> levelsConfigurations)
		{
			levelConfig = (levelsConfigurations != null) ? levelsConfigurations : new List<LevelConfigItem>();
			// sort levels
			levelConfig.Sort(delegate (LevelConfigItem a, LevelConfigItem b)
			{
				return -1 * a.Experience.CompareTo(b.Experience);
			});
			if (levelConfig.Count > 0)
			{
				LevelConfigItem levelConfigItem = levelConfig[levelConfig.Count - 1];
				if (levelConfigItem.Experience > 0)
				{
					levelConfig.Add(new LevelConfigItem()
					{
						Experience = 0,
						Level = levelConfigItem.Level - 1
					});
				}
			}
			else
			{
				levelConfig.Add(new LevelConfigItem()
				{
					Experience = 0,
					Level = 0
				});
			}
			isInitConfig = true;
			if (isInitePlayer)
			{
				UpdateLevel(true);
			}
		}

		public Task Save()
		{
			return SaveLevelUpCollectItems(LelelUpItems);
		}

		public Task Restore()
		{
			return CheckLevelUps();
		}

		/// <summary>
		/// Throws unless the configuration is applied and Restore has finished. Negative xp is
		/// added as well, but a drop in level never queues items.
		/// </summary>
		public void AddExperience(int xp)
		{
			if (!isInitConfig || !isInitConfig)
			{
				throw new Exception("level controler not configured yet");
			}

			if (!isRestored)
			{
				throw new Exception("level controler not restored yet");
			}

			Experience += xp;

			UpdateLevel(false);

		}

		/// <summary>
		/// Sets the total experience as a cold start, so reaching a level this way queues no
		/// level-up item.
		/// </summary>
		public void InitPlayer(int experience)
		{
			Experience = experience;
			isInitePlayer = true;
			if (isInitConfig)
			{
				UpdateLevel(true);
			}
		}
	}
}

/*
 * Holds the player's sound settings. Init loads them from GameStorage under the "SoundSettingData"
 * key and falls back to full volume for music, effects and voice when nothing is stored. Save
 * writes the current object back under the same key.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game.Models;
using TalreBex;

namespace Assets.Scripts.Game
{
	public class Sounder
	{
		public Task Init()
		{
			Task task = Task.FromResult<object>(null);
			return task.OkTaskVoid(() => GetSoundSettingData().OkVoid(task0 =>
			{
				if(task0.Result != null)
				{
					SoundSetting = task0.Result;
				}
				else
				{
					SoundSetting = new SoundSettingData {BackgroundMusic = 1.0F, SoundEffect = 1.0F, Voice = 1.0F};
				}
			}));
		}
		
		public Task Save()
		{
			return SaveSoundSettingData(SoundSetting);
		}

		private Task<SoundSettingData> GetSoundSettingData()
		{
			return GameStorage.GetData<SoundSettingData>("SoundSettingData");
		}
		
		private Task SaveSoundSettingData(SoundSettingData soundSettingData)
		{
			return GameStorage.SaveData(soundSettingData, "SoundSettingData");
		}

		public SoundSettingData SoundSetting { get; private set; }
	}
}

using System.Collections.Generic;
using Assets.Scripts.Game.ApiModels.Data;
using Context.Collections;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.UI.Popups
{
	/// <summary>
	/// Row of collection items, one per entry of the island's collection set, each showing how
	/// many the player owns.
	/// </summary>
	public class CollectionWidget : MonoBehaviour
	{
		[SerializeField]
		private List<CollectionWidgetItem> items;

		/// <summary>
		/// Counts are read from the player as they are now, so this must run before the round's
		/// rewards are applied. Items beyond the set are hidden.
		/// </summary>
		public void Init(List<CollectionsSpawnProbabilityData> collectionsSet)
		{
			var owned = GameLogic.Instance.PlayerStorage.Collections;
			for (int i = 0; i < this.items.Count; i++)
			{
				var isUsed = collectionsSet != null && i < collectionsSet.Count;
				this.items[i].gameObject.SetActive(isUsed);
				if (isUsed)
				{
					var ownedItem = owned.Find(c => c.Id == collectionsSet[i].collection_name);
					this.items[i].Init(collectionsSet[i], ownedItem != null ? ownedItem.Count : 0);
				}
			}
		}

		/// <summary>
		/// The items' animations one after another; rewards of collections not shown are skipped.
		/// </summary>
		public Sequence AnimateReward(List<CollectionUserType> rewards)
		{
			Sequence sequence = DOTween.Sequence();
			foreach (var reward in rewards)
			{
				var item = this.FindItem(reward.Id);
				if (item != null)
				{
					sequence.Append(item.Animate(reward.Count));
				}
			}
			return sequence;
		}

		public void AnimateItemByKey(string key, int count)
		{
			var item = this.FindItem(key);
			if (item != null)
			{
				item.Animate(count);
			}
		}

		private CollectionWidgetItem FindItem(string key)
		{
			return this.items.Find(i => i.gameObject.activeSelf && i.CollectionKey == key);
		}
	}
}

/*
 * Shows one collection slot and animates additions to it. Init fills the gray back image and the
 * colored front image from the collection name and shows the count badge. Animate returns a
 * sequence whose callback plays the add animation and a sound. When that animation's end event
 * fires, the front image and the badge are updated with the running count. Init must run before
 * Animate, because the end handler adds the reward to the count that Init stored.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreBex.BucketStorageUI;
using DG.Tweening;
using UnitySWF.SWF;

namespace Assets.Scripts.UI.Popups
{
	/// <summary>
	/// Единичка отображения коллекции.
	/// </summary>
	public class CollectionWidgetItem : MonoBehaviour
	{
		[SerializeField]
		protected BucketImage backImage;
		[SerializeField]
		protected BucketImage frontImage;
		[SerializeField]
		protected Image amountIndicatorImage;
		[SerializeField]
		protected Text amountText;
		[SerializeField]
		private AnimationPlayer addToCollectionAnimator;

		/// <summary>
		/// The % sign is replaced by the collection name to build each image key.
		/// </summary>
		protected string backImageKey = "%_small_gray";
		protected string frontImageKey = "%_small";

		protected Context.Collections.CollectionsSpawnProbabilityData collectionData;

		public string CollectionKey
		{
			get
			{
				return this.collectionData.collection_name;
			}
		}

		
		public void Clear()
		{
			this.collectionData = null;

			// Sprites are cleared first because, when the new name is empty, the images are not
			// reloaded and would otherwise keep the previous collection's picture.
			this.backImage.GetComponent<Image>().sprite = null;
			this.frontImage.GetComponent<Image>().sprite = null;
		}
		
		public void Init(Context.Collections.CollectionsSpawnProbabilityData collectionData, int amount)
		{
			this.Clear();

			this.collectionData = collectionData;

			this.addToCollectionAnimator.gameObject.SetActive(false);

			this.collectionCount = amount;

			if (!string.IsNullOrEmpty(collectionData.collection_name))
			{
				this.backImage.ImageName = this.backImageKey.Replace("%", collectionData.collection_name);
				this.frontImage.ImageName = this.frontImageKey.Replace("%", collectionData.collection_name);
				this.backImage.UpdateImage();
				this.frontImage.UpdateImage();
			}

			this.backImage.gameObject.SetActive(true);
			// The front image shows only when at least one item is owned, and the badge only from
			// two up, so an amount of 1 shows the image with no number.
			if (amount > 0)
			{
				this.frontImage.gameObject.SetActive(true);
			} else {
				this.frontImage.gameObject.SetActive(false);
			}
			
			if (amount > 1)
			{
				this.amountIndicatorImage.gameObject.SetActive(true);
				this.amountText.text = amount.ToString();
			}
			else
			{
				this.amountIndicatorImage.gameObject.SetActive(false);
			}
		}

		private int rewardCount;
		private int collectionCount;

		public Sequence Animate(int count)
		{
			Sequence sequence = DOTween.Sequence();

			this.rewardCount = count;

			sequence.AppendCallback(() => 
			{
				this.addToCollectionAnimator.gameObject.SetActive(true);
				// OnPlayEnded removes this subscription when the play ends.
				this.addToCollectionAnimator.OnPlayEnd += OnPlayEnded;

				PlaySoundCollectionAdded();
				
				this.addToCollectionAnimator.Play();
			});

			// The fixed interval only makes the sequence wait; the count update happens in
			// OnPlayEnded, not when the sequence completes.
			sequence.AppendInterval(1.45f);

			return sequence;
		}

		void OnPlayEnded(AnimationPlayer obj)
		{
			this.addToCollectionAnimator.OnPlayEnd -= OnPlayEnded;
			this.addToCollectionAnimator.Stop();
			this.addToCollectionAnimator.gameObject.SetActive(false);
			this.frontImage.gameObject.SetActive(true);

			// For example, Init with 2 and then Animate(3) gives a badge of 5. Here the badge is
			// shown even when the total is 1.
			this.collectionCount += this.rewardCount;

			this.amountIndicatorImage.gameObject.SetActive(true);
			this.amountText.text = this.collectionCount.ToString();
		}

		private void PlaySoundCollectionAdded()
		{
			var key = "ResultPanel.CollectionsAdded";

            var path = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(key);
            if (path == null)
                return;

            TalreBex.AssetsManagment.AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0, false);
		}
	}
}

/*
 * Shows one collection as a bubble with gray and coloured artwork, an owned-count badge, a quality
 * frame and a "new" ribbon, all set by Init. A click shakes the bubble, plays a sound and asks the
 * owning CollectionOnIslandPopup to show the tip for this item. On the first click after the item
 * was marked new, it also tells the collections controller to drop the new flag and fades the
 * ribbon out. Init must run before any click, because the click handler reads the collection data
 * and counts that Init stores.
 */
using Assets.Scripts.Game;
using Assets.Scripts.UI.Sound;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

namespace Assets.Scripts.UI.Popups
{
    public class CollectionPopupItem : MonoBehaviour
    {
        [SerializeField] private BucketImage backImage;
        [SerializeField] private BucketImage frontImage;
        [SerializeField] private Image amountIndicatorImage;
        [SerializeField] private Image commonImage;
        [SerializeField] private Image rareImage;
        [SerializeField] private Image uniqueImage;
        [SerializeField] private Image newRibbonImage;
        [SerializeField] private Text amountText;
        [SerializeField] private RectTransform amountIndicatorRt;
        [SerializeField] private RectTransform bubbleShadowRt;
        [SerializeField] private RectTransform bubleRt;
        [SerializeField] private RectTransform frontImageRt;
        [SerializeField] private RectTransform backImageRt;
        [SerializeField] private RectTransform thisItemRt;

        [SerializeField] private CollectionOnIslandPopup collectionOnIslandPopup;

        private Context.Collections.CollectionsSpawnProbabilityData collectionData;
        private Sequence seq;

        /// <summary>
        /// The % placeholder is replaced by the collection name, so a name "shells" gives
        /// "shells_big_gray" for the back image and "shells_big" for the front image.
        /// </summary>
        private string backImageKey = "%_big_gray";
        private string frontImageKey = "%_big";

        private int amount;
        private int newAmount;

        public void Init(
            Context.Collections.CollectionsSpawnProbabilityData collectionData,
            int amount,
            int newAmount
            )
        {
            this.amount = amount;
            this.newAmount = newAmount;
            this.collectionData = collectionData;

            // With a null or empty name, both image names are left as they were and the images are
            // not refreshed.
            if (!string.IsNullOrEmpty(collectionData.collection_name))
            {
                backImage.ImageName = backImageKey.Replace("%", collectionData.collection_name);
                frontImage.ImageName = frontImageKey.Replace("%", collectionData.collection_name);
                backImage.UpdateImage();
                frontImage.UpdateImage();
            }
            backImage.gameObject.SetActive(true);
            newRibbonImage.gameObject.SetActive(newAmount > 0);

            // The coloured front image and the count badge appear only when at least one is owned.
            // Otherwise only the gray back image shows, and amountText keeps its previous value
            // while hidden.
            if (amount > 0)
            {
                frontImage.gameObject.SetActive(true);
                amountIndicatorImage.gameObject.SetActive(true);
                amountText.text = amount.ToString();
            }
            else
            {
                frontImage.gameObject.SetActive(false);
                amountIndicatorImage.gameObject.SetActive(false);
            }

            var quality = collectionData.collection_quality;

            // Exactly one quality frame ends up active. Any quality string other than the two
            // named ones, including null, falls through to the common frame.
            switch (quality)
            {
                case "unique_quality_collection":

                    commonImage.gameObject.SetActive(false);
                    rareImage.gameObject.SetActive(false);
                    uniqueImage.gameObject.SetActive(true);

                    break;
                case "rare_quality_collection":

                    commonImage.gameObject.SetActive(false);
                    rareImage.gameObject.SetActive(true);
                    uniqueImage.gameObject.SetActive(false);
                    break;
                default:

                    commonImage.gameObject.SetActive(true);
                    rareImage.gameObject.SetActive(false);
                    uniqueImage.gameObject.SetActive(false);
                    break;
            }
        }

        public void OnItemClicked()
        {
            AnimateShake();
            PlaySoundCollectionItemClick();

            collectionOnIslandPopup.ShowTip(collectionData, thisItemRt, amount);

            // newAmount is zeroed first, so later clicks skip this block and
            // RemoveNewCollectionInfo runs at most once per Init.
            if (newAmount > 0)
            {
                newAmount = 0;
                GameLogic.Instance.CollectionsController.RemoveNewCollectionInfo(collectionData.collection_name);
                newRibbonImage.DOFade(0f, .5f).OnComplete(() =>
                {
                    newRibbonImage.gameObject.SetActive(false);
                    // The colour goes back to opaque white after the fade, so the ribbon shows at
                    // full opacity the next time Init activates it.
                    newRibbonImage.color = Color.white;
                });
            }
        }

        /// <summary>
        /// Builds a 0.5 second wobble. The bubble swings at 0, 0.1, 0.2, 0.3 and 0.4 s with
        /// shrinking amplitude: ±10° and 7 units, then ±4° and 3 units, then back to 0. The shadow
        /// repeats each step 0.05 s later. Each call creates a new sequence and stores it in seq.
        /// </summary>
        private void AnimateShake()
        {
            seq = DOTween.Sequence();
            seq.Insert(0, bubleRt.DORotate(new Vector3(0f, 0f, -10f), .1f));
            seq.Insert(0, bubleRt.DOLocalMoveX(7f, .1f));
            seq.Insert(.05f, bubbleShadowRt.DORotate(new Vector3(0f, 0f, -10f), .1f));
            seq.Insert(.05f, bubbleShadowRt.DOLocalMoveX(7f, .1f));

            seq.Insert(.1f, bubleRt.DORotate(new Vector3(0f, 0f, 10f), .1f));
            seq.Insert(.1f, bubleRt.DOLocalMoveX(-7f, .1f));
            seq.Insert(.15f, bubbleShadowRt.DORotate(new Vector3(0f, 0f, 10f), .1f));
            seq.Insert(.15f, bubbleShadowRt.DOLocalMoveX(-7f, .1f));

            seq.Insert(.2f, bubleRt.DORotate(new Vector3(0f, 0f, -4f), .1f));
            seq.Insert(.2f, bubleRt.DOLocalMoveX(3f, .1f));
            seq.Insert(.25f, bubbleShadowRt.DORotate(new Vector3(0f, 0f, -4f), .1f));
            seq.Insert(.25f, bubbleShadowRt.DOLocalMoveX(3f, .1f));

            seq.Insert(.3f, bubleRt.DORotate(new Vector3(0f, 0f, 4f), .1f));
            seq.Insert(.3f, bubleRt.DOLocalMoveX(-3f, .1f));
            seq.Insert(.35f, bubbleShadowRt.DORotate(new Vector3(0f, 0f, 4f), .1f));
            seq.Insert(.35f, bubbleShadowRt.DOLocalMoveX(-3f, .1f));

            seq.Insert(.4f, bubleRt.DORotate(new Vector3(0f, 0f, 0f), .05f));
            seq.Insert(.4f, bubleRt.DOLocalMoveX(0f, .05f));
            seq.Insert(.45f, bubbleShadowRt.DORotate(new Vector3(0f, 0f, 0f), .05f));
            seq.Insert(.45f, bubbleShadowRt.DOLocalMoveX(0f, .05f));
            seq.OnComplete(() =>
            {
                ResetAnimationParameters();
            });
            seq.Play();
        }

        /// <summary>
        /// Once the shake ends, both transforms snap to zero anchored position and identity
        /// rotation, so the rest pose does not depend on where the tweens stopped.
        /// </summary>
        private void ResetAnimationParameters()
        {
            bubleRt.anchoredPosition = Vector2.zero;
            bubleRt.rotation = Quaternion.identity;
            bubbleShadowRt.anchoredPosition = Vector2.zero;
            bubbleShadowRt.rotation = Quaternion.identity;
        }

        private void PlaySoundCollectionItemClick()
        {
            var genericSoundKey = "Collection.ClickOnItem";
            var soundPath = LSingleton<SoundManger>.Instance.GetPath(genericSoundKey);

            // When no path is registered for the key, the click stays silent.
            if (soundPath == null)
            {
                return;
            }

            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(soundPath, false, true);
        }
    }
}

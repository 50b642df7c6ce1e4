/*
 * A tooltip that pops up beside a tapped collection item and shows its title, its quality frame,
 * and either its description or a placeholder when none are owned. Init works as a toggle: tapping
 * the same item again closes the tip, and tapping another item moves the tip there. While the 0.2
 * s open or close scale tween runs, isTweening makes Init ignore taps.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UI.Popups
{
    public class CollectionTip : MonoBehaviour
    {
        [SerializeField] RectTransform rareView;
        [SerializeField] RectTransform uniqueView;
        [SerializeField] RectTransform commonView;
        [SerializeField] RectTransform tipRt;
        [SerializeField] Text collectionTitleText;
        [SerializeField] Text collectionDescriptionCommonText;
        [SerializeField] Text collectionDescriptionRareUniqueText;
        [SerializeField] Button closeButton;

        private bool isTweening;
        private RectTransform latestTarget;
        private int amount;

        public void Init(Context.Collections.CollectionsSpawnProbabilityData collectionData, RectTransform targetRt, int amount)
        {
            // Any call made while a scale tween is running is dropped.
            if (isTweening)
                return;
            // If the tip is open on another target, it is hidden and rebuilt for the new one. If
            // it is open on the same target, the tap closes it.
            if (latestTarget != targetRt && gameObject.activeSelf)
                gameObject.SetActive(false);
            else if (latestTarget == targetRt && gameObject.activeSelf)
            {
                CloseTip();
                return;
            }

            this.amount = amount;
            latestTarget = targetRt;

            isTweening = true;
            collectionTitleText.resizeTextForBestFit = true;
            // A name such as "collection_sea_shells" becomes the title "sea shells".
            var formatedName = collectionData.collection_name.Replace("collection_", string.Empty);
            collectionTitleText.text = formatedName.Replace("_", " ");

            // When the owned amount is zero or less, the placeholder text replaces the real
            // description.
            var descr = amount > 0 ? collectionData.description : "Collect to reveal the hidden story";
            var quality = collectionData.collection_quality;
            switch (quality)
            {
                case "unique_quality_collection":

                    rareView.gameObject.SetActive(false);
                    uniqueView.gameObject.SetActive(true);
                    commonView.gameObject.SetActive(false);
                    collectionDescriptionCommonText.gameObject.SetActive(false);
                    collectionDescriptionRareUniqueText.gameObject.SetActive(true);
                    collectionDescriptionRareUniqueText.text = descr;

                    break;
                case "rare_quality_collection":

                    rareView.gameObject.SetActive(true);
                    uniqueView.gameObject.SetActive(false);
                    commonView.gameObject.SetActive(false);
                    collectionDescriptionCommonText.gameObject.SetActive(false);
                    collectionDescriptionRareUniqueText.gameObject.SetActive(true);
                    collectionDescriptionRareUniqueText.text = descr;

                    break;
                default:

                    commonView.gameObject.SetActive(true);
                    rareView.gameObject.SetActive(false);
                    uniqueView.gameObject.SetActive(false);
                    collectionDescriptionCommonText.gameObject.SetActive(true);
                    collectionDescriptionRareUniqueText.gameObject.SetActive(false);
                    collectionDescriptionCommonText.text = descr;
                    break;
            }

            // The target's pivot is taken to world space and then into the tip parent's local
            // space. The tip is then placed 15 units right of that point and 40 units below it.
            Vector3 v = tipRt.transform.parent.InverseTransformPoint(targetRt.transform.TransformPoint(Vector3.zero));

            // Starting from zero scale makes the tip grow in over 0.2 s. isTweening is cleared
            // only when that growth finishes.
            tipRt.localScale = Vector3.zero;
            tipRt.anchoredPosition = new Vector2(v.x + 15f, v.y - 40f);

            tipRt.DOScale(Vector3.one, .2f).OnComplete(() => { isTweening = false; });
        }

        public void CloseTip()
        {
            // Setting isTweening here makes Init ignore taps until the shrink ends and the object
            // is deactivated.
            isTweening = true;
            tipRt.DOScale(Vector3.zero, .2f).OnComplete(() =>
            {
                gameObject.SetActive(false);
                isTweening = false;
            });
        }
    }
}

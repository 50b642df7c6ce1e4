/*
 * Lobby shortcut icon for one popup instance, refreshed by polling every frame. Once Init has
 * supplied the instance, UpdateState shows or hides the holder and fills the icon and title badge
 * when the holder becomes visible. While the popup's config has both a nonzero time condition and
 * a timer, it also writes a countdown each frame. Pressing the button shows the popup through the
 * popups manager. Until Init is called, both the update and the button do nothing.
 */
using System;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Popups;
using JetBrains.Annotations;
using TalreBex.BucketStorageUI;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Assets.Scripts.UI.Popups
{
    public class FastPopupIconWidget : MonoBehaviour, IFastLobbyButton
    {
        [SerializeField] private Text timerText;
        [SerializeField] private BucketImage bucketImage;
        [SerializeField] private Image image;
        [SerializeField] private RectTransform holderRt;
        [SerializeField] private RectTransform titleImageRt;
        [SerializeField] private RectTransform imageRt;
        [SerializeField] private RectTransform timerHolderRt;

        private PopupInstance popupInstance;

        [UsedImplicitly]
        private void Update()
        {
            UpdateState();
        }

        public void UpdateState()
        {
            if (popupInstance == null)
            {
                return;
            }
            if (popupInstance.IsHasFastLinkButton())
            {
                // Icon and title are set only when the holder turns from hidden to shown, not
                // every frame, so they refresh only after being hidden and shown again.
                if (!holderRt.gameObject.activeSelf)
                {
                    holderRt.gameObject.SetActive(true);
                    if (bucketImage != null)
                    {
                        // The bucket image name comes from the config id; an id of "42" gives
                        // "popup_42_link_icon".
                        bucketImage.ImageName = "popup_" + popupInstance.Config.Id + "_link_icon";
                        bucketImage.UpdateImage();
                    }

                    string titleType = popupInstance.Config.Type;
                    // The title badge appears only for the "starter_pack" type and is hidden for
                    // every other type.
                    titleImageRt.gameObject.SetActive(titleType == "starter_pack");
                }

                // Both conditions must hold for the countdown; if either fails, a visible timer
                // holder is hidden.
                if (popupInstance.Config.Conditions.Time != 0 && popupInstance.Config.HasTimer)
                {
                    if (!timerHolderRt.gameObject.activeSelf)
                    {
                        timerHolderRt.gameObject.SetActive(true);
                    }

                    // Read fresh each frame, so 3725 seconds shows as "01:02:05".
                    int seconds = popupInstance.SecondsLeft();
                    // Days are folded into the hours, so 90000 seconds shows as "25:00:00".
                    TimeSpan t = TimeSpan.FromSeconds(seconds);
                    string timeStr =
                        string.Format("{0:D2}:{1:D2}:{2:D2}",
                            (int)t.TotalHours,
                            t.Minutes,
                            t.Seconds);

                    timerText.text = timeStr;
                }
                else if (timerHolderRt.gameObject.activeSelf)
                {
                    timerHolderRt.gameObject.SetActive(false);    
                }
            }
            else if (holderRt.gameObject.activeSelf)
            {
                holderRt.gameObject.SetActive(false);
            }
        }

        public void OnButtonPress()
        {
            if (popupInstance == null)
            {
                return;
            }

            if (popupInstance.IsHasFastLinkButton())
            {
                GameLogic.Instance.PopupsManager.GetPopup(popupInstance).Show();
            }
        }

        /// <summary>
        /// The lobby-button interface members return empty strings here, since the widget is driven
        /// by its popup instance.
        /// </summary>
        public string Type { get { return string.Empty; } }
        public string Template { get { return string.Empty; } }

        public PopupInstance PopupInstance
        {
            get
            {
                return popupInstance;
            }
        }

        /// <summary>
        /// Only stores the instance; the holder, icon and timer first change on the next
        /// UpdateState.
        /// </summary>
        public void Init(PopupInstance popupInstance)
        {
            this.popupInstance = popupInstance;
        }

        public Image GetImage()
        {
            return image;
        }
    }
}

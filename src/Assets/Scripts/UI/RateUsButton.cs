/*
 * A button that offers either a rate-the-game action or a rewarded ad, showing one icon at a time.
 * CheckRateUsButton hides the button when neither is possible, picks the single valid icon, or
 * alternates icons every switchTime seconds when both are possible. Its timer adds Time.deltaTime
 * on each call, so it expects one call per frame. A click runs the flow for the visible icon and
 * then rechecks. SwitchAnimation cross-fades the icons with a DOTween sequence and sets isAnimate,
 * which blocks clicks and checks until the fade ends.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using DeltaDNA;
using DG.Tweening;
using TalreBex;
using TalreBex.Helpers;
using TalreBex.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class RateUsButton : MonoBehaviour
    {
        [SerializeField]
        private Image rateUsIcon;

        [SerializeField]
        private Image adIcon;

        /// <summary>
        /// Seconds gathered while both options are available; reset to 0 on each switch.
        /// </summary>
        private float timmer;

        private readonly float switchTime = 7.0f;

        private Sequence switchSequence;

        /// <summary>
        /// True from the start of SwitchAnimation until its sequence completes; both public methods
        /// return early while it is set.
        /// </summary>
        private bool isAnimate;

        public void RateUsButtonClick(){

            // Clicks are ignored during a cross-fade so the icon state is not read mid-transition.
            if (isAnimate){
                return;
            }

            if (rateUsIcon.gameObject.activeSelf){
                GameLogic.Instance.RateUsFlow().OkVoid(() => {
                    // Pushing the timer past switchTime (8 against 7) makes the next check switch
                    // icons at once if it is still in the alternating case.
                    timmer = switchTime + 1;
                    CheckRateUsButton();
                });
            }

            if (adIcon.gameObject.activeSelf){
                Singleton<AdvertisementManager>.Instance.AdTask(AdvertisementTrigger.FreeChestButton).OkVoid(task => {
                    // A true result shows the hourly bonus popup with the ad reward and rechecks
                    // only after the popup's Show task finishes; otherwise it rechecks at once.
                    if (task){
                        var popup = TalreBex.UI.Canvas.PopupsContainer.Get<Popups.HourlyBonusPopup>("Popup.HourlyBonus");
						popup.SetData(Lobby.HourlyBonusRewardHelper.Instance.GetAdReward(), true, true);
                        popup.Show().OkVoid(() => {
                            CheckRateUsButton();
                        });
                    }else{
                        CheckRateUsButton();
                    }
                });
            }

        }


        public void CheckRateUsButton(bool changeAfterRateUsClick = false)
        {

            var storage = GameLogic.Instance.PlayerStorage;
            if (storage == null){
                return;
            }

            if (isAnimate){
                return;
            }

            // Rated with no ad available hides the whole button; every other case shows it and
            // chooses an icon.
            if (storage.IsVersionRated() && !Singleton<AdvertisementManager>.Instance.IsAdAvailable(AdvertisementTrigger.FreeChestButton)){
                gameObject.SetActive(false);
            }else{
                gameObject.SetActive(true);
                if (!storage.IsVersionRated() && Singleton<AdvertisementManager>.Instance.IsAdAvailable(AdvertisementTrigger.FreeChestButton)){
                    // At 60 frames per second, about 420 calls reach the 7-second switch.
                    timmer += Time.deltaTime;
                    if (timmer >= switchTime){

                        timmer = 0;
                        if (!rateUsIcon.gameObject.activeSelf){
                            SwitchAnimation(true);
                        }else if (!adIcon.gameObject.activeSelf){
                            SwitchAnimation(false);
                        }

                    }
                }else if (!storage.IsVersionRated()){
                    if (!rateUsIcon.gameObject.activeSelf){
                        SwitchAnimation(true);
                    }
                }else{
                    if (!adIcon.gameObject.activeSelf){
                        SwitchAnimation(false);
                    }
                }
            }

        }

        private void SwitchAnimation(bool toRate){
            isAnimate = true;
            // A still-playing earlier sequence is killed so two fades never act on the same icons.
            if (switchSequence != null && switchSequence.IsPlaying()){
                switchSequence.Kill();
            }
            switchSequence = DOTween.Sequence();

            if (toRate){
                if (adIcon.gameObject.activeSelf){
                    switchSequence.Append(adIcon.DOFade(0,0.25f));
                    switchSequence.AppendCallback(() => {
                        adIcon.gameObject.SetActive(false);
                        // The faded-out icon is reset to opaque white after it is hidden, so it is
                        // fully visible when next activated.
                        adIcon.color = Color.white;
                        rateUsIcon.gameObject.SetActive(true);
                    });
                }
                switchSequence.AppendCallback(() => {
                    rateUsIcon.gameObject.SetActive(true);
                });
                switchSequence.Append(rateUsIcon.DOFade(1, 0.25f));
            }else{

                if (rateUsIcon.gameObject.activeSelf){
                    switchSequence.Append(rateUsIcon.DOFade(0, 0.25f));
                    switchSequence.AppendCallback(() => {
                        rateUsIcon.gameObject.SetActive(false);
                        rateUsIcon.color = Color.white;
                    });
                }
                switchSequence.AppendCallback(() => {
                    adIcon.gameObject.SetActive(true);
                });
                switchSequence.Append(adIcon.DOFade(1, 0.25f));
            }

            switchSequence.OnComplete(() => {
                isAnimate = false;
            });
        }

    }
}

/*
 * Popup that grants a freebie reward. Init stores the freebie configuration and fills three reward
 * widgets with coins, bingo credits and a booster count. Showing the popup records the promo code
 * as collected and applies the reward, so Init must come first. The collect button plays the fly
 * animation of each active widget one after another, each with its own sound, then closes the
 * popup.
 */
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;
using TalreBex.UI.Canvas;
using DG.Tweening;

namespace Assets.Scripts.UI.Popups
{
    public class ChaChingPopup : BasePopup
    {
        [SerializeField] private RewardPopupWidget coinsRewardWidget;
        [SerializeField] private RewardPopupWidget bcRewardWidget;
        [SerializeField] private RewardPopupWidget boostersRewardWidget;
        [SerializeField] private Button collectButton;
        
        private FreebieConfigType currentConfig;

        protected override void OnShowing()
        {
            EventTrackingManager.UiInteraction("CollectFreebie", "appear", string.Empty, gameObject);
            // The reward is applied as soon as the popup starts showing, not when collect is
            // pressed.
            GameLogic.Instance.PlayerStorage.AddPlayerCollectedFreebie(currentConfig.PromoCode);
            GameLogic.Instance.PlayerStorage.ApplyFreebiesReward(currentConfig.Reward);
            PlaySoundUnlock();
            base.OnShowing();
        }

        public void Init(FreebieConfigType config)
        {
            currentConfig = config;
            coinsRewardWidget.Init(config.Reward.Coins);
            bcRewardWidget.Init(config.Reward.BingoCredits);
            // Counts entries in both booster lists: 2 restrictions and 3 specific boosters give 5.
            var totalBoostersCount = 0;
            if (config.Reward.BoostersRestriction != null && config.Reward.BoostersRestriction.Count > 0)
            {
                totalBoostersCount += config.Reward.BoostersRestriction.Count;
            }

            if (config.Reward.SpecificBoosters != null && config.Reward.SpecificBoosters.Count > 0)
            {
                totalBoostersCount += config.Reward.SpecificBoosters.Count;
            }
            boostersRewardWidget.Init(totalBoostersCount);
        }

        public void OnCollectButton()
        {
            if (currentConfig != null)
            {
                // The button stays disabled until the whole sequence completes, so a second
                // sequence cannot start meanwhile.
                collectButton.interactable = false;
                Sequence sequence = DOTween.Sequence();
                // Only widgets whose object is active join the sequence. Each one's sound callback
                // runs just before its flight.
                if (coinsRewardWidget.gameObject.activeSelf)
                {
                    sequence.AppendCallback(() =>
                    {
                        PlaySoundRewardAdded("ResultPanel.CoinsAdded");
                    });
                    sequence.Append(coinsRewardWidget.AnimateCurrencyFly());
                }

                if (bcRewardWidget.gameObject.activeSelf)
                {
                    sequence.AppendCallback(() =>
                    {
                        PlaySoundRewardAdded("ResultPanel.BingoCreditsAdded");
                    });
                    sequence.Append(bcRewardWidget.AnimateCurrencyFly());
                }

                if (boostersRewardWidget.gameObject.activeSelf)
                {
                    sequence.AppendCallback(() =>
                    {
                        PlaySoundRewardAdded("ResultPanel.BosterAdded");
                    });
                    sequence.Append(boostersRewardWidget.AnimateCurrencyFly());
                }

                sequence.OnComplete(() =>
                {
                    collectButton.interactable = true;
                    OnCloseButtonPress();
                });
            }
            else
            {
               // Without a configuration the popup simply closes.
               OnCloseButtonPress();
            }
        }

        private void PlaySoundUnlock()
        {
            var key = "General.UnlockContent";
            var path = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(key);
            AudioClip clip = TalreBex.AssetsManagment.AudioGlobalManager.Instance.Audio.GetAudioClip(path);
            // The unlock clip is played through the named "general.popupappear" audio instance,
            // not through TryPlayEffect.
            TalreBex.AssetsManagment.AudioGlobalManager.GetAudioInstance("general.popupappear").Play(clip, TalreBex.AssetsManagment.AudioType.Effect);
        }
        private void PlaySoundRewardAdded(string key)
        {
            var path = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(key);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}

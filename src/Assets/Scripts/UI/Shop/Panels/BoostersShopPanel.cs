/*
 * Builds the boosters shop as one row per offer and plays a reward animation after a booster
 * purchase. InititializeConfiguration stores a PopupConfiguration and calls CreateInstances.
 * CreateInstances clones the offer prefab under this transform and wires each row's purchase and
 * low-balance callbacks back to this panel. InitBoostersTab swaps in the fly targets and booster
 * icons of a BoosterWonItemsPanel. BuyBoosterCallback then flies one of those targets in from
 * above per bought booster and replays the appear animation of each icon that is showing, while
 * Reset destroys the rows so a new configuration can be built.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Shop.Panels.Items;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Shop.Panels
{
    public class BoostersShopPanel : MonoBehaviour, IBuyPanelPopup
    {
        public Color titleColor;
        public Color countColor;
        /// <summary>
        /// Set only by InititializeConfiguration and cleared by Reset; passing the same reference
        /// again makes re-initialization a no-op.
        /// </summary>
        PopupConfiguration configuration;
        [SerializeField]
        OfferItemPanel prefab;
        [SerializeField]
        GameObject boosterWonItemsPrefab;
        [SerializeField]
        Sprite[] icons;
        [SerializeField]
        RectTransform[] boostersFlyTargets;
        [SerializeField]
        BoosterIcon[] boosterIcons;
        GameObject boosterWonItemsInstance;
        /// <summary>
        /// Rows created by CreateInstances; Reset walks this list to unhook and destroy them.
        /// </summary>
        readonly List<OfferItemPanel> offerItemsInstances = new List<OfferItemPanel>();

        public UnityAction OnBadCoinsBalanceAction { get; set; }
        public UnityAction OnBadCreditsBalanceAction { get; set; }
        public RectTransform RectTransformThis { get; set; }

        public string Type
        {
            get { return "shop_boosters"; }
        }

        public string PopupID { get; set; }

        public string Template
        {
            get { return string.Empty; }
        }

        public string Title
        {
            get { return string.Empty; }
        }

        public bool IsAppear { get; set; }

        public Task<BoolClass> ActionTask
        {
            // Always an already completed task holding BoolClass.False, so awaiting it never
            // waits.
            get { return Task.FromResult(BoolClass.False); }
        }

        /// <summary>
        /// Throws on null, returns early for the configuration already held, otherwise tears down
        /// the old rows before building new ones. The argument must be a PopupConfiguration: the
        /// as-cast gives null for any other type and CreateInstances then reads OfferList from it.
        /// </summary>
        public void InititializeConfiguration(IUIElementConfiguration popupConfiguration)
        {
            if (popupConfiguration == null)
            {
                throw new Exception("null configuration is not valid");
            }

            if (configuration == popupConfiguration)
            {
                return;
            }

            if (configuration != null)
            {
                Reset();
            }

            RectTransformThis = GetComponent<RectTransform>();
            configuration = popupConfiguration as PopupConfiguration;
            CreateInstances();
        }

        void CreateInstances()
        {
            for (var i = 0; i < configuration.OfferList.Count; i++)
            {
                var item = configuration.OfferList[i];
                // Offers that need an ad are left out while no ad is available for the booster
                // shop trigger, so there can be fewer rows than OfferList.Count.
                if (item.AdvertisingOffer && !AdvertisementManager.Instance.IsAdAvailable(AdvertisementTrigger.BoosterShop))
                {
                    continue;
                }
                var instance = Instantiate(prefab);
                instance.Init(item, null, configuration.Id, ShopPanelType.Boosters);
                instance.UpdateColorScheme(titleColor, countColor);
                instance.SetCallBack(BuyBoosterCallback);
                instance.onBadCoinsBalanceAction = OnBadCoinsBalanceHandler;
                instance.onBadCreditsBalanceAction = OnBadCreditsBalanceHandler;

                // SetParent keeps the world transform by default, which can change the local scale
                // under a scaled canvas; the next step forces it back to 1.
                instance.transform.SetParent(transform);

                instance.transform.localScale = new Vector3(1, 1, 1);

                offerItemsInstances.Add(instance);
            }
        }

        /// <summary>
        /// Replaces the serialized fly targets and icons with the panel's own, so later purchases
        /// animate that panel; it also subscribes the panel to balance changes and refreshes its
        /// counts once.
        /// </summary>
        public void InitBoostersTab(BoosterWonItemsPanel panel)
        {
            boosterWonItemsInstance = panel.gameObject;
            boosterIcons = panel.Boosters;
            boostersFlyTargets = panel.BoostersFlyTargets;
            panel.SubscribeToBalanceChange();
            panel.OnBoostersCountChanged(null);
        }



        void OnBadCoinsBalanceHandler()
        {
            if (OnBadCoinsBalanceAction != null)
            {
                OnBadCoinsBalanceAction();
            }
        }

        void OnBadCreditsBalanceHandler()
        {
            if (OnBadCreditsBalanceAction != null)
            {
                OnBadCreditsBalanceAction();
            }
        }

        /// <summary>
        /// Each booster key in the reward is looked up in BoosterBalanceWidget.Keys and that
        /// position picks the fly target, so boostersFlyTargets must be ordered like those keys;
        /// unknown keys and empty rewards produce no fly.
        /// </summary>
        void BuyBoosterCallback(RewardItem reward)
        {
            if (reward.Boosters == null || reward.Boosters.Count == 0)
            {
                return;
            }

            var targets = new List<RectTransform>();

            foreach (var boost in reward.Boosters)
            {
                var index = BoosterBalanceWidget.Keys.FindElementIndex(a => a == boost.Key);
                if (index > -1)
                {
                    targets.Add(boostersFlyTargets[index]);
                }
            }

            // With 0.2, each target starts 0.2/3 ≈ 0.067 s after the previous one and flies 6 ×
            // 0.067 = 0.4 s, so three targets start at 0, 0.067 and 0.133 s and land at 0.4, 0.467
            // and 0.533 s.
            var animationInterval = 0.2f;

            var sequence = DOTween.Sequence();
            for(int i = 0; i < targets.Count; i++)
            {
                var startPositon = targets[i].anchoredPosition;
                // Moves the target up to (0, 900) so the tween flies it from there back to the
                // position saved above.
                targets[i].anchoredPosition = new Vector2(0, 900);
                sequence.InsertCallback(animationInterval/3*i, ()=>
                {
                    PlaySoundBosterAdded();
                });
                AnimateCurrencyFly(sequence, targets[i], startPositon, targets[i].sizeDelta, targets[i].sizeDelta, animationInterval / 3f, i);
            }
            // Runs after the last fly has ended; active icons then appear one after another, 0.2 s
            // apart, in the order they sit in boosterIcons.
            sequence.AppendCallback(() =>
            {
                var index = 0;
                for(int i = 0; i < boosterIcons.Length; i++)
                {
                    if (boosterIcons[i].IsActivated())
                    {
                        boosterIcons[i].AnimateAppear(index * animationInterval);
                        index++;
                    }
                }
            });

            sequence.Play();
        }

        void PlaySoundBosterAdded()
        {
            var path = "ResultPanel.BosterAdded";
            var fullPath = LSingleton<SoundManger>.Instance.GetPath(path);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(
                fullPath,
                false,
                sync: true,
                loopEndTime: 0f,
                fadeOut: false
            );
        }

        /// <summary>
        /// Shows rt at its start time, tweens it to position and size over six intervals, then
        /// restores startSize and hides it again.
        /// </summary>
        void AnimateCurrencyFly(Sequence sequence, RectTransform rt, Vector2 position, Vector2 size, Vector2 startSize, float intervalBetweenCoins, int index)
        {
            var start = intervalBetweenCoins * index;
            var duration = intervalBetweenCoins * 6;
            sequence.InsertCallback(start, () =>
            {
                rt.gameObject.SetActive(true);
            });
            sequence.AppendCallback(() =>
            {

            });
            sequence.Insert(start, rt.DOAnchorPos(position, duration));
            sequence.Insert(start, rt.DOSizeDelta(size, duration));
            sequence.InsertCallback(start + duration, () =>
            {
                rt.sizeDelta = startSize;
                rt.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Clears the configuration first so the next InititializeConfiguration builds rows again;
        /// DestroyImmediate removes the rows at once rather than at frame end.
        /// </summary>
        public void Reset()
        {
            configuration = null;
            foreach (var item in offerItemsInstances)
            {
                item.onBadCoinsBalanceAction = null;
                item.onBadCreditsBalanceAction = null;
                DestroyImmediate(item.gameObject);
            }
            offerItemsInstances.Clear();
        }
    }
}

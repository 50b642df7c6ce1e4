/*
 * Builds a developer panel of labelled buttons that trigger game-side actions. These grant
 * rewards, open popups, switch the log level or provider, toggle runtime debug and run validation
 * or stress checks. The scroll panels are instantiated from a prefab on first show, and Init fills
 * them once, so later shows reuse the same buttons. Each label is a dictionary key, and clicking
 * the button runs the paired Action. The level-up entry moves to the next chest type on each
 * click, keeping lastTreasureChestTypeIndex as state across clicks.
 */
namespace Assets.Scripts.UI.Dev
{
    using System;
    using Assets.Scripts.Game;
    using Assets.Scripts.Game.Bingo.Boosters;
    using Assets.Scripts.Game.Slot;
    using Assets.Scripts.UI.Popups;
    using global::Bingo;
    using TalreBex.DynamicLayout;
    using TalreBex.UI.Canvas;
    using TeldaRen;
    using UnityEngine;
    using UnityEngine.UI;

    public class GeneralDevMenu : BaseUI
    {
        /// <summary>
        /// Created lazily in OnShowing; null means the buttons have not been built yet.
        /// </summary>
        private InspectorScrollPanels inspectorScrollPanels;

        [SerializeField]
        private InspectorScrollPanels inspectorScrollPanelsPrfab;

        /// <summary>
        /// Optional parent for the panels; when it is unset, the menu's own RectTransform is used.
        /// </summary>
        [SerializeField]
        private RectTransform target;

        public GeneralDevMenu()
        {
            IsGameObjectSetActiveState = true;
            IsBlockWhileAnimated = true;
        }
        
        private string[] treasureChestTypes = new string[]
        {
            "wooden",
            "bronze",
            "silver",
            "gold",
            "rainbow",
        };

        private string[] rewardTypes = new string[]
        {
            "coins",
            "bingo_credits",
            "free_spot_booster",
            "golden_bag_booster",
            "extra_coins_booster",
            "double_free_spot_booster",
            "double_xp_booster",
            "instant_booster",
            "collection_booster",
            "anti_cooldown_booster",
        };

        /// <summary>
        /// Starts at -1 so the first level-up click uses index 0, the first chest type.
        /// </summary>
        int lastTreasureChestTypeIndex = -1;

        protected override void OnShowing()
        {
            base.OnShowing();
            transform.SetAsLastSibling();

            // The null check limits Init to a single run, so buttons are not added again on later
            // shows.
            if (inspectorScrollPanels == null)
            {
                inspectorScrollPanels = InspectorScrollPanels.InstantiateFromPrefab(
                    inspectorScrollPanelsPrfab,
                    target == null
                        ? GetComponent<RectTransform>()
                        : target);

                Init();
            }
        }

        private void Init()
        {
            var buttons = new System.Collections.Generic.Dictionary<string, Action>
            {
                {
                    "RateUs",
                    () => { GameLogic.Instance.RateUsFlow(); }
                },
                {
                    "Logout", () => GameLogic.Instance.AppFetcher.Logoff()
                },
                {"RestartApp", GameLogic.Restart},
                {
                    "ShowRewardVideo",
                    () => { return; }
                },
                {
                    "AddBingoCredits",
                    () =>
                    {
                        // Reward buttons do nothing when the game logic singleton is absent.
                        if (GameLogic.Instance == null)
                        {
                            return;
                        }

                        GameLogic.Instance.PlayerStorage.ApplyReward(new Game.ApiModels.Data.RewardItem()
                        {
                            BingoCredits = 100,
                        });
                    }
                },
                {
                    "AddExpirience",
                    () =>
                    {
                        if (GameLogic.Instance == null)
                        {
                            return;
                        }

                        GameLogic.Instance.PlayerStorage.ApplyReward(new Game.ApiModels.Data.RewardItem()
                        {
                            Experience = 100,
                        });
                    }
                },
                {
                    "DecExpirience",
                    () =>
                    {
                        if (GameLogic.Instance == null)
                        {
                            return;
                        }

                        // Experience is lowered by applying a reward with a negative amount.
                        GameLogic.Instance.PlayerStorage.ApplyReward(new Game.ApiModels.Data.RewardItem()
                        {
                            Experience = -100,
                        });
                    }
                },
                {
                    "ShowContactUsPopup",
                    () =>
                    {
                        PopupsContainer.Get<ContactUsPopup>("Popup.ContactUs").Show(true);
                    }
                },
                {
                    "ShowGameResultPopup",
                    () =>
                    {
                        // Show is called before SetData here, so the popup becomes visible before
                        // its data is set.
                        var popup = PopupsContainer.Get<GameResultPopup>();
                        popup.Show(true);
                        popup.SetData(null, null, true);
                    }
                },

                {
                    "ShowLevelUpPopup",
                    OnShowLevelUpPopupClickButton
                },
                {
                    "GoToSlotLobby",
                    () =>
                    {
                        Slot.GoToSlotLobby()
                            .UCatchError("GoToSlotLobby");
                    }
                },
                {
                    "SetMinimalLogLevelDebug",
                    () =>
                    {
                        LLogger.MinimalLogLevel = LogLevel.Debug;
                    }
                },
                {
                    "SetMinimalLogLevelError",
                    () =>
                    {
                        LLogger.MinimalLogLevel = LogLevel.Error;
                    }
                },
                {
                    "SetLogProviderTypeUnity",
                    () =>
                    {
                        // Both provider buttons store the new provider on GameApp and also make it
                        // LLogger's current one, keeping the two in step.
                        GameApp.LogProvider = new UnityLogProvider(); 
                        LLogger.CurrentProvider = GameApp.LogProvider;
                    }
                },
                {
                    "SetLogProviderTypeHttp",
                    () =>
                    {
                        // The HTTP provider targets BaseUrl with /logs_api/set appended, or
                        // DefaultLogUrl when BaseUrl is null. It is tagged with the device's
                        // unique identifier.
                        GameApp.LogProvider = new HttpLogProvider(
                            SystemInfo.deviceUniqueIdentifier, // идентификатор, например идентификатор устройства пользователя
                            GameApp.BaseUrl != null
                                ? GameApp.BaseUrl + "/logs_api/set" 
                                : GameApp.DefaultLogUrl, // урла для загрузки
                            GameApp.Serializer, // сериализатор, должен поддерживать те же типы, что и сервер
                            null); // контекст, в нашем случае не требуется
                        LLogger.CurrentProvider = GameApp.LogProvider;
                    }
                },
                {
                    "SetRuntimeDebug",
                    () => GameApp.IsRuntimeDebug = true
                },
                {
                    "DisableRuntimeDebug",
                    () => GameApp.IsRuntimeDebug = false
                },
                {
                    "ValidateGeneralConfig",
                    () => Validator.Validate.Run()
                },
                {
                    "StressTestBingoGenerate",
                    () => AllBingoStressTest.Run()
                },
            };

            // All buttons go into a single inspector panel, in the dictionary's enumeration order.
            var panel = inspectorScrollPanels.AddInspectorPanel();
            foreach (var pair in buttons)
            {
                // Each listener captures its own action, so each button runs the entry it is
                // labelled with.
                var action = pair.Value;
                var button = panel.AddButton();
                var unityButton = button.GetComponent<Button>();
                unityButton.onClick.AddListener(() => { action(); });
                var buttonText = button.GetComponentInChildren<Text>();
                buttonText.text = pair.Key;
            }
        }

        public void OnShowLevelUpPopupClickButton()
        {
            // Cycles through the five chest types. After "rainbow" at index 4 the index wraps to
            // 0, so clicks go wooden, bronze, silver, gold, rainbow, wooden.
            lastTreasureChestTypeIndex++;
            if (lastTreasureChestTypeIndex >= treasureChestTypes.Length)
            {
                lastTreasureChestTypeIndex = 0;
            }

            var rewardItems = new System.Collections.Generic.List<BingoTreasureChestRewardItem>();
            // Builds one reward item per reward type, each with value 1, so every listed type
            // appears in the popup.
            for (int i = 0; i < rewardTypes.Length; i++)
            {
                rewardItems.Add(
                    new BingoTreasureChestRewardItem()
                    {
                        type = rewardTypes[i],
                        value = 1
                    });
                    
            }

            var popup = PopupsContainer.Get<LevelUpPopup>("Popup.LevelUp");

            popup.SetData(999, new TreasureReward()
            {
                TreasureChestType = treasureChestTypes[lastTreasureChestTypeIndex],
                Rewards = rewardItems,
            });

            // Errors from the show-and-wait call are handed to UCatchError with a label instead of
            // being awaited here.
            popup.ShowAndWaitHide(-1)
                .UCatchError("levelUpPopup");
        }
    }
}

/*
 * Shows the collections of the currently loaded island in a grid, together with the island's
 * completion reward, a complete or uncompleted banner and, when opened from the map, back and
 * neighbour-island buttons. Init reads the active island configuration and turns every pooled item
 * off. It then lays out the background and grid for the item count, and turns on and fills one
 * item per collection. The neighbour buttons reload island data and call Init again on the same
 * popup, so all state is rebuilt from the active island each time. When the popup hides, the
 * active island's items are marked as no longer new.
 */
using Assets.Scripts.Game.ApiModels.Data;
using RewardItem = Assets.Scripts.Game.ApiModels.Data.RewardItem;
using Context;
using Context.Collections;
using TalreBex;
using TalreBex.Event;
using TalreBex.UI.Canvas;
using TeldaRen;
using System;
using System.Collections.Generic;
using TalreBex.UI;
using UnityEngine;
using UnityEngine.UI;



namespace Assets.Scripts.UI.Popups
{
    public class CollectionOnIslandPopup : BasePopup
    {
        #region Inspector

        [SerializeField] private ImageText2 levelTitleText;
        [SerializeField] private ImageText2 rewardsText;
        [SerializeField] private GridLayoutGroup grid;

        [SerializeField] private RectTransform bg6or9Rt;
        [SerializeField] private RectTransform bg12Rt;
        [SerializeField] private RectTransform gridRt;

        [SerializeField] private Button backButton;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
        [SerializeField] private Button infoButton;

        [SerializeField] private RectTransform coinsRewardRt;
        [SerializeField] private RectTransform bcRewardRt;
        [SerializeField] private RectTransform boostersRewardRt;
        [SerializeField] private RectTransform completedIconRt;

        [SerializeField] private Text coinsRewardText;
        [SerializeField] private Text bcRewardText;
        [SerializeField] private Text boostersRewardText;

        [SerializeField] private CollectionTip collectionTip;

        [SerializeField] private Image collectionCompleteRibbon;
        #endregion

        /// <summary>
        /// Pool of grid items, reused by index. Init needs at least as many entries as the island
        /// has collections, and the layout code covers up to twelve.
        /// </summary>
        public CollectionPopupItem[] collectionItems;

        /// <summary>
        /// Aliases of the nearest reachable rooms on each side. An empty alias means there is no
        /// neighbour and hides that arrow.
        /// </summary>
        string leftRoomAlias;
        string rightRoomAlias;

        /// <summary>
        /// fromMap chooses between map mode, with the back and neighbour buttons, and in-room mode,
        /// with the info button only.
        /// </summary>
        public void Init(bool fromMap = false)
        {
            var island = Context.ContextLogic.IslandConfiguration;
            if (island == null)
            {
                throw new System.Exception("no active iasland");
            }

            collectionTip.CloseTip();
            // Hides every pooled item first, so items left on from an island with more collections
            // do not stay visible.
            ResetCollectionItems();

            var collections = island.CollectionsSpawnProbability;
            var reward = island.CollectionReward;
            SetRewards(reward);

            if (GameLogic.Instance.CollectionsController.IsCollectionComplete(collections))
            {
                SetCompleteView();
            }
            else
            {
                SetUncompletedView();
            }
            
            if ((collections == null))
            {
                collections = FakeData();
            }

            levelTitleText.SetText(island.Name);

            // The layout is chosen from the count before the items are filled. For example, 8
            // collections use the smaller background with a constraint count of 3.
            SetBgAndGrid(collections.Count);

            for (var i = 0; i < collections.Count; i++)
            {
                var amount = GameLogic.Instance.CollectionsController.GetCollectionAmount(collections[i].collection_name);

                collectionItems[i].gameObject.SetActive(true);
                // New-item counts are read here and cleared only when the popup hides, so each
                // viewing shows the items gained since the previous one.
                var newCollectionItemCount = GameLogic.Instance.CollectionsController.GetNewCollectionAmount(collections[i].collection_name);
                collectionItems[i].Init(collections[i], amount, newCollectionItemCount);
            }

            backButton.gameObject.SetActive(fromMap);
            infoButton.gameObject.SetActive(!fromMap);
            // Cleared before the search, so a neighbour found for a previous island cannot carry
            // over.
            leftRoomAlias = string.Empty;
            rightRoomAlias = string.Empty;
            SetLeftRightButtons(island, fromMap);
        }


        private void MarkAllCollectionItemsAsOld()
        {
            var island = Context.ContextLogic.IslandConfiguration;
            var collections = island.CollectionsSpawnProbability;
            GameLogic.Instance.CollectionsController.RemoveAllNewCollectionInfoByIslandData(collections);
        }

        protected override void OnShown()
        {
            EventTrackingManager.UiInteraction("collectionScreen", "open", string.Empty, gameObject);
            base.OnShown();
        }

        protected override void OnHided()
        {
            // Reads the island that is active when the popup hides. After left or right
            // navigation, that is the last island shown.
            MarkAllCollectionItemsAsOld();

            base.OnHided();
        }

        void ResetCollectionItems()
        {
            foreach (var item in collectionItems)
            {
                item.gameObject.SetActive(false);
            }
        }

        #region Tests

        /// <summary>
        /// Builds twelve entries whose names end in their index. Init uses this list when the
        /// island has no collection list.
        /// </summary>
        List<CollectionsSpawnProbabilityData> FakeData()
        {
            var collectionSpawnList = new List<CollectionsSpawnProbabilityData>();
            for (int i = 0; i < 12; i++)
            {
                var item = FakeItem(i);
                collectionSpawnList.Add(item);
            }
            return collectionSpawnList;
        }

        CollectionsSpawnProbabilityData FakeItem(int i)
        {
            return new CollectionsSpawnProbabilityData
            {
                collection_name = "bla" + i.ToString(),
                collection_quality = "rare_quality_collection",
                probability = 0.1,
                description = "descriptione"
            };
        }

        #endregion

        #region Info

        /// <summary>
        /// Picks the background and grid settings by item count. Up to 6 items use a constraint
        /// count of 2, and up to 9 use 3. Up to 12 use the taller background, a lower grid and
        /// tighter vertical spacing. Above 12, only an error is logged and the previous layout
        /// stays.
        /// </summary>
        void SetBgAndGrid(int amount)
        {
            if (amount <= 6)
            {
                bg6or9Rt.gameObject.SetActive(true);
                bg12Rt.gameObject.SetActive(false);

                gridRt.anchoredPosition = new Vector2(0, -4.4f);
                grid.spacing = new Vector2(25, 106.9f);
                grid.constraintCount = 2;
                return;
            }
            if (amount <= 9)
            {
                bg6or9Rt.gameObject.SetActive(true);
                bg12Rt.gameObject.SetActive(false);

                gridRt.anchoredPosition = new Vector2(0, -4.4f);
                grid.spacing = new Vector2(25, 106.9f);
                grid.constraintCount = 3;
                return;
            }
            if (amount <= 12)
            {
                bg6or9Rt.gameObject.SetActive(false);
                bg12Rt.gameObject.SetActive(true);

                gridRt.anchoredPosition = new Vector2(0, -16.7f);
                grid.spacing = new Vector2(25, 80.5f);
                grid.constraintCount = 3;
                return;
            }

            Debug.LogError("Collection on Level - too much items.");
        }

        void SetRewards(RewardItem item)
        {
            if (item == null)
            {
                coinsRewardRt.gameObject.SetActive(false);
                bcRewardRt.gameObject.SetActive(false);
                boostersRewardRt.gameObject.SetActive(false);
                return;
            }

            // All three rows are first turned on, then each one is kept or hidden by its own value
            // below.
            coinsRewardRt.gameObject.SetActive(true);
            bcRewardRt.gameObject.SetActive(true);
            boostersRewardRt.gameObject.SetActive(true);

            if (item.Coins > 0)
            {
                coinsRewardRt.gameObject.SetActive(true);
                coinsRewardText.text = item.Coins.ToString();
            }
            else
            {
                coinsRewardRt.gameObject.SetActive(false);
            }

            if (item.BingoCredits > 0)
            {
                bcRewardRt.gameObject.SetActive(true);
                bcRewardText.text = item.BingoCredits.ToString();
            }
            else
            {
                bcRewardRt.gameObject.SetActive(false);
            }

            if ((item.BoostersRestriction != null && item.BoostersRestriction.Count > 0)
                || (item.SpecificBoosters != null && item.SpecificBoosters.Count > 0))
            {
                boostersRewardRt.gameObject.SetActive(true);

                // The booster figure is the number of entries in both lists, not a quantity: 2
                // restrictions plus 1 specific booster shows 3.
                var boostersAmount = 0;
                if (item.BoostersRestriction != null && item.BoostersRestriction.Count > 0)
                {
                    boostersAmount += item.BoostersRestriction.Count;
                }

                if (item.SpecificBoosters != null && item.SpecificBoosters.Count > 0)
                {
                    boostersAmount += item.SpecificBoosters.Count;
                }

                boostersRewardText.text = boostersAmount.ToString();
            }
            else
            {
                boostersRewardRt.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Outside map mode both arrows are hidden. Otherwise the lobby list is searched for the
        /// current island's alias. From there, the code scans outward in each direction for the
        /// first room that is featured or within the player's level. Example: in lobby A, B, C, D
        /// with C current, B locked and A open, the left target is A, and with D locked the right
        /// arrow stays hidden.
        /// </summary>
        void SetLeftRightButtons(BingoConfigurationData island, bool fromMap)
        {
            if (!fromMap)
            {
                leftButton.gameObject.SetActive(false);
                rightButton.gameObject.SetActive(false);
                return;
            }

            var roomsList = GameLogic.Instance.AppFetcher.GameConfiguration.BingoLobby;
            var playerStorage = GameLogic.Instance.PlayerStorage;

            for (var i = 0; i < roomsList.Count; i++)
            {
                if (island.Alias == roomsList[i].Alias)
                {
                    if (i > 0)
                    {
                        for (var j = i - 1; j >= 0; j--)
                        {
                            if (ContextLogic.IsFeaturedBingo(roomsList[j].Alias) || roomsList[j].RequiredLevels <= playerStorage.Level)
                            {
                                leftRoomAlias = roomsList[j].Alias;
                                break;
                            }
                        }
                    }

                    if (i < roomsList.Count)
                    {
                        for (var j = i + 1; j < roomsList.Count; j++)
                        {
                            if (ContextLogic.IsFeaturedBingo(roomsList[j].Alias) || roomsList[j].RequiredLevels <= playerStorage.Level)
                            {
                                rightRoomAlias = roomsList[j].Alias;
                                break;
                            }
                        }
                    }
                }
            }

            leftButton.gameObject.SetActive(!string.IsNullOrEmpty(leftRoomAlias));
            rightButton.gameObject.SetActive(!string.IsNullOrEmpty(rightRoomAlias));
        }

        void SetCompleteView()
        {
            rewardsText.SetText("Rewards Collected!");
            completedIconRt.gameObject.SetActive(true);
            collectionCompleteRibbon.gameObject.SetActive(true);
        }

        void SetUncompletedView()
        {
            rewardsText.SetText("Rewards For Completion");
            completedIconRt.gameObject.SetActive(false);
            collectionCompleteRibbon.gameObject.SetActive(false);
        }
        #endregion

        #region ButtonClicks

        /// <summary>
        /// Closes this popup first, then rebuilds and shows the map popup.
        /// </summary>
        public void OnBackButtonPressed()
        {
            OnCloseButtonPress();

            var collectionPopup = PopupsContainer.Get<CollectionOnMapPopup>("Popup.CollectionOnMap");
            collectionPopup.Init();
            collectionPopup.Show(true);
        }

        public void OnInfoButtonPressed()
        {
            PopupsContainer.Show("Popup.CollectionInfoPoster");
        }

        public void OnLeftButtonPressed()
        {
            EventHub.Instance.RaiseEvent("2004");
            // One event is raised before the load and another after it. Init runs only after
            // loading, rebuilding this same popup for the left island, and a failed load is
            // reported with the room alias.
            GameLogic.Instance.LoadBingoIslandData(leftRoomAlias)
                .UThenRaiseEvent("2005")
                .OkVoid(() =>
                {
                    var popup = PopupsContainer.Get<CollectionOnIslandPopup>("Popup.CollectionOnIsland");
                    popup.Init(true);
                })
                .UCatchError("GoToRoom:" + leftRoomAlias);
        }

        public void OnRightButtonPressed()
        {
            EventHub.Instance.RaiseEvent("2004");
            // Same flow as the left button, using the right neighbour's alias.
            GameLogic.Instance.LoadBingoIslandData(rightRoomAlias)
                .UThenRaiseEvent("2005")
                .OkVoid(() =>
                {
                    var popup = PopupsContainer.Get<CollectionOnIslandPopup>("Popup.CollectionOnIsland");
                    popup.Init(true);
                })
                .UCatchError("GoToRoom:" + rightRoomAlias);
        }
        #endregion

        #region Tip

        /// <summary>
        /// Fills the shared tip for one collection and its anchor, then shows it. Init closes the
        /// tip again on every rebuild.
        /// </summary>
        public void ShowTip(CollectionsSpawnProbabilityData collectionData, RectTransform targetRt, int amount)
        {
            collectionTip.Init(collectionData, targetRt, amount);
            collectionTip.gameObject.SetActive(true);
        }
        #endregion
    }
}

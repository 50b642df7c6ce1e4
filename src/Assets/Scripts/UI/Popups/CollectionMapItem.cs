/*
 * Fills one island row of the collection map with its icon, title, progress slider and count, a
 * lock state based on the player's level, and completion badges. Init must run first, because it
 * stores the room that OnItemClicked later loads. A click loads that island's data, closes the map
 * popup and opens the island collection popup in its map mode.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Context;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.UI;
using TalreBex.UI.Canvas;

using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UI.Popups
{
    public class CollectionMapItem : MonoBehaviour
    {
        #region Inspector

        [SerializeField] private Slider slider;
        [SerializeField] private BucketImage islandIcon;
        [SerializeField] private Text islandTitle;
        [SerializeField] private Text collectionCount;
        [SerializeField] private Button button;
        [SerializeField] public RectTransform viewRt;
        [SerializeField] public RectTransform completeRt;
        [SerializeField] public RectTransform completeRibbonsRt;
        [SerializeField] public RectTransform lockRt;
        [SerializeField] private Image islandIconImage;

        #endregion

        #region Private

        /// <summary>
        /// Room passed to Init. OnItemClicked reads its alias, so a click before Init has no room
        /// to load.
        /// </summary>
        private BingoLobbyConfigItem BingoRoomData;
        #endregion

        private string imageNamePrefix = "ui_collection_icon_";
        public void Init(BingoLobbyConfigItem room)
        {
            BingoRoomData = room;
            // Owned count across the room's collection types. It is compared with the total below
            // for the slider, the count text and the complete state.
            var count = GameLogic.Instance.CollectionsController.GetCollectionsAmountOfTypes(room.CollectionsList);

            islandIcon.ImageName = imageNamePrefix + room.Alias;
            islandIcon.UpdateImage();
            islandTitle.text = room.Name;

            var totalCount = GameLogic.Instance.CollectionsController.GetCollectionsTotalCountForRoom(room);
            if (totalCount > 0)
            {
                // Both sides are cast to float so the ratio keeps its fraction: 3 of 12 gives
                // 0.25, where integer division would give 0.
                slider.value = (float)count / (float)totalCount;
            }
            else
            {
                slider.value = 0;
            }
            collectionCount.text = string.Format("{0}/{1}", count, totalCount);

            // Featured rooms are never locked. Other rooms lock while the player's level is below
            // RequiredLevels, and the lock text then replaces the count text set above.
            if (!ContextLogic.IsFeaturedBingo(room.Alias) && room.RequiredLevels > GameLogic.Instance.PlayerStorage.Level)
            {
                lockRt.gameObject.SetActive(true);
                collectionCount.text = "Locked";
                button.interactable = false;
                islandIconImage.color = new Color(1,1,1, 0.5f);
            }
            else
            {
                lockRt.gameObject.SetActive(false);
                button.interactable = true;
                islandIconImage.color = new Color(1,1,1, 1);
            }

            // A room with no collections (total 0) never shows as complete, even though its count
            // equals its total.
            if (count == totalCount && totalCount != 0)
            {
                completeRt.gameObject.SetActive(true);
                completeRibbonsRt.gameObject.SetActive(true);
            }
            else
            {
                completeRt.gameObject.SetActive(false);
                completeRibbonsRt.gameObject.SetActive(false);
            }
        }

        #region Button Logic                                              

        public void OnItemClicked()
        {
            EventHub.Instance.RaiseEvent("2004");
            // The popups are swapped only after the island data has loaded, so the island popup's
            // Init reads the newly loaded island. Passing true selects map mode, with the back and
            // neighbour buttons.
            GameLogic.Instance.LoadBingoIslandData(BingoRoomData.Alias)
                .UThenRaiseEvent("2005")
                .OkVoid(() =>
                {
                    var collectionOnMapPopup = PopupsContainer.Get<CollectionOnMapPopup>("Popup.CollectionOnMap");
                    collectionOnMapPopup.OnOkButtonPress();

                    var collectionPopup = PopupsContainer.Get<CollectionOnIslandPopup>("Popup.CollectionOnIsland");
                    collectionPopup.Init(true);
                    collectionPopup.Show(true);

                });
        }
        #endregion Button Logic
    }
}

/*
 * Shows one bingo room tile in the lobby. Init takes the room config, sets the name and bucket
 * image, picks the sale or featured badge, subscribes to player stat changes, and refreshes the
 * lock state at once. CheckPlayerCanEnter runs on every stat change: it caches the player level
 * and toggles the coming-soon, lock, level-needed and collection-progress visuals. A click uses
 * that cached level to ignore locked rooms, shows a popup for rooms marked coming soon, and
 * otherwise saves the lobby position and enters the room.
 */
using Assets.Scripts.Game;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using TalreBex.BucketStorageUI;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Lobby
{
    public class BingoRoomView : LobbyItem, IPointerClickHandler
    {
        [SerializeField]
        private Text nameText;
        [SerializeField]
        private Text levelNeedText;
        [SerializeField]
        private Image _comingSoonImage;
        [SerializeField]
        private Image _lockedImage;
        [SerializeField]
        private Image featuredImage;
        [SerializeField]
        private Image cardsOnSaleImage;

        [SerializeField]
        private Slider collectionProgressBar;
        [SerializeField]
        private Text collectionProgressText;

        private BucketImage bucketImage;
        private Image mainImage;

        public int Id;
        private int playerLevel;
        public BingoLobbyConfigItem BingoRoomData;

        /// <summary>
        /// Yields null when there is no GameLogic. OnDestroy checks for this, but Init and
        /// OnStatsChanged use it directly, so they require GameLogic to exist.
        /// </summary>
        private PlayerStorage player { get { return GameLogic.Instance == null ? null : GameLogic.Instance.PlayerStorage; } }
        void Awake()
        {
            // Both components are taken from this GameObject; Init and CheckPlayerCanEnter use
            // them without checks.
            bucketImage = GetComponent<BucketImage>();
            mainImage = GetComponent<Image>();
        }

        private void OnDestroy()
        {
            // Removes the handler so the player storage stops calling into this destroyed view.
            if (player != null)
            {
                player.StatsChanged -= OnStatsChanged;
            }
        }
        public override void Init(object data)
        {
            // The data must be a BingoLobbyConfigItem, because the lines below read it without a
            // null check.
            BingoRoomData = data as BingoLobbyConfigItem;
            nameText.text = BingoRoomData.Name;

            // The image name is the alias with a prefix; an alias "paris" gives "ui_lobby_paris".
            bucketImage.ImageName = string.Format("ui_lobby_{0}", BingoRoomData.Alias);
            bucketImage.BucketName = GameLogic.Instance.AppFetcher.BingoStorage.LinksBucketListName;
            bucketImage.UpdateImage();

            // The cards-on-sale badge wins over the featured badge, so at most one of the two is
            // shown.
            if (IsCardsOnSale)
            {
                cardsOnSaleImage.gameObject.SetActive(IsCardsOnSale);
                featuredImage.gameObject.SetActive(false);
            }
            else
            {
                featuredImage.gameObject.SetActive(IsFeaturedIsland);
                cardsOnSaleImage.gameObject.SetActive(false);
            }

            player.StatsChanged += OnStatsChanged;
            // Calls the handler once with null so the initial state is drawn without waiting for a
            // stats event.
            OnStatsChanged(null);
        }

        private bool IsFeaturedIsland { get { return Context.ContextLogic.IsFeaturedBingo(BingoRoomData.Alias); } }
        private bool IsCardsOnSale { get { return Context.ContextLogic.IsCardsOnSale(BingoRoomData.Alias); } }

        private void OnStatsChanged(object obj)
        {
            CheckPlayerCanEnter(player.Level);
        }

        public void OnPointerClick(PointerEventData data)
        {
            // Uses the level cached by the last CheckPlayerCanEnter. Featured rooms skip the level
            // requirement, and the lock check comes before the coming-soon check.
            if (!IsFeaturedIsland && BingoRoomData.RequiredLevels > playerLevel)
            {
                return;
            }
            if (BingoRoomData.IsComingSoon)
            {
                PopupsContainer.Get<CommingSoonPopup>("CommingSoon").Show();
                return;
            }
            // Saves the tile's vertical anchored position under "IslandPos" before the room is
            // entered.
            PlayerPrefs.SetFloat("IslandPos", GetComponent<RectTransform>().anchoredPosition.y);
            ErrorHandlerHelpers.UCatchError(GameLogic.Instance.GoToRoom(BingoRoomData.Alias), "GoToRoom:" + BingoRoomData.Alias);
        }

        
        /// <summary>
        /// Returns whether the room is enterable by level: true if featured or the level meets the
        /// requirement. A coming-soon room returns false.
        /// </summary>
        public bool CheckPlayerCanEnter(int playerLevel)
        {
            this.playerLevel = playerLevel;
            // Colour and the coming-soon marker are reset first, so every call redraws from a
            // known state.
            mainImage.color = new Color(1, 1, 1, 1);
            _comingSoonImage.gameObject.SetActive(false);

            // A coming-soon room hides the lock, level text and progress bar and returns false,
            // even when it is featured.
            if (BingoRoomData.IsComingSoon)
            {
                _comingSoonImage.gameObject.SetActive(true);

                _lockedImage.gameObject.SetActive(false);
                levelNeedText.gameObject.SetActive(false);
                collectionProgressBar.gameObject.SetActive(false);

                return false;
            }

            // For example, level 5 against a requirement of 8 is locked unless the room is
            // featured; a featured room is never locked.
            bool isLocked = !IsFeaturedIsland && (playerLevel < BingoRoomData.RequiredLevels);
            _lockedImage.gameObject.SetActive(isLocked);
            levelNeedText.gameObject.SetActive(isLocked);
            collectionProgressBar.gameObject.SetActive(!isLocked);

            if (IsCardsOnSale)
            {
                cardsOnSaleImage.gameObject.SetActive(IsCardsOnSale);
                featuredImage.gameObject.SetActive(false);
            }
            else
            {
                featuredImage.gameObject.SetActive(IsFeaturedIsland);
                cardsOnSaleImage.gameObject.SetActive(false);
            }

            if (!isLocked)
            {
                int totalCollectionsForType = GameLogic.Instance.CollectionsController.GetCollectionsTotalCountForRoom(BingoRoomData);
                int amountOfCollected = GameLogic.Instance.CollectionsController.GetCollectionsAmountOfTypes(BingoRoomData.CollectionsList);    

                // Guards against dividing by zero. For example, 3 collected out of 12 sets the bar
                // to 0.25 and the text to "3/12".
                if (totalCollectionsForType > 0)
                {
                    collectionProgressBar.value = (float)amountOfCollected / (float)totalCollectionsForType;
                }
                else
                {
                    collectionProgressBar.value = 0;
                }

                collectionProgressText.text = string.Format("{0}/{1}", amountOfCollected, totalCollectionsForType);
            }

            // The level text is refreshed even while it is hidden.
            levelNeedText.text = "Level " + BingoRoomData.RequiredLevels.ToString();
            return IsFeaturedIsland || playerLevel >= BingoRoomData.RequiredLevels;
        }
    }
}

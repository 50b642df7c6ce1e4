/*
 * Lobby entry for one slot machine, showing its bucket logo, title, lock or coming-soon state,
 * featured badge and, for jackpot machines, an animated jackpot amount. Init binds the item to a
 * LobbyConfigItem and subscribes to player stat changes, so the lock state is recomputed whenever
 * the player's stats change. A click does nothing on a locked machine, opens the coming-soon
 * popup, or stores the scroll position and starts GoToSlot. An EventDrivenComponent created on
 * enable routes jackpot update events to the item, whose displayed amount counts up through a
 * DOTween.
 */
using DG.Tweening;
using JetBrains.Annotations;
using Context;
using TalreBex;
using TalreBex.BucketStorageUI;
using TalreBex.Event;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using Slotmachine.Loby;
using Slotmachine.Loby.Models;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Popups;
using Assets.Scripts.UI.Utils;

namespace Assets.Scripts.UI.Lobby
{
    /// <summary>
    /// Process-wide counter: each In call increments the shared id, which starts at 1.
    /// </summary>
    public class TestIdent
    {
        public static int
            id = 1;

        public static void In()
        {
            id++;
        }
    }

    public class SlotLobbyItem : LobbyItem, IPointerClickHandler
    {
		[SerializeField]
	    private Text text;

	    [SerializeField]
	    private Text levelNeedText;

	    [SerializeField]
	    private Image _comingSoonImage;

	    [SerializeField]
	    private Image _lockedImage;

        [SerializeField]
        private Image mainImage;

        [SerializeField]
        private Image featuredImage; 

		[SerializeField]
        private BucketImage bucketImage;

	    [SerializeField]
	    private GameObject jackpotWinAmountObj;

	    [SerializeField]
	    private ImageText2 jackpotWinAmountText;

        private LobbyConfigItem data;
	    private int playerLevel;
	    private int id;
        private EventDrivenComponent eventDrivenComponent;

        private PlayerStorage Player => GameLogic.Instance == null ? null : GameLogic.Instance.PlayerStorage;

        private int targetPrizeValue;
        private int lastJackpotPrizeValue;

        private Tween jackpotTween;

	    public override void Init(object lobbyItem)
        {
	        TestIdent.In();
	        // Each initialised item takes the counter value after incrementing, so the first item
	        // receives 2, the next 3, and so on.
	        id = TestIdent.id;
            data = lobbyItem as LobbyConfigItem;

            bucketImage.ImageName = GameLogic.Instance.SlotmachineController.GetBucketItemNameForLobbyItem("slot_island_logo", data.Alias);
            bucketImage.BucketName = GameLogic.Instance.SlotmachineController.LobbyBucketListName;
            bucketImage.UpdateImage();

		    // Alias and Name are joined with no separator.
		    text.text = string.Format("{0}{1}", data.Alias, data.Name);

            CheckPlayerCanEnter(Player.Level);

            featuredImage.gameObject.SetActive(ContextLogic.IsFeaturedSlot(data.Alias));

            if(data.IsJackpot)
            {
                SetJackpotState();
            }
            else
            {
                jackpotWinAmountObj.SetActive(false);
            }

            // Calling OnStatsChanged right after subscribing recomputes the lock state with the
            // current level.
            Player.StatsChanged += OnStatsChanged;
            OnStatsChanged(null);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Player is null once GameLogic.Instance is gone, and unsubscription is then skipped.
            if (Player != null)
            {
                Player.StatsChanged -= OnStatsChanged;
            }
        }

        private void OnStatsChanged(object obj)
        {
            CheckPlayerCanEnter(Player.Level);
        }

        public bool CheckPlayerCanEnter(int playerLevel)
	    {
            this.playerLevel = playerLevel;

            // Coming-soon takes precedence: the lock and level text are hidden and the item cannot
            // be entered, whatever the level.
            if(data.IsComingSoon > 0)
            {
                _comingSoonImage.gameObject.SetActive(true);
                _lockedImage.gameObject.SetActive(false);
                levelNeedText.gameObject.SetActive(false);
                return false;
            }

			// Featured slots are never locked. Example: a non-featured slot with RequiredLevels 8
			// is locked and returns false at level 5, and is unlocked at level 8.
			bool isLocked = !ContextLogic.IsFeaturedSlot(data.Alias) && playerLevel < data.RequiredLevels;

            _lockedImage.gameObject.SetActive(isLocked);
            levelNeedText.gameObject.SetActive(isLocked);

            featuredImage.gameObject.SetActive(ContextLogic.IsFeaturedSlot(data.Alias));

		    levelNeedText.text = "Level " + data.RequiredLevels;

		    return ContextLogic.IsFeaturedSlot(data.Alias) || !(playerLevel < data.RequiredLevels);
	    }

	    public void OnPointerClick(PointerEventData eventData)
	    {
			// Uses the level stored by the last CheckPlayerCanEnter call. The lock test runs
			// before the coming-soon test, so a locked coming-soon item opens no popup.
			if(!ContextLogic.IsFeaturedSlot(data.Alias) && data.RequiredLevels > this.playerLevel)
				return;
            if(data.IsComingSoon > 0)
            {
                CommingSoonPopup popup = PopupsContainer.Get<CommingSoonPopup>("CommingSoon");
                popup.Show();
                return;
            }

			// The item's vertical anchored position is saved under SlotIslandPos before the slot
			// is entered.
			PlayerPrefs.SetFloat("SlotIslandPos", this.GetComponent<RectTransform>().anchoredPosition.y);

            ErrorHandlerHelpers.UCatchError(Assets.Scripts.Game.Slot.Slot.GoToSlot(data), "button.onClick");
        }

        private void OnEnable()
        {
            // A new EventDrivenComponent is created on each enable and destroyed on disable.
            eventDrivenComponent = new EventDrivenComponent();
            eventDrivenComponent.Initialize(this);
        }

        private void OnDisable()
        {
            if(eventDrivenComponent != null)
            {
                eventDrivenComponent.Destroy();
                eventDrivenComponent = null;
            }
        }

        [EventListener("JacpotItemUpdated")]
        private void JacpotWinAmountChanged(JackpotItem item)
        {
            if (item.GetAlias() == data.Alias)
            {
                AnimateJackpotValue(item.GetTotalJackpotWinAmount());
            }
        }

        private void AnimateJackpotValue(int valueTo)
        {
            // Repeated targets are ignored. Example: with 1000 shown, a target of 1500 starts a
            // five-second linear count. If 1200 arrives mid-count, the display jumps to 1500 and
            // the tween is completed. Since 1500 >= 1200, the value is then set to 1200 directly.
            if(targetPrizeValue == valueTo)
            {
                return;
            }

            if(jackpotTween != null && jackpotTween.IsPlaying())
            {
                SetJackpotValue(targetPrizeValue);
                jackpotTween.Complete();
            }

            targetPrizeValue = valueTo;

            // Lower or equal targets are applied instantly; only increases are animated, starting
            // from the last displayed value.
            if(GetJackpotValue() >= targetPrizeValue)
            {
                SetJackpotValue(targetPrizeValue);
            }
            else
            {
                jackpotTween = DOTween.To(GetJackpotValue, SetJackpotValue, targetPrizeValue, 5).SetEase(Ease.Linear);
            }
        }

        private int GetJackpotValue()
        {
            return lastJackpotPrizeValue;
        }

        private void SetJackpotValue(int value)
        {
            lastJackpotPrizeValue = value;
            jackpotWinAmountText.SetText(TextFormatUtils.FormatNumber(value, false, 1000000, 1000));
        }

        private void SetJackpotState()
        {
            var jackpotWinAmount = GameLogic.Instance.SlotmachineController.JackpotController.GetWinAmountForMachine(data.Alias);
            // A result of -1 leaves the amount object in its current state.
            if(jackpotWinAmount != -1)
            {
                jackpotWinAmountObj.gameObject.SetActive(true);
                SetJackpotValue(jackpotWinAmount);
            }
        }
    }
}

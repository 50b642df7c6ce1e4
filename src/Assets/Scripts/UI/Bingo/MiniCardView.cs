/*
 * Shows a small selectable card thumbnail with a number, swapping sprites for the selected,
 * unselected, disabled, won and disqualified states. Its index picks sprites from the parallel
 * numbers, disabledNumbers and selectedNumbers arrays, so each array must hold that index.
 * Assigning Card redraws the view, but Select and Unselect only set a flag, so the owner must
 * redraw afterwards. Clicks raise MiniCardClicked with this view.
 */
using System;
using static Bingo.BingoRoundLogic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Bingo
{
    public class MiniCardView : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image frontImage;
        [SerializeField] private Image backImage;
        [SerializeField] private Sprite[] numbers;
        [SerializeField] private Sprite[] disabledNumbers;
        [SerializeField] private Sprite[] selectedNumbers;
        [SerializeField] private Sprite bingo;
        [SerializeField] private Sprite disqualified;
        [SerializeField] private Sprite selectedBack;
        [SerializeField] private Sprite unselectedBack;
        [SerializeField] private Sprite disabledBack;
        private int index;
        private bool isSelected;
        private Card card;
        /// <summary>
        /// An empty default handler lets the event be raised with no subscribers without throwing.
        /// </summary>
        public event Action<MiniCardView> MiniCardClicked = a => { };
        public Card Card
        {
            get { return card; }
            set
            {
                card = value;
                RedrawCard();
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            button.onClick.AddListener(OnClicked);
        }

        /// <summary>
        /// Restores the colours and interactivity that the won and disqualified views turn off,
        /// then shows the plain number.
        /// </summary>
        public void Init(int index)
        {
            this.index = index;

            backImage.color = Color.white;
            frontImage.color = Color.white;
            button.interactable = true;

            JustSetNumber(index);
        }

        public void JustSetNumber(int index)
        {
            frontImage.sprite = numbers[index];
            frontImage.SetNativeSize();
        }

        /// <summary>
        /// The button stays interactable; only the sprites change.
        /// </summary>
        public void DisableCard(int index)
        {
            frontImage.sprite = disabledNumbers[index];
            backImage.sprite = disabledBack;
            frontImage.SetNativeSize();
        }
        /// <summary>
        /// A negative BadBingoLeft shows the disqualified view even on a won card; after that a win
        /// takes priority, then selection. Without a card, nothing changes.
        /// </summary>
        public void RedrawCard()
        {
            if(card == null)
            {
                return;
            }
            
            if (card.BadBingoLeft < 0)
            {
                SetDiqualifiedView();
                return;
            }

            if (card.Win != null)
            {
                SetBingoView();
                return;
            }

            if (isSelected)
            {
                SetSelectedView();
            }
            else
            {
                SetUnselectedView();
            }
        }

        public void Select()
        {
            isSelected = true;
        }

        public void Unselect()
        {
            isSelected = false;
        }

        /// <summary>
        /// Unlike the bingo and disqualified views, this and SetUnselectedView do not call
        /// SetNativeSize, so the image keeps its current size.
        /// </summary>
        private void SetSelectedView()
        {
            backImage.sprite = selectedBack;
            frontImage.sprite = selectedNumbers[index];
        }

        private void SetUnselectedView()
        {
            backImage.sprite = unselectedBack;
            frontImage.sprite = numbers[index];
        }

        private void SetBingoView()
        {
            frontImage.sprite = bingo;
            frontImage.SetNativeSize();
            backImage.sprite = unselectedBack;
            button.interactable = false;
        }

        private void SetDiqualifiedView()
        {
            frontImage.sprite = disqualified;
            frontImage.SetNativeSize();
            backImage.sprite = unselectedBack;
            button.interactable = false;
        }

        public void OnClicked()
        {
            MiniCardClicked(this);
            EventTrackingManager.UiInteraction("miniCards", "switch", string.Empty, this.gameObject);
        }
        
        
    }
}

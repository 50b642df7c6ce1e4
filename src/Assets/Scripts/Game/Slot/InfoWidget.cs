/*
 * Displays a counter that pops into view when it rises from zero, bounces its text on other
 * changes, and shrinks away after returning to zero. Setting CurrentInfo runs ManageView before it
 * stores the new number. ManageView therefore compares the old value with the new one to pick the
 * animation. The open and close animations switch the background, header and text objects
 * together.
 */
using TalreBex;
using UnitySWF.SWF;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Assets.Scripts.UI.Sound;
using TalreBex.UI;

namespace Assets.Scripts.Game.Slot
{
    public class InfoWidget : MonoBehaviour
    {
        [SerializeField] private Text valueText;
        [SerializeField] private Image bg;
        [SerializeField] private Image header;

        [SerializeField] private RectTransform bgRt;
        [SerializeField] private RectTransform headerRt;
        [SerializeField] private RectTransform textRt;

        private int value;
        private Sequence closeSeq;

        /// <summary>
        /// Skips repeated values, but the CurrentInfo setter does not, so setting 0 twice through
        /// the setter bounces the text.
        /// </summary>
        public void UpdateValue(int newValue)
        {
            if (newValue == CurrentInfo)
            {
                return;
            }
            CurrentInfo = newValue;
        }

        public int CurrentInfo
        {
            get
            {
                return value;
            }
            set
            {
                ManageView(value);
                this.value = value;
            }
        }

        private void ManageView(int newValue)
        {
            valueText.text = newValue.ToString();
            // Example: going from 0 to 3 opens, 3 to 5 bounces, and 5 to 0 bounces and then
            // closes.
            if (CurrentInfo == 0 && newValue > 0)
            {
                OpenAnimation();
            }
            else if (CurrentInfo > 0 && newValue == 0)
            {
                BounceAnimation().OnComplete(() =>
                {
                    // Rechecks after the bounce, so a value set above zero during it keeps the
                    // widget open.
                    if (CurrentInfo == 0)
                    {
                        CloseAnimation();
                    }
                });
            }
            else
            {
                BounceAnimation();
            }
        }

        private void OpenAnimation()
        {
            // Stops a running close so its OnComplete cannot deactivate the widget while it is
            // reopening.
            if (closeSeq != null && closeSeq.IsActive())
            {
                closeSeq.Kill();
            }
            bgRt.localScale = Vector3.zero;
            headerRt.localScale = Vector3.zero;
            var color = valueText.color;
            color.a = 0;
            valueText.color = color;
            SetActive(true);
            bgRt.DOScale(1, 0.5f);
            headerRt.DOScale(1, 0.5f).OnComplete(() =>
            {
                // The text fades in only after the header finishes growing.
                valueText.DOFade(1, 0.5f);
            });
        }

        private void CloseAnimation()
        {
            var seq = DOTween.Sequence();
            closeSeq = seq;
            seq.Append(valueText.DOFade(0, 0.5f));
            seq.Append(bgRt.DOScale(0, 0.5f));
            seq.Join(headerRt.DOScale(0, 0.5f));
            seq.OnComplete(() =>
            {
                SetActive(false);
            });
        }

        private Sequence BounceAnimation()
        {
            var seq = DOTween.Sequence();
            seq.Append(textRt.DOScale(1.2f, 0.2f));
            seq.Append(textRt.DOScale(1f, 0.2f));
            return seq;
        }

        private void SetActive(bool value)
        {
            bgRt.gameObject.SetActive(value);
            headerRt.gameObject.SetActive(value);
            textRt.gameObject.SetActive(value);
        }
    }
}

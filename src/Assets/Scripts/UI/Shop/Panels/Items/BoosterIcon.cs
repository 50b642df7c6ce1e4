/*
 * Shows one booster's owned count as an icon with a count badge, hiding both when the player holds
 * none. The count comes from GameLogic's player booster balance under this icon's key, and
 * IsActivated reports whether the icon is showing. SetStartStateForAnimation hides the icon and
 * badge visually so AnimateAppear can fade the icon in, pulse the badge with a sound and refresh
 * the count.
 */
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Shop.Panels.Items
{
    public class BoosterIcon : MonoBehaviour
    {
        [SerializeField]
        Text countValue;
        [SerializeField]
        Image icon;
        [SerializeField]
        Image hiddenIcon;
        [SerializeField]
        Image countBack;

        /// <summary>
        /// Key into the player's booster balance; Init overwrites the serialized value.
        /// </summary>
        [SerializeField]
        string key;

        public void Init(string key, Sprite iconSprite, Sprite backSprite)
        {
            this.key = key;
            icon.sprite = iconSprite;
            hiddenIcon.sprite = backSprite;
            UpdateFromPlayer();
        }

        public string BoosterKey
        {
            get { return key; }
        }

        /// <summary>
        /// Falls back to 0, which hides the icon, when GameLogic is missing or has no entry for the
        /// key.
        /// </summary>
        public void UpdateFromPlayer()
        {
            if (GameLogic.Instance == null)
            {
                SetValue(0);
                return;
            }
            var dictBooster = GameLogic.Instance.PlayerStorage.BoosterBalance;
            if (dictBooster == null || !dictBooster.ContainsKey(key))
            {
                SetValue(0);
                return;
            }
            SetValue(dictBooster[key]);
        }

        /// <summary>
        /// Zero or negative hides icon and badge and leaves the old text in place; a positive value
        /// shows both with the number.
        /// </summary>
        public void SetValue(int value)
        {
            if (value > 0)
            {
                SetActive(true);
                countValue.text = value.ToString();
            }
            else
            {
                SetActive(false);
            }
        }


        void SetActive(bool flag)
        {
            // Skips the SetActive calls when both objects already match flag.
            if (countBack.gameObject.activeSelf == flag && icon.gameObject.activeSelf == flag)
            {
                return;
            }
            countBack.gameObject.SetActive(flag);
            icon.gameObject.SetActive(flag);
        }

        /// <summary>
        /// For interval 0.4: at 0.4 s the icon turns opaque, the badge scales to 2 by 0.65 s, the
        /// sound plays, the badge returns to 1 by 0.9 s and the count is refreshed from the player
        /// balance.
        /// </summary>
        public Sequence AnimateAppear(float interval)
        {
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(interval);
            sequence.AppendCallback(() =>
            {
                icon.color = new Color(1, 1, 1, 1);
            });
            var backRT = countBack.gameObject.GetComponent<RectTransform>();
            sequence.Append(backRT.DOScale(new Vector3(2, 2, 2), 0.25f));
            sequence.AppendCallback(()=>
            {
                PlaySoundWoodenPanelTransition();
            });
            sequence.Append(backRT.DOScale(Vector3.one, 0.25f));
            sequence.AppendCallback(() =>
            {
                UpdateFromPlayer();
            });

            return sequence;
        }

        /// <summary>
        /// True while the icon object is active, which SetValue keeps in step with a positive
        /// count.
        /// </summary>
        public bool IsActivated()
        {
            return icon.gameObject.activeSelf;
        }

        /// <summary>
        /// Makes the icon transparent and the badge zero-scale while both stay active, so
        /// IsActivated is unchanged.
        /// </summary>
        public void SetStartStateForAnimation()
        {
            icon.color = new Color(1, 1, 1, 0);
            var backRT = countBack.gameObject.GetComponent<RectTransform>();
            backRT.localScale = Vector3.zero;
        }
        void PlaySoundWoodenPanelTransition()
        {
            var path = "ResultPanel.WoodenPanelTransition";
            var fullPath = LSingleton<SoundManger>.Instance.GetPath(path);
            LSingleton<AudioGlobalManager>.Instance.Audio.TryPlayEffect(
                fullPath,
                false,
                sync: true,
                loopEndTime: 0f,
                fadeOut: false
            );
        }
    }
}

using System.Collections;
using Assets.Scripts.UI.Sound;
using DG.Tweening;
using TalreBex.AssetsManagment;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.BingoRoundResult
{
    /// <summary>
    /// Counts the experience reward label up over 2 seconds; the double XP mark shows when the
    /// round used the double XP booster.
    /// </summary>
    public class BingoRoundResultXpAnimation : MonoBehaviour
    {
        [SerializeField] private Text xpRewardText;
        [SerializeField] private GameObject doubleXpMark;

        public void SetStartPosition(bool doubleXp)
        {
            xpRewardText.text = "0";
            doubleXpMark.SetActive(doubleXp);
        }

        /// <summary>
        /// A zero or negative reward plays nothing.
        /// </summary>
        public IEnumerator Animate(int experience)
        {
            if (experience > 0)
            {
                PlaySoundXpAdded();
                yield return DOTween.To(() => 0, (x) => { xpRewardText.text = x.ToString(); }, experience, 2f).WaitForCompletion();
            }
        }

        private void PlaySoundXpAdded()
        {
            var path = SoundManger.Instance.GetPath("ResultPanel.XpAdded");
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}

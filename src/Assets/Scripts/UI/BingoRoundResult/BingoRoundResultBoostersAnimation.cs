using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.UI.Components;
using Assets.Scripts.UI.Sound;
using TalreBex.AssetsManagment;
using UnityEngine;

namespace Assets.Scripts.UI.BingoRoundResult
{
    /// <summary>
    /// Shows the booster balances as they were before the round, then adds the round's boosters.
    /// </summary>
    public class BingoRoundResultBoostersAnimation : MonoBehaviour
    {
        [SerializeField] private BoosterBalanceWidget boosterBalance;

        /// <summary>
        /// Must run before the round's rewards are applied to the player, so the balance shown is
        /// the one before them.
        /// </summary>
        public void SetStartPosition(Dictionary<string, int> balance)
        {
            boosterBalance.SetBalance(balance);
        }

        public IEnumerator Animate(Dictionary<string, int> boosters)
        {
            PlaySoundBoostersAdded();
            boosterBalance.AddBalance(boosters);
            yield return null;
        }

        private void PlaySoundBoostersAdded()
        {
            var path = SoundManger.Instance.GetPath("ResultPanel.BosterAdded");
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path);
        }
    }
}

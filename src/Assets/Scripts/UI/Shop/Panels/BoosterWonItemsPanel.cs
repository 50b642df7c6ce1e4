/*
 * Keeps a fixed set of booster icons in step with the player's booster balance. The icons refresh
 * once in Awake and on each BoostersBalanceChanged after SubscribeToBalanceChange. The flag
 * records the subscription, so OnDestroy removes the handler only when one was added.
 */
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Shop.Panels.Items;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.UI.Shop.Panels
{
	public class BoosterWonItemsPanel : MonoBehaviour
	{
		[SerializeField]
		private BoosterIcon prefab;

        [SerializeField]
        private BoosterIcon[] boosters;

        [SerializeField]
        private RectTransform[] boostersFlyTargets;

        public BoosterIcon[] Boosters
        {
            get { return boosters; }
        }

        public RectTransform[] BoostersFlyTargets
        {
            get { return boostersFlyTargets; }
        }

        [UsedImplicitly]
        private void Awake()
        {
            OnBoostersCountChanged();
        }

        private bool subscribedToBalance;

        public void SubscribeToBalanceChange()
        {
            // A repeated call replaces the earlier handler; OnDestroy removes it.
            GameLogic.Instance.PlayerStorage.BoostersBalanceChanged -= OnBoostersCountChanged;
            GameLogic.Instance.PlayerStorage.BoostersBalanceChanged += OnBoostersCountChanged;
            subscribedToBalance = true;
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            if (subscribedToBalance)
            {
                GameLogic.Instance.PlayerStorage.BoostersBalanceChanged -= OnBoostersCountChanged;
                subscribedToBalance = false;
            }
        }

        /// <summary>
        /// The optional object parameter lets this method act as the balance event handler and also
        /// be called directly. A null or empty icon array does nothing.
        /// </summary>
        public void OnBoostersCountChanged(object e = null)
        {
            if (boosters != null && boosters.Length > 0)
            {
                foreach (var boosterIcon in boosters)
                {
                    boosterIcon.UpdateFromPlayer();
                }
            }
        }
    }
}

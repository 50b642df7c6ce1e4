/*
 * Tracks which items of a configured list unlock as the player's level changes, using a
 * caller-supplied predicate that gets the item, the previously checked level and the new level.
 * InitPlayer and InitConfig may come in either order. Once both have been called, either one runs
 * a cold update that sets the baseline level without reporting anything. After that, SetLevel
 * appends newly matched items to NewUnlockedItems.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Assets.Scripts.Game.UnlockableContent
{
    public class UnlockController<T> where T : class
    {
        /// <summary>
        /// Called as (item, lastCheckedLevel, newLevel). On the first check the lower bound is -1,
        /// the starting value of lastCheckedLevel.
        /// </summary>
        private System.Func<T, int, int, bool> isMatchFunc;

        private IList<T> allItems;
        private int playerLevel;
        private int lastCheckedLevel = -1;
        private bool isInitePlayer;
        private bool isInitConfig;
        private bool isRestored;

        public UnlockController(System.Func<T, int, int, bool> isMatchFunc)
        {
            this.isMatchFunc = isMatchFunc;
            this.NewUnlockedItems = new List<T>();
            this.isRestored = true;
        }

        public List<T> NewUnlockedItems { get; private set; }

        public bool IsInited => this.isInitePlayer && this.isInitConfig;

        public void Update(bool coldStart)
        {
            var items = this.GetNewUnlockedItems(playerLevel, allItems);
            if (items == null)
            {
                return;
            }

            for (int i = 0; i < items.Count; i++)
            {
                this.NewUnlockedItems.Add(items[i]);
            }

            if (coldStart)
            {
                // A cold start keeps only the advanced lastCheckedLevel and clears the whole list,
                // including items gathered earlier.
                this.NewUnlockedItems.Clear();
            }
        }

        public void SetLevel(int playerLevel)
        {
            if (!this.isInitConfig || !this.isInitConfig)
            {
                throw new System.Exception("level controler not configured yet");
            }
            if (!this.isRestored)
            {
                throw new System.Exception("level controler not restored yet");
            }
            this.playerLevel = playerLevel;
            this.Update(false);
        }

        public void InitPlayer(int playerLevel)
        {
            this.playerLevel = playerLevel;
            this.isInitePlayer = true;
            if (this.isInitConfig)
            {
                this.Update(true);
            }
        }

        public void InitConfig(IList<T> items)
        {
            this.allItems = items;
            this.isInitConfig = true;
            if (this.isInitePlayer)
            {
                this.Update(true);
            }
        }

        private List<T> GetNewUnlockedItems(int level, IList<T> items)
        {
            if (items == null)
            {
                return null;
            }

            // Repeating the same level yields null, so NewUnlockedItems does not grow. Going from
            // 3 to 5 calls the predicate with (item, 3, 5) and then records 5.
            if (this.lastCheckedLevel == level)
            {
                return null;
            }

            var results = new List<T>();

            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                if (this.isMatchFunc.Invoke(item, lastCheckedLevel, level))
                {
                    results.Add(item);
                }
            }

            this.lastCheckedLevel = level;
            return results;
        }

        public Task Save()
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Save and Restore return completed tasks and change no state.
        /// </summary>
        public Task Restore()
        {
            return Task.FromResult<object>(null);
        }
    }
}

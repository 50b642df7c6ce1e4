/*
 * Per-machine shown counts, plus the last-played and most-played aliases, which IncShownCount
 * updates together.
 */
namespace Slotmachine.LocalMachines {
    using System.Collections.Generic;

    public class MachinesLocalData {

        public string LastPlayedAlias { get; set; }
        public string MostPlayedAlias { get; set; }

        public List<MachineLocalData> MachinesData { get; set; }

        /// <summary>
        /// Adds the alias with a count of 1 or increments it, then sets last played. Most played
        /// changes only on a strict lead: with fruits at 3 and cherry at 3, showing cherry again
        /// makes it 4 and cherry becomes most played, while a tie keeps the old alias.
        /// </summary>
        public void IncShownCount(string alias) {
            var mld = this.MachinesData.Find(x => x.Alias == alias);
            if (mld == null) {
                mld = new MachineLocalData {
                    Alias = alias,
                    ShownCount = 1
                };
                this.MachinesData.Add(mld);
            } else {
                mld.ShownCount++;
            }

            this.LastPlayedAlias = alias;

            if (this.MostPlayedAlias == null) {
                this.MostPlayedAlias = alias;
            } else if (alias != this.MostPlayedAlias) {
                var mostPlayedMachineLocalData = this.MachinesData.Find(x => x.Alias == this.MostPlayedAlias);
                if (mld.ShownCount > mostPlayedMachineLocalData.ShownCount) {
                    this.MostPlayedAlias = alias;
                }
            }
        }

        public class MachineLocalData {
            public string Alias { get; set; }
            public int ShownCount { get; set; }
        }
    }
}

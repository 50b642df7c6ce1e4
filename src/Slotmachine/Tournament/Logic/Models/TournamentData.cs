/*
 * Data models grouping tournament items with their results, and the active and ended tournament
 * infos with a next start time and a from-to range.
 */
using System.Collections.Generic;

namespace Slotmachine.Tournament.Logic.Models
{
    public class TournamentData
    {
        public List<TournamentItemData> TournamentItems { get; set; }

        public List<TournamentResultItemData> TournamentResultItems { get; set; }
    }

    public class TournamentInfos
    {
        public TournamentInfo Active { get; set; }

        public TournamentInfo Ended { get; set; }

        public int NextStartTimeUtc { get; set; }

        public int RangeFrom { get; set; }

        public int RangeTo { get; set; }
    }
}

/*
 * Plain data shapes for tournaments. TournamentInfo is what callers are shown for one bet range.
 * TournamentItemData is the saved form of a running tournament. TournamentResultItemData holds a
 * finished tournament's places and can cut out the first entries or a window of three around the
 * player, who is the place with Key "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Slotmachine.Tournament.Logic.Models
{
    public class TournamentInfo
    {
        public TournamentInfo()
        {
 
        }

        public Int32 StartTimeUtc { get; set; }

        public Int32 DurationSeconds { get; set; }

        public List<Int32> Rewards { get; set; }

        public Int32 RangeFrom { get; set; }

        public Int32 RangeTo { get; set; }

        public List<TournamentPlace> Top { get; set; }

        public List<TournamentPlace> PlayerWith2Neighborhood { get; set; }

        /// <summary>
        /// Reports whether any place in PlayerWith2Neighborhood has the player key "0"; a null list
        /// throws NullReferenceException.
        /// </summary>
        Boolean IsPlayerEntered()
        {
            List<TournamentPlace> tournamentPlaces = PlayerWith2Neighborhood;

            for (Int32 i = 0; i < tournamentPlaces.Count; i++)
            {
                if (tournamentPlaces[i].Key == "0")
                {
                    return true;
                }
            }

            return false;
        }

    }

    /// <summary>
    /// Saved form of a running tournament; GetTournamentItemData writes the player into Players
    /// first, then each bot, each with its recorded entries.
    /// </summary>
    public class TournamentItemData
    {
        public TournamentItemData()
        {
 
        }

        public Int32 StartTimeUtc { get; set; }

        public Int32 DurationSeconds { get; set; }

        public Int32 RangeFrom { get; set; }

        public Int32 RangeTo { get; set; }

        public Int32 Reward1 { get; set; }

        public Int32 Reward2 { get; set; }

        public Int32 Reward3 { get; set; }

        public List<Int32> Rewards { get; set; }

        public Int32 PrizePool { get; set; }

        public Double Place1Coefficient { get; set; }

        public Double Place2Coefficient { get; set; }

        public Double Place3Coefficient { get; set; }

        public List<Double> PlaceCoefficients { get; set; }

        public Int32 Restriction { get; set; }

        public List<PlayerData> Players { get; set; }


        public class PlayerData
        {
            public PlayerData()
            {
 
            }

            public String Key { get; set; }

            public Boolean Active { get; set; }

            public List<RewardItemData> RewardItems { get; set; }

        }

        public class RewardItemData
        {
            public RewardItemData()
            {
 
            }

            public Double T { get; set; }
            public Int32 D { get; set; }

        }
    }

    public class TournamentResultItemData
    {
        public TournamentResultItemData()
        {
 
        }

        public Int32 StartTimeUtc { get; set; }

        public Int32 DurationSeconds { get; set; }

        public Int32 RangeFrom { get; set; }

        public Int32 RangeTo { get; set; }

        public Int32 Reward1 { get; set; }

        public Int32 Reward2 { get; set; }

        public Int32 Reward3 { get; set; }

        public List<Int32> Rewards { get; set; }

        public List<TournamentPlace> Places { get; set; }

        /// <summary>
        /// Returns copies of the first count places, or all of them when fewer exist; null when
        /// Places is null.
        /// </summary>
        public List<TournamentPlace> GetTop(Int32 count)
        {
            if (this.Places == null)
                return null;

            return this.GetPlaces(0, count);
        }

        /// <summary>
        /// Returns copies of up to three places around the player; throws when no place has key
        /// "0", and returns null only when Places is null.
        /// </summary>
        public List<TournamentPlace> GetPlayerWith2Neighborhood()
        {
            if (this.Places == null)
                return null;

            Int32 index = -1;
            // The loop does not stop at a match, so with duplicate keys the last one wins.
            for (Int32 i = 0; i < this.Places.Count; i++)
            {
                if (this.Places[i].Key == "0")
                {
                    index = i;
                }
            }

            if (index > -1)
            {
                // The window starts one before the player, or two before when the player is last,
                // then clamps at zero. With 10 places, index 9 gives lo 7 (places 7-9), index 0
                // gives places 0-2 and index 4 gives places 3-5.
                Int32 lo = index - 1;
                if (index + 1 >= this.Places.Count)
                    lo--;

                if (lo < 0)
                    lo = 0;

                return this.GetPlaces(lo, 3);
            }

            throw new Exception("player not found");
        }

        /// <summary>
        /// Copies into new TournamentPlace objects, so callers can change the result without
        /// touching Places; upperIndex is clamped to Count, and a lo at or past Count yields an
        /// empty list.
        /// </summary>
        List<TournamentPlace> GetPlaces(Int32 lo, Int32 length)
        {
            if (this.Places == null)
                return null;

            List<TournamentPlace> result = new List<TournamentPlace>();

            Int32 upperIndex = lo + length;
            if (upperIndex > this.Places.Count)
                upperIndex = this.Places.Count;

            for (Int32 i = lo; i < upperIndex; i++)
            {
                TournamentPlace place = this.Places[i];
                result.Add(new TournamentPlace
                {
                    Key = place.Key,
                    Place = place.Place,
                    Reward = place.Reward
                });
            }

            return result;
        }

    }

}

/*
 * Ranks one player against a set of bots by reward over a tournament's time. Each participant's
 * reward history is a HistoMap. UpdateStateToTime reads every history at the given time into
 * LastReward and, only when some value changed, rebuilds lastSortedPlayer. That list is the
 * ranking of active participants, highest first, which GetTop, GetAllPlaces,
 * GetPlayerWith2Neighborhood and GetRewardSum read. AddPlayerReward writes into the player's
 * history and, when Restriction is nonzero, adds entries to the leading bots' histories sized from
 * their gap to the player's latest total. GenerateHistoMap is a static helper that builds a random
 * bot history from weighted reward odds.
 */
using System;
using System.Collections.Generic;

namespace Slotmachine.Tournament.Logic
{
  public class TournamentMechanic
  {
    readonly List<Bot> bots;

    /// <summary>
    /// Bots keyed by the S of their last history entry as read at construction, highest first.
    /// UpTopBots walks it to pick the leading bots; entries added to bot histories later do not
    /// re-sort it.
    /// </summary>
    readonly SortedList<int, Bot> sortedBotsByEnd;

    /// <summary>
    /// Active participants, player included, keyed by LastReward with the highest first, so index i
    /// is place i + 1. It is rebuilt from scratch by BuildLastSortedPlayer and so reflects rewards
    /// only as of the last rebuild.
    /// </summary>
    readonly SortedList<int, Bot> lastSortedPlayer;

    /// <summary>
    /// Per-instance generator used for bot entry times in UpTopBots, separate from the static
    /// Random2.
    /// </summary>
    readonly Random random = new Random();

    readonly int tournamentDuration;

    public readonly int Restriction; // ограничение от читерства

    public readonly Bot Player;

    public TournamentMechanic(int tournamentDuration, int restriction, Dictionary<string, HistoMap> histoMaps, string playerKey)
    {
      this.tournamentDuration = tournamentDuration;
      this.Restriction = restriction;

      bots = new List<Bot>();
      // Both sorted lists use DuplicateKeyComparer so participants with equal rewards can coexist;
      // a SortedList with the default comparer throws on a second equal key.
      lastSortedPlayer = new SortedList<int, Bot>(new DuplicateKeyComparer());
      // Fallback with an empty history, replaced below if histoMaps contains playerKey; every
      // other key becomes a bot.
      Player = new Bot(playerKey);

      foreach (var kVal in histoMaps)
      {
        if (kVal.Key == playerKey)
        {
          Player = new Bot(playerKey, kVal.Value);
        }
        else
        {
          bots.Add(new Bot(kVal.Key, kVal.Value));
        }        
      }

      sortedBotsByEnd = new SortedList<int, Bot>(new DuplicateKeyComparer());

      for (int i = 0; i < bots.Count; i++)
      {
        var bot = bots[i];
        sortedBotsByEnd.Add(bot.HistoMap.Last.S, bot);
      }

      // Every LastReward is still 0 here, so all participants tie until the first
      // UpdateStateToTime call.
      BuildLastSortedPlayer();
    }

    public IEnumerable<Bot> Bots
    {
      get { return bots; }
    }

    public class Bot
    {
      public Bot(string key, HistoMap value)
      {
        this.Active = true;
        Key = key;
        HistoMap = value;
      }

      public Bot(string key)
      {
        this.Active = true;
        Key = key;
        HistoMap = new HistoMap();
      }

      public string Key { get; private set; }

      public bool Active { get; protected internal set; }

      public HistoMap HistoMap { get; private set; }

      public int LastReward { get; private set; }

      /// <summary>
      /// Reads the history's S at the given time into LastReward and returns true only when it
      /// differs from the cached value, which lets the caller skip rebuilding the ranking.
      /// </summary>
      public bool UpdateStateToTime(double time)
      {
        HistoMap.PressesAt(time);
        int currSum = HistoMap.AtTime(time).S;
        if (currSum == LastReward)
        {
          return false;
        }

        LastReward = currSum;
        return true;
      }
    }

    public void UpdateStateToTime(double time)
    {
      // The flag is collected rather than short-circuited, so every participant is updated even
      // after one reports a change, and the ranking is rebuilt at most once per call.
      bool update = false;

      for (int i = 0; i < bots.Count; i++)
      {
        if (bots[i].UpdateStateToTime(time))
        {
          update = true;
        }
      }

      if (Player.UpdateStateToTime(time))
      {
        update = true;
      }

      if (update)
      {
        BuildLastSortedPlayer();
      }
    }

    /// <summary>
    /// Inactive participants are left out entirely, so they get no place and do not count in
    /// GetRewardSum.
    /// </summary>
    void BuildLastSortedPlayer()
    {
      lastSortedPlayer.Clear();

      if (Player.Active)
      {
        lastSortedPlayer.Add(Player.LastReward, Player);
      }

      for (int i = 0; i < bots.Count; i++)
      {
        var bot = bots[i];
        if (bot.Active)
        {
          lastSortedPlayer.Add(bot.LastReward, bot);
        }
      }
    }

    public class DuplicateKeyComparer : IComparer<int>
    {
      public DuplicateKeyComparer()
      {
      }

      /// <summary>
      /// Never returns 0, so SortedList treats no two keys as equal and accepts duplicates.
      /// Negating the result puts larger rewards first, e.g. Compare(5, 3) gives -1. Key lookups
      /// such as IndexOfKey cannot match with it, which is why the player is located with
      /// IndexOfValue.
      /// </summary>
      public int Compare(int x, int y)
      {
        int result = x.CompareTo(y);
        if (result == 0)
        {
          return 1;
        }

        return -result;
      }
    }

    public List<TournamentPlace> GetTop(int count)
    {
      return GetPlaces(0, count);
    }

    /// <summary>
    /// Returns up to three places around the player: one above and one below, or two above when the
    /// player is last. With 5 ranked and the player at index 4, lo becomes 2 and places 3 to 5 come
    /// back. At index 0, lo is clamped from -1 to 0 and places 1 to 3 come back. Returns null when
    /// the player is inactive.
    /// </summary>
    public List<TournamentPlace> GetPlayerWith2Neighborhood()
    {
      if (!Player.Active) return null;
      int index = lastSortedPlayer.IndexOfValue(Player);
      if (index > -1)
      {
        int lo = index - 1;
        if (index + 1 >= lastSortedPlayer.Count)
        {
          lo--;
        }
        if (lo < 0)
        {
          lo = 0;
        }

        return GetPlaces(lo, 3);
      }

      throw new Exception("player not found");
    }

    /// <summary>
    /// Copies ranking entries from lo up to lo + length - 1 with one-based places. The end is
    /// clamped to the ranking size, so GetTop(10) with 4 participants returns 4 places.
    /// </summary>
    private List<TournamentPlace> GetPlaces(int lo, int length)
    {
      var list = new List<TournamentPlace>();

      int hi = lo + length;
      if (hi > lastSortedPlayer.Count)
      {
        hi = lastSortedPlayer.Count;
      }

      for (int i = lo; i < hi; i++)
      {
        var bot = lastSortedPlayer.Values[i];
        list.Add(new TournamentPlace { Key = bot.Key, Place = i + 1, Reward = bot.LastReward });
      }

      return list;
    }

    public List<TournamentPlace> GetAllPlaces()
    {
      return GetPlaces(0, lastSortedPlayer.Count);
    }  

    public int GetRewardSum()
    {
      int sum = 0;
      // Sums only active participants, since those are the only ones in the ranking.
      for (int i = 0; i < lastSortedPlayer.Count; i++)
      {        
        var reward = lastSortedPlayer.Values[i].LastReward;
        sum += reward;
      }

      return sum;
    }

    public void AddPlayerReward(int reward, double time)
    {
      // The new entry reaches LastReward and the ranking only on the next UpdateStateToTime call.
      // A Restriction of zero turns the bot adjustment off. Otherwise it is the number of leading
      // bots adjusted, each with a margin of 1000.
      Player.HistoMap.Add(time, reward);

      if (Restriction != 0)
      {
        this.UpTopBots(this.Restriction, 1000);
      }
    }

    public void SetActive(string key, bool isActive)
    {
      if (Player.Key == key)
      {
        if (Player.Active != isActive)
        {
          Player.Active = isActive;
          BuildLastSortedPlayer();
        }        
        return;
      }

      for (int i = 0; i < bots.Count; i++)
      {
        if (bots[i].Key == key)
        {
          if (bots[i].Active != isActive)
          {
            bots[i].Active = isActive;
            BuildLastSortedPlayer();  
          }         
          return;
        }
      }
    }

    public bool IsActive(string key)
    {
      if (Player.Key == key)
      {
        return Player.Active;
      }

      for (int i = 0; i < bots.Count; i++)
      {
        if (bots[i].Key == key)
        {
          return bots[i].Active;
        }
      }

      return false;
    }

    /// <summary>
    /// Takes the player's last history entry, just written by AddPlayerReward, as the reference
    /// total and time. The first loop visits the first botsCount active bots in sortedBotsByEnd
    /// order and keeps the largest positive gap between that total and a bot's last S. The second
    /// loop gives those same bots one entry of that gap plus delta. Example: a player at 5000 and
    /// bots at 4800 and 4500 give gaps 200 and 500, so each bot gets an entry of 1500.
    /// </summary>
    void UpTopBots(int botsCount, int delta)
    {
      int end = this.tournamentDuration;

      int topEnd = Player.HistoMap.Last.S; // упростил, с условием, что в одно время ни когда игрок не оказывается в топе

      double currentTime = Player.HistoMap.Last.T;

      int maxBotEnd = 0;

      int counter = 0;

      for (int i = 0; i < sortedBotsByEnd.Count; i++)
      {
        var bot = sortedBotsByEnd.Values[i];
        if (counter >= botsCount) break;
        if (!bot.Active) continue;              
        counter++;
        int botEnd = bot.HistoMap.Last.S;

        int delta2 = topEnd - botEnd;
        if (delta2 > 0)
        {
          maxBotEnd = Math.Max(maxBotEnd, delta2);
        }
      }

      counter = 0;

      for (int i = 0; i < sortedBotsByEnd.Count; i++)
      {
        var bot = sortedBotsByEnd.Values[i];
        if (counter >= botsCount) break;
        if (!bot.Active) continue;
        counter++;
        // Uniform in [currentTime, end), so the new bot entry falls after the player's latest
        // entry and before the tournament ends.
        double toAdd = (random.NextDouble() * (end - currentTime)) + currentTime;

        bot.HistoMap.Add(toAdd, maxBotEnd + delta);
      }
    }
    
    /// <summary>
    /// For each generated time point, Lottery.Random is given the odds list with Item2 as the
    /// selector, and the drawn tuple's Item1 is the reward recorded at that time.
    /// </summary>
    public static HistoMap GenerateHistoMap(int spinsCount, List<Tuple<int, double>> rewardProbabilities, int tournamentDuration, int minSpinDeltaTime)
    {
      // нужен минимальный сдвиг, чтобы когда бот стартовал одновременно со всеми, у игрока было время добиться лучшего результата
      int minDelta = Random2.Next(0, 20);

      // Next(0, 20) yields 0 to 19, so the first spin may start up to 19 units in and the range
      // end is pulled back by up to 19.
      int minTime = Random2.Next(0, 20);

      var times = Lottery.GeneratePoints(spinsCount, minTime, tournamentDuration - minDelta, minSpinDeltaTime);

      HistoMap histoMap = new HistoMap();
      for (int i = 0; i < times.Count; i++)
      {
        var reward = Lottery.Random(rewardProbabilities, tuple => tuple.Item2).Item1;

        if (reward > 0) // пропускаем пустые записи
        {
          histoMap.Add(times[i], reward);
        }
      }

      return histoMap;
    }

    /// <summary>
    /// Static, so one generator is shared by all GenerateHistoMap calls, unlike the per-instance
    /// random.
    /// </summary>
    private static readonly Random Random2 = new Random();
  }

  /// <summary>
  /// One leaderboard row built by GetPlaces; Place is the one-based rank.
  /// </summary>
  public class TournamentPlace
  {
    public TournamentPlace()
    { }

    public string Key { get; set; }    

    public int Reward { get; set; }

    public int Place { get; set; }
  }
}

/*
 * Plans and applies in-round boosters for a set of player cards. At construction, each card's
 * win-with-booster restriction becomes a predefined spawn item, and the items are sorted by the
 * ball number at which the booster produces the win. Daub counts daubs until DaubsPerSpawn is
 * reached, then activates either the next predefined item or a booster drawn from the island's
 * BingoContext. UseActiveBooster applies that booster to every playable card, choosing cells
 * through GetPositionToRandomSetSpot and writing spot types into the shared card cells, and starts
 * a cooldown that gates further daub counting.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts;
using Helpers = Bingo.BingoGenerate.Helpers;

namespace Bingo
{
    /// <summary>
    /// Changes the passed playerCards cells and the passed activeAffects list in place, so callers
    /// see booster results in those shared objects as well as in UseBoosterResult.
    /// </summary>
    public class BingoBoosterGenerate
    {
        private readonly BingoRound bingoRound;
        /// <summary>
        /// Provides Balls, the generated call sequence searched when choosing cells, and Orders,
        /// one OrderFillResult per card index.
        /// </summary>
        private readonly BingoGenerate.BingoGenerateResult bingoGenerateResult;
        private readonly IList<BingoPattern> patterns;
        private readonly IList<BingoGenerate.CardRestriction> cardRestrictions;
        /// <summary>
        /// Indexed by card in parallel with cardRestrictions, bingoGenerateResult.Orders and
        /// playerCards; each of these must have at least playerCards.Count entries, since the
        /// constructor indexes them all by the same card index.
        /// </summary>
        private readonly IList<BingoCardRestrictionWin> inputCardRestrictions;
        private readonly List<BingoRoundLogic.Card> playerCards;
        private readonly List<string> activeAffects;
        /// <summary>
        /// Looked up by a restriction's position in GetDebugInfo to show the ball number for that
        /// position.
        /// </summary>
        private readonly int[] bingoReadyInEachBall;
        /// <summary>
        /// Upper bound passed when searching balls for a cell's number and when listing daubable
        /// spots for a pattern.
        /// </summary>
        private readonly int lastWinBallNumber;

        /// <summary>
        /// Predefined boosters with the spot(s) they will fill, in spawn order
        /// </summary>
        private readonly List<SpawOrderItem> spawOrderItems = new List<SpawOrderItem>();

        /// <summary>
        /// Called-ball count at the first booster use while anti-cooldown is on; -1 until then, and
        /// written only once.
        /// </summary>
        private int antiCooldawnUse = -1;

        /// <summary>
        /// Ball count at which the current cooldown ends, set in UseActiveBooster from the called
        /// count plus the cooldown call count.
        /// </summary>
        private int calledBallNumberCooldawnEnd;
        /// <summary>
        /// Time to wait after a booster use before the next spawn
        /// </summary>
        private float coolDown;
        /// <summary>
        /// Per-hit flags for the active booster: true at index i means hit i should first try a
        /// cell whose number is among the balls.
        /// </summary>
        private List<bool> activeBoosterIsHits;
        /// <summary>
        /// Predefined item behind ActiveBooster; null when the booster came from a random spawn,
        /// and cleared after each use.
        /// </summary>
        private SpawOrderItem activeSpawOrderItems;
        /// <summary>
        /// Ball-index floor for the first search pass of free spot boosters; cells whose number is
        /// found earlier in balls are skipped in that pass.
        /// </summary>
        private int lastCalledBallsCount;
        /// <summary>
        /// Local time of the last booster use; Daub compares localTime minus this value against
        /// coolDown.
        /// </summary>
        private float ActivateTime;
		private readonly List<string> removeList = new List<string>();

        /// <summary>
        /// Stores the inputs and builds the predefined spawn queue at once, so the restriction
        /// lists and generation result must already be filled when the object is created.
        /// </summary>
        public BingoBoosterGenerate(BingoRound bingoRound, 
            BingoGenerate.BingoGenerateResult bingoGenerateResult,
            IList<BingoPattern> patterns,
            IList<BingoGenerate.CardRestriction> cardRestrictions,
            IList<BingoCardRestrictionWin> inputCardRestrictions,
            List<BingoRoundLogic.Card> playerCards,
            List<string> activeAffects,
            int[] bingoReadyInEachBall,
            int lastWinBallNumber,
            int daubsPerSpawn,
            int cooldawnCalls,
            int antiCooldawnCalls)
        {
            this.bingoRound = bingoRound;
            this.bingoGenerateResult = bingoGenerateResult;
            this.patterns = patterns;
            this.cardRestrictions = cardRestrictions;
            this.inputCardRestrictions = inputCardRestrictions;
            this.playerCards = playerCards;
            this.activeAffects = activeAffects;
            this.bingoReadyInEachBall = bingoReadyInEachBall;
            this.lastWinBallNumber = lastWinBallNumber;
            DaubsPerSpawn = daubsPerSpawn;
            CooldawnCalls = cooldawnCalls;
            AntiCooldawnCalls = antiCooldawnCalls;

            DaubsPerSpawn = daubsPerSpawn;
            CooldawnCalls = cooldawnCalls;
            AntiCooldawnCalls = antiCooldawnCalls;
            GeneratePredefinedBooster();
        }

        /// <summary>
        /// Number of counted daubs needed before a booster spawns.
        /// </summary>
        public int DaubsPerSpawn { get; private set; }
        public int CooldawnCalls { get; private set; }
        public int AntiCooldawnCalls { get; private set; }

        /// <summary>
        /// Daubs counted since the last use, held at DaubsPerSpawn once reached until
        /// UseActiveBooster resets it.
        /// </summary>
        public int Daubs { get; private set; }
        /// <summary>
        /// Asks the BingoContext whether any booster may spawn, leaving out boosters whose effect
        /// is already running: double XP while double_xp_effect is active, anti-cooldown while its
        /// effect is active or the rapid cooldown promotion is above zero. Daub builds the same
        /// filter, so both must be changed together.
        /// </summary>
        public bool IsAvailableBoosters
        {
            get
            {
                List<string> filter = new List<string>();
                if(activeAffects.Contains("double_xp_effect"))
                    filter.Add("double_xp_booster");
                if(activeAffects.Contains("anti_cooldown_effect"))
                    filter.Add("anti_cooldown_booster");
                if(GameLogic.Instance.PromotionsController.GetRapidCooldown() > 0 )
                	filter.Add("anti_cooldown_booster");
                // A null reply from the context counts as no boosters available.
                List<string> availableBoosters = bingoRound.Island.BingoContext.GetAvailableBoosters(null, filter);
                return availableBoosters != null && availableBoosters.Count > 0;
            }
        }

        private bool IsAntiCoolDownOn
        {
            // Reads only the active effect; the rapid cooldown promotion is checked separately
            // where cooldowns are computed.
            get { return activeAffects.Contains("anti_cooldown_effect");}
        }

        /// <summary>
        /// Name of the spawned booster waiting to be used; null or empty means none. Set by Daub,
        /// cleared by UseActiveBooster.
        /// </summary>
        public string ActiveBooster { get; private set; }

        /// <summary>
        /// Adds one spawn item per card whose input restriction asks for a win with a known
        /// booster. Free spot kinds take every true cell of FreeSpotsMask as positions and use the
        /// restriction's ready and free-spot bingo numbers; bomb_booster and unknown names add
        /// nothing.
        /// </summary>
        private void GeneratePredefinedBooster()
        {
            for (int cardIndex = 0; cardIndex < playerCards.Count; cardIndex++)
            {
                BingoCardRestrictionWin bingoCardRestriction = inputCardRestrictions[cardIndex];
                BingoGenerate.CardRestriction cardRestriction = cardRestrictions[cardIndex];
                BingoGenerate.OrderFillResult orderFillResult = bingoGenerateResult.Orders[cardIndex];

                string boostername = bingoCardRestriction.win_booster_name;
                bool isWinWithBooster = bingoCardRestriction.is_win_with_booster;

                if (isWinWithBooster)
                {
                    SpawOrderItem spawOrderItem;
                    switch (boostername)
                    {
                        case "free_spot_booster":
                            spawOrderItem = new SpawOrderItem
                            {
                                ReadyNumber = cardRestriction.FreeSpotsReadyNumber,
                                BoosterWinNumber = cardRestriction.BingoWithFreeSpotsNumber,
                                BoosterName = boostername,
                                Positions = new List<SpotRef>()
                            };
                            // Helpers.ForEach passes each mask value with its row and column; only
                            // true cells become positions, in visiting order, and
                            // GetPositionToRandomSetSpot later takes them by hit index.
                            Helpers.ForEach(cardRestriction.FreeSpotsMask, ((v,r,c) =>
                            {
                                if (v)
                                    spawOrderItem.Positions.Add(new SpotRef
                                    {
                                        CardIndex = cardIndex,
                                        ColumnIndex = c,
                                        RowIndex = r
                                    });
                            }));
                            spawOrderItems.Add(spawOrderItem);
							removeList.Add(spawOrderItem.BoosterName);
                            break;
                        // Built like the single free spot item; UseActiveBooster asks for hit
                        // indexes 0 and 1, so the mask is expected to mark at least two cells.
                        case "double_free_spot_booster":
                            spawOrderItem = new SpawOrderItem
                            {
                                ReadyNumber = cardRestriction.FreeSpotsReadyNumber,
                                BoosterWinNumber = cardRestriction.BingoWithFreeSpotsNumber,
                                BoosterName = boostername,
                                Positions = new List<SpotRef>()
                            };
                            Helpers.ForEach(cardRestriction.FreeSpotsMask, ((v, r, c) =>
                            {
                                if (v)
                                    spawOrderItem.Positions.Add(new SpotRef
                                    {
                                        CardIndex = cardIndex,
                                        ColumnIndex = c,
                                        RowIndex = r
                                    });
                            }));
                            spawOrderItems.Add(spawOrderItem);
							removeList.Add(spawOrderItem.BoosterName);
                            break;
                        case "instant_booster":
                            // Lists the spots on this card that calls can still daub, up to the
                            // restriction's free-spot bingo number, with no pattern filter.
                            List<RefTimeSpot> abledToDaub = GetAbledToDaubs(playerCards[cardIndex], null,
                                cardRestriction.BingoWithFreeSpotsNumber);
                            
                            // With no daubable spot, no item is queued for this card.
                            if (abledToDaub.Count == 0)
                                break;

                            // Takes the only entry when there is one, otherwise the
                            // second-to-last; with three entries, index 1 is used. That spot's
                            // ball number serves as both ready and win number, and its cell is the
                            // single stored position.
                            if (abledToDaub.Count == 1)
                            {
                                spawOrderItem = new SpawOrderItem
                                {
                                    ReadyNumber = abledToDaub[abledToDaub.Count - 1].BallNumber,
                                    BoosterWinNumber = abledToDaub[abledToDaub.Count - 1].BallNumber,
                                    BoosterName = boostername,
                                    Positions = new List<SpotRef>
                                    {
                                        new SpotRef
                                        {
                                            CardIndex = cardIndex,
                                            ColumnIndex = abledToDaub[abledToDaub.Count - 1].Position.ColumnIndex,
                                            RowIndex = abledToDaub[abledToDaub.Count - 1].Position.RowIndex
                                        }
                                    }
                                };
                            }
                            else
                            {
                                spawOrderItem = new SpawOrderItem
                                {
                                    ReadyNumber = abledToDaub[abledToDaub.Count - 2].BallNumber,
                                    BoosterWinNumber = abledToDaub[abledToDaub.Count - 2].BallNumber,
                                    BoosterName = boostername,
                                    Positions = new List<SpotRef>
                                    {
                                        new SpotRef
                                        {
                                            CardIndex = cardIndex,
                                            ColumnIndex = abledToDaub[abledToDaub.Count - 2].Position.ColumnIndex,
                                            RowIndex = abledToDaub[abledToDaub.Count - 2].Position.RowIndex
                                        }
                                    }
                                };
                            }
                            spawOrderItems.Add(spawOrderItem);
							removeList.Add(spawOrderItem.BoosterName);

                            break;
                        case "bomb_booster":
                            break;
                    }
                }
                
            }

            // Orders the queue by ascending BoosterWinNumber so the earliest booster-made win
            // spawns first; List.Sort is not stable, so items with equal numbers may come out in
            // any order.
            spawOrderItems.Sort((a, b) => a.BoosterWinNumber.CompareTo(b.BoosterWinNumber));

        }

        /// <summary>
        /// Counts a daub only while some booster is available and more than coolDown has passed
        /// since the last use. Example: with DaubsPerSpawn 3, the third counted daub spawns a
        /// booster, and later calls return early until UseActiveBooster resets Daubs to 0.
        /// </summary>
        public void Daub(int calledBallsCount, int localTime)
        {
            // Once the target is reached the counter stays there; with DaubsPerSpawn of 0 this
            // returns on every call.
            if (Daubs == DaubsPerSpawn)return;
            if (IsAvailableBoosters && localTime - ActivateTime > coolDown)
                Daubs++;
            // Reached only on the daub that hits the target, because an already-reached count
            // returned above.
            if (Daubs == DaubsPerSpawn)
            {
                List<string> filter = new List<string>() ;
                if(activeAffects.Contains("double_xp_effect"))
                    filter.Add("double_xp_booster");
                if(activeAffects.Contains("anti_cooldown_effect"))
                    filter.Add("anti_cooldown_booster");
                if(GameLogic.Instance.PromotionsController.GetRapidCooldown() > 0 )
                	filter.Add("anti_cooldown_booster");
                // Predefined items take priority; GetBoostersSpawn is asked only when the queue is
                // empty, and its hit flags replace any earlier ones.
                if (!GenerateNextPredefinedBooster(calledBallsCount))
                {
                    BoosterSpawnItem ret = bingoRound.Island.BingoContext.GetBoostersSpawn(null, filter);
                    ActiveBooster = ret.BoosterName;
                    activeBoosterIsHits = ret.IsHits;
                }
            }
        }

        /// <summary>
        /// Pops the front of the sorted queue, makes it the active booster and fetches its hit
        /// flags from the context; returns false when the queue is empty.
        /// </summary>
        private bool GenerateNextPredefinedBooster(int calledBallsCount)
        {
            if(spawOrderItems.Count > 0)
            {
                SpawOrderItem spawOrderItem = spawOrderItems[0];

                spawOrderItems.RemoveAt(0);

                ActiveBooster = spawOrderItem.BoosterName;

                activeBoosterIsHits = bingoRound.Island.BingoContext.GetBoosterHits(ActiveBooster);
                activeSpawOrderItems = spawOrderItem;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the cell for one hit of the active booster on one card. A predefined item aimed
        /// at this card fixes the cell to its stored position at hitIndex, so Positions must hold
        /// that index. Otherwise the hit flag orders the two random searches: a true flag tries
        /// cells whose number is among the balls first, any other case tries the rest first, each
        /// falling back to the other. Returns null only when both searches find nothing.
        /// </summary>
        private TalreBex.Helpers.Randoms.RefPosition GetPositionToRandomSetSpot(
            int cardIndex, int hitIndex, bool blockToChooseWinSpots)
        {
            TalreBex.Helpers.Randoms.RefPosition refPosition = null;

            // It's restrictions predefined booster
            if (activeSpawOrderItems != null && cardIndex == activeSpawOrderItems.Positions[0].CardIndex)
            {
                // For instant items only index 0 exists, matching the single hit UseActiveBooster
                // requests for them.
                SpotRef spotRef = activeSpawOrderItems.Positions[hitIndex];
                refPosition = new TalreBex.Helpers.Randoms.RefPosition
                {
                    RowIndex = spotRef.RowIndex,
                    ColumnIndex = spotRef.ColumnIndex
                };
             }

            if (refPosition != null)
                return refPosition;

            // The order no matter, but if spots index - true and restricted - take spots index - false anyway
            if (activeBoosterIsHits != null && activeBoosterIsHits.Count > hitIndex && activeBoosterIsHits[hitIndex])
                refPosition = GetPositionAbleDaubToRandomSetSpot(cardIndex, blockToChooseWinSpots) ?? GetPositionNotAbleDaubToRandomSetSpot(cardIndex);
            else
                refPosition = GetPositionNotAbleDaubToRandomSetSpot(cardIndex) ?? GetPositionAbleDaubToRandomSetSpot(cardIndex, blockToChooseWinSpots);

            return refPosition;
        }

        /// <summary>
        /// Picks a random empty cell whose number is found in balls within the lastWinBallNumber
        /// bound. With blockToChooseWinSpots, cells the card's winning pattern still needs are
        /// excluded. The first pass also rejects numbers found before minBallPosition; if nothing
        /// qualifies, a second pass drops that floor. Returns null when both passes fail.
        /// </summary>
        private TalreBex.Helpers.Randoms.RefPosition GetPositionAbleDaubToRandomSetSpot(int cardIndex, bool blockToChooseWinSpots)
        {
            List<byte> balls = bingoGenerateResult.Balls;
            BingoRoundLogic.Card playerCard = playerCards[cardIndex];
            List<TalreBex.Helpers.Randoms.RefPosition> restrictedPositions = null;
            if(blockToChooseWinSpots)
                restrictedPositions = GetPositionsNotAbleToRandomDaub(cardIndex);

            // Only free spot boosters use lastCalledBallsCount as the floor; every other booster
            // gets 0, so both passes accept the same cells. Example: with a floor of 10, a number
            // found at index 4 is rejected in the first pass but accepted in the second.
            int minBallPosition = ActiveBooster == "free_spot_booster" || ActiveBooster == "double_free_spot_booster"
                ? lastCalledBallsCount
                : 0;

            TalreBex.Helpers.Randoms.RefPosition refPosition = TalreBex.Helpers.Randoms.GetRandom2DOption(
                playerCard.Cells, (o, r, c) =>
                {
                    // Cells with a spot type, a daub or a free mark are never chosen, so a cell
                    // changed by an earlier hit is skipped.
                    if (o.SpotType != null)
                        return false;
                    if (o.IsMarked)
                        return false;
                    if (o.IsFree)
                        return false;
                    // A non-null FindElement result means the cell is one the win still needs
                    // open.
                    if (blockToChooseWinSpots &&
                        TalreBex.Helpers.ListHelper.FindElement(restrictedPositions, el =>
                            el.RowIndex == r && el.ColumnIndex == c) != null)
                        return false;

                    // -1 means the number was not found in the searched range of balls, so the
                    // cell is rejected below.
                    int ballAt = TalreBex.Helpers.ListHelper.GetIndexOfValue(balls, o.Number, 0, lastWinBallNumber);

                    if (ballAt > -1 && ballAt < minBallPosition)
                        return false;

                    if (ballAt == -1)
                        return false;

                    return true;
                });


            if (refPosition == null)
            {
                refPosition = TalreBex.Helpers.Randoms.GetRandom2DOption(
                    playerCard.Cells, (o, r, c) =>
                    {
                        if (o.SpotType != null)
                            return false;
                        if (o.IsMarked)
                            return false;
                        if (o.IsFree)
                            return false;
                        if (blockToChooseWinSpots &&
                            TalreBex.Helpers.ListHelper.FindElement(restrictedPositions, el =>
                                el.RowIndex == r && el.ColumnIndex == c) != null)
                            return false;

                        int ballAt = TalreBex.Helpers.ListHelper.GetIndexOfValue(balls, o.Number, 0, lastWinBallNumber);

                        if (ballAt == -1)
                            return false;

                        return true;
                    });
            }


            return refPosition;
        }

        /// <summary>
        /// Picks a random empty cell whose number is not found in balls within the
        /// lastWinBallNumber bound. Only cells whose search returns -1 are accepted, and the
        /// win-spot block is not applied here. Returns null when every empty cell's number is
        /// found.
        /// </summary>
        private TalreBex.Helpers.Randoms.RefPosition GetPositionNotAbleDaubToRandomSetSpot(int cardIndex)
        {

            List<byte> balls = bingoGenerateResult.Balls;
            BingoRoundLogic.Card playerCard = playerCards[cardIndex];
            int minBallPosition = ActiveBooster == "free_spot_booster" || ActiveBooster == "double_free_spot_booster"
                ? lastCalledBallsCount
                : 0;

            TalreBex.Helpers.Randoms.RefPosition refPosition = TalreBex.Helpers.Randoms.GetRandom2DOption(
                playerCard.Cells, (o, r, c) =>
                {
                    if (o.SpotType != null)
                        return false;
                    if (o.IsMarked)
                        return false;
                    if (o.IsFree)
                        return false;
                    

                    int ballAt = TalreBex.Helpers.ListHelper.GetIndexOfValue(balls, o.Number, 0, lastWinBallNumber);

                    if (ballAt > -1 && ballAt < minBallPosition)
                        return false;

                    if (ballAt > -1)
                        return false;

                    
                    return true;
                });


            if (refPosition == null)
            {
                refPosition = TalreBex.Helpers.Randoms.GetRandom2DOption(
                    playerCard.Cells, (o, r, c) =>
                    {
                        if (o.SpotType != null)
                            return false;
                        if (o.IsMarked)
                            return false;
                        if (o.IsFree)
                            return false;

                        int ballAt = TalreBex.Helpers.ListHelper.GetIndexOfValue(balls, o.Number, 0, lastWinBallNumber);

                        if (ballAt > -1)
                            return false;
                        
                        return true;
                    });
            }


            return refPosition;
        }

        /// <summary>
        ///  Get board position(s) (and winball numbers) to not able to daub if player have pattern to win
        /// </summary>
        /// <param name="cardIndex"></param>
        private List<TalreBex.Helpers.Randoms.RefPosition> GetPositionsNotAbleToRandomDaub(int cardIndex)
        {
            List<TalreBex.Helpers.Randoms.RefPosition> refPositions = new List<TalreBex.Helpers.Randoms.RefPosition>();
            // We need these spot open to be able to win

            BingoGenerate.OrderFillResult orderFillResult = bingoGenerateResult.Orders[cardIndex];
            BingoGenerate.CardRestriction cardRestriction = cardRestrictions[cardIndex];
            BingoRoundLogic.Card card = playerCards[cardIndex];

            // Returns an empty list when the card has no assigned pattern, so nothing is blocked
            // for it.
            if (orderFillResult.PatternIndex > -1)
            {
                refPositions = new List<TalreBex.Helpers.Randoms.RefPosition>();
                
                // Spots are kept blocked from this ball onward; a card with a free spot mask uses
                // BonusWinBallNumber instead. Example: WinBallNumber 30 gives 29, so spots on ball
                // 29 or later stay blocked.
                int minBallNumber = orderFillResult.WinBallNumber-1;

                if (cardRestriction.FreeSpotsMask != null)
                    minBallNumber = orderFillResult.BonusWinBallNumber-1;

                List<RefTimeSpot> abledToDaub = GetAbledToDaubs(card,
                    new[] { patterns[orderFillResult.PatternIndex] }, lastWinBallNumber);

                // A null result from the helper leaves the list empty.
                if (abledToDaub != null)
                {
                    for (int i = 0; i < abledToDaub.Count; i++)
                        if(abledToDaub[i].BallNumber >= minBallNumber)
                            refPositions.Add(abledToDaub[i].Position);
                }
            }
            return refPositions;
        }

        /// <summary>
        /// Builds a 5 by 5 grid marking cells already covered, whether free, marked or carrying any
        /// spot type, and passes it with the card, balls, patterns and ball limit to the shared
        /// helper. The card is assumed to be 5 by 5.
        /// </summary>
        private List<RefTimeSpot> GetAbledToDaubs(BingoRoundLogic.Card card, IList<BingoPattern> localPatterns, int lastBallNumber)
        {

            List<byte> balls = bingoGenerateResult.Balls;
            bool[,] daubs = new bool[5, 5];
            Helpers.ForEachGeneric(card.Cells, (v, r, c) =>
            {
                daubs[r, c] = v.IsFree || v.IsMarked || !string.IsNullOrEmpty(v.SpotType);

            });
            return Bingo.BingoGenerate.Helpers.GetAbledToDaubs(daubs,
                card, balls, localPatterns, lastBallNumber);
        }

        /// <summary>
        /// Applies ActiveBooster and clears it; returns null when none is active. Spot boosters
        /// place one spot per playable card, two for double_free_spot_booster, writing both the
        /// card cell and AddSpotTypes. Effect boosters add their effect to activeAffects once and
        /// list it in AddEffects. Every booster then goes through the same removal and cooldown,
        /// bomb_booster and unknown names included.
        /// </summary>
        public UseBoosterResult UseActiveBooster(int calledBallsCount, int localTime)
        {
            if (string.IsNullOrEmpty(ActiveBooster)) return null;
            UseBoosterResult ret = new UseBoosterResult();
            switch (ActiveBooster)
            {
                // Free spots also set IsFree, so later searches and GetAbledToDaubs treat the cell
                // as covered; passing true keeps needed win spots out of the random searches.
                case "free_spot_booster":
                    ret.AddSpotTypes = new List<SpotTypeResult>();
                    for (int i = 0; i < playerCards.Count; i++)
                    {
                        if (!playerCards[i].IsPlayable) continue;
                        TalreBex.Helpers.Randoms.RefPosition pos = GetPositionToRandomSetSpot(i, 0, true);

                        if (pos != null)
                        {


                            BingoRoundLogic.CardCell cell = playerCards[i].Cells[pos.RowIndex, pos.ColumnIndex];

                            ret.AddSpotTypes.Add(new SpotTypeResult
                            {
                                Ref = new SpotRef
                                {
                                    CardIndex = i,
                                    ColumnIndex = pos.ColumnIndex,
                                    RowIndex = pos.RowIndex
                                },
                                SpotType = new List<string> { "free_spot" }
                            });

                            cell.IsFree = true;
                            cell.SpotType = "free_spot";
                        }
                    }
                    break;
                // Coin and golden bag spots set only SpotType and do not block win spots; the
                // non-empty SpotType still excludes the cell from later picks.
                case "extra_coins_booster":
                    ret.AddSpotTypes = new List<SpotTypeResult>();
                    for(int i=0;i<playerCards.Count;i++)
                    {
                        if (!playerCards[i].IsPlayable) continue;
                        var pos = GetPositionToRandomSetSpot(i, 0, false);
                        if(pos != null)
                        {
                            BingoRoundLogic.CardCell cell = playerCards[i].Cells[pos.RowIndex, pos.ColumnIndex];
							ret.AddSpotTypes.Add(new SpotTypeResult
							{
								Ref = new SpotRef
								{
									CardIndex = i,
									ColumnIndex = pos.ColumnIndex,
									RowIndex = pos.RowIndex
								},
								SpotType = new List<string>{"coins_spot"}
							});

							cell.SpotType = "coins_spot";
                        }
                    }
                    break;
                case "golden_bag_booster":
                    ret.AddSpotTypes = new List<SpotTypeResult>();
                    for(int i=0;i<playerCards.Count;i++)
                    {
                        if (!playerCards[i].IsPlayable) continue;

                        var pos = GetPositionToRandomSetSpot(i, 0, false);
                        if(pos != null)
                        {
                            BingoRoundLogic.CardCell cell = playerCards[i].Cells[pos.RowIndex, pos.ColumnIndex];
							ret.AddSpotTypes.Add(new SpotTypeResult
							{
								Ref = new SpotRef
								{
									CardIndex = i,
									ColumnIndex = pos.ColumnIndex,
									RowIndex = pos.RowIndex
								},
								SpotType = new List<string> { "golden_bag_spot" }
							});

							cell.SpotType = "golden_bag_spot";
                        }
                    }
                    break;
                case "double_free_spot_booster":
                    ret.AddSpotTypes = new List<SpotTypeResult>();
                    for (int i = 0; i < playerCards.Count; i++)
                    {
                        if (!playerCards[i].IsPlayable) continue;
                        // Take 2 indexes as hits index (0,1)
                        for (int j = 0; j < 2; j++)
                        {
                            TalreBex.Helpers.Randoms.RefPosition pos = GetPositionToRandomSetSpot(i, j, true);

                            if (pos != null)
                            {


                                BingoRoundLogic.CardCell cell = playerCards[i].Cells[pos.RowIndex, pos.ColumnIndex];

                                ret.AddSpotTypes.Add(new SpotTypeResult
                                {
                                    Ref = new SpotRef
                                    {
                                        CardIndex = i,
                                        ColumnIndex = pos.ColumnIndex,
                                        RowIndex = pos.RowIndex
                                    },
                                    SpotType = new List<string> { "free_spot" }
                                });

                                cell.IsFree = true;
                                cell.SpotType = "free_spot";
                            }
                        }
                    }
                    break;
                case "double_xp_booster":
                    // Adding only when absent keeps the effect in the list once, even if the
                    // booster is used again.
                    if (!activeAffects.Contains("double_xp_effect"))
                        activeAffects.Add("double_xp_effect");

                    ret.AddEffects = new List<string> {"double_xp_effect"};
                    
                    break;
                case "collection_booster":
                    // The reward comes from the context; no card cell changes.
                    ret.BingoBoosterUseReward = bingoRound.Island.BingoContext.GetCollectionBingoBoosterUseReward(ActiveBooster);
                    break;
                case "instant_booster":
                    ret.AddSpotTypes = new List<SpotTypeResult>();
                    for (int i = 0; i < playerCards.Count; i++)
                    {
                        if (!playerCards[i].IsPlayable) continue;
                        // Instant spots set only SpotType, but they use the win-spot block like
                        // free spots.
                        TalreBex.Helpers.Randoms.RefPosition pos = GetPositionToRandomSetSpot(i, 0, true);

                        if (pos != null)
                        {


                            BingoRoundLogic.CardCell cell = playerCards[i].Cells[pos.RowIndex, pos.ColumnIndex];

                            ret.AddSpotTypes.Add(new SpotTypeResult
                            {
                                Ref = new SpotRef
                                {
                                    CardIndex = i,
                                    ColumnIndex = pos.ColumnIndex,
                                    RowIndex = pos.RowIndex
                                },
                                SpotType = new List<string> { "instant_spot" }
                            });

                            cell.SpotType = "instant_spot";
                        }
                    }
                    break;
                case "anti_cooldown_booster":
                    if (!activeAffects.Contains("anti_cooldown_effect"))
                        activeAffects.Add("anti_cooldown_effect");

                    ret.AddEffects = new List<string> {"anti_cooldown_effect"};
                    break;
                case "bomb_booster":
                    break;
            }
            // Runs for every booster; setting Daubs back to 0 lets Daub count toward the next
            // spawn again.
            bingoRound.Island.BingoContext.RemoveBooster(ActiveBooster);
            Daubs = 0;
            ActiveBooster = null;
            activeSpawOrderItems = null;
            // The effect list already includes an anti_cooldown_booster used just now, since its
            // case above adds it.
            bool isAntiCooldawn = activeAffects.Contains("anti_cooldown_effect") ||
                                  (ret.AddEffects != null && ret.AddEffects.Contains("anti_cooldown_effect"));
            if (isAntiCooldawn && antiCooldawnUse == -1)
                antiCooldawnUse = calledBallsCount;

            ActivateTime = localTime;
			// A positive rapid cooldown promotion overrides both call counts. Example: with a call
			// interval of 2000 and CooldownBallCalls 3, coolDown is 6000, and Daub resumes
			// counting once localTime is more than 6000 past ActivateTime. localTime must use the
			// same unit as CallsIntervalMilliseconds.
			if(GameLogic.Instance.PromotionsController.GetRapidCooldown() > 0 )
			{
				coolDown = bingoRound.CallsIntervalMilliseconds * GameLogic.Instance.PromotionsController.GetRapidCooldown();
				calledBallNumberCooldawnEnd = calledBallsCount + GameLogic.Instance.PromotionsController.GetRapidCooldown();
			}
			else{
				// The time cooldown reads the round's call counts, while the ball-count end uses
				// this object's CooldawnCalls and AntiCooldawnCalls, which need not match.
				coolDown = bingoRound.CallsIntervalMilliseconds * (IsAntiCoolDownOn
					                       ? bingoRound.AntiCooldownBallCalls
					                       : bingoRound.CooldownBallCalls);

				calledBallNumberCooldawnEnd = calledBallsCount + (isAntiCooldawn ? AntiCooldawnCalls : CooldawnCalls);
			}

			return ret;
        }

        /// <summary>
        /// Writes a text report of the spawn settings, each card's input restrictions, generated
        /// restrictions and order result, and the spawn items still queued; items already popped by
        /// Daub are not listed.
        /// </summary>
        public void GetDebugInfo(System.Text.StringBuilder sb)
        {
            sb.Append("AntiCooldownBallCalls: "); sb.AppendLine(AntiCooldawnCalls.ToString());
            sb.Append("CooldownBallCalls: "); sb.AppendLine(CooldawnCalls.ToString());
            sb.Append("DaubsPerBoosterSpawn: "); sb.AppendLine(DaubsPerSpawn.ToString());
            sb.Append("DaubsPerBoosterSpawn: "); sb.AppendLine(DaubsPerSpawn.ToString());

            // Iterates inputCardRestrictions, so cardRestrictions and Orders need an entry for
            // each of its indexes.
            for (int i = 0, len = inputCardRestrictions.Count; i < len; i++)
            {
                BingoCardRestrictionWin bingoCardRestriction = inputCardRestrictions[i];
                BingoGenerate.CardRestriction cardRestriction = cardRestrictions[i];
                BingoGenerate.OrderFillResult orderFillResult = bingoGenerateResult.Orders[i];

                sb.AppendLine(string.Format("- card #{0}", i));
                sb.Append("input restrictions ");
                if (bingoCardRestriction.is_win_with_booster)
                {
                    sb.Append(string.Format("win with booster: {0} at position: {1} ball#: {2}", bingoCardRestriction.win_booster_name, 
                        bingoCardRestriction.position_with_booster, GetCallBallNoByPosition(bingoCardRestriction.position_with_booster)));
                }
                if (bingoCardRestriction.is_win_without_booster)
                {
                    if (bingoCardRestriction.is_win_with_booster)
                        sb.Append(" and ");
                    sb.Append(string.Format("win at position: {0} ball#: {1}", bingoCardRestriction.position, GetCallBallNoByPosition(bingoCardRestriction.position)));
                }
                if (bingoCardRestriction.lose_miss_cells_count > 0)
                {
                    sb.Append(string.Format("lose and miss cells: {0}", bingoCardRestriction.lose_miss_cells_count));
                }
                sb.AppendLine();
                sb.AppendLine("restrictions ");
                // Daub minimums are printed only for cards with a free spot mask.
                if (cardRestriction.FreeSpotsMask != null)
                {
                    sb.AppendFormat("MinDaubsOnNumber: {0} ", cardRestriction.MinDaubsOnNumber);
                    sb.AppendFormat("MinDaubsValue: {0} ", cardRestriction.MinDaubsValue);
                }

                // Ball numbers are printed only when they fall within 1 to lastWinBallNumber.
                if (cardRestriction.BingoWithFreeSpotsNumber > 0 &&
                    cardRestriction.BingoWithFreeSpotsNumber <= lastWinBallNumber)
                    sb.AppendFormat("BingoWithFreeSpotsNumber: {0} ", cardRestriction.BingoWithFreeSpotsNumber);

                if (cardRestriction.BingoWithoutFreeSpotsNumber > 0 &&
                    cardRestriction.BingoWithoutFreeSpotsNumber <= lastWinBallNumber)
                    sb.AppendFormat("BingoWithoutFreeSpotsNumber: {0} ", cardRestriction.BingoWithoutFreeSpotsNumber);

                if (cardRestriction.DaubStep > 0)
                    sb.AppendFormat("DaubStep: {0} ", cardRestriction.DaubStep);

                if (cardRestriction.FreeSpotsReadyNumber > 0)
                    sb.AppendFormat("FreeSpotsReadyNumber: {0} ", cardRestriction.FreeSpotsReadyNumber);

                sb.AppendLine();

                sb.AppendLine("output restrictions ");
                sb.Append(string.Format("BonusWinBallNumber: {0} ", orderFillResult.BonusWinBallNumber));
                sb.Append(string.Format("PatternIndex: {0} ", orderFillResult.PatternIndex));
                sb.Append(string.Format("WinBallNumber: {0} ", orderFillResult.WinBallNumber));

                sb.AppendLine();

            }

            sb.AppendLine("spaw items ");
            for (int i = 0; i < spawOrderItems.Count; i++)
            {
                SpawOrderItem spawOrderItem = spawOrderItems[i];


                sb.Append(string.Format("BoosterName: {0} ", spawOrderItem.BoosterName));
                sb.Append(string.Format("BoosterWinNumber: {0} ", spawOrderItem.BoosterWinNumber));

                sb.AppendLine();

            }
            sb.AppendLine();

        }

        /// <summary>
        /// The position must be a valid index into bingoReadyInEachBall, or the lookup throws.
        /// </summary>
        private int GetCallBallNoByPosition(int position)
        {
            int no = bingoReadyInEachBall[position];
            return no;
        }

        /// <summary>
        /// Each member stays null unless the used booster sets it: spot boosters fill AddSpotTypes,
        /// effect boosters AddEffects, collection_booster the reward.
        /// </summary>
        public class UseBoosterResult
        {
            public List<string> AddEffects;
            public List<SpotTypeResult> AddSpotTypes;
            public BingoBoosterReward BingoBoosterUseReward { get; set; }
        }

        /// <summary>
        /// Addresses one cell by card index and zero-based row and column.
        /// </summary>
        public class SpotRef
        {
            public int CardIndex;
            public int ColumnIndex;
            public int RowIndex;
        }

        /// <summary>
        /// Pairs a cell with the spot types placed on it; UseActiveBooster puts a single type in
        /// the list.
        /// </summary>
        public class SpotTypeResult
        {
            public SpotRef Ref;
            public List<string> SpotType;
        }

        /// <summary>
        /// Booster spawn order info
        /// </summary>
        public class SpawOrderItem
        {
            /// <summary>
            /// Ball number at which the spot becomes ready; for instant items it equals
            /// BoosterWinNumber.
            /// </summary>
            public int ReadyNumber;
            /// <summary>
            /// Sort key of the spawn queue; lower numbers spawn first.
            /// </summary>
            public int BoosterWinNumber;
            public string BoosterName;
            /// <summary>
            /// Cells on one card, taken by hit index when the item is active.
            /// </summary>
            public List<SpotRef> Positions;
        }
    }
}

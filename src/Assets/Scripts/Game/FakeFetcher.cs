/*
 * Stands in for the game's server API: Fetch looks at how the request path ends, picks a reply
 * model built in memory, and hands back an already running task that sleeps for a fixed delay
 * before producing it. Most replies come from fixed values plus the request's version or alias:
 * the game, bingo and slot machine configurations, players for registration and login, avatar and
 * jackpot winner lists, and empty acknowledgements. A few branches read or change state kept on
 * the instance (Facebook tokens seen at registration, promo codes already asked for, payment
 * request ids and statuses), and they do so when Fetch is called, not when the reply is produced,
 * so a call made straight after already sees the change. Unknown paths, and register calls with an
 * unknown input type, give a task that faults with the Fetch_Fail error instead of Fetch throwing.
 * WaitMilliseconds supplies the delay and ChestConfig the treasure chest data used by both
 * configurations.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using TalreBex;
using TalreBex.Errors;
using TalreBex.Fetcher;
using Context.BuyCardOptions;
using Context.CardResult;
using Context.ImproveWinPositionWithBooster;
using Context.CardWinPosition;
using Context.CardPayout;
using Context.BoostersSpawnHit;
using Context.TreasureChestTypeByPosition;
using Context.BonusSpotSpawnAmount;
using Context.BonusSpots;
using TalreBex.Response;
using TeldaRen;
using UnityEngine;
using Assets.Scripts.Game.Bingo.Boosters;
using System.Threading;


namespace Assets.Scripts.Game
{
    /// <summary>
    /// Each instance keeps its own bound tokens, asked-for promo codes, payment id counter and
    /// payment statuses for as long as it lives, and nothing here writes them anywhere else. A new
    /// FakeFetcher therefore starts with no token bound, every promo code available and payment ids
    /// counting again from 1. The configuration, player and list replies keep no state and are
    /// rebuilt on every call.
    /// </summary>
    public class FakeFetcher : IFetcher
    {
        /// <summary>
        /// Facebook tokens registered on this server; they count as bound.
        /// </summary>
        private readonly HashSet<string> registeredFacebookTokens = new HashSet<string>();

        /// <summary>
        /// Promo codes already handed out; each code is available once.
        /// </summary>
        private readonly HashSet<string> claimedPromoCodes = new HashSet<string>();

        /// <summary>
        /// Nothing to set up: the two sets and the payment dictionary come from their field
        /// initializers, and the payment counter starts at 0, so the first init_payment reply
        /// carries id 1.
        /// </summary>
        public FakeFetcher()
        {
        }

        /// <summary>
        /// Returns at once with a task that is already running; the reply arrives when the task
        /// completes. The url picks the branch by its ending alone, the input is cast to the
        /// request model that branch expects, and the reply is cast to TOutput with as, which is
        /// why both type parameters must be classes. When TOutput is not the reply type of the
        /// matched branch the cast gives null, and the task completes with null instead of
        /// faulting.
        /// </summary>
        public Task<TOutput> Fetch<TInput, TOutput>(string url, TInput inputObject, string accessToken = null, string baseUrl = null, string method = null, Func<string, string, Type, ResponseResult> parseResponse = null)
            where TInput : class
            where TOutput : class
        {
            // Every request is logged under the fetch tag before any branch runs, matched or not;
            // the input object is written through its string form.
            LLogger.Current.DebugTagFormat("fetch", "FakeFetchRequest url={0} token={1} input={2}", url, accessToken, inputObject);
            // Set by exactly one branch below and only run later inside the task, so its delay,
            // and any exception it throws, happen there and not in this call.
            Func<TOutput> fun;

            // Paths are matched by suffix, so any host or prefix in front of them works, but
            // nothing may follow them: a url ending in a query string such as ?v=2 matches no
            // branch and falls through to the Fetch_Fail case. A null url throws here, from Fetch
            // itself.
            if (url.EndsWith("/common_api/game_status"))
            {
                // Built now, in Fetch, so each call gets a new object; only ApiUrl is filled in,
                // and every other member of GameConfigData is left as its type sets it.
                var res = new GetGameStatusResponseModel
                {
                    GameConfig = new GameConfigData
                    {
                        ApiUrl = "http://api.example/api"
                    }
                } as TOutput;
                // Even a zero delay goes through Thread.Sleep, which at zero only gives up the
                // rest of the thread's time slice before res is returned.
                fun = WaitMilliseconds<TOutput>(0, () => { return res; });
            }
            else if (url.EndsWith("/common_api/configuration"))
            {
                // A request of another type, or none, leaves req null; since req is read only
                // inside the lambda, the task faults with a NullReferenceException rather than
                // Fetch throwing.
                GetConfigurationRequestModel req = inputObject as GetConfigurationRequestModel;
                // The whole configuration is built inside the task, so each call gets its own
                // lists and nested objects, and a caller that changes them does not change the
                // next reply.
                fun = WaitMilliseconds<TOutput>(0, () =>
                {
                    // Every Version in this reply, the configuration's and each open island's, is
                    // the request's plus one, so the reply always reports a newer version than the
                    // one sent: a request with Version 7 gets 8 in all of them.
                    return new GetConfigurationResponseModel
                    {
                        GameConfiguration = new GameConfigurationData
                        {
                            Version = req.Version + 1,
                            LevelsConfigurations = new List<LevelConfigItem>
                            {
                                new LevelConfigItem
                                {
                                    // Five levels whose Experience values double from level 2 on,
                                    // 0, 100, 200, 400, 800, each rewarding a flat 10 coins; the
                                    // players returned by registration and login all start at
                                    // level 1 with 0 or 1 experience.
                                    Level = 1,
                                    Experience = 0,
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new LevelConfigItem
                                {
                                    Level = 2,
                                    Experience = 100,
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new LevelConfigItem
                                {
                                    Level = 3,
                                    Experience = 200,
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new LevelConfigItem
                                {
                                    Level = 4,
                                    Experience = 400,
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new LevelConfigItem
                                {
                                    Level = 5,
                                    Experience = 800,
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                }
                            },
                            Popups = new List<PopupConfiguration>
                            {
                                new PopupConfiguration
                                {
                                    // Offered at login, once a day, to players of level 1 and up
                                    // who have not paid yet; its offer runs out an hour after it
                                    // opens.
                                    Id = "101",
                                    Type = "starter_pack",
                                    Name = "Starter pack",
                                    Priority = 1,
                                    TriggerIds = new List<int> { 1 },
                                    PresentToUser = "onceOfDay",
                                    Conditions = new ConditionsConfiguration
                                    {
                                        MinLevel = 1,
                                        Time = 3600
                                    },
                                    HasTimer = true,
                                    Resources = new List<ResourceItemData>(),
                                    OfferList = new List<OfferItemConfiguration>
                                    {
                                        new OfferItemConfiguration
                                        {
                                            // OfferId 101 shares its number with the popup Id and
                                            // the BundleId, and the Buy action below passes the
                                            // same string "101"; the offer pays 1000 coins and 100
                                            // bingo credits, its price text falling from 4.99 to
                                            // 1.99.
                                            OfferId = 101,
                                            Title = "Starter pack",
                                            OldPriceText = "4.99",
                                            PriceText = "1.99",
                                            BundleId = "101",
                                            Reward = new RewardItem
                                            {
                                                Coins = 1000,
                                                BingoCredits = 100
                                            }
                                        }
                                    },
                                    Actions = new List<ActionItem>
                                    {
                                        new ActionItem
                                        {
                                            // The only action of this popup; its parameter is the
                                            // same string as the offer's BundleId and the popup
                                            // Id.
                                            ButtonText = "Buy",
                                            ActionName = "buy",
                                            ActionParameter = "101"
                                        }
                                    }
                                },
                                new PopupConfiguration
                                {
                                    // Sends a player of level 2 and up who is short of bingo
                                    // credits to the shop, once a session.
                                    Id = "102",
                                    Type = "general",
                                    Name = "Out of credits",
                                    Priority = 2,
                                    TriggerIds = new List<int> { 2 },
                                    PresentToUser = "onceSession",
                                    Conditions = new ConditionsConfiguration
                                    {
                                        MinLevel = 2
                                    },
                                    Resources = new List<ResourceItemData>(),
                                    Actions = new List<ActionItem>
                                    {
                                        new ActionItem
                                        {
                                            // Unlike the starter pack, this popup carries no
                                            // OfferList and no timer, only one action whose
                                            // parameter is the plain string bingoCredits; its
                                            // trigger id 2 is the bingoCreditsBelowX trigger
                                            // listed in Triggers.
                                            ButtonText = "Shop",
                                            ActionName = "openShop",
                                            ActionParameter = "bingoCredits"
                                        }
                                    }
                                },
                                new PopupConfiguration {
                                    Type = "shop_coins",
                                    OfferList = new List<OfferItemConfiguration>
                                    {
                                        new OfferItemConfiguration
                                        {
                                            // The three coin packs differ only in BundleId, "1" to
                                            // "3", and in Reward, 5, 50 and 500 coins, each ten
                                            // times the last; every price and label text is "1",
                                            // and the popup itself has no Id, Priority or
                                            // TriggerIds, so only its Type sets it apart.
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "1",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                Coins = 5
                                            }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "2",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                Coins = 50
                                            }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "3",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                Coins = 500
                                            }
                                        },
                                    }
                                },
                                new PopupConfiguration {
                                    Type = "shop_bingo_credits",
                                    OfferList = new List<OfferItemConfiguration>
                                    {
                                        new OfferItemConfiguration
                                        {
                                            // Bundles "21" to "23" pay 5, 50 and 500 bingo credits
                                            // as Reward; the first two also set Coins and
                                            // BingoCredits to 100 on the offer itself, while the
                                            // third sets both to 0.
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "21",
                                            Coins = 100,
                                            BingoCredits = 100,
                                            Reward = new RewardItem
                                            {
                                                BingoCredits = 5
                                            }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "22",
                                            Coins = 100,
                                            BingoCredits = 100,
                                            Reward = new RewardItem
                                            {
                                                BingoCredits = 50
                                            }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "23",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                BingoCredits = 500
                                            }
                                        }
                                    }
                                },
                                new PopupConfiguration {
                                    Type = "shop_boosters",
                                    OfferList = new List<OfferItemConfiguration>
                                    {
                                        new OfferItemConfiguration
                                        {
                                            // Bundles "31" to "33" each give a single booster,
                                            // under the string key "1", "2" or "3" of
                                            // Reward.Boosters.
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "31",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                Boosters = new Dictionary<string, int>(){
                                                    {"1", 1},
                                                }
                                            }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "32",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                Boosters = new Dictionary<string, int>(){
                                                    {"2", 1},
                                                }
                                            }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            Title = "1",
                                            IsBestValue = false,
                                            IsMostPopular = false,
                                            OldPriceText = "1",
                                            OldValueText = "1",
                                            PriceText = "1",
                                            PriceValue = "1",
                                            ExtraPercentageText = "1",
                                            DiscountPercentageText = "1",
                                            BundleId = "33",
                                            Coins = 0,
                                            BingoCredits = 0,
                                            Reward = new RewardItem
                                            {
                                                Boosters = new Dictionary<string, int>(){
                                                    {"3", 1},
                                                }
                                            }
                                        },
                                    }
                                },
                                new PopupConfiguration {
                                    // The pawn shop (JoeInLobby, PawnShopPopup): three spare
                                    // items of one quality, with 10 coins, buy one of the next
                                    // quality. One reroll is free, then they cost 10, 20, 40.
                                    Id = "pawn_shop",
                                    Type = "pawn_shop",
                                    OfferList = new List<OfferItemConfiguration>
                                    {
                                        new OfferItemConfiguration
                                        {
                                            // Offer 1 is the common-to-rare trade and offer 2 the
                                            // rare-to-unique one: the filled
                                            // Price...QualityCollection field names the quality
                                            // paid, the Reward field the quality received, and the
                                            // two are told apart by OfferId and Title.
                                            OfferId = 1,
                                            Title = "1",
                                            IsCollectionExchangeOffer = true,
                                            PriceCommonQualityCollection = 3,
                                            Coins = 10,
                                            Reward = new RewardItem
                                            {
                                                RewardRareQualityCollection = 1
                                            },
                                            FreeRerollsCount = 1,
                                            RerollPurchaseCoinsPrice = new List<int> { 10, 20, 40 }
                                        },
                                        new OfferItemConfiguration
                                        {
                                            OfferId = 2,
                                            Title = "2",
                                            IsCollectionExchangeOffer = true,
                                            PriceRareQualityCollection = 3,
                                            Coins = 10,
                                            Reward = new RewardItem
                                            {
                                                RewardUniqueQualityCollection = 1
                                            },
                                            FreeRerollsCount = 1,
                                            RerollPurchaseCoinsPrice = new List<int> { 10, 20, 40 }
                                        }
                                    }
                                }
                            },
                            BingoLobby = new List<BingoLobbyConfigItem>
                            {
                                new BingoLobbyConfigItem
                                {
                                    // The starting island: RequiredLevels 0 lets it open before
                                    // the first level; every island with a level gate here has
                                    // Rating 1.
                                    Alias = "dev_first",
                                    Name = "dev_first",
                                    Rating = 1,
                                    RequiredLevels = 0,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_first's single resource; each island below lists
                                            // an identical entry, with the same name, hash,
                                            // content type and path.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_second",
                                    Name = "dev_second",
                                    Rating = 1,
                                    RequiredLevels = 2,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_second needs level 2, whose Experience value in
                                            // LevelsConfigurations is 100.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_third",
                                    Name = "dev_third",
                                    Rating = 1,
                                    RequiredLevels = 3,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_third needs level 3, Experience 200 in the level
                                            // table.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_4",
                                    Name = "dev_4",
                                    Rating = 1,
                                    RequiredLevels = 5,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_4 needs level 5, the last entry of
                                            // LevelsConfigurations at Experience 800; achievement
                                            // 1 names this island as its condition.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_5",
                                    Name = "dev_5",
                                    Rating = 1,
                                    RequiredLevels = 6,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_5 needs level 6 and the next two islands need 8
                                            // and 10, while LevelsConfigurations lists levels 1 to
                                            // 5.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_6",
                                    Name = "dev_6",
                                    Rating = 1,
                                    RequiredLevels = 8,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_6, gated at level 8, with the shared resource
                                            // entry.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_7",
                                    Name = "dev_7",
                                    Rating = 1,
                                    RequiredLevels = 10,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_7, the last island with a level gate, at level
                                            // 10.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_8",
                                    Name = "dev_8",
                                    IsComingSoon = true,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_8 sets IsComingSoon and leaves Rating,
                                            // RequiredLevels and Version unset, so they keep
                                            // whatever BingoLobbyConfigItem gives them; it still
                                            // lists the shared resource.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                },
                                new BingoLobbyConfigItem
                                {
                                    Alias = "dev_9",
                                    Name = "dev_9",
                                    IsComingSoon = true,
                                    Resources = new List<ResourceItemData>
                                    {
                                        new ResourceItemData
                                        {
                                            // dev_9 is set up exactly like dev_8.
                                            Hash = "2BEF69813E8A0C0CE82630ED649392D6",
                                            Name = "ui_lobby",
                                            ContentType = "image/png",
                                            RemotePath = "https://cdn.example/staging/Island.png"
                                        }
                                    }
                                }
                            },
                            SlotmachineLobby = new List<Slotmachine.Loby.Models.LobbyConfigItem>
                            {
                                new Slotmachine.Loby.Models.LobbyConfigItem
                                {
                                    // One machine, open from level 0, for bets from 2 to 20, with
                                    // a jackpot fed by a tenth of each bet. Its settings come from
                                    // /slots_api/configuration; it has no resources to download.
                                    Alias = "dev_classic",
                                    Name = "dev_classic",
                                    Rating = 1,
                                    RequiredLevels = 0,
                                    Version = req.Version + 1,
                                    Resources = new List<ResourceItemData>(),
                                    MinBet = 2,
                                    MaxBet = 20,
                                    IsJackpot = true,
                                    Jackpot = new Slotmachine.Jackpots.JackpotData
                                    {
                                        // An hour-long round: no jackpot in its first minute.
                                        FreezeTime = 60,
                                        WinTime = 3540,
                                        StartAmount = 5000,
                                        MinWinAmount = 10000,
                                        MaxWinAmount = 20000,
                                        AllocationFromBet = 0.1
                                    }
                                }
                            },
                            Bets = new List<Slotmachine.Loby.Models.BetConfigItem>
                            {
                                // The default bet is the highest one whose BankrollBegin the
                                // balance reaches, within the machine's limits.
                                new Slotmachine.Loby.Models.BetConfigItem { Value = 1, BankrollBegin = 0 },
                                new Slotmachine.Loby.Models.BetConfigItem { Value = 2, BankrollBegin = 20 },
                                new Slotmachine.Loby.Models.BetConfigItem { Value = 5, BankrollBegin = 40 },
                                new Slotmachine.Loby.Models.BetConfigItem { Value = 10, BankrollBegin = 100 },
                                new Slotmachine.Loby.Models.BetConfigItem { Value = 20, BankrollBegin = 200 },
                                new Slotmachine.Loby.Models.BetConfigItem { Value = 50, BankrollBegin = 500 }
                            },
                            // A new player's first spin is scripted (the machine's RiggedSession).
                            RiggedSettings = new Slotmachine.Loby.Models.RiggedSettings
                            {
                                RiggedCount = 1,
                                RiggedLevel = 5
                            },
                            Bonuses = new List<BonusConfigItem>
                            {
                                new BonusConfigItem
                                {
                                    // Eleven bonuses, each paying the same 10 coins: hourly,
                                    // welcome, rateUs, facebook and seven daily steps, so the
                                    // seven daily entries add up to 70 coins.
                                    Name = "hourly",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "welcome",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "rateUs",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "facebook",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily1",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily2",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily3",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily4",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily5",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily6",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                },
                                new BonusConfigItem
                                {
                                    Name = "daily7",
                                    Reward = new RewardItem
                                    {
                                        Coins = 10
                                    }
                                }
                            },
                            AchievementData = new List<AchievementConfigType>
                            {
                                new AchievementConfigType
                                {
                                    // One step: opening the island dev_4, which needs level 5.
                                    Id = "1",
                                    MetaType = "exploration",
                                    SubType = "unlockBingoIslandByAlias",
                                    ConditionAlias = "dev_4",
                                    IsActive = true,
                                    Position = 1,
                                    XValues = new List<int> { 1 },
                                    Title = new List<string> { "Explorer" },
                                    Description = new List<string> { "Unlock dev_4" },
                                    Reward = new List<RewardItem>
                                    {
                                        new RewardItem
                                        {
                                            // A single-step achievement: XValues, Title,
                                            // Description and Reward each hold one entry, and the
                                            // reward is 100 coins.
                                            Coins = 100
                                        }
                                    }
                                },
                                new AchievementConfigType
                                {
                                    // Three steps, each counted from zero: 50, then 250, then 1000
                                    // daubs.
                                    Id = "2",
                                    MetaType = "bingoRound",
                                    SubType = "daubXSpots",
                                    IsTripple = true,
                                    IsActive = true,
                                    Position = 2,
                                    XValues = new List<int> { 50, 250, 1000 },
                                    Title = new List<string> { "Dauber I", "Dauber II", "Dauber III" },
                                    Description = new List<string> { "Daub 50 spots", "Daub 250 spots", "Daub 1000 spots" },
                                    Reward = new List<RewardItem>
                                    {
                                        new RewardItem
                                        {
                                            // The rewards line up with XValues, Title and
                                            // Description by index, all four lists holding three
                                            // entries: 50 daubs pay 50 coins, 250 pay 100 coins,
                                            // 1000 pay 20 bingo credits.
                                            Coins = 50
                                        },
                                        new RewardItem
                                        {
                                            Coins = 100
                                        },
                                        new RewardItem
                                        {
                                            BingoCredits = 20
                                        }
                                    }
                                },
                                new AchievementConfigType
                                {
                                    Id = "3",
                                    MetaType = "slots",
                                    SubType = "spinXSpinsInAllSlots",
                                    IsTripple = true,
                                    IsActive = true,
                                    Position = 3,
                                    XValues = new List<int> { 100, 1000, 10000 },
                                    Title = new List<string> { "Spinner I", "Spinner II", "Spinner III" },
                                    Description = new List<string> { "Spin 100 times", "Spin 1000 times", "Spin 10000 times" },
                                    Reward = new List<RewardItem>
                                    {
                                        new RewardItem
                                        {
                                            // The same layout as the daub achievement, counted in
                                            // spins: 100, 1000 and 10000 spins pay 50, 200 and
                                            // 1000 coins, 1250 coins over the three steps.
                                            Coins = 50
                                        },
                                        new RewardItem
                                        {
                                            Coins = 200
                                        },
                                        new RewardItem
                                        {
                                            Coins = 1000
                                        }
                                    }
                                }
                            },
                            Triggers = new List<TriggerItem>
                            {
                                new TriggerItem
                                {
                                    // Popups list these ids in their TriggerIds.
                                    TriggerName = "login",
                                    TriggerId = 1,
                                    MaxPopupsCount = 1
                                },
                                new TriggerItem
                                {
                                    // Fires while the bingo credits are below 10.
                                    TriggerName = "bingoCreditsBelowX",
                                    TriggerId = 2,
                                    TriggerParameter = 10,
                                    MaxPopupsCount = 1
                                }
                            },
                            AdvertisingData = new List<AdvertisingItemData>
                            {
                                new AdvertisingItemData
                                {
                                    // Times are seconds: at most 3 hourly bonus videos a day, 5
                                    // minutes apart.
                                    Trigger = (int)AdvertisementTrigger.HourlyBonus,
                                    MinimumLevel = 1,
                                    DaysSinceInstall = 0,
                                    TimeBetweenAds = 300,
                                    AdsDayCount = 3
                                },
                                new AdvertisingItemData
                                {
                                    Trigger = (int)AdvertisementTrigger.CoinShop,
                                    MinimumLevel = 1,
                                    DaysSinceInstall = 0,
                                    TimeBetweenAds = 600,
                                    AdsDayCount = 2
                                },
                                new AdvertisingItemData
                                {
                                    // Interstitials at login from level 3, a day after install.
                                    Trigger = (int)AdvertisementTrigger.Login,
                                    MinimumLevel = 3,
                                    DaysSinceInstall = 1,
                                    TimeBetweenAds = 3600,
                                    AdsDayCount = 1
                                }
                            },
                            // Spot and chest rewards name a booster quality; the golden bag
                            // lottery draws a booster of that quality.
                            BoostersConfig = new List<Context.Boosters.BoostersConfigData>
                            {
                                new Context.Boosters.BoostersConfigData { booster_name = BoostersKeys.Keys[0], booster_quality = "common_quality_booster" },
                                new Context.Boosters.BoostersConfigData { booster_name = BoostersKeys.Keys[2], booster_quality = "common_quality_booster" },
                                new Context.Boosters.BoostersConfigData { booster_name = BoostersKeys.Keys[4], booster_quality = "uncommon_quality_booster" },
                                new Context.Boosters.BoostersConfigData { booster_name = BoostersKeys.Keys[3], booster_quality = "rare_quality_booster" }
                            },
                            BoostersByGoldenBagLottery = new List<Context.BoostersByGoldenBag.BoostersByGoldenBagLotteryData>
                            {
                                new Context.BoostersByGoldenBag.BoostersByGoldenBagLotteryData { booster_name = BoostersKeys.Keys[0], chance_to_earn = 0.4 },
                                new Context.BoostersByGoldenBag.BoostersByGoldenBagLotteryData { booster_name = BoostersKeys.Keys[2], chance_to_earn = 0.3 },
                                new Context.BoostersByGoldenBag.BoostersByGoldenBagLotteryData { booster_name = BoostersKeys.Keys[4], chance_to_earn = 0.2 },
                                new Context.BoostersByGoldenBag.BoostersByGoldenBagLotteryData { booster_name = BoostersKeys.Keys[3], chance_to_earn = 0.1 }
                            },
                            // The hourly bonus and level-up chests are drawn from this config.
                            ChestConfig = ChestConfig(),
                            // Each level of LevelsConfigurations brings a better chest.
                            RewardByLevel = new List<Context.RewardByLevel.RewardByLevelData>
                            {
                                new Context.RewardByLevel.RewardByLevelData { level = 1, reward = new List<Context.RewardByLevel.RewardByLevelItem> { new Context.RewardByLevel.RewardByLevelItem { treasure_chest_type = "wooden" } } },
                                new Context.RewardByLevel.RewardByLevelData { level = 2, reward = new List<Context.RewardByLevel.RewardByLevelItem> { new Context.RewardByLevel.RewardByLevelItem { treasure_chest_type = "bronze" } } },
                                new Context.RewardByLevel.RewardByLevelData { level = 3, reward = new List<Context.RewardByLevel.RewardByLevelItem> { new Context.RewardByLevel.RewardByLevelItem { treasure_chest_type = "silver" } } },
                                new Context.RewardByLevel.RewardByLevelData { level = 4, reward = new List<Context.RewardByLevel.RewardByLevelItem> { new Context.RewardByLevel.RewardByLevelItem { treasure_chest_type = "gold" } } },
                                new Context.RewardByLevel.RewardByLevelData { level = 5, reward = new List<Context.RewardByLevel.RewardByLevelItem> { new Context.RewardByLevel.RewardByLevelItem { treasure_chest_type = "rainbow" } } }
                            },
                            // Promo codes of push and deep links; get_freebie_data hands each
                            // one out once.
                            FreebiesData = new List<FreebieConfigType>
                            {
                                new FreebieConfigType
                                {
                                    // Each code here has MaxUsages 1, but get_freebie_data does
                                    // not read this list; it only remembers codes already asked
                                    // for, so any string, listed or not, is reported available on
                                    // its first request.
                                    PromoCode = "welcome_coins",
                                    GiftName = "Welcome coins",
                                    GiftType = "coins",
                                    IsActive = true,
                                    MaxUsages = 1,
                                    Reward = new RewardItem
                                    {
                                        Coins = 100
                                    }
                                },
                                new FreebieConfigType
                                {
                                    PromoCode = "welcome_credits",
                                    GiftName = "Welcome credits",
                                    GiftType = "bingoCredits",
                                    IsActive = true,
                                    MaxUsages = 1,
                                    Reward = new RewardItem
                                    {
                                        BingoCredits = 10
                                    }
                                }
                            }
                        }
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/bingo_api/configuration"))
            {
                // As in the common configuration, a request of another type leaves req null, and
                // the task faults when the lambda reads it.
                GetBingoConfigurationRequestModel req = inputObject as GetBingoConfigurationRequestModel;
                // Built inside the task, so every call gets fresh objects, including a
                // ChestConfig() instance of its own, separate from the one in the game
                // configuration.
                fun = WaitMilliseconds<TOutput>(0, () =>
                {
                    // Version is one above the request's, the alias is echoed back, and Name is
                    // formed from it: alias city gives Name "Alias city".
                    return new GetBingoConfigurationResponseModel
                    {
                        Bingo = new BingoConfigurationData
                        {
                            Version = req.Version + 1,
                            Alias = req.BingoAlias,
                            Name = "Alias " + req.BingoAlias,
                            Resources = new List<ResourceItemData>
                            {
                                new ResourceItemData
                                {
                                    // The same resources are returned for every room alias
                                    // requested.
                                    Hash = "37337737E06F8C2EF3C7B2CC0D42EAC2",
                                    Name = "ui_background",
                                    ContentType = "image/png",
                                    RemotePath = "https://cdn.example/staging/cartoon_city.jpg"
                                },
                                new ResourceItemData
                                {
                                    // The pawn shop and the collection popups show an item by
                                    // its collection's "_big" image.
                                    Hash = "5C1A7E0F3B9D2846A1E6C4F08D7B3A92",
                                    Name = "collection_compass_big",
                                    ContentType = "image/png",
                                    RemotePath = "https://cdn.example/staging/collection_compass_big.png"
                                },
                                new ResourceItemData
                                {
                                    Hash = "9E4B2D71C08F5A36E2D9B1740A6C8F15",
                                    Name = "collection_map_big",
                                    ContentType = "image/png",
                                    RemotePath = "https://cdn.example/staging/collection_map_big.png"
                                }
                            },
                            BuyCardOptions = new List<BuyCardOptionData>
                            {
                                new BuyCardOptionData
                                {
                                    // Card prices grow more slowly than card counts: 1 card costs
                                    // 5 credits, 2 cost 8 (4 each), 3 cost 12 (4 each) and 4 cost
                                    // 15 (3.75 each).
                                    cards_count = 1,
                                    price = new PriceData
                                    {
                                        bingo_credits = 5
                                    }
                                },
                                new BuyCardOptionData
                                {
                                    cards_count = 2,
                                    price = new PriceData
                                    {
                                        bingo_credits = 8
                                    }
                                },
                                new BuyCardOptionData
                                {
                                    cards_count = 3,
                                    price = new PriceData
                                    {
                                        bingo_credits = 12
                                    }
                                },
                                new BuyCardOptionData
                                {
                                    cards_count = 4,
                                    price = new PriceData
                                    {
                                        bingo_credits = 15
                                    }
                                }
                            },
                            RoundStartsIntervalSeconds = 15,
                            PlayersRange = new double[] {10, 50},
                            CardMultiplierRange = new double[] {1.5, 2.5},
                            BingoWinRatio = 0.34,
                            CallsIntervalMilliseconds = 1000,
                            BingoLastWinBall = 45,
                            CardResultLottery = new List<CardResultLotteryData>
                            {
                                new CardResultLotteryData
                                {
                                    // Twelve result kinds are listed; only win has a weight, 0.1,
                                    // and the other eleven are at 0, so the weights total 0.1.
                                    kind = "lose_far",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "lose_close",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "lose_almost",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "win",
                                    probability = 0.1
                                },
                                new CardResultLotteryData
                                {
                                    kind = "win_win_free_spot_booster",
                                    probability = 0
                                },

                                new CardResultLotteryData
                                {
                                    kind = "win_win_double_free_spot_booster",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "win_win_instant_booster",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "win_win_bomb_booster",
                                    probability = 0
                                },

                                new CardResultLotteryData
                                {
                                    kind = "lose_win_free_spot_booster",
                                    probability = 0
                                },

                                new CardResultLotteryData
                                {
                                    kind = "lose_win_double_free_spot_booster",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "lose_win_instant_booster",
                                    probability = 0
                                },
                                new CardResultLotteryData
                                {
                                    kind = "lose_win_bomb_booster",
                                    probability = 0
                                }
                            },
                            CardWinPositionLottery = new List<CardWinPositionLotteryData>
                            {
                                new CardWinPositionLotteryData
                                {
                                    // Ten win positions at 0.1 each; these weights total exactly
                                    // 1, and every position from 1 to 10 carries the same weight.
                                    position = 1,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 2,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 3,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 4,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 5,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 6,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 7,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 8,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 9,
                                    probability = 0.1
                                },
                                new CardWinPositionLotteryData
                                {
                                    position = 10,
                                    probability = 0.1
                                }
                            },
                            ImproveWinPositionWthBoosterLottery = new List<ImproveWinPositionWthBoosterLotteryData>
                            {
                                new ImproveWinPositionWthBoosterLotteryData
                                {
                                    // All three improvement kinds carry the same four booster
                                    // weights of 0.1, so the kind drawn does not change the
                                    // boosters' weights.
                                    kind = "lot_improve", boosters=new Dictionary<string, double>(){
                                        {"free_spot_booster", 0.1},
                                        {"double_free_spot_booster", 0.1},
                                        {"bomb_booster", 0.1},
                                        {"instant_booster", 0.1}
                                    }
                                },
                                new ImproveWinPositionWthBoosterLotteryData
                                {
                                    kind = "little_improve", boosters=new Dictionary<string, double>(){
                                         {"free_spot_booster", 0.1},
                                        {"double_free_spot_booster", 0.1},
                                        {"bomb_booster", 0.1},
                                        {"instant_booster", 0.1}
                                    }
                                },
                                new ImproveWinPositionWthBoosterLotteryData
                                {
                                    kind = "no_improve", boosters=new Dictionary<string, double>(){
                                        {"free_spot_booster", 0.1},
                                        {"double_free_spot_booster", 0.1},
                                        {"bomb_booster", 0.1},
                                        {"instant_booster", 0.1}
                                    }
                                }
                            },
                            ChestTypeLottery = new List<ChestTypeLotteryData>
                            {
                                new ChestTypeLotteryData
                                {
                                    // Every position from 1 to 10 gives the same 0.1 weight to
                                    // each of the five chest types, so the weights for chest type
                                    // do not vary with position; the type names are the chest_type
                                    // values of ChestConfig() and the chests of RewardByLevel.
                                    position = 1,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 2,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 3,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 4,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 5,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 6,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 7,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 8,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 9,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                },
                                new ChestTypeLotteryData
                                {
                                    position = 10,
                                    type = new Dictionary<string, double>()
                                    {
                                        { "wooden", 0.1},
                                        { "bronze", 0.1},
                                        { "silver", 0.1},
                                        { "gold", 0.1},
                                        { "rainbow", 0.1}
                                    }
                                }
                            },
                            ChestPayoutConfig = new List<ChestPayoutConfigData>
                            {
                                new ChestPayoutConfigData
                                {
                                    // Chest counts fall with position: 4, 3, 2, 1 and 1 for
                                    // positions 1 to 5, then 1 for each of positions 6 to 10, so
                                    // every place the win lottery draws pays a chest.
                                    position = 1,
                                    reward = new ChestPayoutRewardData
                                    {
                                        treasure_chests = 4
                                    }
                                },
                                new ChestPayoutConfigData
                                {
                                    position = 2,
                                    reward = new ChestPayoutRewardData
                                    {
                                        treasure_chests = 3
                                    }
                                },
                                new ChestPayoutConfigData
                                {
                                    position = 3,
                                    reward = new ChestPayoutRewardData
                                    {
                                        treasure_chests = 2
                                    }
                                },
                                new ChestPayoutConfigData
                                {
                                    position = 4,
                                    reward = new ChestPayoutRewardData
                                    {
                                        treasure_chests = 1
                                    }
                                },
                                new ChestPayoutConfigData
                                {
                                    position = 5,
                                    reward = new ChestPayoutRewardData
                                    {
                                        treasure_chests = 1
                                    }
                                },
                                new ChestPayoutConfigData { position = 6, reward = new ChestPayoutRewardData { treasure_chests = 1 } },
                                new ChestPayoutConfigData { position = 7, reward = new ChestPayoutRewardData { treasure_chests = 1 } },
                                new ChestPayoutConfigData { position = 8, reward = new ChestPayoutRewardData { treasure_chests = 1 } },
                                new ChestPayoutConfigData { position = 9, reward = new ChestPayoutRewardData { treasure_chests = 1 } },
                                new ChestPayoutConfigData { position = 10, reward = new ChestPayoutRewardData { treasure_chests = 1 } }
                            },
                            BonusSpotAmountsLottery = new List<BonusSpotAmountsLotteryData>
                            {
                                new BonusSpotAmountsLotteryData
                                {
                                    // Bonus spot counts 1 to 4, each with four per-card weights of
                                    // 0.1; four is also the number of options in BuyCardOptions.
                                    bonus_spot_count = 1,
                                    card = new List<double> {0.1, 0.1, 0.1, 0.1}
                                },
                                new BonusSpotAmountsLotteryData
                                {
                                    bonus_spot_count = 2,
                                    card = new List<double> {0.1, 0.1, 0.1, 0.1}
                                },
                                new BonusSpotAmountsLotteryData
                                {
                                    bonus_spot_count = 3,
                                    card = new List<double> {0.1, 0.1, 0.1, 0.1}
                                },
                                new BonusSpotAmountsLotteryData
                                {
                                    bonus_spot_count = 4,
                                    card = new List<double> {0.1, 0.1, 0.1, 0.1}
                                }
                            },
                            BoostersSpawnConfigLottery = new List<BoostersSpawnConfigLotteryData>
                            {
                                new BoostersSpawnConfigLotteryData
                                {
                                    // Nine booster names, each with a spawn weight of 0.1 and a
                                    // two-entry chance_hit list of 0.1.
                                    booster_name = "free_spot_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "extra_coins_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "golden_bag_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "double_free_spot_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "double_xp_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "collection_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "instant_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "anti_cooldown_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                },
                                new BoostersSpawnConfigLotteryData
                                {
                                    booster_name = "bomb_booster",
                                    spawn_probability = 0.1,
                                    chance_hit = new List<double> {0.1, 0.1}
                                }
                            },
                            RoomAdditionValue = 1,
                            SpotsConfig = new SpotsConfigData
                            {
                                SpotRewardsLottery = new Dictionary<string, List<SpotRewardOptionData>>()
                                {
                                    {"golden_bag_spot", new List<SpotRewardOptionData>
                                    {
                                        new SpotRewardOptionData
                                        {
                                            // golden_bag_spot has six reward options, all weighted
                                            // 0.1, and each pays exactly 1, since value_from
                                            // equals value_to.
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // A coin option of 1, the same amount that
                                                    // coins_spot pays.
                                                    type = "coins",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        },
                                        new SpotRewardOptionData
                                        {
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // An xp option of 1, the same as xp_spot.
                                                    type = "xp",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        },
                                        new SpotRewardOptionData
                                        {
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // One bingo credit, the only spot reward of that
                                                    // type in this configuration.
                                                    type = "bingo_credits",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        },
                                        new SpotRewardOptionData
                                        {
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // A booster quality rather than a booster name:
                                                    // BoostersConfig gives rare_quality_booster to
                                                    // BoostersKeys.Keys[3] alone, with a golden bag
                                                    // chance of 0.1.
                                                    type = "rare_quality_booster",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        },
                                        new SpotRewardOptionData
                                        {
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // BoostersConfig lists two boosters of common
                                                    // quality, BoostersKeys.Keys[0] and Keys[2], with
                                                    // golden bag chances of 0.4 and 0.3.
                                                    type = "common_quality_booster",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        },
                                        new SpotRewardOptionData
                                        {
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // Uncommon quality belongs to BoostersKeys.Keys[4]
                                                    // alone, golden bag chance 0.2.
                                                    type = "uncommon_quality_booster",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        }
                                    }},
                                    {"xp_spot", new List<SpotRewardOptionData>
                                    {
                                        new SpotRewardOptionData
                                        {
                                            // xp_spot has a single option, so its 0.1 is the only
                                            // weight in its list.
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // A value of 1, while XpPerDaub in this
                                                    // configuration is 10.
                                                    type = "xp",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        }
                                    }},
                                    {"coins_spot", new List<SpotRewardOptionData>
                                    {
                                        new SpotRewardOptionData
                                        {
                                            // coins_spot likewise has a single option weighted
                                            // 0.1.
                                            probability = 0.1,
                                            reward = new List<SpotRewardData>
                                            {
                                                new SpotRewardData
                                                {
                                                    // A value of 1, with no range, since value_from
                                                    // equals value_to.
                                                    type = "coins",
                                                    value_from = 1,
                                                    value_to = 1
                                                }
                                            }
                                        }
                                    }}
                                },
                                SpotSpawnProbabilities = new List<SpotsSpawnProbabilityData>
                                {
                                    new SpotsSpawnProbabilityData
                                    {
                                        // One spawn weight per spot, 0.1 each; each spot_name is a
                                        // key of SpotRewardsLottery above.
                                        probability = 0.1,
                                        spot_name = "golden_bag_spot"
                                    },
                                    new SpotsSpawnProbabilityData
                                    {
                                        probability = 0.1,
                                        spot_name = "xp_spot"
                                    },
                                    new SpotsSpawnProbabilityData
                                    {
                                        probability = 0.1,
                                        spot_name = "coins_spot"
                                    }
                                }
                            },
                            XpPerDaub = 10,
                            DaubsPerBoosterSpawn = 5,
                            CooldownBallCalls = 3,
                            AntiCooldownBallCalls = 1,
                            BadBingoLimit = 1,
                            DaubAlertBallCount = 3,
                            CollectionsSpawnProbability = new List<Context.Collections.CollectionsSpawnProbabilityData>
                            {
                                // Chests and spots turn a collection quality into one of these
                                // items by weight.
                                new Context.Collections.CollectionsSpawnProbabilityData
                                {
                                    // Compass is the only item of common quality here and map the
                                    // only rare one, weighted 0.7 and 0.3; the chests of
                                    // ChestConfig() pay common_quality_collection, pawn shop offer
                                    // 1 pays a rare item, and each name with _big added is one of
                                    // the two image resources of this reply.
                                    collection_name = "collection_compass",
                                    collection_quality = "common_quality_collection",
                                    probability = 0.7
                                },
                                new Context.Collections.CollectionsSpawnProbabilityData
                                {
                                    collection_name = "collection_map",
                                    collection_quality = "rare_quality_collection",
                                    probability = 0.3
                                }
                            },
                            // Granted once, when every item of the collection is owned.
                            CollectionReward = new RewardItem { Coins = 500 },
                            ChestConfig = ChestConfig()
                        }
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/players_api/register"))
            {
                // The registration kind is read from the input's runtime type: a guest model gets
                // the guest player and a Facebook model the Facebook one, checked in that order.
                if (inputObject is RegisterGuestRequestModel)
                {
                    // Half a second of delay, as for login and the payment calls; the guest reply
                    // does not read the request's contents.
                    fun = WaitMilliseconds<TOutput>(500, () =>
                    {
                        // A guest: no FacebookId and IsGuest true, with the same AccessToken and
                        // UserId "123" as the Facebook and login replies.
                        return new RegisterGuestResponseModel
                        {
                            User = new UserData
                            {
                                AccessToken = "123",
                                FacebookId = null,
                                IsGuest = true,
                                UserId = "123",
                                UserName = "dev user",
                                Settings = new UserSettingsData
                                {
                                    ab_group = "a",
                                    is_test_active = 0,
                                    is_test_user = 0,
                                    segmentation = "a"
                                }
                            },
                            Player = new PlayerData
                            {
                                CoinsBalance = 43,
                                BingoCreditsBalance = 23,
                                TutorialStep = 0,
                                BoosterBalance = new Dictionary<string, int>
                                {
                                    {
                                        BoostersKeys.Keys[2],
                                        3
                                    },
                                    {
                                        BoostersKeys.Keys[0],
                                        5
                                    },
                                    {
                                        BoostersKeys.Keys[6],
                                        1
                                    }
                                },
                                Level = 1,
                                Experience = 0,
                                Nickname = "Player_Guest"
                            }
                        } as TOutput;
                    });
                }
                else if (inputObject is RegisterFacebookRequestModel)
                {
                    // Recorded when Fetch is called, before the delay, so an is_token_bound call
                    // made straight after reports the token bound while this reply is still
                    // pending; sending the same token twice keeps a single entry.
                    registeredFacebookTokens.Add((inputObject as RegisterFacebookRequestModel).Token);
                    // The reply is the same whatever token was sent.
                    fun = WaitMilliseconds<TOutput>(500, () =>
                    {
                        // A Facebook user: FacebookId set and IsGuest false, starting with 234
                        // coins, 44 bingo credits and a booster balance of its own.
                        return new RegisterFacebookResponseModel
                        {
                            User = new UserData
                            {
                                AccessToken = "123",
                                FacebookId = "myId",
                                IsGuest = false,
                                UserId = "123",
                                UserName = "dev user",
                                Settings = new UserSettingsData
                                {
                                    ab_group = "a",
                                    is_test_active = 0,
                                    is_test_user = 0,
                                    segmentation = "a"
                                }
                            },
                            Player = new PlayerData
                            {
                                CoinsBalance = 234,
                                BingoCreditsBalance = 44,
                                TutorialStep = 0,
                                BoosterBalance = new Dictionary<string, int>
                                {
                                    {
                                        BoostersKeys.Keys[2],
                                        1
                                    },
                                    {
                                        BoostersKeys.Keys[7],
                                        2
                                    }
                                },
                                Level = 1,
                                Experience = 1,
                                Nickname = "Player_Facebook"
                            }
                        } as TOutput;
                    });
                }
                else
                {
                    // Any other input type, including null, reaches this case; the failure is
                    // raised inside the task, not here.
                    fun = () =>
                    {
                        // Thrown when the task runs, so Fetch itself returns normally and the task
                        // faults with the exception HelpersResponse.ToExeption makes for
                        // Error.Fetch_Fail.
                        throw HelpersResponse.ToExeption(Error.Fetch_Fail);
                    };
                }
            }
            else if (url.EndsWith("/slots_api/configuration"))
            {
                // Any other input type leaves req null and makes the task fault, as for bingo.
                GetSlotmachineConfigurationRequestModel req = inputObject as GetSlotmachineConfigurationRequestModel;
                // No delay; as with the other configurations, the reply is built inside the task
                // and is a new object on each call.
                fun = WaitMilliseconds<TOutput>(0, () =>
                {
                    // Every alias gets the same 3x3 machine with one payline (the middle row);
                    // Version is the sent version plus one. Combinations are three rows of three
                    // symbols; paytable rules are tried in order, the first one holding pays.
                    return new GetSlotmachineConfigurationResponseModel
                    {
                        Slotmachine = new Slotmachine.Loby.Models.SlotmachineConfigurationData
                        {
                            Version = req.Version + 1,
                            Alias = req.SlotmachineAlias,
                            Resources = new List<ResourceItemData>(),
                            Paylines = 1,
                            DefaultCombination = new[]
                            {
                                new[] { "bar", "cherry", "seven" },
                                new[] { "cherry", "seven", "bar" },
                                new[] { "seven", "bar", "cherry" }
                            },
                            Symbols = new List<Slotmachine.Logic.Models.SymbolItemData>
                            {
                                // The wild stands in for any symbol but the jackpot and bonus,
                                // doubling the line; sevens, jackpots and bonuses, as the last
                                // symbol a line waits for, bring anticipation.
                                new Slotmachine.Logic.Models.SymbolItemData { Alias = "cherry", Type = "normal", TweenType = "bounce" },
                                new Slotmachine.Logic.Models.SymbolItemData { Alias = "bar", Type = "normal", TweenType = "bounce" },
                                new Slotmachine.Logic.Models.SymbolItemData { Alias = "seven", Type = "normal", TweenType = "bounce-scale", HighPayout = 1 },
                                new Slotmachine.Logic.Models.SymbolItemData { Alias = "wild", Type = "regular-wild", TweenType = "bounce-jump", Multiplier = 2 },
                                new Slotmachine.Logic.Models.SymbolItemData { Alias = "jackpot", Type = "normal", TweenType = "bounce-jump-x2", HighPayout = 1, Unreplaceable = true },
                                new Slotmachine.Logic.Models.SymbolItemData { Alias = "bonus", Type = "normal", TweenType = "bounce-jump-x2-scale", HighPayout = 1, Unreplaceable = true }
                            },
                            Paytable = new List<Slotmachine.Logic.Models.PaytableItemData>
                            {
                                new Slotmachine.Logic.Models.PaytableItemData { Rule = "line(jackpot, jackpot, jackpot)", BetMultiplier = 20, Jackpot = true },
                                new Slotmachine.Logic.Models.PaytableItemData { Rule = "line(seven, seven, seven)", BetMultiplier = 10 },
                                new Slotmachine.Logic.Models.PaytableItemData { Rule = "line(bar, bar, bar)", BetMultiplier = 5 },
                                new Slotmachine.Logic.Models.PaytableItemData { Rule = "line(cherry, cherry, cherry)", BetMultiplier = 3 },
                                new Slotmachine.Logic.Models.PaytableItemData { Rule = "line(cherry, cherry, any)", BetMultiplier = 1 },
                                new Slotmachine.Logic.Models.PaytableItemData { Rule = "scatter(bonus, bonus, bonus)", BetMultiplier = 1, FreeSpins = 3 }
                            },
                            // Half of the draws win something; probabilities add up to 1.
                            CombinationProbabilities = new List<Slotmachine.Logic.Models.CombinationProbabilityData>
                            {
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    // Only the middle row pays a line. This grid (0.3) has cherry,
                                    // seven, bar there, which matches no rule, and the 0.2 grid
                                    // has seven, seven, cherry and only two bonuses. The winners
                                    // are bar bar bar (0.15, 5 times the bet), cherry cherry seven
                                    // (0.15, 1 time through cherry, cherry, any), seven wild seven
                                    // (0.1, three sevens with the wild standing in), three bonuses
                                    // on the grid (0.05, the scatter) and three jackpots (0.05).
                                    // Those five weights make up the winning half.
                                    Probability = 0.3,
                                    Combination = new[] { new[] { "bar", "cherry", "seven" }, new[] { "cherry", "seven", "bar" }, new[] { "seven", "bar", "cherry" } }
                                },
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    Probability = 0.2,
                                    Combination = new[] { new[] { "cherry", "bar", "bonus" }, new[] { "seven", "seven", "cherry" }, new[] { "bar", "bonus", "bar" } }
                                },
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    Probability = 0.15,
                                    Combination = new[] { new[] { "seven", "cherry", "cherry" }, new[] { "bar", "bar", "bar" }, new[] { "cherry", "seven", "seven" } }
                                },
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    Probability = 0.15,
                                    Combination = new[] { new[] { "bar", "seven", "bar" }, new[] { "cherry", "cherry", "seven" }, new[] { "seven", "bar", "cherry" } }
                                },
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    Probability = 0.1,
                                    Combination = new[] { new[] { "cherry", "bar", "cherry" }, new[] { "seven", "wild", "seven" }, new[] { "bar", "cherry", "bar" } }
                                },
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    Probability = 0.05,
                                    Combination = new[] { new[] { "bonus", "cherry", "bar" }, new[] { "cherry", "bonus", "seven" }, new[] { "bar", "seven", "bonus" } }
                                },
                                new Slotmachine.Logic.Models.CombinationProbabilityData
                                {
                                    Probability = 0.05,
                                    Combination = new[] { new[] { "seven", "bar", "cherry" }, new[] { "jackpot", "jackpot", "jackpot" }, new[] { "cherry", "seven", "bar" } }
                                }
                            },
                            // The first spin of a new player (RiggedSettings of the game
                            // configuration) shows three bars on the payline.
                            RiggedSession = new Slotmachine.Logic.Models.RiggedSession
                            {
                                GroupName = "new_players",
                                Alias = "first_win",
                                Combinations = new List<Slotmachine.Logic.Models.CombinationItem>
                                {
                                    new Slotmachine.Logic.Models.CombinationItem
                                    {
                                        // The same grid as the 0.15 bar-line combination above, so
                                        // the scripted first spin meets the bar rule and pays 5
                                        // times the bet.
                                        Combination = new[] { new[] { "seven", "cherry", "cherry" }, new[] { "bar", "bar", "bar" }, new[] { "cherry", "seven", "seven" } }
                                    }
                                }
                            }
                        }
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/common_api/get_jackpot_winners"))
            {
                // The same winners every time; without an avatar each shows the default one.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // Written with its full namespace because the type is in
                    // Assets.Scripts.GameCore.Game.ApiModels, which the usings do not import; each
                    // of the three winners has only Name set.
                    return new Assets.Scripts.GameCore.Game.ApiModels.JackpotWinnerResponseModel
                    {
                        Winners = new List<Slotmachine.JackpotWinner>
                        {
                            new Slotmachine.JackpotWinner { Name = "Lucky Joe" },
                            new Slotmachine.JackpotWinner { Name = "Golden Ann" },
                            new Slotmachine.JackpotWinner { Name = "Big Tom" }
                        }
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/players_api/login"))
            {
                // The login reply does not look at the request: whatever account is sent, it
                // returns the same guest user.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // The same user as the guest registration, IsGuest true and no FacebookId even
                    // after a Facebook registration, but with 82242 coins, 552 bingo credits and a
                    // different booster set.
                    return new LoginResponseModel
                    {
                        User = new UserData
                        {
                            AccessToken = "123",
                            FacebookId = null,
                            IsGuest = true,
                            UserId = "123",
                            UserName = "dev user",
                            Settings = new UserSettingsData
                            {
                                ab_group = "a",
                                is_test_active = 0,
                                is_test_user = 0,
                                segmentation = "a"
                            }
                        },
                        Player = new PlayerData
                        {
                            CoinsBalance = 82242,
                            BingoCreditsBalance = 552,
                            TutorialStep = 0,
                            BoosterBalance = new Dictionary<string, int>
                            {
                                {
                                    BoostersKeys.Keys[1],
                                    3
                                },
                                {
                                    BoostersKeys.Keys[5],
                                    2
                                }
                            },
                            Level = 1,
                            Experience = 1,
                            Nickname = "Player_Logined"
                        }
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/payments_api/log"))
            {
                // Payment logs are acknowledged without reading the input.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // An empty reply model, built after the delay.
                    return new LogPaymentResponseModel() as TOutput;
                });
            }
            else if (url.EndsWith("/payments_api/init_payment"))
            {
                // Every payment gets the next request id, 1 for the first.
                var res = new InitPaymentResponseModel
                {
                    RequestId = ++lastPaymentRequestId
                } as TOutput;
                // The id was taken when Fetch was called, so ids follow call order: three calls in
                // a row get 1, 2 and 3, although each reply only arrives half a second later.
                fun = WaitMilliseconds<TOutput>(500, () => { return res; });
            }
            else if (url.EndsWith("/payments_api/update_status"))
            {
                // The status is recorded as the request is sent: 1 paid, 2 failed.
                UpdatePaymentRequestModel req = inputObject as UpdatePaymentRequestModel;
                // Keyed by whatever RequestId arrives, whether init_payment issued it or not; a
                // second update for the same id replaces the first, so statuses 2 then 1 leave 1.
                // A request of another type makes req null, and this line then throws from Fetch
                // itself, before any task exists.
                PaymentStatuses[req.RequestId] = req.Status;
                // The reply carries nothing; the status is only kept in PaymentStatuses, which is
                // public.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    return new UpdatePaymentResponseModel() as TOutput;
                });
            }
            else if (url.EndsWith("/payments_api/validate"))
            {
                // Valid when the signed data is the Base64 of a receipt JSON naming the product,
                // e.g. {"orderId":"GPA.1","productId":"1"}; anything else is invalid.
                ValidatePaymentRequestModel req = inputObject as ValidatePaymentRequestModel;
                // The check runs inside the task, so req is first read there; a null req or a null
                // SignedData makes the task fault instead of reporting the receipt invalid.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // Stays null when decoding fails, and a null receipt is what makes the result
                    // invalid below.
                    Newtonsoft.Json.Linq.JObject receipt = null;
                    // Three steps, any of which may fail: Base64 to bytes, bytes to UTF-8 text,
                    // text to a JSON object.
                    try
                    {
                        // Invalid Base64 throws FormatException, and text that is not a JSON
                        // object throws JsonReaderException; both are caught below and leave
                        // receipt null. The UTF-8 step itself replaces bad bytes instead of
                        // throwing.
                        receipt = Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(req.SignedData)));
                    }
                    catch (FormatException)
                    {
                    }
                    catch (Newtonsoft.Json.JsonReaderException)
                    {
                    }
                    // IsValid needs a parsed receipt with a non-empty productId, while OrderId is
                    // copied whenever a receipt parsed: {"orderId":"GPA.1","productId":"1"} is
                    // valid with order GPA.1, and {"orderId":"GPA.1"} is invalid yet still reports
                    // GPA.1. TransactionId echoes the request's value in every case.
                    return new ValidatePaymentResponseModel
                    {
                        ValidatePaymentResult = new ValidatePaymentResult
                        {
                            IsValid = receipt != null && !string.IsNullOrEmpty((string)receipt["productId"]),
                            OrderId = receipt == null ? null : (string)receipt["orderId"],
                            TransactionId = req.Transaction_id
                        }
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/common_api/get_avatars"))
            {
                // Each id fills the {0} slot of this Facebook Graph picture pattern, giving one
                // square avatar address per id.
                string avatarPattern = "http://graph.facebook.com/{0}/picture?type=square";
                // Filled now, in Fetch, and handed to the reply as it is; each call makes a new
                // list.
                var urls = new List<string>();
                // 99 ids, which become 99 addresses in the same order.
                List<string> facebookIdList = new List<string>()
                {
                    "100000000000001",  "100000000000002",  "100000000000003",  "100000000000004",  "100000000000005",
                    "100000000000006",  "100000000000007",  "100000000000008",  "100000000000009",  "100000000000010",
                    "100000000000011",  "100000000000012",  "100000000000013",  "100000000000014",  "100000000000015",
                    "100000000000016",  "100000000000017",  "100000000000018",  "100000000000019",  "100000000000020",
                    "100000000000021",  "100000000000022",  "100000000000023",  "100000000000024",  "100000000000025",
                    "100000000000026",  "100000000000027",  "100000000000028",  "100000000000029",  "100000000000030",
                    "100000000000031",  "100000000000032",  "100000000000033",  "100000000000034",  "100000000000035",
                    "100000000000036",  "100000000000037",  "100000000000038",  "100000000000039",  "100000000000040",
                    "100000000000041",  "100000000000042",  "100000000000043",  "100000000000044",  "100000000000045",
                    "100000000000046",  "100000000000047",  "100000000000048",  "100000000000046",  "100000000000050",
                    "100000000000051",  "100000000000052",  "100000000000053",  "100000000000054",  "100000000000055",
                    "100000000000056",  "100000000000057",  "100000000000058",  "100000000000059",  "100000000000060",
                    "100000000000061",  "100000000000062",  "100000000000063",  "100000000000064",  "100000000000065",
                    "100000000000066",  "100000000000067",  "100000000000068",  "100000000000069",  "100000000000070",
                    "100000000000071",  "100000000000072",  "100000000000073",  "100000000000074",  "100000000000075",
                    "100000000000076",  "100000000000077",  "100000000000023",  "100000000000079",  "100000000000046",
                    "100000000000081",  "100000000000082",  "100000000000083",  "100000000000084",  "100000000000085",
                    "100000000000086",  "100000000000087",  "100000000000025",  "100000000000089",  "100000000000090",
                    "100000000000091",  "100000000000092",  "100000000000093",  "100000000000094",  "100000000000095",
                    "100000000000096",  "100000000000097",  "100000000000098",  "100000000000099"
                };

                // One address per id, kept in list order.
                for (int i = 0; i < facebookIdList.Count; i++)
                {
                    // string.Format puts the id where {0} stands in the pattern.
                    urls.Add(string.Format(avatarPattern, facebookIdList[i]));
                }

                // After half a second the reply wraps the list prepared above.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // The list built in Fetch itself, not a copy of it.
                    return new AvatarsResponseModel
                    {
                        Avatars = urls
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/players_api/set_data"))
            {
                // Player data is acknowledged as sent; nothing from it is stored.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // An empty reply model.
                    return new SetPlayerDataResponseModel() as TOutput;
                });
            }
            else if (url.EndsWith("/feedback_api/contact_us"))
            {
                // A full second of delay, the longest used here, shared only with is_token_bound.
                fun = WaitMilliseconds<TOutput>(1000, () =>
                {
                    // An empty reply; nothing from the request is kept.
                    return new ContactUsResponseModel() as TOutput;
                });
            }
            else if (url.EndsWith("/common_api/get_freebie_data"))
            {
                // A code is available the first time it is asked for; later asks find it handed
                // out.
                bool isAvailable = claimedPromoCodes.Add((inputObject as GetFreebieDataRequestModel).PromoCode);
                // The value was settled in Fetch by HashSet.Add, which returns true only when the
                // code was absent; the set lives with this instance, so a new FakeFetcher offers
                // every code again. A null input object throws in Fetch, while a null PromoCode is
                // stored like any other code.
                fun = WaitMilliseconds<TOutput>(500, () =>
                {
                    // The reply says only whether the code is available; what the code gives is in
                    // FreebiesData of the game configuration.
                    return new GetFreebieDataResponceModel
                    {
                        IsAvailable = isAvailable
                    } as TOutput;
                });
            }
            else if (url.EndsWith("/players_api/is_token_bound"))
            {
                // A token is bound once a Facebook registration has used it.
                bool isTokenBound = registeredFacebookTokens.Contains((inputObject as IsTokenBoundRequestModel).Token);
                // Looked up when Fetch is called, so a token counts as bound only if a Facebook
                // registration on this same instance sent it earlier; on a new FakeFetcher every
                // token is unbound.
                fun = WaitMilliseconds<TOutput>(1000, () =>
                {
                    // Only the flag is returned.
                    return new IsTokenBoundResponseModel
                    {
                        IsTokenBound = isTokenBound
                    } as TOutput;
                });
            }
            else
            {
                // Any path not matched above gets a function that fails when it runs.
                fun = () =>
                {
                    // The exception surfaces as a faulted task, not from Fetch, the same as in the
                    // register branch.
                    throw HelpersResponse.ToExeption(Error.Fetch_Fail);
                };
            }

            // Created without starting, so fun does not run before Start below.
            Task<TOutput> task = new Task<TOutput>(fun);
            // Runs fun on the thread pool through the default scheduler, so the Thread.Sleep in
            // WaitMilliseconds blocks a pool thread and not the caller, and Fetch returns before
            // the reply exists.
            task.Start(TaskScheduler.Default);
            // The running task goes through ToUnityThread and SThen, and the task that chain
            // yields is what Fetch returns.
            return task.ToUnityThread().SThen(taskResult =>
            {
                ResponseException responseException = taskResult.GetResponseException<TOutput>();
                object result;
                if (taskResult.IsFaulted)
                {
                    result = (responseException != null ? (object)responseException : taskResult.Exception);
                }
                else
                {
                    result = taskResult.Result;
                }
                // The continuation hands back the finished task itself, so its result or fault is
                // the one fun produced.
                return taskResult;
            });
        }

        /// <summary>
        /// The request id given to the last /payments_api/init_payment; 0 before any.
        /// </summary>
        private int lastPaymentRequestId;

        /// <summary>
        /// The last status sent to /payments_api/update_status for each payment request id.
        /// </summary>
        public readonly Dictionary<int, int> PaymentStatuses = new Dictionary<int, int>();

        /// <summary>
        /// The chest config that the game configuration serves for every chest, and the island's
        /// configuration for its rounds.
        /// </summary>
        static Context.TreasureChest.ChestConfigData ChestConfig()
        {
            // A new object on each call, so the game configuration and the bingo configuration
            // each get their own copy. Chest values rise from 1 to 5, wooden to rainbow; the coins
            // steps sit at values 1 and 3, paying 10 to 20 and 50 to 100 coins, and the
            // collections step sits at value 0 and pays one common quality item.
            return new Context.TreasureChest.ChestConfigData
            {
                // Every chest type of ChestTypeLottery pays coins and a common collection item;
                // better chests pay more coins.
                ChestTypeConfig = new List<Context.TreasureChest.ChestTypeConfigData>
                {
                    new Context.TreasureChest.ChestTypeConfigData { chest_type = "wooden", quality = "wooden", chest_value_from = 1, chest_value_to = 1, reward = new List<string> { "coins", "collections" } },
                    new Context.TreasureChest.ChestTypeConfigData { chest_type = "bronze", quality = "bronze", chest_value_from = 2, chest_value_to = 2, reward = new List<string> { "coins", "collections" } },
                    new Context.TreasureChest.ChestTypeConfigData { chest_type = "silver", quality = "silver", chest_value_from = 3, chest_value_to = 3, reward = new List<string> { "coins", "collections" } },
                    new Context.TreasureChest.ChestTypeConfigData { chest_type = "gold", quality = "gold", chest_value_from = 4, chest_value_to = 4, reward = new List<string> { "coins", "collections" } },
                    new Context.TreasureChest.ChestTypeConfigData { chest_type = "rainbow", quality = "rainbow", chest_value_from = 5, chest_value_to = 5, reward = new List<string> { "coins", "collections" } }
                },
                ChestRewardsLottery = new Dictionary<string, List<Context.TreasureChest.TreasureChestRewardStepData>>
                {
                    {"coins", new List<Context.TreasureChest.TreasureChestRewardStepData>
                    {
                        new Context.TreasureChest.TreasureChestRewardStepData { value = 1, probability = 1, reward = new List<Context.TreasureChest.RewardData> { new Context.TreasureChest.RewardData { type = "coins", value_from = 10, value_to = 20 } } },
                        new Context.TreasureChest.TreasureChestRewardStepData { value = 3, probability = 1, reward = new List<Context.TreasureChest.RewardData> { new Context.TreasureChest.RewardData { type = "coins", value_from = 50, value_to = 100 } } }
                    }},
                    {"collections", new List<Context.TreasureChest.TreasureChestRewardStepData>
                    {
                        new Context.TreasureChest.TreasureChestRewardStepData { value = 0, probability = 1, reward = new List<Context.TreasureChest.RewardData> { new Context.TreasureChest.RewardData { type = "common_quality_collection", value_from = 1, value_to = 1 } } }
                    }}
                }
            };
        }

        /// <summary>
        /// Wraps action in a function that sleeps first and then calls it; nothing waits here, the
        /// sleep happens when the returned function runs, which in Fetch is inside the task. Fetch
        /// passes 0, 500 or 1000 milliseconds.
        /// </summary>
        static Func<TOutput> WaitMilliseconds<TOutput>(double milliseconds, Func<TOutput> action)
        {
            // action is captured, so whatever it captured, such as a request or a reply built in
            // Fetch, is read only when this function runs.
            return () =>
            {
                // Blocks the running thread for the whole delay; at 0 it only yields the rest of
                // the thread's time slice.
                Thread.Sleep(TimeSpan.FromMilliseconds(milliseconds));
                // An exception from action passes straight out of this function, and in Fetch that
                // faults the task.
                return action();
            };
        }
    }
}

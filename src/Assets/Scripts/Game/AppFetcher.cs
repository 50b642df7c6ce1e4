/*
 * Wraps the game's server API. Each public method builds a request model, sends it to an endpoint
 * through the injected IFetcher, and passes the response through the GameApp auth, time-sync and
 * maintenance handlers before it extracts or applies the payload. The instance keeps shared state:
 * the current game configuration, the player data, a flag saying whether the server configuration
 * arrived this session, and a storager for per-lobby bingo configurations. Init loads the cached
 * configuration from local storage. GetGameConfiguration then sends that cached version to the
 * server and, when a different version comes back, replaces it, registers the popup resources as a
 * bucket and persists it. Registration, login and logoff update the player data and reset the
 * configuration state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using UnityEngine;

using TalreBex;
using TalreBex.Errors;
using TalreBex.Fetcher;
using TalreBex.Helpers;
using TalreBex.Storage;

using UnityEngine.Purchasing;

namespace Assets.Scripts.Game
{
    using ApiModels;
    using ApiModels.Data;
    using GameConfigurationData = Assets.Scripts.Game.ApiModels.Data.GameConfigurationData;
    using GameCore.Game.ApiModels;
    using TalreBex.Storage;
	using Slotmachine;
    using Slotmachine.Loby.Models;


	/// <summary>
	/// Access tokens and user settings come from the static GameApp.Auther each time a request is
	/// built, not from constructor arguments, so every request uses the credentials current at call
	/// time.
	/// </summary>
	public class AppFetcher
    {
        /// <summary>
        /// Used only by GetAvatars, whose request goes here instead of through the injected
        /// fetcher.
        /// </summary>
        private readonly FakeFetcher fakeFetcher = new FakeFetcher();

        /// <summary>
        /// The transport used by every request except the avatar request.
        /// </summary>
        private readonly IFetcher fetcher;
        private readonly BucketsStorage bucketsStorage;

        public AppFetcher(IFetcher fetcher, BucketsStorage bucketsStorage)
        {
            this.fetcher = fetcher;
            // The same bucket storage instance is handed to the bingo storager on the next line.
            this.bucketsStorage = bucketsStorage;
            // Created in the constructor so BingoStorage exists before Init runs. The two lambdas
            // build names from an alias: alias "classic" gives "bingo_classic", and resource "bg"
            // with alias "classic" gives "bg_classic".
            BingoStorage = new CommonLinsInnerDataStorager<BingoConfigurationData,BingoLobbyConfigItem>("BingoStorage", bucketsStorage, GameStorage.PlayerPrefsStorager, "bingo-lobby",
                (alias) => {
                    return String.Format("bingo_{0}", alias); 
                },
                (resourceName, alias) => {
                    return String.Format("{0}_{1}", resourceName, alias);  
                });
        }


        /// <summary>
        /// Reads the cached configuration under the key "GameConfigurationData";
        /// SaveGameConfigurationData writes under the same key, so the two strings must stay
        /// identical.
        /// </summary>
        private Task<GameConfigurationData> GetGameConfigurationData()
        {
            return GameStorage.GetData<GameConfigurationData>("GameConfigurationData");
        }
        private Task SaveGameConfigurationData(GameConfigurationData gameConfigurationData)
        {
            return GameStorage.SaveData<GameConfigurationData>(gameConfigurationData, "GameConfigurationData");
        }

        public CommonLinsInnerDataStorager<BingoConfigurationData, BingoLobbyConfigItem> BingoStorage { get; private set; }
        
        /// <summary>
        /// Holds the configuration last loaded from cache or accepted from the server; null until
        /// one of them supplies a value.
        /// </summary>
        public GameConfigurationData GameConfiguration { get; private set; }
        public PlayerData PlayerData { get; private set; }
        /// <summary>
        /// Set to true once a server configuration round-trip completes, even when nothing changes.
        /// RegisterFacebook and Logoff reset it to false, so callers can tell whether the server
        /// configuration has been fetched since the last account change.
        /// </summary>
        public bool GotGameConfig { get; private set; }

        /// <summary>
        /// Loads only the locally cached configuration. Call it before GetGameConfiguration:
        /// otherwise GameConfiguration is still null, version 0 is sent, and any server version
        /// other than 0 is treated as new.
        /// </summary>
        public Task Init()
        {
            return Task.FromResult<object>(null)
                .OkTaskResult(() => GetGameConfigurationData())
                .OkVoid((gameConfigurationData) =>
                {
                    GameConfiguration = gameConfigurationData;
                    // On a first run the cache may be empty, or hold no bingo lobby; in either
                    // case nothing is pushed into BingoStorage. This path neither zeroes
                    // RequiredLevels nor rebuilds the popup bucket.
                    if(GameConfiguration != null && GameConfiguration.BingoLobby!=null)
                    BingoStorage.ApplyLinkItems(GameConfiguration.BingoLobby, GameConfiguration.Version);
                });
        }

        private Task ApplyGameConfigurationData(GameConfigurationData gameConfigurationData)
        {
            // The version currently held, or 0 when nothing is held. Example: with cached version
            // 5 and a server reply of version 5, nothing is replaced or saved; a reply of version
            // 6 replaces everything.
            var lastVersion = GameConfiguration == null ? 0 : GameConfiguration.Version;
            // Set before the null and version checks, so a reply that changes nothing still marks
            // the configuration as received.
            GotGameConfig = true;

            // A null payload leaves the current configuration in place.
            if (gameConfigurationData == null)
                return Task.FromResult<object>(null);

            var currentServerVersion = gameConfigurationData.Version;

            // Only equality is tested, so any different version, lower as well as higher, replaces
            // the held configuration.
            if (currentServerVersion == lastVersion)
            {
                return Task.FromResult<object>(null);
            }


            GameConfiguration = gameConfigurationData;
            var bingoLobby = GameConfiguration.BingoLobby;
            if (bingoLobby!=null && bingoLobby.Count > 0)
            {
                // The first lobby entry always gets RequiredLevels 0, whatever the server sent.
                // This happens before ApplyLinkItems, so the storager receives the changed value.
                bingoLobby[0].RequiredLevels = 0;
            }
            // The link items are tagged with the server version so the storager can compare it
            // against what it already holds.
            BingoStorage.ApplyLinkItems(bingoLobby, currentServerVersion);


            // Flattens every popup's resources into one bucket named "popups", versioned like the
            // configuration. Example: popups with 2, 0 and 1 resources produce a bucket of 3
            // items; the popup with none adds nothing.
            BucketList m_PopupsBucket = new BucketList();
            m_PopupsBucket.Version = currentServerVersion;
            m_PopupsBucket.Name = "popups";
            m_PopupsBucket.Items = new List<ResourceItemData>();
            foreach (var x in GameConfiguration.Popups)
            {
                if (x.Resources == null || x.Resources.Count == 0)
                {
                    continue;
                }
                foreach (var r in x.Resources)
                {
                    // Copies the four resource fields into the bucket's own item type, because the
                    // popup resource model and ResourceItemData are different types.
                    ResourceItemData item = new ResourceItemData();
                    item.ContentType = r.ContentType;
                    item.Hash = r.Hash;
                    item.Name = r.Name;
                    item.RemotePath = r.RemotePath;
                    m_PopupsBucket.Items.Add(item);
                }
            }
            // The bucket goes to the static GameLogic.BucketsStorage, not to the bucketsStorage
            // field.
            GameLogic.BucketsStorage.AddBucketList(m_PopupsBucket);

            // Persisting comes last, after memory and buckets are updated. The returned task
            // completes when the save completes.
            return SaveGameConfigurationData(GameConfiguration);
        }
        public Task GetGameConfiguration()
        {
            // TestGroupId is ab_group_id only when is_test_active equals 1, otherwise 0. Version
            // is the held configuration's version, or 0 when none is held.
            var request = fetcher
                .Fetch<GetConfigurationRequestModel, GetConfigurationResponseModel>("/common_api/configuration",
                    new GetConfigurationRequestModel { 
                    TestGroupId = GameApp.Auther.UserData.Settings.is_test_active == 1 ? GameApp.Auther.UserData.Settings.ab_group_id : 0, 
                    Version = GameConfiguration == null ? 0 : GameConfiguration.Version,
                    PopulationId = GameApp.Auther.UserData.Settings.population_id
                });

            // The response passes through the auth, time-sync and maintenance handlers in that
            // order before the payload is applied. Most endpoints below reuse the same chain.
            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .OkTaskVoid(respServer =>
                {
                    return ApplyGameConfigurationData(respServer.GameConfiguration);
                });
        }

        //----------------------------------------------------------------
        // Bingo
        public Task UpdateBingoLobbySettings(IProgress progress)
        {
            // Delegates to UpdateInners, which calls DownloadBingoConfiguration with each alias
            // and version it chooses. SyncBingoLobyyConfigurations does the same and differs only
            // in its progress type.
            return BingoStorage.UpdateInners(progress, (bingoAlias,  version) => { return DownloadBingoConfiguration(bingoAlias, version); });
        }

        public Task SyncBingoLobyyConfigurations(DownloadBucketProgress progress)
        {
            return BingoStorage.UpdateInners(progress, (bingoAlias, version) => { return DownloadBingoConfiguration(bingoAlias, version); });
        }


        private Task<BingoConfigurationData> DownloadBingoConfiguration(string bingoAlias, int version)
        {
            // TestGroupId here reads ab_group, a different setting from the ab_group_id used for
            // the main configuration, and it is sent without checking is_test_active.
            var request = fetcher
                .Fetch<GetBingoConfigurationRequestModel, GetBingoConfigurationResponseModel>("/bingo_api/configuration",
                    new GetBingoConfigurationRequestModel { BingoAlias = bingoAlias, TestGroupId = GameApp.Auther.UserData.Settings.ab_group, Version = version});

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .OkResult(respServer =>
                {
                    // Only the bingo payload is returned; the storager that asked for it decides
                    // where to keep it.
                    return respServer.Bingo;
                });
        }
        public Task<BingoConfigurationData> GetBingoConfiguration(string bingoAlias)
        {
            // The storager decides whether the alias needs a download; the lambda is only called
            // when it does.
            return BingoStorage.GetUpToDateInner(bingoAlias, (bingoAlias1, version) => { return DownloadBingoConfiguration(bingoAlias1, version); });
        }

        //----------------------------------------------------------------
        // Players
        private Task ApplyPlayer(PlayerData playerData)
        {
            // A null player leaves the existing PlayerData. Either way a completed task is
            // returned so the call can sit inside a chain.
            if (playerData == null)
                return Task.FromResult<object>(null);

            PlayerData = playerData;

            return Task.FromResult<object>(null);
        }
        //----------------------------------------------------------------
        // Registration
        public Task RegisterGuest()
        {
            // Guest registration sends the provider "guest" and the device UDID with no access
            // token.
            var request = fetcher
                .Fetch<RegisterGuestRequestModel, RegisterGuestResponseModel>("/players_api/register",
                    new RegisterGuestRequestModel { Provider = "guest", DeviceUDID = GameApp.DeviceUDID });

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .OkTaskVoid(respServer =>
                {
                    // Registration is handled before ApplyPlayer, so Auther state is updated
                    // before PlayerData changes.
                    GameApp.Auther.HandleRegistration(respServer.IsNewUser);

                    return Task.FromResult<object>(null)
                        .OkTaskVoid(() => ApplyPlayer(respServer.Player))
                        .OkVoid(() =>
                    {
                        // NewPlayer and GameStarted are tracked on every guest registration.
                        // RegisterFacebook tracks NewPlayer only when the server reports a new
                        // user.
                        EventTrackingManager.NewPlayer();
                        EventTrackingManager.GameStarted();
                    });
                });
        }

        public Task<BoolClass> IsFacebookTokenBound(string facebookToken)
        {
            var token = GameApp.Auther.GetAccessToken();

            // Sent with the current access token. The response skips the auth, time-sync and
            // maintenance handlers; only the boolean is taken and wrapped in a BoolClass.
            var request = fetcher.Fetch<IsTokenBoundRequestModel, IsTokenBoundResponseModel>
             ("/players_api/is_token_bound", new IsTokenBoundRequestModel { Token = facebookToken, Provider = "facebook" }, token);

            return request.AssertNotNull().SThen((task) =>
            {
                return Task.FromResult(new BoolClass(task.Result.IsTokenBound));
            });
        }

        public Task RegisterFacebook(string facebookToken, bool socialConnect, bool merge)
        {
            var token = GameApp.Auther.GetAccessToken();
            // Sends the Facebook token in the body and the current access token alongside, so an
            // existing session is linked rather than replaced.
            var request = fetcher
                .Fetch<RegisterFacebookRequestModel, RegisterFacebookResponseModel>("/players_api/register",
                    new RegisterFacebookRequestModel { Provider = "facebook", Token = facebookToken, DeviceUDID = GameApp.DeviceUDID }, token);

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .OkTaskVoid(respServer =>
                {
                    GameApp.Auther.HandleRegistration(respServer.IsNewUser);

                    return Task.FromResult<object>(null)
                        .OkTaskVoid(() => ApplyPlayer(respServer.Player))
                        .OkVoid(() =>
                    {
                        // These tracking branches are independent. A new user who also merges
                        // records GameStarted twice.
                        if (respServer.IsNewUser)
                        {
                            EventTrackingManager.NewPlayer();
                            EventTrackingManager.GameStarted();
                        }
                        if (socialConnect)
                        {
                            EventTrackingManager.SocialConnectFacebook();
                        } 
                        if (merge)
                        {
                            EventTrackingManager.PlayerMerged();
                            EventTrackingManager.GameStarted();
                        }

                        // Clearing these makes the next GetGameConfiguration send version 0, so
                        // the configuration for the newly linked account is fetched and applied in
                        // full.
                        GotGameConfig = false;
                        GameConfiguration = null;
                    });
                });
        }

        //----------------------------------------------------------------
        // Login
        public Task LoginByToken()
        {
            var token = GameApp.Auther.GetAccessToken();

            // Login sends only the device UDID; the identity comes from the stored access token.
            var request = fetcher
                .Fetch<LoginRequestModel, LoginResponseModel>("/players_api/login", new LoginRequestModel { DeviceUDID = GameApp.DeviceUDID }, token);

            return request
                .AssertNotNull()
                .SThen(task => { return GameApp.Auther.HandleResponseAuther(task); })
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => { return GameApp.Maintainer.HandleMaintenance(task); })
                .OkTaskVoid(respServer =>
                {
                    // Login is handled before ApplyPlayer. Only GameStarted is tracked afterwards,
                    // never NewPlayer.
                    GameApp.Auther.HandleLogin();
                    return Task.FromResult<object>(null)
                        .OkTaskVoid(() => ApplyPlayer(respServer.Player))
                        .OkVoid(() =>
                    {
                        EventTrackingManager.GameStarted();
                    });
                });
        }
        //----------------------------------------------------------------
        // Logoff
        public Task Logoff()
        {
            // PlayerData and the received flag are cleared but GameConfiguration is kept, so the
            // next configuration fetch still sends its version. The returned task is the Auther
            // logoff.
            PlayerData = null;
            GotGameConfig = false;
            return GameApp.Auther.Logoff();
        }
        //----------------------------------------------------------------
        // Payments
        public void LogShopItemPayment(PurchaseData purchaseData, string orderId)
        {
            // Without purchase data nothing is logged. The price is converted to a string, and the
            // player comes from GameLogic's PlayerStorage rather than the PlayerData property. The
            // method returns without waiting for the log request to finish.
            if(purchaseData == null)
            {
                return;
            }
            var rawData = purchaseData.Receipt;
            var money = purchaseData.OfferData.Price.ToString();
            LogPayment(orderId, rawData, money, GameLogic.Instance.PlayerStorage.GetPlayerData(), purchaseData.OfferData.OfferId);
        }

        private Task LogPayment(string orderId, string rawData, string money, PlayerData player, int offerId)
        {
            var token = GameApp.Auther.GetAccessToken();
            var request = fetcher
                .Fetch<LogPaymentRequestModel, LogPaymentResponseModel>("/payments_api/log",
                    new LogPaymentRequestModel { 
                        Player = player, 
                        Money = money, 
                        OrderId = orderId,  
                        Raw = rawData,
                        OfferId = offerId
                    }, token);

            // Unlike most calls, the request is not passed through AssertNotNull before the
            // handlers.
            return request
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task));
        }

        public Task<InitPaymentResponseModel> InitPayment(string bundleId)
        {
            var token = GameApp.Auther.GetAccessToken();
            var request = fetcher
                .Fetch<InitPaymentRequestModel, InitPaymentResponseModel>("/payments_api/init_payment", new InitPaymentRequestModel { BundleId = bundleId }, token);
            // The response is passed back as it is, with none of the auth, time-sync or
            // maintenance handling.
            return request
                .SThen((resp) => resp);
        }

        /// <summary>
        /// Returns the fetch task directly, with no response handling; failureReason defaults to an
        /// empty string.
        /// </summary>
        public Task<UpdatePaymentResponseModel> UpdatePayment(int requestId, int status, string transaction_id, string failureReason = "")
        {
            var token = GameApp.Auther.GetAccessToken();
            var request = fetcher
                .Fetch<UpdatePaymentRequestModel, UpdatePaymentResponseModel>("/payments_api/update_status",
                    new UpdatePaymentRequestModel
                    {
                        RequestId = requestId,
                        Status = status,
                        Transaction_id = transaction_id,
                        FailureReason = failureReason
                    }, token);
            return request;
        }

        public Task<ValidatePaymentResponseModel> ValidatePayment(PurchaseData purchaseData)
        {
            // When purchase data is null, the fields default to empty strings and the validation
            // request is still sent.
            string signedData = string.Empty;
            string signature = string.Empty;
            string transaction_id = string.Empty;
            if (purchaseData != null)
            {
                signedData = purchaseData.SignedData;
                signature = purchaseData.Signature;
                transaction_id = purchaseData.TransactionId;
            }
            
            // The call is routed through the AppFetcher held by GameLogic.Instance, so that
            // instance's fetcher and state serve the request, not necessarily this one's.
            return GameLogic.Instance.AppFetcher.ValidatePayment(signedData, signature, transaction_id);
        }
        private Task<ValidatePaymentResponseModel> ValidatePayment(string signedData, string signature, string transaction_id)
        {
            var token = GameApp.Auther.GetAccessToken();
            
            var request = fetcher
                .Fetch<ValidatePaymentRequestModel, ValidatePaymentResponseModel>("/payments_api/validate",
                    new ValidatePaymentRequestModel
                    {
                        SignedData = signedData,
                        Signature = signature,
                        Transaction_id = transaction_id
                    }, token);

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .SThen((respServer) =>
                {
                    return respServer;
                });
        }
        //------------------------------------------------------------
        // Avatars
        public Task<List<string>> GetAvatars()
        {
            // The injected fetcher is assigned and then replaced, so the avatar request is always
            // served by fakeFetcher.
            IFetcher _fetcher = fetcher;
            _fetcher = fakeFetcher;

            var request = _fetcher
                .Fetch<AvatarsRequestModel, AvatarsResponseModel>("/common_api/get_avatars", new AvatarsRequestModel { });

            return
                request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .OkResult(respServer =>
                {
                    // Only the avatar list is returned to the caller.
                    return respServer.Avatars;
                });
        }
        //------------------------------------------------------------
        // Player
        public Task SetPlayerData(PlayerData playerData)
        {
            var token = GameApp.Auther.GetAccessToken();

            // Sends the given player data to the server, but the local PlayerData property is left
            // as it was.
            var request = fetcher
                .Fetch<SetPlayerDataRequestModel, SetPlayerDataResponseModel>("/players_api/set_data",
                    new SetPlayerDataRequestModel
                    {
                        Player = playerData
                    }, token);

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task));
        }
        
        //------------------------------------------------
        // ContactUs
        public Task ContactUs(string email, string text)
        {
            var token = GameApp.Auther.GetAccessToken();

            // The message type is sent as its integer value, and the OS and GPU names come from
            // Unity's SystemInfo so the report describes the current device.
            var request = fetcher
                .Fetch<ContactUsRequestModel, ContactUsResponseModel>("/feedback_api/contact_us",
                    new ContactUsRequestModel {
                        MessageType = (int)MessageType.TextMessage,
                        Email = email,
                        Description = text,
                        GameVersion = GameApp.GameVersion,
                        DeviceType = GameApp.DeviceType,
                        OperatingSystem = SystemInfo.operatingSystem,
                        GraphicsDeviceName = SystemInfo.graphicsDeviceName
                    }, token);

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task));
        }
        //-----------------------------------------------
        // Jackpot winners
        public Task<List<JackpotWinner>> GetJackpotWinners()
        {
            var token = GameApp.Auther.GetAccessToken();

            // The request body is empty; only the access token is sent with it.
            var request = fetcher
                .Fetch<JackpotWinnerRequestModel, JackpotWinnerResponseModel>("/common_api/get_jackpot_winners", new JackpotWinnerRequestModel { }, token);

            return request.AssertNotNull()
                .SThen(task => GameApp.Auther.HandleResponseAuther(task))
                .SThen(task => GameApp.TimeSyncer.HandleResponseTimeSync(task))
                .SThen(task => GameApp.Maintainer.HandleMaintenance(task))
                .OkResult(respServer =>
                    {
                        return respServer.Winners;
                    });
        }
		//----------------------------------------------------------------
		//Slotmachines
		public Task<SlotmachineConfigurationData> DownloadSlotmachineConfiguration(string slotmachineAlias, int version)
		{
			// Sent without an access token, with TestGroupId fixed to the string "0". Only the
			// payload is extracted; the auth, time-sync and maintenance handlers are not run.
			var request = fetcher
				.Fetch<GetSlotmachineConfigurationRequestModel, GetSlotmachineConfigurationResponseModel>
            ("/slots_api/configuration",
					 new GetSlotmachineConfigurationRequestModel { SlotmachineAlias = slotmachineAlias, TestGroupId = "0", Version = version });
			return request.AssertNotNull().OkResult(respServer =>
			{
				return respServer.Slotmachine;
			});
		}
        //---------------------------------------------------------------
        // Freebie
        public Task<GetFreebieDataResponceModel> GetFreebieData(string promoCode)
        {
            var token = GameApp.Auther.GetAccessToken();

            var request = fetcher
                .Fetch<GetFreebieDataRequestModel, GetFreebieDataResponceModel>
                ("/common_api/get_freebie_data", new GetFreebieDataRequestModel { PromoCode = promoCode }, token);

            // The response model is returned whole, without the usual handler chain, so the caller
            // reads the freebie fields itself.
            return request.SThen(resp => resp);
        }
    }
}

// Stand-in for the DeltaDNA analytics SDK (the collect and engage services are not here): each
// recorded event is written to the log with its parameters, and push registration fails.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using UnityEngine;

namespace DeltaDNA
{
    /// <summary>A MonoBehaviour that exists once: Instance finds it or creates it on its own GameObject.</summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                }
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        /// <summary>Called when the object is destroyed; the next Instance makes a new one.</summary>
        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>The SDK's entry point.</summary>
    public class DDNA : Singleton<DDNA>
    {
        public Settings Settings { get; } = new Settings();

        public Notifications IosNotifications { get; } = new Notifications();

        public Notifications AndroidNotifications { get; } = new Notifications();

        public bool HasStarted { get; private set; }

        public string ClientVersion { get; set; }

        public string UserID { get; set; }

        /// <summary>Always null: push registration never succeeds here.</summary>
        public string PushNotificationToken
        {
            get { return null; }
        }

        public string AndroidRegistrationID
        {
            get { return null; }
        }

        public void StartSDK(string envKey, string collectURL, string engageURL, string userID)
        {
            this.UserID = userID;
            this.HasStarted = true;
            Debug.Log("DDNA started for user " + userID);
        }

        public void NewSession()
        {
            Debug.Log("DDNA new session");
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            Debug.Log("DDNA event " + gameEvent.name + " " + JsonConvert.SerializeObject(gameEvent.parameters));
        }
    }

    /// <summary>The SDK's settings.</summary>
    public class Settings
    {
        public bool OnFirstRunSendNewPlayerEvent { get; set; }

        public bool OnInitSendClientDeviceEvent { get; set; }

        public bool OnInitSendGameStartedEvent { get; set; }

        public bool DebugMode { get; set; }

        /// <summary>Five minutes, the SDK's usual session timeout.</summary>
        public int SessionTimeoutSeconds { get; set; } = 5 * 60;
    }

    /// <summary>Push notifications of one platform. There is no push service here, so registering fails.</summary>
    public class Notifications
    {
        public event Action<string> OnDidRegisterForPushNotifications;

        public event Action<string> OnDidFailToRegisterForPushNotifications;

        /// <summary>The deep link of the push notification that opened the game; none here.</summary>
        public string PushDeeplinkData { get; set; }

        public void RegisterForPushNotifications(bool secondary = false)
        {
            this.OnDidFailToRegisterForPushNotifications?.Invoke("push notifications are not available here");
        }
    }

    /// <summary>Named values; nested Params, Products and lists are written into the log as JSON.</summary>
    public class Params
    {
        [JsonExtensionData]
        protected readonly IDictionary<string, object> values = new Dictionary<string, object>();

        public Params AddParam(string key, object value)
        {
            this.values[key] = value;
            return this;
        }
    }

    /// <summary>Currencies and items spent or received.</summary>
    public class Product : Params
    {
        public void SetRealCurrency(string type, int amount)
        {
            this.AddParam("realCurrency", new Params().AddParam("realCurrencyType", type).AddParam("realCurrencyAmount", amount));
        }

        public void AddVirtualCurrency(string name, string type, int amount)
        {
            this.Add("virtualCurrencies", new Params().AddParam("virtualCurrencyName", name).AddParam("virtualCurrencyType", type).AddParam("virtualCurrencyAmount", amount));
        }

        public void AddItem(string name, string type, int amount, string quality)
        {
            this.Add("items", new Params().AddParam("itemName", name).AddParam("itemType", type).AddParam("itemAmount", amount).AddParam("itemQuality", quality));
        }

        private void Add(string key, Params entry)
        {
            if (!this.values.ContainsKey(key))
            {
                this.values[key] = new List<Params>();
            }
            ((List<Params>)this.values[key]).Add(entry);
        }
    }

    /// <summary>An event with its parameters, for DDNA.RecordEvent.</summary>
    public class GameEvent
    {
        internal readonly string name;
        internal readonly Params parameters = new Params();

        public GameEvent(string name)
        {
            this.name = name;
        }

        public GameEvent AddParam(string key, object value)
        {
            this.parameters.AddParam(key, value);
            return this;
        }
    }

    /// <summary>Facts about this device, from .NET. Country and manufacturer are not known here.</summary>
    public static class ClientInfo
    {
        public static string DeviceName
        {
            get { return Environment.MachineName; }
        }

        public static string DeviceType
        {
            get { return "PC"; }
        }

        public static string DeviceModel
        {
            get { return RuntimeInformation.OSArchitecture.ToString(); }
        }

        public static string OperatingSystem
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        public static string OperatingSystemVersion
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string TimezoneOffset
        {
            get
            {
                var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                return (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString("hhmm");
            }
        }

        public static string LanguageCode
        {
            get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName; }
        }

        public static string Locale
        {
            get { return CultureInfo.CurrentCulture.Name.Replace('-', '_'); }
        }

        public static string CountryCode
        {
            get { return null; }
        }

        public static string Manufacturer
        {
            get { return null; }
        }
    }
}

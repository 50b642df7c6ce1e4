using System;
using Assets.Scripts.Game;
using TeldaRen;
using Newtonsoft.Json;
using UnityEngine;

//this attaches to an in-scene gameobject that listens for conversion events back from AppsFlyer and reprots data to infrastructure/systems
//AppsFlyer sends "conversion data" also listens for deeplink events which are sent directly from the AppsFlyer plugin
public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
    private static AppsFlyerTrackerCallbacks _instance;

    /// <summary>
    /// Reuses an existing scene instance if one exists, otherwise creates a host object so callers
    /// always get a component.
    /// </summary>
    public static AppsFlyerTrackerCallbacks Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = (AppsFlyerTrackerCallbacks) FindObjectOfType(typeof(AppsFlyerTrackerCallbacks));
                if (!_instance)
                {
                    var container = new GameObject {name = "AppsFlyerTrackerCallbacks"};
                    _instance = (AppsFlyerTrackerCallbacks) container.AddComponent(typeof(AppsFlyerTrackerCallbacks));
                }
            }

            return _instance;
        }
    }

    public ConversionData ConversionData { get; private set; }
    public AppOpenAttribution AppOpenAttribution { get; private set; }

    private void Start()
    {
        // Keeps the listener alive across scene loads so later callbacks still find it.
        DontDestroyOnLoad(gameObject);
        LLogger.Current.Debug("[AppsFlyerTrackerCallbacks] Start");
    }

    public void Init()
    {
    }

    // Listens for conversion data
    public void didReceiveConversionData(string conversionData)
    {
        //only if we actually have data, ignore empty strings as they are actually OK
        try
        {
            // Empty input leaves the previous ConversionData unchanged; bad JSON is swallowed, so
            // it may stay null.
            if(!string.IsNullOrEmpty(conversionData))
                ConversionData = JsonConvert.DeserializeObject<ConversionData>(conversionData);
        }
        catch (Exception)
        {
            //ignore any problem deserializing, whatever came, its not the thing we expected
        }
    }

    // Listens for error during conversion data retrieval
    public void didReceiveConversionDataWithError(string error)
    {
        LLogger.Current.Error("[AppsFlyerTrackerCallbacks] got conversion data error = ", error);
    }

    public void didFinishValidateReceipt(string validateResult)
    {
        LLogger.Current.Debug("[AppsFlyerTrackerCallbacks] got didFinishValidateReceipt  = ", validateResult);
    }

    public void didFinishValidateReceiptWithError(string error)
    {
        LLogger.Current.Error("[AppsFlyerTrackerCallbacks] got вidFinishValidateReceiptWithError error = ", error);
    }

    //attribution data for deeplink support
    public void onAppOpenAttribution(string validateResult)
    {
        // The raw string is stored before parsing, so it is kept even when deserialization fails
        // or the input is empty.
        GameApp.RawAppOpenAttribution = validateResult;

        try
        {
            // On empty or invalid input AppOpenAttribution keeps its prior value, possibly null.
            if (!string.IsNullOrEmpty(validateResult))
                AppOpenAttribution = JsonConvert.DeserializeObject<AppOpenAttribution>(validateResult);
        }
        catch (Exception)
        {
            // ignore
        }

        LLogger.Current.Debug("[AppsFlyerTrackerCallbacks] got onAppOpenAttribution  = ", validateResult);
    }

    //attribution data for deeplink support
    public void onAppOpenAttributionFailure(string error)
    {
        LLogger.Current.Error("[AppsFlyerTrackerCallbacks] got onAppOpenAttributionFailure error = ", error);
    }

    public void onInAppBillingSuccess()
    {
        LLogger.Current.Debug("[AppsFlyerTrackerCallbacks] got onInAppBillingSuccess succcess");
    }

    public void onInAppBillingFailure(string error)
    {
        LLogger.Current.Error("[AppsFlyerTrackerCallbacks] got onInAppBillingFailure error = ", error);
    }
}

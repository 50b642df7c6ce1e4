// Stand-in for the Facebook SDK for Unity (Facebook.Unity; the sign-in service is not here): init
// succeeds, log-in succeeds with a token made from the device id, graph calls answer with an error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Methods of a graph call.</summary>
    public enum HttpMethod
    {
        GET
    }

    /// <summary>A signed-in user's access token.</summary>
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; internal set; }
    }

    /// <summary>The answer to a call.</summary>
    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        IDictionary<string, object> ResultDictionary { get; }
    }

    /// <summary>The answer to a log-in.</summary>
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    /// <summary>The answer to a graph call.</summary>
    public interface IGraphResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }

        public bool Cancelled { get; set; }

        public IDictionary<string, object> ResultDictionary { get; set; }

        public AccessToken AccessToken { get; set; }
    }

    /// <summary>The SDK's entry points. Callbacks are called at once.</summary>
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = "fb-" + SystemInfo.deviceUniqueIdentifier };
            callback(new Result { AccessToken = AccessToken.CurrentAccessToken });
        }

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback, IDictionary<string, string> formData)
        {
            callback(new Result { Error = "Graph API is not available here" });
        }
    }
}

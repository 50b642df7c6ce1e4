/*
 * Reads campaign, deep-link and media-source values out of the query string of an attribution link
 * and writes them onto the same AppOpenAttribution object, which is then returned; an empty link
 * gives null. The query is split on "&" and each piece is tested in turn for the c=, af_dp= and
 * id= patterns. When a key repeats, the last match wins.
 */
namespace Assets.Scripts.Game
{
    using System;
    using System.Text.RegularExpressions;

    public static class AppOpenAttributionTransformer
    {
        public static AppOpenAttribution TransformAppOpenAttributionForIOS(AppOpenAttribution appOpenAttribution)
        {
            if (string.IsNullOrEmpty(appOpenAttribution.link))
            {
                return null;
            }
            var uri = new Uri(appOpenAttribution.link);
            if (uri.Query == null)
            {
                return null;
            }
            // Uri.Query keeps its leading "?", so the first piece of the split starts with it; the
            // id pattern below allows for that.
            string _in = uri.Query;
            string[] source = Regex.Split(_in, "&");
            foreach (var item in source)
            {
                if (Regex.IsMatch(item, "c="))
                {
                    // Splitting "c=summer" gives "" and "summer"; the empty piece is skipped, so
                    // campaign becomes "summer".
                    string[] strArray2 = Regex.Split(item, "c=");
                    foreach (string str2 in strArray2)
                    {
                        if (!string.IsNullOrEmpty(str2))
                        {
                            appOpenAttribution.campaign = str2;
                        }
                    }
                }
                if (Regex.IsMatch(item, "af_dp="))
                {
                    var strArray = Regex.Split(item, "af_dp=");
                    foreach (var _in2 in strArray)
                    {
                        if (!string.IsNullOrEmpty(_in2) && Regex.IsMatch(_in2, "%3A%2F%2F"))
                        {
                            // The deep link arrives URL-encoded, so "%3A%2F%2F" is "://". For
                            // example, "af_dp=myapp%3A%2F%2Fhome" yields scheme "myapp" and host
                            // "home", and af_deeplink is set to "true".
                            var strArray3 = Regex.Split(_in2, "%3A%2F%2F");
                            if (strArray3.Length > 1)
                            {
                                appOpenAttribution.host = strArray3[1];
                                appOpenAttribution.af_deeplink = "true";
                                appOpenAttribution.scheme = strArray3[0];
                            }
                        }
                    }
                }
                if (Regex.IsMatch(item, "af_web_dp="))
                {
                    var strArray = Regex.Split(item, "af_web_dp=");
                    foreach (var _ in strArray)
                    {
                        if (!string.IsNullOrEmpty(_))
                        {
                            continue;
                        }
                    }
                }
                if (Regex.IsMatch(item, "^\\??p?id="))
                {
                    // For "?pid=abc" the split gives "?p" and "abc"; the piece holding "?" is
                    // skipped, so media_source becomes "abc".
                    string[] strArray2 = Regex.Split(item, "id=");
                    foreach (string str2 in strArray2)
                    {
                        if (!string.IsNullOrEmpty(str2) && !str2.Contains("?"))
                        {
                            appOpenAttribution.media_source = str2;
                        }
                    }
                }
            }
            return appOpenAttribution;
        }
    }
}

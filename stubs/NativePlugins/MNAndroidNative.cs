// Stand-in for the native plugins' Android calls (MNAndroidNative; Android is not here): the store
// rating page is opened as a URL.
using UnityEngine;

/// <summary>Android-only calls of the native plugins.</summary>
public static class MNAndroidNative
{
    public static void RedirectStoreRatingPage(string url)
    {
        Application.OpenURL(url);
    }
}

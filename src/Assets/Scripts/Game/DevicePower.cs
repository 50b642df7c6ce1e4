/*
 * Reads Android's Build.VERSION.SDK_INT through a Java class handle and treats API level 21 or
 * higher as good performance.
 */
using UnityEngine;

namespace Assets.Scripts.Game
{
    public static class DevicePower {
        public static bool IsGoodPerfomance(){
            int version = GetSDKLevel();
            return version >= 21;
        }
        static int GetSDKLevel()
        {
            AndroidJavaClass clsVersion = new AndroidJavaClass("android.os.Build$VERSION");
            int apiLevel = clsVersion.GetStatic<int>("SDK_INT");
            return apiLevel;
        }
    }
}

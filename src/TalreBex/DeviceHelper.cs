/*
 * Turns the screen's never-sleep mode on or off, writing Screen.sleepTimeout only when the
 * requested state differs from the current one.
 */
using UnityEngine;

namespace TalreBex
{
    public static class DeviceHelper
    {
        public static void SetScreenNeverSleep(bool neverSleep)
        {
            var current = Screen.sleepTimeout == SleepTimeout.NeverSleep;
            if (neverSleep != current)
            {
                if (neverSleep)
                {
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                }
                else
                {
                    // Turning it off restores SystemSetting. A custom timeout already counts as
                    // not never-sleep, so it is left untouched.
                    Screen.sleepTimeout = SleepTimeout.SystemSetting;
                }
            }
        }
    }
}

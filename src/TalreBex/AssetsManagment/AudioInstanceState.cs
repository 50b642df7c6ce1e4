/*
 * Playback states of an audio instance, including paused while still scheduled.
 */
namespace TalreBex.AssetsManagment
{
    public enum AudioInstanceState
    {             
        Scheduled,
        Playing, 
        Paused,
        ScheduledPaused,
        Stopped
    }
}

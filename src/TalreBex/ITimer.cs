/*
 * Supplies a timestamp counted in seconds, as an int.
 */
namespace TalreBex
{
    public interface ITimer
    {
        int SecondsTimeStamp();
    }
}

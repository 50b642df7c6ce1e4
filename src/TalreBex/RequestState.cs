/*
 * States a request can be in: requesting, handling, canceled, Colmpleted.
 */
namespace TalreBex
{
    public enum RequestState
    {
        Requesting,
        Handling,
        Canceled,
        Colmpleted
    }
}

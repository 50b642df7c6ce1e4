/*
 * Negative client error codes; the values jump from -1002 to -1008.
 */
namespace TalreBex.Errors
{
    public enum Error
    {
        Client_General_Error = -1000,
        Fetch_Fail = -1001,
        Fetch_Bad_Format = -1002,
        ConnectionError =  -1008,
        Canceled = -1009
    }
}

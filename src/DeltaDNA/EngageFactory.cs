
/*
 * Callback signature receiving response text, status code and error text.
 */
namespace DeltaDNA
{
    public delegate void EngageResponse(string response, int statusCode, string error);
}

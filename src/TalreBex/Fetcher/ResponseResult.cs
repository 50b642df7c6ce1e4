/*
 * A parser's outcome: Error on failure, otherwise the parsed Response, which may be null.
 */
using TalreBex.Response;

namespace TalreBex.Fetcher
{
    public class ResponseResult
	{
        public Response<object> Error { get; set; }
        public object Response { get; set; }
	}
}

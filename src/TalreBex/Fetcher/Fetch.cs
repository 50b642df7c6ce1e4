/*
 * IFetcher sends a class-typed input to a url and returns a class-typed output. It takes an
 * optional access token, base url and method, and an optional parser that turns text, error and
 * target type into a ResponseResult. IResponseParser provides such parsing and has a settable JSON
 * convertor.
 */
using TalreBex.Helpers;
using System.Threading.Tasks;

namespace TalreBex.Fetcher
{
    public interface IFetcher
    {
        Task<TOutput> Fetch<TInput, TOutput>( string url,
                                              TInput inputObject,
                                              string accessToken = null,
                                              string baseUrl = null, string method = null,
                                              System.Func<string, string, System.Type, ResponseResult> parseResponse = null )
            where TInput : class
            where TOutput : class;
    }

    public interface IResponseParser
    {
        Convertors.IJsonConvertor JsonConvertor { get; set; }
        ResponseResult ParseResponse( string text, string error, System.Type type );
    }
}

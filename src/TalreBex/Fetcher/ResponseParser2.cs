/*
 * Parses the whole response body straight into the requested type, with no envelope or status
 * check. Only a transport error (-1008) or a null parse result (-1002) produces an error.
 */
using System;
using TalreBex.Convertors;
using TalreBex.Response;
using Newtonsoft.Json.Serialization;

namespace TalreBex.Fetcher
{
	public class ResponseParser2 : IResponseParser
	{
		public class ResponseModel
		{
			// {"error":{"code":1201008,"message":"String"}}
			public Response<object> error { get; set; }
		}

		public ResponseParser2(IJsonConvertor jsonConvertor)
		{
			JsonConvertor = jsonConvertor;
		}

		public IJsonConvertor JsonConvertor { get; set; }

		/* status 200
			{
			   "data": {"Result": 1, "Data": ""}
			}
		*/

		public ResponseResult ParseResponse(string text, string error, Type type)
		{
			Response<object> apiError = null;
			object response = null;

			var responseText = text;
			var e = error;
			if (!string.IsNullOrEmpty(e))
			{
				// The transport error text follows the body in the message, separated by a comma.
				apiError = new Response<object>
				{
					ErrorCode = -1008,
					ErrorMessage = responseText + ", " + e
				};
			}
			else
			{
				var r = JsonConvertor.ParseJson(responseText, type);
				if (r == null)
				{
					apiError = new Response<object>
					{
						ErrorCode = -1002
					};
 				}
				else
				{
					response = r;
				}
			}
			return new ResponseResult
			{
				Error = apiError,
				Response = response
			};
		}
	}
}

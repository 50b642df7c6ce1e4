/*
 * Parses an HTTP response wrapped in a Response envelope. A transport error becomes code -1008 and
 * unparsable text becomes -1002. An envelope for which IsOk is false keeps its own code and
 * message; otherwise the Data field is converted to the requested type.
 */
using System;
using TalreBex.Convertors;
using TalreBex.Response;
using Newtonsoft.Json.Serialization;

namespace TalreBex.Fetcher
{
	public class ResponseParser1 : IResponseParser
	{
		public ResponseParser1(IJsonConvertor jsonConvertor)
		{
			JsonConvertor = jsonConvertor;
		}

		public IJsonConvertor JsonConvertor { get; set; }


		/* status 200
			 {
                "Data": "{\"CharacterID\":898709,\"CharacterEXP\":5810098}"
             }

            from API
            {
                "Data": {
                "CharacterID": 0,
                "CharacterDeleteDay": 0,
                "CharacterDeleteTime": -62135596800,
                "NextMainScenarioNo": 1120020
                }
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
				apiError = new Response<object>
				{
					ErrorCode = -1008,
					ErrorMessage = responseText + ", " + e
				};
			}
			else
			{
				var r = JsonConvertor.ParseJson<Response<object>>(responseText);
				if (r == null)
				{
					apiError = new Response<object>
					{
						ErrorCode = -1002
					};
				}
				else
				{
					if (!r.IsOk())
					{
						apiError = new Response<object>
						{
							Data = null,
							ErrorCode = r.ErrorCode,
							ErrorMessage = r.ErrorMessage
						};
					}
					else
					{
						// The text is parsed a second time as a JObject so the raw Data value can
						// be re-read and converted to the runtime type.
						var jObj = Newtonsoft.Json.Linq.JObject.Parse(responseText);
						if (jObj != null)
						{
							foreach (var prop in jObj.Properties())
							{
								if (prop.Name == "Data" || prop.Name == "data")
								{
									// A string value yields its unquoted text, so in the first
									// sample above Data becomes
									// {"CharacterID":898709,"CharacterEXP":5810098} and is parsed
									// again. With no Data or data property, Response stays null
									// and no error is set.
									response = JsonConvertor.ParseJson(prop.Value.ToString(), type);
								}
							}
						}
					}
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

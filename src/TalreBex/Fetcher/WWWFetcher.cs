/*
 * Implements IFetcher on top of WWWExt. Each Fetch joins a base URL with a path and merges the
 * fixed extra headers with an optional Authorization token. It then picks the given or default
 * response parser and runs one request on a fresh WWWExt. The public fields are read on every
 * call, so changing them affects later fetches.
 */
using System;
using System.Threading.Tasks;
using TalreBex.Convertors;
using SpicyPixel.Threading;
using System.Collections.Generic;
using TalreBex.Errors;
using TalreBex.Helpers;
using TalreBex.Response;
using Newtonsoft.Json.Linq;
using SpicyPixel.Threading.Tasks;
using UnityEngine;

namespace TalreBex.Fetcher
{
	public class WWWFetcher : IFetcher
	{
		public IJsonConvertor JsonConvertor;
		public string BaseUrl;
		public Dictionary<string, string> AdditionalHeader = new Dictionary<string, string>();
		public IResponseParser DefaultResponseParser;

		public WWWFetcher(IJsonConvertor jsonConvertor, string baseUrl,
			Dictionary<string, string> additionalHeader, IResponseParser responseParser)
		{
			JsonConvertor = jsonConvertor;
			BaseUrl = baseUrl;
			AdditionalHeader = AdditionalHeader.AppendDictionary(additionalHeader);
			DefaultResponseParser = responseParser;
		}

		public Task<TOutput> Fetch<TInput, TOutput>(string url, TInput inputObject, string accessToken = null, string baseUrl = null,
			string method = null, Func<string, string, Type, ResponseResult> parseResponse = null) where TOutput : class where TInput : class
		{
			// The token is replaced by *** so its value never reaches the log.
			TeldaRen.LLogger.Current.DebugTagFormat("fetch", "FetchRequest url={0} token={1} input={2} baseUrl={3}", url,
				accessToken != null ? "***" : null, inputObject, baseUrl);
			var head = new Dictionary<string, string>().AppendDictionary(AdditionalHeader);
			if (accessToken != null)
			{
				// The token is sent as given, with no scheme prefix. AdditionalHeader must not
				// already hold Authorization, because Dictionary.Add throws on a duplicate key.
				head.Add("Authorization", accessToken);
			}

			// No separator is inserted: BaseUrl "api/" plus url "user" gives "api/user".
			var fullUrl = string.IsNullOrEmpty(baseUrl) ? BaseUrl + url : baseUrl + url;
			var parseResponse1 = parseResponse ?? DefaultResponseParser.ParseResponse;
			return new WWWExt(JsonConvertor)
				.Request<TInput, TOutput>(fullUrl, inputObject, head, parseResponse1, method)
				.SThen(taskResult =>
				{
					var exception = taskResult.GetResponseException();
					object res;
					if (!taskResult.IsFaulted)
					{
						res = taskResult.Result;
					}
					else
					{
						res = exception ?? taskResult.Exception as Exception;
					}
					// The original task is returned, so callers see the same result or fault.
					return taskResult;
				});
		}
	}
}

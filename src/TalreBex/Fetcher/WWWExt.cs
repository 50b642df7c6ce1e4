using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TalreBex.Convertors;
using TalreBex.Errors;
using TalreBex.Helpers;
using TalreBex.Response;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;
using UnityEngine;

namespace TalreBex.Fetcher
{
	public class WWWExt
	{
		private readonly IJsonConvertor jsonConvertor;
		/// <summary>
		/// Shared between the private Request and its continuation, so an instance handles only one
		/// request at a time.
		/// </summary>
		private WWW request;

		public WWWExt(IJsonConvertor jsonConvertor)
		{
			this.jsonConvertor = jsonConvertor;
		}

		public class WWWRequest
		{
			public Dictionary<string, string> Header { get; set; }
			public byte[] Bytes { get; set; }
			public string Text { get; set; }
		}

		private IEnumerator RequestCoroutine()
		{
			while (!request.isDone)
			{
				// Returns control to the fiber scheduler between isDone checks instead of
				// blocking.
				yield return FiberInstruction.YieldToAnyFiber;
			}
		}

		private WWWRequest BuildWWWRequest<TInput>(TInput inputObject, Dictionary<string, string> head, string method = null) where TInput : class
		{
			// A null method counts as non-GET, so by default the input is sent as a JSON body.
			if (method != "GET")
			{
				var json = jsonConvertor.ToJson(inputObject);
				var enc = new UTF8Encoding();
				// Content-Length is the UTF-8 byte count, not the character count; {"a":1} gives
				// 7.
				var postData = enc.GetBytes(json);
				var requestHeader = new Dictionary<string, string>
				{
					{"Content-Type", "application/json"}, {"Content-Length", postData.Length.ToString()}
				};
				requestHeader.AppendDictionary(head);
				return new WWWRequest
				{
					Bytes = postData,
					Header = requestHeader,
					Text = json
				};
			}
			else
			{
				return new WWWRequest
				{
					Bytes = null,
					Header = new Dictionary<string, string>(head),
					Text = null
				};
			}
		}

		private Task<TOutput> BuildResponse<TOutput>(WWW www, Func<string, string, Type, ResponseResult> parseResponse)
			where TOutput : class
		{
			var text = www.text;
			var error = www.error;
			var result = parseResponse(text, error, typeof(TOutput));
			Task<TOutput> ret;
			if (result.Error != null)
			{
				ret = result.Error.ToTaskExeption<TOutput>();
			}
			else
			{
				// The as-cast yields null, not an exception, when the parsed object is not a
				// TOutput.
				ret = Task.FromResult(result.Response as TOutput);
			}
			return ret;
		}

		private Task<TOutput> Request<TOutput>(string url, WWWRequest wwwRequest, Func<string, string, Type, ResponseResult> parseResponse,
			string method = null) where TOutput : class
		{
			try
			{
				if (method != "GET")
				{
					request = new WWW(url, wwwRequest.Bytes, wwwRequest.Header);
				}
				else
				{
					// With no post data, Unity's WWW sends a GET.
					request = new WWW(url, null, wwwRequest.Header);
				}
			}
			catch (Exception e)
			{
				return HelpersResponse.ToTaskExeption<TOutput>(Error.Fetch_Fail, e);
			}
			return Task.Factory.StartNew(RequestCoroutine(), UnityThread.Scheduler)
				.SThen(task =>
				{
					try
					{
						return BuildResponse<TOutput>(request, parseResponse);
					}
					catch (Exception e)
					{
						return HelpersResponse.ToTaskExeption<TOutput>(Error.Fetch_Fail, e);
					}
					finally
					{
						try
						{
							// maby crush
							if (request != null)
							{
								request.Dispose();
							}
						}
						catch (Exception)
						{
						}
					}
				});
		}

		public Task<TOutput> Request<TInput, TOutput>(string url, TInput inputObject, Dictionary<string, string> head,
			Func<string, string, Type, ResponseResult> parseResponse, string method = null)
			where TInput : class
			where TOutput : class
		{
			WWWRequest wwwRequest;
			try
			{
				wwwRequest = this.BuildWWWRequest(inputObject, head, method);
			}
			catch (Exception e)
			{
				return HelpersResponse.ToTaskExeption<TOutput>(Error.Fetch_Fail, e);
			}

			return this.Request<TOutput>(url, wwwRequest, parseResponse, method);
		}
	}
}

/*
 * Wraps Json.NET so the rest of the library turns JSON into objects and back through one shared
 * settings object. That object sets camel-case property names and adds a BooleanConverter, and the
 * same settings serve typed parsing, runtime-typed parsing and compact single-line serialization
 * alike.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TalreBex.Convertors
{

	using JsonSerializerSettings = Newtonsoft.Json.JsonSerializerSettings;

	public class JsonNetConvertor : IJsonConvertor
	{
		public readonly JsonSerializerSettings JsonSerializerSettings;

		public JsonNetConvertor()
		{
            JsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            JsonSerializerSettings.Converters.Add(new BooleanConverter());
		}

		public T ParseJson<T>(string json) where T : class
		{
			return JsonConvert.DeserializeObject<T>(json, JsonSerializerSettings);
		}

		public object ParseJson(string json, Type type)
		{
			return JsonConvert.DeserializeObject(json, type, JsonSerializerSettings);
		}

		public string ToJson<T>(T data) where T : class
		{
			return JsonConvert.SerializeObject(data, Newtonsoft.Json.Formatting.None, JsonSerializerSettings);
		}
		
		public string GetProperty(string json, string properyName)
		{
			var jObj  = JObject.Parse(json);
			// Reads one top-level property only. A string value comes back without its quotes,
			// while an object or array value comes back as indented JSON text.
			var value = jObj[properyName].ToString();
			return value;
		}
	}
}

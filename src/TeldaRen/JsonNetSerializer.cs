/*
 * Serializes objects to compact JSON with camelCase property names, so LogMessage becomes
 * "logMessage". The settings object is public and can be changed after construction.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TeldaRen
{
    public class JsonNetSerializer : ISerializer
    {
        public readonly JsonSerializerSettings JsonSerializerSettings;

        public JsonNetSerializer()
        {
            JsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
        }

        public string Serialize<T>(T data) where T : class
        {
            return JsonConvert.SerializeObject(data, Formatting.None, JsonSerializerSettings);
        }
    }
}

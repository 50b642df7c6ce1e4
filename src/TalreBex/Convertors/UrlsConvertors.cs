/*
 * Provides Newtonsoft.Json converters for loosely typed input: booleans written as words or
 * digits, fields that hold CSV text, and dictionaries given either as JSON objects or as arrays of
 * key/value pairs. Each converter is chosen through its CanConvert check, and the CSV converter
 * accepts only the types registered on its own instance.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace TalreBex.Convertors
{
	public class BooleanConverter : JsonConverter
	{
		public BooleanConverter(){
		}
		private static System.Collections.Generic.Dictionary<string, int> aux;
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// This writes the strings "true" and "false" rather than JSON booleans, and ReadJson
			// reads them back.
			writer.WriteValue(((bool)value) ? "true" : "false");
		}

		/// <summary>
		/// A null or empty token reads as false. The text is lowercased and trimmed before
		/// matching, so " Yes " becomes "yes" and reads as true, and a JSON boolean true becomes
		/// "True" and then "true".
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			object temp = reader.Value;
			if (temp == null)
			{
				return false;
			}
			var stringBool = temp.ToString();
			if (string.IsNullOrEmpty(stringBool))
			{
				return false;
			}

			stringBool = stringBool.ToLower();
			stringBool = stringBool.Trim();
			switch (stringBool)
			{
				case "true":
				case "yes":          
				case "y":
				case "1":
					return true;

				case "false":
				case "no":          
				case "n":
				case "0":
					return false;
			}


			// Other text goes to a new default JsonSerializer instead of the serializer passed in,
			// so the caller's settings and converters do not apply here.
			return new JsonSerializer().Deserialize(reader, objectType);
		}

		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof (bool);
		}
	}

	public class CsvConverter : JsonConverter
	{
		public CsvConverter(){
		}
		System.Collections.Generic.List<Type> availableTypes = new System.Collections.Generic.List<Type>();
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			var jsonText = string.Empty;
			writer.WriteValue(TalreBex.Helpers.CsvReader.GetCsvFromJson(jsonText));
		}

		/// <summary>
		/// An array token is deserialized directly. A string token is read as CSV, with rows split
		/// on newlines and fields on commas, turned into JSON and deserialized into objectType. A
		/// null or empty value gives null.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			object temp = reader.Value;
			if (reader.TokenType == JsonToken.StartArray)
			{
				return new JsonSerializer().Deserialize(reader, objectType);
			}
			if (temp == null)
			{
				return null;
			}
			var csvField = temp.ToString();
			if (string.IsNullOrEmpty(csvField))
			{
				return null;
			}
			var jsonString = TalreBex.Helpers.CsvReader.GetJson(csvField, '\n', ',');
			return JsonConvert.DeserializeObject(jsonString, objectType);
		}

		public override bool CanConvert(Type objectType)
		{
			// Only types added through AddAviableType are converted. Adding a type twice has no
			// effect, and removing an absent type does nothing.
			var index = availableTypes.IndexOf( objectType );
			return index > -1;
		}
		public void AddAviableType( Type objectType ) {
			var index = availableTypes.IndexOf( objectType );
			if( index == -1 ) {
				availableTypes.Add( objectType );
			}
		}
		public void RemoveAviableType( Type objectType ) {
			var index = availableTypes.IndexOf( objectType );
			if( index > -1  ) {
				availableTypes.RemoveAt( index );
			}
		}
	}
	public class JsonGenericDictionaryOrArrayConverter : JsonConverter
    {
		public JsonGenericDictionaryOrArrayConverter(){
		}
        /// <summary>
        /// This applies to types for which GetDictionaryKeyValueTypes yields exactly one key/value
        /// pair, and ReadJson uses that pair.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return objectType.GetDictionaryKeyValueTypes().Count() == 1;
        }

        /// <summary>
        /// With CanWrite false, the serializer writes these dictionaries itself and never reaches
        /// WriteJson.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

		/// <summary>
		/// ReadJson finds this method by its name through reflection, so renaming it breaks
		/// reading. It fills existingValue if that is a matching dictionary, and otherwise it fills
		/// a new one from the resolved contract's default creator.
		/// </summary>
		private object ReadJsonGeneric<TKey, TValue>(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var tokenType = reader.TokenType;
			var dictionary = existingValue as System.Collections.Generic.IDictionary<TKey, TValue>;

			// when no existing dictionary create one

			if (dictionary == null)
			{
				var contract = serializer.ContractResolver.ResolveContract(objectType);
				dictionary = (System.Collections.Generic.IDictionary<TKey, TValue>)contract.DefaultCreator();
			}

			if (tokenType == JsonToken.StartArray)
			{
				// populate the dictionary from an array of key value pairs

				var pairArray = new JsonSerializer().Deserialize<System.Collections.Generic.KeyValuePair<TKey, TValue>[]>(reader);

				// A null array returns existingValue, which may be null, and discards any
				// dictionary created above. A token that is neither an array nor an object returns
				// the dictionary unfilled.
				if (pairArray == null)
					return existingValue;

				// IDictionary.Add throws when a key repeats within the array or already exists in
				// existingValue.
				foreach (var pair in pairArray)
					dictionary.Add(pair);
			}
			else if (tokenType == JsonToken.StartObject)
			{
				// populate the dictionary from the json object

				serializer.Populate(reader, dictionary);
			}

			return dictionary;
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// This closes ReadJsonGeneric over the dictionary's key and value types, so the
			// generic IDictionary casts inside it work for any such type.
			var types = objectType.GetDictionaryKeyValueTypes()[0];
			var method          = GetType().GetMethod("ReadJsonGeneric" ,System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			var genericMethod   = method.MakeGenericMethod(types.Key, types.Value);

			return genericMethod.Invoke(this, new[] { reader, objectType,existingValue, serializer });
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}

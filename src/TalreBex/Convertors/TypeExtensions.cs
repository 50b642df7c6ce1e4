/*
 * Reflection helpers that find which IDictionary<,> key and value types a type implements,
 * counting the type itself when it is an interface.
 */
using System;
using System.Collections.Generic;

namespace TalreBex.Convertors
{
	public static class TypeExtensions
	{
		public static Type[] GetInterfacesAndSelf(this Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException();
			}
			
			// Type.GetInterfaces omits the interface itself, so it is placed at index 0; without
			// it, passing IDictionary<string,int> directly would yield no pair.
			if (type.IsInterface)
			{
				var interfaces = type.GetInterfaces();
				var all = new Type[1 + interfaces.Length];
				all[0] = type;
				interfaces.CopyTo(all, 1);
				return all;
			}
			else
			{
				return type.GetInterfaces();
			}
		}
		
		/// <summary>
		/// Example: Dictionary&lt;string,int&gt; yields one pair (string, int). A null type throws
		/// ArgumentNullException.
		/// </summary>
		public static List<KeyValuePair<Type, Type>> GetDictionaryKeyValueTypes(this Type type)
		{
			var keyValues = new List<KeyValuePair<Type, Type>>();
			var interfaces = type.GetInterfacesAndSelf();
			foreach (var intType in interfaces)
			{
				if (intType.IsGenericType &&
					intType.GetGenericTypeDefinition() == typeof(IDictionary<,>))
				{
					var generics = intType.GetGenericArguments();
					if (generics.Length == 2)
					{
						keyValues.Add(new KeyValuePair<Type, Type>(generics[0], generics[1]));
					}
				}
			}
			return keyValues;
		}
	}
}

/*
 * Builds the choices for a string field shown as a combobox. The list starts with an empty entry,
 * then adds every public static string constant from types whose StringConstAttribute Name matches
 * the given name. Types are searched in this attribute's assembly and then in Assembly-CSharp.
 * BaseUI.Key passes "ui-key", so its choices come from types tagged that way.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
	public class CustomComboboxAttribute : PropertyAttribute
	{
		private readonly string[] choices;

		public CustomComboboxAttribute(string name)
		{
			// The leading empty string lets the field stay unset.
			List<string> temp = new List<string> { string.Empty };
			List<Type> assemblyTypes = new List<Type>();
			List<Type> adsTypes = GetTypesWithHelpAttribute(typeof(CustomComboboxAttribute).Assembly, name);
			assemblyTypes.AddRange(adsTypes);

			Assembly vAssemblyCSharp = Assembly.Load("Assembly-CSharp");
			adsTypes = GetTypesWithHelpAttribute(vAssemblyCSharp, name);
			assemblyTypes.AddRange(adsTypes);

			if (assemblyTypes.Count > 0)
			{
				for (int index = 0; index < assemblyTypes.Count; index++)
				{
					Type type = assemblyTypes[index];
					FieldInfo[] fields = GetConstants(type);

					for (int i = 0; i < fields.Length; i++)
					{
						temp.Add(fields[i].GetValue(null) as string);
					}
				}
			}

			choices = temp.ToArray();
		}

		public string[] Choices
		{
			get
			{
				return choices;
			}
		}

		private static FieldInfo[] GetConstants(Type type)
		{
			List<FieldInfo> list = new List<FieldInfo>();

			FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Static
						  | BindingFlags.Public
						  | BindingFlags.FlattenHierarchy);

			foreach (FieldInfo fiInfo in fieldInfos)
			{
				// IsLiteral without IsInitOnly selects const fields and not static readonly ones;
				// FlattenHierarchy adds public constants inherited from base types.
				if (fiInfo.IsLiteral && !fiInfo.IsInitOnly && fiInfo.FieldType == typeof(string))
					list.Add(fiInfo);
			}

			return list.ToArray();
		}

		private static List<Type> GetTypesWithHelpAttribute(Assembly assembly, string name)
		{
			Type[] vTypes = assembly.GetTypes();
			List<Type> typesResult = new List<Type>();

			for (int i = 0; i < vTypes.Length; i++)
			{
				Type type = vTypes[i];

				var attributes = type.GetCustomAttributes(typeof(StringConstAttribute), true);

				if (attributes.Length > 0)
				{
					for (int j = 0; j < attributes.Length; j++)
					{
						StringConstAttribute attribute = attributes[j] as StringConstAttribute;

						// A type with several matching attributes is added once per match, and its
						// constants then appear that many times.
						if (attribute != null && attribute.Name == name)
						{
							typesResult.Add(type);
						}
					}
				}
			}

			return typesResult;
		}
	}
}

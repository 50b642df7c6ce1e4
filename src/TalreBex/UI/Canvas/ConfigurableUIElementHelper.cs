using System;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using TalreBex.Helpers;

namespace TalreBex.UI.Canvas
{
	/// <summary>
	/// configuration helper for configurable UI elements
	/// </summary>
	public static class ConfigurableUIElementHelper 
	{
		/// <summary>
		/// find configuration by type and id
		/// </summary>
		/// <typeparam name="T">any configuration class</typeparam>
		/// <param name="configs">list of the configurations</param>
		/// <param name="type">type of the element</param>
		/// <param name="id">element id</param>
		/// <returns>first configuration that fit parameters</returns>
		public static T FindConfiguration<T>(List<T> configs, string type, string id = null) where T : class, IUIElementConfiguration
		{
			if (configs == null)
				return null;
				
			for (int i = 0; i < configs.Count; i++)
			{
				T config = configs[i];
				if (!string.IsNullOrEmpty(type) && config.Type != type)
					continue;
				if (!string.IsNullOrEmpty(id) && config.Id != id)
					continue;
				return config;
			}

			return null;
		}

		/// <summary>
		/// instantiate element on scene
		/// </summary>
		/// <param name="prefabs">list of the prefabs</param>
		/// <param name="config">configuration for the prefab</param>
		/// <param name="container">parent <see cref="Transform"/> for the prefab</param>
		/// <param name="filter">additional filter for prefabs</param>
		public static TElement InstatiateElement<TConfigItem, TElement>(GameObject[] prefabs, TConfigItem config, Transform container, Func<GameObject, bool> filter = null) 
			where TConfigItem : class, IUIElementConfiguration
			where TElement : class, IConfigurablePopup
		{
			if (config == null)
				return null;
			GameObject template = prefabs.FindElement(go =>
			{
				if (filter != null && !filter(go))
					return false;

				var component = go.GetComponent<TElement>();
				return component != null && (component.Type == config.Type) && (component.Template.AreEqualWithNullEmpty(config.Template));

			});

			if (template != null)
			{
				// Create
				GameObject go = UnityEngine.Object.Instantiate(template) as GameObject;
				var component = go.GetComponent<TElement>();
				component.InititializeConfiguration(config);

				go.transform.SetParent(container);
				go.transform.localScale = new Vector3(1f, 1f, 1f);
				return component;
			}
			return null;
		}
	}
}

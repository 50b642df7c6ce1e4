/*
 * Loads AudioClips from Unity Resources by name and memoizes them in a per-instance dictionary, so
 * repeated requests for one name return the same clip object without reloading.
 */
using System.Collections.Generic;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using UnityEngine;

namespace TalreBex.AssetsManagment
{
	public class ResourceAudioClipProvider : IAudioClipProvider
	{
		private readonly Dictionary<string, AudioClip> cachedAudioClips = new Dictionary<string, AudioClip>();

		public ResourceAudioClipProvider()
		{
		}

		private const string ResourcesSoundPath = "";

		private AudioClip LoadAssetFromResources(string audioName)
		{
			AudioClip res = Resources.Load(ResourcesSoundPath + audioName) as AudioClip;
			
			return res;
		}

		public AudioClip GetAudioClip(string audioName, bool cache = true)
		{
			// A cached entry is returned whatever the cache flag says; only a miss reaches
			// Resources.Load.
			if (cachedAudioClips.ContainsKey(audioName))
			{
				var cachedClip = cachedAudioClips[audioName];
				return cachedClip;
			}
			
			var clip = LoadAssetFromResources(audioName);

			// With cache false the clip is still returned, but the next request for the same name
			// loads it again.
			if (cache)
			{
				cachedAudioClips.Add(audioName, clip);
			}

			return clip;
		}
	}
}

/*
 * Loads an audio file from the app's persistent data folder as an AudioClip without blocking the
 * main thread. Load runs the LoadSound coroutine as a task on UnityTaskFactory; the coroutine
 * waits for the WWW download, then for the clip's data to finish loading, and stores the clip in a
 * field that Load's continuation reads once the task completes. A missing file or a download error
 * surfaces as an exception.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using SpicyPixel.Threading.Tasks;
using UnityEngine;

namespace TalreBex.AssetsManagment
{
	// ReSharper disable once InconsistentNaming
	internal class SoundLoader
	{
		/// <summary>
		/// Written only at the end of LoadSoundStrict and read by Load's continuation after the
		/// coroutine has finished.
		/// </summary>
		private AudioClip audioClip;

		private IEnumerator LoadSoundStrict(string path, UnityEngine.AudioType audioType = UnityEngine.AudioType.UNKNOWN)
		{
			string wwwPath = path;
			WWW www = new WWW(wwwPath);
			
			while (!www.isDone) {
				yield return null;
			}
			
			string error = www.error;
			if (!string.IsNullOrEmpty(error))
			{
				throw new Exception(string.Format("SoundLoader WWW {0} raise error {1}", path, error));
			}
			var clip = www.GetAudioClip(true, false, audioType);

			// Leaves the loop on Failed as well, so a clip that fails to load is still stored and
			// returned rather than raising.
			while (clip.loadState != AudioDataLoadState.Loaded && clip.loadState != AudioDataLoadState.Failed)
			{
				yield return null;
			}
			
			audioClip = clip;
		}

		private IEnumerator LoadSound(string path, UnityEngine.AudioType audioType = UnityEngine.AudioType.UNKNOWN)
		{
			string fsPath = Path.Combine(UnityEngine.Application.persistentDataPath, path);
			// LoadSound has no yield, so this check runs when Load calls it: a missing file throws
			// straight out of Load before any task is created.
			if (File.Exists(fsPath))
			{
				string wwwPath = "file:///" + fsPath;
				return LoadSoundStrict(wwwPath, audioType);
			}
			else
			{
				throw new Exception(String.Format("SoundLoader FS not found {0}", path));
			}
		}

		public static Task<AudioClip> Load(string path)
		{
			var loader = new SoundLoader();

			return TaskHelpersThen.OkResult(
				UnityTaskFactory.Default.StartNew(loader.LoadSound(path)),
				task => loader.audioClip);
		}
	}
}

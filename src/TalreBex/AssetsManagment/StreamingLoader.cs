/*
 * Reads a file under StreamingAssets as raw bytes. When the combined path is a plain file path, it
 * is read synchronously and returned as a completed or faulted task. When the path contains a URL
 * scheme, the LoadCourotine coroutine fetches it through WWW on a Unity task, and the continuation
 * returns the bytes it stored in the raw field.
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
	public class StreamingLoader
	{
		/// <summary>
		/// Filled only after a download without error; read by Load's continuation.
		/// </summary>
		private byte[] raw;

		private IEnumerator LoadCourotine(string path)
		{
			if (path.Contains("://") || File.Exists(path))
			{
				string wwwPath = path;
				WWW www = new WWW(wwwPath);
			
				while (!www.isDone) {
					yield return null;
				}
			
				string error = www.error;
				if (!string.IsNullOrEmpty(error))
				{
					throw new Exception(string.Format("StreamingLoader WWW {0} raise error {1}", path, error));
				}
				
				raw = www.bytes;
			}
			else
			{
				throw new Exception(string.Format("StreamingLoader FS not found {0}", path));
			}
		}

		public static Task<byte[]> Load(string path)
		{
			string fsPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, path);
			
			// Any path without "://" is read directly; a missing or unreadable file becomes a
			// faulted task through the catch instead of a thrown exception.
			if (!fsPath.Contains("://"))
			{
				try
				{
					var bytes = File.ReadAllBytes(fsPath);
					return Task.FromResult(bytes);
				}
				catch (Exception e)
				{
					return TaskExceptionHelper.ToTask<byte[]>(e);
				}
			}
			
			var loader = new StreamingLoader();
			
			// This passes the full fsPath; the coroutine skips File.Exists for URL-style paths.
			return TaskHelpersThen.OkResult(
				UnityTaskFactory.Default.StartNew(loader.LoadCourotine(fsPath)),
				task => loader.raw);
		}
	}
}

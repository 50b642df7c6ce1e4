/*
 * Downloads an image with WWW and wraps the whole texture as a centre-pivoted Sprite, returned as
 * a Task. Load creates a loader per call, runs Download as a Unity coroutine and reads the
 * loader's sprite field once it ends.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using SpicyPixel.Threading.Tasks;

namespace TalreBex.AssetsManagment
{
    class ImageWwwLoader
    {
        Sprite sprite;

        IEnumerator Download(string url)
        {
            // A null or empty URL ends the coroutine without error, so the task resolves with a
            // null sprite.
            if (string.IsNullOrEmpty(url))
            {
                yield break;
            }

            WWW www = new WWW(url);
            // Polls once per frame until the request finishes.
            while (!www.isDone)
            {
                yield return null;
            }

            var error = www.error;
            // Errors and missing textures are thrown from the coroutine, which faults the task
            // returned by Load.
            if (!string.IsNullOrEmpty(error))
            {
                throw new Exception(string.Format("ImageWwwLoader WWW {0} raise error {1}", url, error));
            }

            var texture = www.texture;
            if (texture == null)
            {
                throw new Exception(string.Format("ImageWwwLoader WWW {0} texture s null", url));
            }

            sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public static Task<Sprite> Load(string url)
        {
            var loader = new ImageWwwLoader();
            return UnityTaskFactory.Default.StartNew(loader.Download(url)).OkResult(task=>loader.sprite);
        }
    }
}

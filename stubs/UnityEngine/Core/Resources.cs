// Stand-in for UnityEngine's Resources and TextAsset (the engine is not here): Load finds a file
// only when one is there, in the Resources folder beside Application.persistentDataPath, named
// like the path plus any extension. Text becomes a TextAsset, PNG/JPEG a Texture2D or Sprite
// (size only), sound a silent AudioClip; other kinds (prefabs, SWF assets) are not found.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>A text or binary file loaded as an asset.</summary>
    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    /// <summary>Assets kept with the player.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            var folder = Path.Combine(Application.Beside("Resources"), Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null)
            {
                return null;
            }
            var data = File.ReadAllBytes(file);
            var extension = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileName(path);
            var isImage = extension == ".png" || extension == ".jpg" || extension == ".jpeg";
            Object asset = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && !isImage && extension != ".wav" && extension != ".mp3" && extension != ".ogg")
            {
                asset = new TextAsset(data);
            }
            else if (systemTypeInstance.IsAssignableFrom(typeof(AudioClip)) && !isImage)
            {
                asset = AudioClip.Create(name, 0, 1, 44100, false);
            }
            else if (isImage && (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)) || systemTypeInstance == typeof(Sprite)))
            {
                var texture = new Texture2D(1, 1) { name = name };
                if (!texture.LoadImage(data))
                {
                    return null;
                }
                asset = systemTypeInstance == typeof(Sprite)
                    ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f))
                    : (Object)texture;
            }
            if (asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(Load(path, type));
        }

        /// <summary>Nothing is held here to unload.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}

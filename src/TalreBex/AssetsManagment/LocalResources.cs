/*
 * Reads textures, sprites, raw bytes, text and audio from paths relative to persistentDataPath,
 * and writes text there. Every loader returns null when the file does not exist, and the image
 * loaders also return null when decoding fails.
 */
using System;
using System.IO;
using UnityEngine;
using System.Threading.Tasks;

namespace TalreBex.AssetsManagment
{
    public static class LocalResources
    {


        public static Texture2D LoadTexture2D(string path)
        {
            var saveFilePath = Path.Combine(Application.persistentDataPath, path);

            if (File.Exists(saveFilePath))
            {
                byte[] bytes = File.ReadAllBytes(saveFilePath);

                // The 1x1 size is only a starting point, because LoadImage resizes the texture to
                // the decoded image.
                var foto = new Texture2D(1, 1);

                var isLoad = foto.LoadImage(bytes);
                if (isLoad)
                {
                    return foto;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static Sprite LoadSprite2D(string path, Vector4 border)
        {
            var saveFilePath = Path.Combine(Application.persistentDataPath, path);

            if (File.Exists(saveFilePath))
            {
                byte[] bytes = File.ReadAllBytes (saveFilePath);

                var foto = new Texture2D(1, 1);
                // The name is the given path prefixed with "DYMANIC$$_".
                foto.name = "DYMANIC$$_" + path;
                var isLoad = foto.LoadImage(bytes);
                if (isLoad)
                {
                    Rect rec = new Rect(0, 0, foto.width, foto.height);
                    Vector2 pivot = new Vector2(0.5f, 0.5f);
                    // Uses 100 pixels per unit, no extrusion, a tight mesh and the caller's
                    // border, which sets the sprite's nine-slice edges.
                    Sprite spriteToUse = Sprite.Create(foto, rec, pivot, 100, 0, SpriteMeshType.Tight, border);
                    return spriteToUse;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public static byte[] LoadSWF_Animation(string path)
        {
            var saveFilePath = Path.Combine(Application.persistentDataPath, path);

            if (File.Exists(saveFilePath))
            {
                return File.ReadAllBytes(saveFilePath);
            }
            return null;
        }

        public static string LoadText(string path)
        {
            var saveFilePath = Path.Combine(Application.persistentDataPath, path);

            if (File.Exists(saveFilePath))
            {
                string json = File.ReadAllText(saveFilePath);
                return json;
            }

            else
            {
                return null;
            }
        }

        public static byte[] LoadBytes(string path)
        {
            var saveFilePath = Path.Combine(Application.persistentDataPath, path);

            if (File.Exists(saveFilePath))
            {
                byte[] bytes = File.ReadAllBytes(saveFilePath);

                return bytes;
            }

            else
            {
                return null;
            }
        }

        /// <summary>
        /// Delegates to SoundLoader with the path unchanged.
        /// </summary>
        public static Task<AudioClip> LoadAudioClip(string path)
        {
           
            return SoundLoader.Load(path);
        }

        /// <summary>
        /// Reads the bytes as 32-bit big-endian integers and divides each by 2^31. This reverses the
        /// input array in place on little-endian machines, and any trailing bytes that do not fill
        /// a group of 4 are ignored.
        /// </summary>
        private static float[] ConvertByteToFloat(byte[] array)
        {
            float[] floatArr = new float[array.Length / 4];

            for(int i = 0; i < floatArr.Length; i++)
            {
                if(BitConverter.IsLittleEndian)
                {
                    Array.Reverse(array, i * 4, 4);
                }

                floatArr[i] = BitConverter.ToInt32(array, i * 4) / (float)0x80000000;
            }

            return floatArr;
        }

        /// <summary>
        /// Builds a mono clip at 44100 Hz named "testSound", with one sample for every 4 bytes. For
        /// example, an 8-byte file gives a 2-sample clip.
        /// </summary>
        public static AudioClip LoadAudioClipSimple(string path)
        {
            byte[] soundData = LoadBytes(path);
            float[] array = ConvertByteToFloat(soundData);

            AudioClip audioClip = AudioClip.Create("testSound", array.Length, 1, 44100, false);
            audioClip.SetData(array, 0);

            return audioClip;
        }

        /// <summary>
        /// Replaces any existing file and creates missing parent directories before writing.
        /// </summary>
        public static void SaveText(string path, string text)
        {
            var saveFilePath = Path.Combine(Application.persistentDataPath, path);

            if (File.Exists(saveFilePath))
            {
                File.Delete(saveFilePath);
            }

            var dirName = Path.GetDirectoryName(saveFilePath);
            if (!Directory.Exists(dirName))
            {
                Directory.CreateDirectory(dirName);
            }

            File.WriteAllText(saveFilePath, text);
        }
    }
}

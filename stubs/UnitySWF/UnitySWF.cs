// Stand-in for UnitySWF, the SWF animation renderer (not here): nothing is drawn, but a player
// keeps its data, label, time and loop state, and a played clip runs for ClipLength seconds on
// the frame loop, then stops and raises OnPlayEnd (a looped one starts over). The data cache
// keeps the registered data by key.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnitySWF.SWF;

namespace UnitySWF.SWF
{
    /// <summary>Plays the labelled clips of SWF data.</summary>
    public class AnimationPlayer : MonoBehaviour
    {
        /// <summary>How long every clip lasts here: there is no SWF data to time the labels by.</summary>
        internal const float ClipLength = 0.5f;

        public event Action<AnimationPlayer> OnPlayEnd;

        public string LabelName { get; set; }

        /// <summary>Seconds played of the current label.</summary>
        public float LabelTime { get; set; }

        public bool IsLooped { get; set; }

        public bool IsPlaying { get; set; }

        public bool ShouldUpdateOnHide { get; set; }

        /// <summary>Takes the SWF asset (nothing to draw from it here) and goes to the start of that label.</summary>
        public void SetData(FileAsset asset, string label)
        {
            LabelName = label;
            LabelTime = 0;
        }

        /// <summary>Takes the data registered in the Cache under that key and goes to the start of that label.</summary>
        public void SetData(string key, string label)
        {
            LabelName = label;
            LabelTime = 0;
        }

        /// <summary>Plays the current label on from LabelTime (from its start once it has ended).</summary>
        public void Play()
        {
            if (LabelTime >= ClipLength)
            {
                LabelTime = 0;
            }
            IsPlaying = true;
        }

        public void Play(string label)
        {
            LabelName = label;
            LabelTime = 0;
            Play();
        }

        public void Play(string label, bool loop)
        {
            IsLooped = loop;
            Play(label);
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        /// <summary>Back to the start of the label; nothing is drawn here, so redraw changes nothing.</summary>
        public void Rewind(bool redraw = true)
        {
            LabelTime = 0;
        }

        private void Update()
        {
            if (!IsPlaying)
            {
                return;
            }
            LabelTime += Time.deltaTime;
            if (LabelTime < ClipLength)
            {
                return;
            }
            if (IsLooped)
            {
                LabelTime %= ClipLength;
                return;
            }
            LabelTime = ClipLength;
            IsPlaying = false;
            OnPlayEnd?.Invoke(this);
        }
    }

    /// <summary>An SWF file imported as an asset.</summary>
    public class FileAsset : ScriptableObject
    {
        public string FilePath;
    }

    /// <summary>The SWF data registered by key.</summary>
    public class Cache
    {
        private readonly Dictionary<string, byte[]> data = new Dictionary<string, byte[]>();

        public static Cache Instance { get; } = new Cache();

        /// <summary>Registers the data under the key; the coroutine ends once it is there.</summary>
        public IEnumerator AddSWFDataAsync(byte[] swfData, string key)
        {
            data[key] = swfData;
            yield break;
        }

        /// <summary>Drops the data of those keys.</summary>
        public void ClearUnusedDataList(List<string> keys)
        {
            foreach (var key in keys)
            {
                data.Remove(key);
            }
        }
    }
}

namespace UnitySWF
{
    /// <summary>Helpers over a player's SWF data.</summary>
    public static class SWFAnimationUtils
    {
        /// <summary>Nothing is drawn here, so a player holds no meshes or textures to free.</summary>
        public static void FreeAnimationResources(AnimationPlayer player)
        {
        }

        /// <summary>Seconds the label lasts when played.</summary>
        public static float GetAnimationClipLenght(AnimationPlayer player, string label)
        {
            return AnimationPlayer.ClipLength;
        }
    }
}

/*
 * Returns an AudioClip by name; the cache flag defaults to true.
 */
using UnityEngine;

namespace TalreBex.AssetsManagment
{
    public interface IAudioClipProvider
    {
        AudioClip GetAudioClip( string audioName, bool cache = true );
    }
}

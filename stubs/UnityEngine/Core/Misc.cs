// Stand-in for small UnityEngine types (the engine is not here): ScriptableObject, Bounds,
// AnimationCurve and AndroidJavaClass, which works only on an Android player.
using System;

namespace UnityEngine
{
    /// <summary>A data asset (a plain object here).</summary>
    public class ScriptableObject : Object
    {
    }

    /// <summary>An axis-aligned box.</summary>
    public struct Bounds
    {
    }

    /// <summary>A curve set in the inspector; none is set here, so it has no keys and stays at 0.</summary>
    public class AnimationCurve
    {
        public float Evaluate(float time)
        {
            return 0;
        }
    }

    /// <summary>A Java class through JNI: there is no Java VM on this player.</summary>
    public class AndroidJavaClass
    {
        public AndroidJavaClass(string className)
        {
            throw new PlatformNotSupportedException("AndroidJavaClass " + className + ": Java classes exist only on an Android player.");
        }

        public T GetStatic<T>(string fieldName)
        {
            throw new PlatformNotSupportedException();
        }
    }
}

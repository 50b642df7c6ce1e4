/*
 * Keeps its GameObject active only when Debug.isDebugBuild is true, checked once in Awake.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace TalreBex.UI
{
    public class DevelopmentOnlyObject : MonoBehaviour
    {
        [UsedImplicitly]
        void Awake()
        {
            gameObject.SetActive(Debug.isDebugBuild);
        }
    }
}

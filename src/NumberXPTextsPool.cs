using UnityEngine;

/// <summary>
/// Handles XP Reward texts pool
/// </summary>
public class NumberXPTextsPool : MonoBehaviour {

    [SerializeField]
    private NumberViewXPText[] xpTexts;

    /// <summary>
    /// Gets XP Reward object from pool
    /// </summary>
    public NumberViewXPText GetObjectFromPool() {
        NumberViewXPText inactiveObj = null;

        // The first inactive entry wins; when all are active, null is returned after logging, so
        // callers must check.
        foreach (var obj in xpTexts) {
            if (!obj.gameObject.activeSelf) {
                inactiveObj = obj;
                inactiveObj.gameObject.SetActive(true);
                break;
            }
        }

        if (inactiveObj == null) {
            TeldaRen.LLogger.Current.Error("[NumberXPTextsPool] Object not found!");
        }
        return inactiveObj;
    }

    /// <summary>
    /// Deactivates prefab and return it to pool
    /// </summary>
    /// <param name="obj">Pool object</param>
    public void PoolObject(NumberViewXPText obj) {

        // Reparenting under the pool comes first so the reset position is in the pool's space.
        obj.rectTransform.SetParent(this.transform);
        obj.ResetToDefaults();
        obj.gameObject.SetActive(false);
    }

    /// <summary>
    /// Pools all pool objects
    /// </summary>
    public void PoolAllObjects() {
        // Pooling is applied to active and inactive entries alike, resetting every one.
        foreach (var obj in xpTexts) {
            PoolObject(obj);
        }
    }
}

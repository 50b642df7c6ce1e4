using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// Simple script for offloading graphics processing to the CPU. 
/// Useful when UI elements are animating or if it's a full screen menu part
/// </summary>
public class FrustrumCuller : MonoBehaviour
{
    Canvas canvas;

    [Tooltip("Can be set in the editor or through a script")]
    public List<RectTransform> culledObjects;

    void Awake()
    {
        canvas = GetComponentInParent<Canvas>();
    }

    /// <summary>
    /// For each object, tests its four world corners against the camera viewport and reports
    /// whether any corner is visible.
    /// </summary>
    static void CullObjects(IEnumerable<RectTransform> objects, Canvas canvas, Func<Vector2, bool, bool> cornerCallback, Action<RectTransform, bool> objectCallback)
    {
        Camera cam = canvas.worldCamera;

        var corners = new Vector3[4];
        foreach (RectTransform obj in objects)
        {
            obj.GetWorldCorners(corners);

            // we set the state of the object before calling the handlers.
            // that way they can override the state if necessary
            bool anyCornerInside = false;
            // Only the viewport y range is tested, so objects off to the side still count as
            // inside.
            for (int i = 0; i < corners.Length; i++)
            {
                Vector2 viewportPos = cam.WorldToViewportPoint(corners[i]);
                bool isInside = viewportPos.y > 0f && viewportPos.y < 1.0f;
                anyCornerInside |= isInside;

                if (cornerCallback != null)
                {
                    // Returning false from the corner callback stops checking the remaining
                    // corners of that object.
                    if (!cornerCallback(corners[i], isInside))
                    {
                        break;
                    }
                }
            }

            if (objectCallback != null)
            {
                objectCallback(obj, anyCornerInside);
            }
        }
    }

    [UsedImplicitly]
    void Update()
    {
        // Works only on a ScreenSpaceCamera canvas, because it needs the canvas camera for the
        // viewport test.
        if (canvas == null || canvas.renderMode != RenderMode.ScreenSpaceCamera || culledObjects == null)
        {
            return;
        }

        CullObjects(
            culledObjects,
            canvas,
            null,
            (obj, inFrustrum) =>
            {
                // Deactivating an object does not stop its corners being tested, so it becomes
                // active again once any corner is back in view.
                obj.gameObject.SetActive(inFrustrum);
            }
        );
    }
}

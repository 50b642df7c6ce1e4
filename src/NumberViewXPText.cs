using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TalreBex.UI;

/// <summary>
/// Script that is attached to the XP text prefab
/// </summary>
/// <description>
/// This script consists of references to all necessary prefab elements
/// It's used for pooling object and every time callback.OnComplete is called prefab needs to be 'cleaned'
/// Because of this prefab needs to have access to all XP extensions components
/// </description>
public class NumberViewXPText : MonoBehaviour {

    [SerializeField]
    public RectTransform rectTransform;

    [SerializeField]
    public ImageText2 imageText;

    [SerializeField]
    public CanvasGroup canvasGroup;

    [SerializeField]
    public HorizontalLayoutGroup horizontalLayoutGroup;

    [SerializeField]
    public ContentSizeFitter contentSizeFitter;

    /// <summary>
    /// Resets prefab in order it can be used for another xp reward
    /// </summary>
    public void ResetToDefaults() {

        rectTransform.localScale = Vector2.one;
        // Position resets to (1, 1), not zero; the caller places the text before use.
        rectTransform.anchoredPosition = Vector2.one;
        // Text is cleared so a reused object never shows the previous reward.
        imageText.SetText(string.Empty);
        canvasGroup.alpha = 1;

        imageText.enabled = true;
        horizontalLayoutGroup.enabled = true;
        contentSizeFitter.enabled = true;
    }
}

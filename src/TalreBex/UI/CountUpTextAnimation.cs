/*
 * Animates a UI Text's integer label toward a target value with DOTween, using the Text component
 * cached in Awake.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TalreBex.UI {
    public class CountUpTextAnimation : MonoBehaviour {
        private Text text;
        
        void Awake() {
            text = GetComponent<Text>();
        }

       public Tween Animate(int to, float duration, Ease ease = Ease.Linear) {
           // The start value comes from parsing the label, so it must already hold an integer.
           // Each update writes the tweened value back as text.
           Tween animation = DOTween.To(() => Int32.Parse(text.text), (int intText) => text.text = intText.ToString(), to, duration)
               .SetEase(ease);
           return animation;
        }
    }
}

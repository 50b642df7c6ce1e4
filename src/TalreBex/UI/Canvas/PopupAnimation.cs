/*
 * Supplies DOTween sequences that BasePopup plays and waits on in place of its default scale
 * tween.
 */
using DG.Tweening;
using UnityEngine;

namespace TalreBex.UI.Canvas
{
    public abstract class PopupAnimation : MonoBehaviour
    {
        public abstract Sequence AnimateOpen();
        public abstract Sequence AnimateClose();
    }
}

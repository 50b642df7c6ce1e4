/*
 * Abstract component exposing one animation in three ways: as a DOTween Tween, as a Task, or as a
 * coroutine enumerator.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace TalreBex
{
    public abstract class TweenAnimationBehaviour : MonoBehaviour
    {
        public abstract Tween RunTween();
        public abstract Task RunTask();
        public abstract IEnumerator RunEnumerator();
    }
}

using System.Collections;
using System.Threading.Tasks;
using TalreBex;
using Slotmachine.Logic.Models;
using UnityEngine;

namespace Slotmachine.UI
{
    /// <summary>
    /// An animation of the slot screen, played for one sub-spin of a spin result either as a task
    /// or as a coroutine. Each of the two defaults runs the other, so a subclass overrides at least
    /// one of them.
    /// </summary>
    public abstract class SlotBaseAnimation : MonoBehaviour
    {
        public abstract void Init(SlotUIManager slotUIManager);

        public virtual Task SpinItemTask(SpinResult spinResult, int spinIndex)
        {
            return TaskBuilder.Enumerator2Task(SpinItemTaskEnumerator(spinResult, spinIndex));
        }

        public virtual IEnumerator SpinItemTaskEnumerator(SpinResult spinResult, int spinIndex)
        {
            return TaskBuilder.Task2Enumerator(SpinItemTask(spinResult, spinIndex));
        }
    }
}

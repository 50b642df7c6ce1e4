/*
 * Logs the name, state and timing values of each audio instance whose
 * "AudioManager.AudioInstanceStateChanged" event reaches it. It uses an EventDrivenComponent that
 * is initialised with this object in Awake and torn down in OnDestroy.
 */
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class AudioInstancesListener : MonoBehaviour
    {
        private EventDrivenComponent eventDrivenComponent = new EventDrivenComponent();

        [UsedImplicitly]
        private void Awake()
        {
            eventDrivenComponent.Initialize(this);
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            if (eventDrivenComponent != null)
            {
                eventDrivenComponent.Destroy();
                // Nulling the field makes any later OnDestroy call skip Destroy.
                eventDrivenComponent = null;
            }
        }

        [UsedImplicitly]
        [EventListener("AudioManager.AudioInstanceStateChanged")]
        private void OnAudioInstanceStateChanged(AudioInstance ins)
        {
            Debug.Log($"Name {ins.Name} State {ins.AudioInstanceState} Paused {ins.GetPausedDuration(-1)} Time {ins.GetLocalTime(-1)} ToStart {ins.TimeToStartPlaying(-1)}");
        }
    }
}

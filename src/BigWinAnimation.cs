/*
 * Plays the big-win sound at the end of a spin result's animations, and stops it once the clip's
 * length has passed. Only the last spin index triggers it. The DOTween sequence holds the delayed
 * stop, and OnDestroy stops the shared audio instance unless the application is quitting.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Helpers;
using Slotmachine.Logic.Models;
using Slotmachine.UI;
using UnityEngine;

public class BigWinAnimation : SlotBaseAnimation
{
    SlotUIManager slotUIManager;

    public override void Init(SlotUIManager manager)
    {
        slotUIManager = manager;
    }

    public override Task SpinItemTask(SpinResult spinResult, int spinIndex)
    {
        // With three spins only index 2 plays the sound, and earlier indexes complete at once.
        var isLastSpin = spinIndex == spinResult.Spins.Count - 1;
        if (!isLastSpin)
            return Task.FromResult<object>(null);

        return TaskBuilder.Ready.OkTaskVoid(() =>
            {
                var bigWinClip = AudioManagerSimple.Instance.GetCMSClip("big_win");
                var bigWinSource = AudioGlobalManager.GetAudioInstance("slotmachine.big_win");
                bigWinSource.Play(bigWinClip, TalreBex.AssetsManagment.AudioType.Effect);

                // Replaced on each big win; the callback looks up the audio instance by name
                // again.
                seq = DOTween.Sequence();
                seq.AppendInterval(bigWinClip.length);
                seq.AppendCallback(() => AudioGlobalManager.GetAudioInstance("slotmachine.big_win").Stop());

                return TaskBuilder.Ready;
            });
    }

    Sequence seq;

    public override IEnumerator SpinItemTaskEnumerator(SpinResult spinResult, int spinIndex)
    {
        yield break;
    }

    void OnDestroy()
    {
        if (!AudioGlobalManager.IsQuitting)
            AudioGlobalManager.GetAudioInstance("slotmachine.big_win").Stop();
    }
}

/*
 * Test scene entry point. On Start it initializes the app, logging, frame rate and bucket storage,
 * then runs a chain of service initializations and readiness waits. Only after that does it set
 * audio levels from the sound settings and show a GameResultPopup with empty data.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game;
using Assets.Scripts.UI.Popups;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.BucketStorageUI;
using TalreBex.Storage;
using TalreBex.UI.Canvas;
using TeldaRen;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
  public class TestCanvas : MonoBehaviour
  {
    public TestCanvas()
    {
    }

    [UsedImplicitly]
    void Start()
    {
      GameApp.Init(null, null);

      // These lines read GameApp.LogProvider and GameApp.Serializer, so they come after
      // GameApp.Init.
      LLogger.CurrentProvider = GameApp.LogProvider;
      LLogger.Serializer = GameApp.Serializer;
      LLogger.MinimalLogLevel = LogLevel.Debug;

      Application.targetFrameRate = 30;
      Application.runInBackground = true; 


      // LoadMetaState is called before the storage is passed to
      // BucketStorageManager.Instance.Init.
      GameLogic.BucketsStorage = new BucketsStorage("bi2", null);
      GameLogic.BucketsStorage.LoadMetaState();

      BucketStorageManager.Instance.Init(GameLogic.BucketsStorage);

      GameLogic.Instance = new GameLogic();

      // The chain starts from an already completed task. The final block uses the audio manager,
      // the sound settings and the popup container, so it is placed after their Init and readiness
      // steps.
      ErrorHandlerHelpers.UCatchError(
          Task.FromResult((object)null)
          .OkTaskVoid(() => GameApp.TimeSyncer.Init())
          .OkTaskVoid(() => GameApp.Maintainer.Init())
          .OkTaskVoid(() => GameApp.Sounder.Init())
          .OkTaskVoid(() => GameApp.NotificationSettings.Init())
          .OkTaskVoid(() => GameApp.Auther.Init())
          .OkTaskVoid(() => AudioGlobalManager.Instance.WaitReady)
          .OkTaskVoid(() => ScreensContainer.OnReady)
          .OkTaskVoid(() => PopupsContainer.OnReady)
          .OkTaskVoid(() => ScreenBlockerWidget.OnReady)
          .OkVoid(() =>
          {
            AudioGlobalManager.Instance.LevelBackgroundMusic = GameApp.Sounder.SoundSetting.BackgroundMusic;
            AudioGlobalManager.Instance.LevelSoundEffect = GameApp.Sounder.SoundSetting.SoundEffect;
            AudioGlobalManager.Instance.LevelVoice = GameApp.Sounder.SoundSetting.Voice;
            var popup = PopupsContainer.Get<GameResultPopup>();   

            popup.Show(true);
            // Shows the popup first, then passes null for both data arguments.
            popup.SetData(null, null, true);

          }), "MainLogin");
    }

    [UsedImplicitly]
    void OnApplicationQuit()
    {
    }

    [UsedImplicitly]
    void OnDestroy()
    {
    }
  }
}

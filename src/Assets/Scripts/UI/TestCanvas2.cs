/*
 * On Start it initializes the app, debug-level logging, a 30 fps target, background running and
 * bucket storage. It then chains service initializations and readiness waits. The last step
 * applies the stored sound levels and shows the AudioTest screen registered under the key test.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game;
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
  public class TestCanvas2 : MonoBehaviour
  {
    public TestCanvas2()
    {
    }

    [UsedImplicitly]
    void Start()
    {
      GameApp.Init(null, null);

      // GameApp.Init must run first, since these lines read GameApp.LogProvider and
      // GameApp.Serializer.
      LLogger.CurrentProvider = GameApp.LogProvider;
      LLogger.Serializer = GameApp.Serializer;
      LLogger.MinimalLogLevel = LogLevel.Debug;

      Application.targetFrameRate = 30;
      Application.runInBackground = true; 


      // The storage is created and its meta state loaded before BucketStorageManager receives it.
      GameLogic.BucketsStorage = new BucketsStorage("bi2", null);
      GameLogic.BucketsStorage.LoadMetaState();

      BucketStorageManager.Instance.Init(GameLogic.BucketsStorage);

      GameLogic.Instance = new GameLogic();

      // The steps are chained onto a completed task. The audio level copy and the screen lookup
      // are written after ScreensContainer and the audio manager report ready.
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
            // The object comes from ScreensContainer by key, not from PopupsContainer, even though
            // the variable is named popup.
            var popup = ScreensContainer.Get<AudioTest>("test");   

            popup.Show(true);
           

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

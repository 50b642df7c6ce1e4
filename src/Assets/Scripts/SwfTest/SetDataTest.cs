/*
 * Times loading one SWF file asset from Resources and applying it to an AnimationPlayer with the
 * "idle" animation, then logs the results. Awake sets up logging, a 30 fps target and background
 * running, and defers the measurement through a short coroutine wait.
 */
using System.Collections;
using System.Diagnostics;
using TeldaRen;
using UnityEngine;
using UnitySWF.SWF;

namespace Assets.Scripts.SwfTest
{
    public class SetDataTest : MonoBehaviour
    {
        public AnimationPlayer animation;
        public string swfToLoad;

        public void Awake()
        {
            LLogger.CurrentProvider = new UnityLogProvider();
            LLogger.Serializer = new JsonNetSerializer();
            LLogger.MinimalLogLevel = LogLevel.Debug;
            Application.targetFrameRate = 30;
            Application.runInBackground = true;
            // The wait lasts at least one frame, so other scene objects have finished Awake and
            // Start before Run measures anything.
            StartCoroutine(ExecuteAfterTime(0.01f));
        }

        private IEnumerator ExecuteAfterTime(float time)
        {
            yield return new WaitForSeconds(time);
            Run();
        }

        private void Run()
        {
            var stopwatch = new Stopwatch();
            stopwatch.Start();
            // Resources.Load returns null when no FileAsset exists at that path, and SetData then
            // receives null.
            FileAsset fileAsset = Resources.Load(swfToLoad, typeof(FileAsset)) as FileAsset;
            stopwatch.Stop();

            long l1 = stopwatch.ElapsedMilliseconds;
            // Reset clears the elapsed time; without it, the next Start would add to l1.
            // ElapsedMilliseconds counts whole milliseconds, so a step shorter than one
            // millisecond logs 0.
            stopwatch.Reset();

            stopwatch.Start();
            animation.SetData(fileAsset, "idle");
            stopwatch.Stop();
            long l2 = stopwatch.ElapsedMilliseconds;
            stopwatch.Reset();

            stopwatch.Start();
            stopwatch.Stop();
            long l3 = stopwatch.ElapsedMilliseconds;
            stopwatch.Reset();
            
            stopwatch.Start();
            stopwatch.Stop();
            long l4 = stopwatch.ElapsedMilliseconds;
            LLogger.Current.DebugFormat("ResourcesLoad {0} SetData {1} PlayIdle {2} PlayOpenBox {3}", l1, l2, l3, l4);
        }
    }
}

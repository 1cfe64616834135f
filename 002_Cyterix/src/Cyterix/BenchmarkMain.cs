/*
 * Adds a BenchmarkService component to this object in OnInit, gives it the SmartFoxService address
 * when that service exists, and lets it parse the command line, whose action name runs a
 * registered callback at once. Callbacks registered by name become a column of buttons in OnGUI.
 * Each click clears the result text, and the service's all-finished callback refills it with the
 * success count and the min, max and average times.
 */
using System;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// The benchmark scene's main service: it runs a BenchmarkService against the game server,
    /// takes its settings from the command line (ip=, port=, num=, action=...), and offers one
    /// button per benchmark the game adds with AddOnBenchmarkButtonClick. An action= argument
    /// starts the benchmark of that name at once.
    /// </summary>
    public class BenchmarkMain : CyterixService
    {
        #region Fields

        private BenchmarkService mBenchmarkService;
        private CyterixSTL.List<string> mButtonNames = new CyterixSTL.List<string>();
        private CyterixSTL.Dictionary<string, Func<BenchmarkService, Type, bool>> mButtonClicks = new CyterixSTL.Dictionary<string, Func<BenchmarkService, Type, bool>>();
        private string mResult = "";

        #endregion

        protected override void OnConstructor()
        {
            SetServiceType(ServiceType.Service_Main);
        }

        /// <summary>
        /// Subclasses add their buttons first, then call this.
        /// </summary>
        protected override void OnInit()
        {
            mBenchmarkService = (BenchmarkService)gameObject.AddComponent(typeof(BenchmarkService));
            if (!SmartFoxService.IsNull())
            {
                mBenchmarkService.IP = SmartFoxService.Instance.IP;
                mBenchmarkService.Port = SmartFoxService.Instance.Port;
            }
            mBenchmarkService.OnAllBenchmarkFinish = OnAllBenchmarkFinish;

            // An empty string means no action was given; an unknown name only logs a warning.
            string action = mBenchmarkService.PaserCommandArgs();
            if (action != "")
                OnBenchmarkButtonClick(action);
        }

        public void AddOnBenchmarkButtonClick(string name, Func<BenchmarkService, Type, bool> onClick)
        {
            // Registering a name again replaces its callback but keeps its single button where it
            // first appeared.
            if (!mButtonClicks.ContainsKey(name))
                mButtonNames.Add(name);
            mButtonClicks[name] = onClick;
        }

        private void OnBenchmarkButtonClick(string name)
        {
            Func<BenchmarkService, Type, bool> onClick;
            if (!mButtonClicks.TryGetValue(name, out onClick))
            {
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, "BenchmarkMain has no benchmark " + name);
                return;
            }
            mResult = "";
            // A false return means the benchmark did not start, and it is only logged; mResult
            // stays empty until OnAllBenchmarkFinish sets it.
            if (!onClick(mBenchmarkService, mBenchmarkService.CurrentClientType))
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Warning, "Benchmark " + name + " did not start");
        }

        private void OnAllBenchmarkFinish()
        {
            mResult = CyterixConvert.StringFormat("succeed {0}/{1}  min {2}  max {3}  average {4}",
                mBenchmarkService.BenchmarkSucceedNum, mBenchmarkService.BenchmarkNum,
                mBenchmarkService.MinCostTime, mBenchmarkService.MaxCostTime, mBenchmarkService.AverageCostTime);
            Debug.Log("Benchmark finished: " + mResult);
        }

        private void OnGUI()
        {
            // Nothing is drawn until OnInit has created the service.
            if (mBenchmarkService == null)
                return;
            for (int i = 0; i < mButtonNames.Count; ++i)
            {
                // Clicks while a benchmark is running are ignored. Button i is drawn at y = 10 +
                // 40i, so the third button (i = 2) sits at y = 90.
                if (GUI.Button(new Rect(10, 10 + i * 40, 200, 30), mButtonNames[i]) && !mBenchmarkService.IsStartBenchmark)
                    OnBenchmarkButtonClick(mButtonNames[i]);
            }
            GUI.Label(new Rect(220, 10, 600, 30), mResult);
        }
    }
}

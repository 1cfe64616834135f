/*
 * Drives one benchmark client through three phases, each an abstract coroutine supplied by a
 * subclass. Init creates a GameObject carrying an SBSmartfoxService, which also hosts every
 * coroutine this class starts. An outside loop calls Update each frame. Setting BenchmarkState to
 * BeforeStart, Start or AfterStart makes the next Update launch that phase, and the phase ends in
 * its matching finish state. A shared response timer lets Update cut off a phase after TimeOut
 * seconds and jump to that phase's finish state.
 */
using UnityEngine;
using System.Collections;

namespace Cyterix {

    public abstract class BenchmarkClient {
        protected SBSmartfoxService mSBSmartfoxService;
        private int mIndex;
        private float mResponseTimer;

        public SBSmartfoxService SBSmartfoxService {
            get {
                return mSBSmartfoxService;
            }
        }

        /// <summary>
        /// Stored locally and forwarded to the service when one exists; Init also copies the stored
        /// value, so Index may be set before or after Init.
        /// </summary>
        public int Index {
            set {
                mIndex = value;

                if (mSBSmartfoxService != null) {
                    mSBSmartfoxService.Index = value;
                }
            }

            get {
                return mIndex;
            }
        }

        public string AccontName { get;set; }

        public float TimeOut { get;set; }

        public void Init(string ip, int port, bool isWebPlayer) {
            GameObject obj = new GameObject();
            obj.tag = ServiceType.Service_Main.ToString();
            mSBSmartfoxService = obj.AddComponent<SBSmartfoxService>();
            mSBSmartfoxService.IP = ip;
            mSBSmartfoxService.Port = port;
            mSBSmartfoxService.IsWebPlayer = isWebPlayer;
            mSBSmartfoxService.Index = mIndex;

            OnInit();
        }
        /// <summary>
        /// Needs Init to have run, since it destroys the service's GameObject; subclass cleanup in
        /// OnDestroy runs first.
        /// </summary>
        public void Destroy() {
            OnDestroy();
            Object.DestroyImmediate(mSBSmartfoxService.gameObject);
        }

        /// <summary>
        /// Coroutines run on the service component, so destroying its GameObject ends them; before
        /// Init this starts nothing and returns null.
        /// </summary>
        protected Coroutine StartCoroutine(IEnumerator routine) {
            if (mSBSmartfoxService != null) {
                return mSBSmartfoxService.StartCoroutine(routine);
            }
            return null;
        }

        protected void StopAllCoroutines() {
            if (mSBSmartfoxService != null) {
                mSBSmartfoxService.StopAllCoroutines();
            }
        }

        private long mStartTick;
        private State mResponseTimeOutNextState;

        public void Update(float dt) {
            if (mSBSmartfoxService == null || !mSBSmartfoxService.IsInited) {
                return;
            }
            // A positive timer means a phase is waiting. It starts at 0.01, so with TimeOut 5 the
            // cutoff comes once about 4.99 seconds of dt have built up. The stopped coroutine
            // never reaches its own finish code, so the state is set here and the Start phase's
            // callback is fired by hand.
            if (mResponseTimer > 0) {
                mResponseTimer += dt;
                if (mResponseTimer > TimeOut) {
                    StopAllCoroutines();
                    BenchmarkState = mResponseTimeOutNextState;
                    StopWaitResponse();
                    if (BenchmarkState == State.StartFinish) {
                        StartBenchmarkFinish();
                    }
                }
            }
            if (BenchmarkState == State.BeforeStart) {
                StartCoroutine(WaitBeforeStartBenchmark());
            }
            else if (BenchmarkState == State.Start) {
                StartCoroutine(WaitStartBenchmark());
            }
            else if (BenchmarkState == State.AfterStart) {
                StartCoroutine(WaitAfterStartBenchmark());
            }
        }

        public State BenchmarkState { get;set; }

        #region BeforeStart

        /// <summary>
        /// Clearing the state first keeps the next Update from launching this phase again while it
        /// is still running.
        /// </summary>
        private IEnumerator WaitBeforeStartBenchmark() {
            BenchmarkState = State.None;
            StartWaitResponse(State.BeforeStartFinish);
            yield return StartCoroutine(BeforeStartBenchmark());
            StopWaitResponse();
            BenchmarkState = State.BeforeStartFinish;
        }

        protected abstract IEnumerator BeforeStartBenchmark();

        #endregion

        public bool IsFinish {
            get {
                // Relies on enum order: StartFinish and every later state, including all
                // AfterStart states, count as finished.
                return (int)BenchmarkState >= (int)State.StartFinish;
            }
        }

        public float CostTime { get; private set; }

        public delegate void OnStartBenchmarkFinishFunPtr();
        public OnStartBenchmarkFinishFunPtr _OnStartBenchmarkFinish;

        #region Start

        private IEnumerator WaitStartBenchmark() {
            mStartTick = System.DateTime.Now.Ticks;
            BenchmarkState = State.None;
            StartWaitResponse(State.StartFinish);
            yield return StartCoroutine(OnStartBenchmark());
            StopWaitResponse();
            BenchmarkState = State.StartFinish;

            StartBenchmarkFinish();
        }

        private void StartBenchmarkFinish() {
            // Ticks are 100 ns each, so 25,000,000 ticks give 2.5 seconds; after a timeout this
            // measures up to the moment of the cutoff.
            CostTime = (System.DateTime.Now.Ticks - mStartTick)/(float)System.TimeSpan.TicksPerSecond;
            if (_OnStartBenchmarkFinish != null) {
                _OnStartBenchmarkFinish();
            }
        }

        protected abstract IEnumerator OnStartBenchmark();

        #endregion

        #region AfterStart

        private IEnumerator WaitAfterStartBenchmark() {
            // WaitAfterStart serves the same purpose as None in the other phases, keeping Update
            // from relaunching this phase.
            BenchmarkState = State.WaitAfterStart;
            StartWaitResponse(State.AfterStartFinish);
            yield return StartCoroutine(AfterStartBenchmark());
            StopWaitResponse();
            BenchmarkState = State.AfterStartFinish;
        }

        protected abstract IEnumerator AfterStartBenchmark();

        #endregion

        private void StartWaitResponse(State nextState) {
            mResponseTimer = 0.01f;
            mResponseTimeOutNextState = nextState;
        }

        private void StopWaitResponse() {
            mResponseTimer = 0;
        }

        public enum State {
            None,
            BeforeStart,
            BeforeStartFinish,
            Start,
            StartFinish,
            AfterStart,
            WaitAfterStart,
            AfterStartFinish,
        }

        protected virtual void OnInit() {
        }
        protected virtual void OnDestroy() {
        }
        public abstract bool IsSucceed();
    }
}

/*
 * Runs a group of benchmark clients through three stages in turn: before-start, start and
 * after-start. Each stage sets a state on every client, then polls each frame until every client
 * reports the matching finished state. OnUpdate ticks the clients each frame so they can move
 * through their states while the coroutines only wait. After the start stage, the success count
 * and cost-time statistics are computed. The after-start stage then runs either on its own or
 * through FinishBenchmark, guarded by mIsReadyToFinish, and ends by raising OnAllBenchmarkFinish.
 * PaserCommandArgs can set the connection and run settings before the clients are created.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Cyterix
{
    public class BenchmarkService : AdvanceComponent
    {
        public delegate void OnAllBenchmarkFinishFunPtr();
        public delegate void OnPaserCommandArgsFunPtr(string key, string value);

        public string IP { get; set; }
        public int Port { get; set; }

        /// <summary>
        /// Null until CreateBenchmark and again after CleanBenchmark; every stage, OnUpdate and
        /// GetResult read this array.
        /// </summary>
        BenchmarkClient[] mBenchmarkClients;

        int mAccountStartIdx = 0;
        public OnAllBenchmarkFinishFunPtr OnAllBenchmarkFinish;
        /// <summary>
        /// Set once the statistics are ready and cleared by ToFinishBenchmark, so the after-start
        /// stage runs at most once per run.
        /// </summary>
        bool mIsReadyToFinish = false;

        /// <summary>
        /// Seconds between moving one client and the next into Start; zero or less starts every
        /// client in the same frame.
        /// </summary>
        public float DelayTime { get; set; }

        public OnPaserCommandArgsFunPtr OnPaserCommandArgs;

        /// <summary>
        /// The clients make progress only through this Update call; the coroutines below only poll
        /// their states.
        /// </summary>
        protected override void OnUpdate(float dt)
        {
            if (mBenchmarkClients == null)
                return;
            for (int i = 0; i < mBenchmarkClients.Length; ++i)
            {
                BenchmarkClient client = mBenchmarkClients[i];
                client.Update(dt);
            }

        }

        public float TimeOut
        {
            get { return mTimeOut; }
            set
            {
                mTimeOut = value;
            }
        }
        float mTimeOut = 10.0f;

        public int AccountStartIdx
        {
            get { return mAccountStartIdx; }
            set { mAccountStartIdx = value; }
        }

        public int BenchmarkMaxNum
        {
            get { return mBenchmarkMaxNum; }
            set { mBenchmarkMaxNum = value; }
        }
        int mBenchmarkMaxNum = 1;

        public bool IsWebPlayer { get; set; }
        public Type CurrentClientType
        {
            get
            {
                if (mBenchmarkClients == null)
                    return null;
                if (mBenchmarkClients.Length == 0)
                    return null;
                // Every client comes from one CreateBenchmark<T> call, so the first element's type
                // stands for all of them.
                return mBenchmarkClients[0].GetType();
            }
        }
        public void CreateBenchmark<T>() where T : BenchmarkClient, new()
        {
            CreateBenchmark<T>(mAccountStartIdx, mBenchmarkMaxNum);
        }
        /// <summary>
        /// Replaces the array but does not destroy clients already held; CleanBenchmark is what
        /// destroys them.
        /// </summary>
        public void CreateBenchmark<T>(int accountStartIdx, int num) where T : BenchmarkClient, new()
        {
            mAccountStartIdx = accountStartIdx;
            mBenchmarkMaxNum = num;
            mBenchmarkClients = new BenchmarkClient[num];

            for (int i = 0; i < num; ++i)
            {
                BenchmarkClient client = new T();
                client.Init(IP, Port, IsWebPlayer);
                // With accountStartIdx 100 and num 3, the indexes are 100, 101 and 102. With
                // AccountPre "bot{0}", the names are bot100 to bot102; the default "{0}" makes the
                // name the bare index.
                client.Index = accountStartIdx + i;
                client.AccontName = string.Format(AccountPre, client.Index);
                mBenchmarkClients[i] = client;
                // Each client's finish callback adds one to BenchmarkFinishNum.
                client._OnStartBenchmarkFinish = OnOneBenchmarkFinish;
            }

        }

        void OnOneBenchmarkFinish()
        {
            BenchmarkFinishNum += 1;
        }

        public void CleanBenchmark()
        {
            BenchmarkFinishNum = 0;
            BenchmarkSucceedNum = 0;
            IsStartBenchmark = false;
            mIsReadyToFinish = false;
            // Stopping by name matches because StartBenchmark starts RunBenchmark with the same
            // string.
            StopCoroutine("RunBenchmark");
            if (mBenchmarkClients != null)
            {
                foreach (BenchmarkClient client in mBenchmarkClients)
                {
                    client.Destroy();
                }
            }

            mBenchmarkClients = null;
        }
        public int BenchmarkNum
        {
            get
            {
                if (mBenchmarkClients != null)
                    return mBenchmarkClients.Length;
                return 0;
            }
        }
        public int BenchmarkFinishNum { get; private set; }
        public int BenchmarkSucceedNum { get; private set; }
        public bool IsStartBenchmark { get; private set; }
        public string AccountPre
        {
            get { return mAccountPre; }
            set { mAccountPre = value; }
        }
        string mAccountPre = "{0}";

        public float MinCostTime { get; private set; }
        public float MaxCostTime { get; private set; }
        public float AverageCostTime { get; private set; }
        public bool IsAutoFinish
        {
            get { return mIsAutoFinish; }
            set { mIsAutoFinish = value; }
        }
        bool mIsAutoFinish = true;


        public void StartBenchmark()
        {
            StartCoroutine("RunBenchmark");
        }

        IEnumerator RunBenchmark()
        {
            BenchmarkFinishNum = 0;
            BenchmarkSucceedNum = 0;
            // Starts at float.MaxValue so the first client's time replaces it; with no clients it
            // stays at float.MaxValue.
            MinCostTime = float.MaxValue;
            MaxCostTime = 0f;
            AverageCostTime = 0f;
            if (mBenchmarkClients == null)
                yield break;
            IsStartBenchmark = true;
            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                // Each client takes the service's TimeOut as it is when the run starts.
                client.TimeOut = TimeOut;
                client.BenchmarkState = BenchmarkClient.State.BeforeStart;
            }

            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                // Waiting on clients one by one still costs only as long as the slowest one, since
                // OnUpdate advances all of them together; yielding false just waits one frame.
                while (client.BenchmarkState != BenchmarkClient.State.BeforeStartFinish)
                {
                    yield return false;
                }
            }
            //notify start benchmark
            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                client.BenchmarkState = BenchmarkClient.State.Start;
                // With DelayTime 0.5 and 4 clients, the clients start at 0, 0.5, 1.0 and 1.5 s.
                // The loop also waits after the last client, so it ends at 2.0 s.
                if (DelayTime > 0.0f)
                    yield return new WaitForSeconds(DelayTime);
            }

            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                while (client.BenchmarkState != BenchmarkClient.State.StartFinish)
                {
                    yield return false;
                }
            }

            // The average covers only clients that succeeded, while min and max cover all of them.
            // With costs 2 (succeeded), 4 (failed) and 6 (succeeded): two succeed, the average is
            // 4, the min is 2 and the max is 6.
            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                if (client.IsSucceed())
                {
                    BenchmarkSucceedNum += 1;
                    AverageCostTime += client.CostTime;
                }
                MinCostTime = Mathf.Min(MinCostTime, client.CostTime);
                MaxCostTime = Mathf.Max(MaxCostTime, client.CostTime);
            }
            
            // When no client succeeded, the division is skipped and the average stays 0.
            if (BenchmarkSucceedNum > 0)
                AverageCostTime = AverageCostTime / BenchmarkSucceedNum;
            mIsReadyToFinish = true;
            if(mIsAutoFinish)
                StartCoroutine(ToFinishBenchmark());
        }

        /// <summary>
        /// Does nothing until RunBenchmark has computed the statistics, or once finishing has
        /// begun; this is the path used when IsAutoFinish is false.
        /// </summary>
        public void FinishBenchmark()
        {
            if (mIsReadyToFinish)
                StartCoroutine(ToFinishBenchmark());
        }
        IEnumerator ToFinishBenchmark()
        {
            // Checked again because both the auto path and FinishBenchmark can start this;
            // clearing the flag makes any second start exit.
            if (!mIsReadyToFinish)
                yield break;
            mIsReadyToFinish = false;

            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                client.BenchmarkState = BenchmarkClient.State.AfterStart;
            }
            
            foreach (BenchmarkClient client in mBenchmarkClients)
            {
                while (client.BenchmarkState != BenchmarkClient.State.AfterStartFinish)
                {
                    yield return false;
                }
            }
            // Cleared before the callback so the handler already sees the run as stopped.
            IsStartBenchmark = false;
            if (OnAllBenchmarkFinish != null)
                OnAllBenchmarkFinish();
        }

        /// <summary>
        /// Reads each client's current values at call time, so it works at any point after
        /// creation; returns null when no clients exist.
        /// </summary>
        public BenchmarkResult[] GetResult()
        {
            if (mBenchmarkClients == null)
                return null;
            BenchmarkResult[] results = new BenchmarkResult[mBenchmarkClients.Length];
            for (int i = 0; i < mBenchmarkClients.Length; ++i)
            {
                BenchmarkClient client = mBenchmarkClients[i];
                results[i] = new BenchmarkResult(client);
            }
            return results;
        }

        /// <summary>
        /// Reads arguments of the form key=value and skips index 0. Keys match without regard to
        /// case and values are used as given. For example, "Num=50 Action=login" sets
        /// mBenchmarkMaxNum to 50 and returns "login"; the result is empty when no action is given.
        /// </summary>
        public string PaserCommandArgs()
        {
            string[] cmds = Environment.GetCommandLineArgs();
            if (cmds.Length <= 1)
                return "";
            string action = "";

            for (int i = 1; i < cmds.Length; ++i)
            {
                // Arguments without '=' are ignored. A value that itself contains '=' keeps only
                // the part before its second '='.
                string[] values = cmds[i].Split('=');
                if (values.Length >= 2)
                {
                    string lowerKey = values[0].ToLower();
                    switch (lowerKey)
                    {
                        case "ip":
                            IP = values[1];
                            break;
                        case "port":
                            Port = CyterixConvert.ToInt(values[1]);
                            break;
                        case "delaytime":
                            DelayTime = CyterixConvert.ToFloat(values[1]);
                            break;
                        case "accountstartidx":
                            // Writes the fields that the parameterless CreateBenchmark<T> reads,
                            // so parse before calling it.
                            mAccountStartIdx = CyterixConvert.ToInt(values[1]);
                            break;
                        case "num":
                            mBenchmarkMaxNum = CyterixConvert.ToInt(values[1]);
                            break;
                        case "timeout":
                            TimeOut = CyterixConvert.ToInt(values[1]);
                            break;
                        case "isautofinish":
                            IsAutoFinish = CyterixConvert.ToBool(values[1]);
                            break;
                        case "action":
                            action = values[1];
                            break;
                        default:
                            // Unknown keys reach this callback in lower case.
                            if (OnPaserCommandArgs != null)
                                OnPaserCommandArgs(lowerKey, values[1]);
                            break;
                    }
                }
            }
            Debug.Log("ip: " + IP + " ; port:" + Port + " ; delaytime: " + DelayTime + " ; accountstartidx:" + mAccountStartIdx + " ; num: " + mBenchmarkMaxNum + " ; timeout: " + TimeOut + " ; isautofinish: " + IsAutoFinish + " ; action: " + action);
            return action;
        }


    }
}

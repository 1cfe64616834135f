/*
 * Holds a snapshot of one benchmark client's outcome: its index, finish flag, cost time, success
 * and error text, all read once at construction.
 */
using System;

namespace Cyterix
{
    public struct BenchmarkResult
    {
        public BenchmarkResult(BenchmarkClient client)
        {
            // Assigns every auto-property a default first, because a struct constructor must fully
            // assign this before calling the property setters below.
            this = new BenchmarkResult();
            Index = client.Index;
            IsFinish = client.IsFinish;
            CostTime = client.CostTime;
            IsSucceed = client.IsSucceed();
            Error = client.SBSmartfoxService.Error;
        }

        public int Index { get; private set; }
        public bool IsFinish { get; private set; }
        public float CostTime { get; private set; }
        public bool IsSucceed { get; private set; }
        public string Error { get; private set; }
    }
}

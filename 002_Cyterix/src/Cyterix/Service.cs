/*
 * Orders the startup of services by category and by slot. A service's GameObject tag names its
 * ServiceType category, and Awake hands it the next slot in that category. The Start coroutine
 * waits until every lower category has finished, then lets the slots load data one at a time in
 * slot order, and initialise one at a time in a second pass. Static arrays indexed by category
 * hold the slot count, whose turn it is, where turns restart, and whether the category is done;
 * destroying a service gives its slot back. InstanceService<T> adds a static instance per service
 * type on top of this ordering.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Reflection;

namespace Cyterix {

    public class CyterixService : AdvanceComponent {

        /// <summary>
        /// Per-category state with four entries, indexed by the ServiceType value of the tag. A
        /// category counts as finished once its last slot has initialised.
        /// </summary>
        private static bool[] mIsStartEnd = { true, true, true, true };
        private static int[] mServiceCount = { 0, 0, 0, 0 };
        /// <summary>
        /// The slot whose turn it is in each category, and the slot that turns wrap back to after
        /// the load pass.
        /// </summary>
        private static int[] mServiceIndex = { 0, 0, 0, 0 };
        private static int[] mStartIndex = { 0, 0, 0, 0 };
        /// <summary>
        /// This service's slot within its category, fixed in Awake.
        /// </summary>
        private int mCurrentIndex = 0;

        /// <summary>
        /// The running service of each concrete type, so that InstanceService of a game subclass
        /// (which never wakes as itself) serves the object its base woke with.
        /// </summary>
        protected static System.Collections.Generic.Dictionary<Type, object> mRunning = new System.Collections.Generic.Dictionary<Type, object>();

        /// <summary>
        /// True only when all four categories are finished; a category that never had a service
        /// stays true.
        /// </summary>
        public static bool IsStartEnd {
            get {
                bool result = true;
                foreach (var end in mIsStartEnd) {
                    result = result && end;
                }
                return result;
            }
        }

        protected void Awake() {
            base.Awake();
            RefreshServiceCount();
        }

        /// <summary>
        /// Takes the next slot: with two services already in a category, a third gets slot 2 and
        /// the count becomes 3. The category stays unfinished until that slot initialises.
        /// Backend-initialised services take no slot.
        /// </summary>
        void RefreshServiceCount() {
            if (mIsBackendInit)
                return;

            int mTagIndex = GetTagIndex();

            mIsStartEnd[mTagIndex] = false;
            mCurrentIndex = mServiceCount[mTagIndex];
            mServiceCount[mTagIndex]++;
        }

        /// <summary>
        /// The tag is what places the service in a category, so it must be set before Awake reads
        /// it. System services also survive scene loads.
        /// </summary>
        protected void SetServiceType(ServiceType type) {
            gameObject.tag = type.ToString();
            if (type == ServiceType.System)
                DontDestroy();
        }

        public ServiceType GetServiceType() {
            return (ServiceType)CyterixConvert.ToEnum(typeof(ServiceType), this.gameObject.tag);
        }

        /// <summary>
        /// Returns -1 and logs an error when the tag is empty.
        /// </summary>
        int GetTagIndex() {
            int mTagIndex = -1;
            if (this.gameObject.tag != "")
                mTagIndex = (int)CyterixConvert.ToEnum(typeof(ServiceType), this.gameObject.tag);
            else
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, "CyterixService must set tag");

            return mTagIndex;
        }

        protected IEnumerator Start() {

            OnPreInit();

            int mTagIndex = GetTagIndex();

            bool isStartEnd = false;
            // Waits for every category with a lower index to finish; category 0 waits on none. The
            // loop yields at least once, so this step always takes a frame.
            while (isStartEnd == false) {

                isStartEnd = true;
                for (int i = 0; i < mTagIndex; ++i) {
                    isStartEnd &= mIsStartEnd[i];
                }

                yield return false;
            }

            while (mCurrentIndex != mServiceIndex[mTagIndex]) {
                yield return false;
            }

            // GetMethod finds the most-derived override, so its declaring type is CyterixService
            // only when no subclass overrides it. In that case the load step is skipped.
            MethodInfo method = this.GetType().GetMethod("OnLoadData", BindingFlags.NonPublic | BindingFlags.Instance);

            if (method.DeclaringType != typeof(CyterixService))
                yield return StartCoroutine(OnLoadData());

            // Passes the turn on. After the last slot, the index wraps to the start index so that
            // the same slots take turns again for OnInit. With slots 0 to 2 and start 0, loads go
            // 0, 1, 2; the index then reaches 3 and wraps to 0.
            mServiceIndex[mTagIndex]++;
            if (mServiceIndex[mTagIndex] >= mServiceCount[mTagIndex]) {
                mServiceIndex[mTagIndex] = mStartIndex[mTagIndex];
            }

            while (mCurrentIndex != mServiceIndex[mTagIndex]) {
                yield return false;
            }

            OnInit();
            mIsInited = true;

            // Continuing the example, after slot 2 initialises the index reaches 3, the category
            // is finished and start becomes 3. A service added later gets slot 3, which is already
            // the current turn.
            mServiceIndex[mTagIndex]++;
            if (mServiceIndex[mTagIndex] >= mServiceCount[mTagIndex]) {
                mIsStartEnd[mTagIndex] = true;
                // Every category's start index moves past the ones already started (category 0
                // keeps its services across scenes). Services added later begin their turns from
                // there and do not wait on finished ones.
                mStartIndex[mTagIndex] = mServiceCount[mTagIndex];
            }

            // OnWaitInit runs after the turn has passed on, so it holds no other slot back.
            // mIsInitFinished is set only once it ends.
            method = this.GetType().GetMethod("OnWaitInit", BindingFlags.NonPublic | BindingFlags.Instance);

            if (method.DeclaringType != typeof(CyterixService))
                yield return StartCoroutine(OnWaitInit());

            mIsInitFinished = true;
        }

        /// <summary>
        /// Releases this service's slot. The turn index goes back only if the service got as far as
        /// initialising, and the start index only while its category stands finished.
        /// </summary>
        protected override void _OnDestroy() {
            if (mIsBackendInit)
                return;

            int mTagIndex = GetTagIndex();
            if (mIsInited)
                mServiceIndex[mTagIndex]--;
            mServiceCount[mTagIndex]--;

            if (mIsStartEnd[mTagIndex])
                mStartIndex[mTagIndex]--;
        }

        protected void Update() {

            // Updates only after OnInit, and only in frames where every dependent component
            // reports itself inited.
            if (mIsInited == false)
                return;

            if (mDependentComps != null) {
                foreach (CyterixComponent comp in mDependentComps) {
                    if (comp.IsInited == false) {
                        return;
                    }
                }
            }

            OnUpdate(CyterixTime.deltaTime);
        }

        /// <summary>
        /// Unity's scene-load message, forwarded to the OnChangedSceneComplete hook.
        /// </summary>
        protected void OnLevelWasLoaded() {
            OnChangedSceneComplete();
        }

        protected void Register(Type service) {
            // The added service sits on this GameObject and so shares its tag, which puts it in
            // the same category with the next slot there.
            CyterixService setup = (CyterixService)gameObject.AddComponent(service);
            if (GetServiceType() == ServiceType.System)
                setup.DontDestroy();
        }

        protected virtual IEnumerator OnLoadData() {
            yield break;
        }

        protected virtual void OnChangedSceneComplete() {
        }

        protected virtual void OnPreInit() {
        }

        protected virtual IEnumerator OnWaitInit() {
            yield break;
        }

        /// <summary>
        /// The mIsDestory guard makes slot release run at most once per service. OnCompDestroy is
        /// called only if the service got as far as initialising.
        /// </summary>
        protected void SetDestroy() {
            if (mIsDestory)
                return;

            mIsDestory = true;
            if (mIsInited)
                OnCompDestroy();
            _OnDestroy();
        }

        /// <summary>
        /// Dumps the three per-category counters for debugging.
        /// </summary>
        static void Log(string point) {
            Debug.Log("=== " + point + " ===");
            Debug.LogWarning(
                 string.Format("mServiceCount= {0}, {1}, {2}, {3}", mServiceCount[0], mServiceCount[1], mServiceCount[2], mServiceCount[3]) + " "
               + string.Format("mServiceIndex= {0}, {1}, {2}, {3}", mServiceIndex[0], mServiceIndex[1], mServiceIndex[2], mServiceIndex[3]) + " "
               + string.Format("mStartIndex= {0}, {1}, {2}, {3}", mStartIndex[0], mStartIndex[1], mStartIndex[2], mStartIndex[3]));
        }

        /// <summary>
        /// SendMessage reaches SetDestroy on each component of the named object that has it,
        /// releasing their slots before the object is destroyed.
        /// </summary>
        public static void ForceDestroy(string singletonobjname) {
            GameObject sCompObj = GameObject.Find(singletonobjname);

            if (sCompObj != null) {
                sCompObj.SendMessage("SetDestroy");
                GameObject.Destroy(sCompObj);
            }
        }
    }

    public class InstanceService<T> : CyterixService where T : class {

        private static T mInstance;
        public static T Instance {
            get {
                // Falls back to the object registered under T when this closed type's own field is
                // empty. An error is logged only when neither source holds an object.
                if (mInstance == null && mRunning.ContainsKey(typeof(T)))
                    return (T)mRunning[typeof(T)];
                if (mInstance == null)
                    CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, typeof(T) + "'s Instance is NULL");

                return mInstance;
            }
        }

        protected void Awake() {
            // A second wake of the same type logs an error, yet still takes over the instance.
            if (mInstance != null)
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, this.GetType() + " is exist.");

            mInstance = (T)(object)this;
            mRunning[GetType()] = this;
            base.Awake();
        }

        public static T GetInstance() {
            return Instance;
        }

        public static bool IsNull() {
            // True only when neither the field nor the registry holds an object for T.
            return mInstance == null && !mRunning.ContainsKey(typeof(T));
        }

        protected override void _OnDestroy() {
            base._OnDestroy();
            // Clears the static instance, so Instance stays null until another service of this
            // type wakes. A duplicate going away leaves the running instance, and the instance
            // going away hands over to a duplicate that stays (TitleMain and EssentialService
            // both register FontService; the Title scene's copy goes with the scene).
            if (mInstance != (T)(object)this)
                return;
            mInstance = null;
            mRunning.Remove(GetType());
            foreach (UnityEngine.Object other in UnityEngine.Object.FindObjectsOfType(GetType()))
                if (other != this && other)
                {
                    mInstance = (T)(object)other;
                    mRunning[GetType()] = other;
                    break;
                }
        }

        /// <summary>
        /// Unlike _OnDestroy, this clears the instance without looking for another object to hand
        /// over to.
        /// </summary>
        protected void CleanInstance() {
            mInstance = null;
            mRunning.Remove(GetType());
        }

        /// <summary>
        /// Registers the instance the same way Awake does, then defers to the base BackendInit.
        /// </summary>
        public new void BackendInit() {
            if (mInstance != null)
                CyterixDebug.Log(CyterixDebug.Type.System, CyterixDebug.Level.Error, this.GetType() + " is exist.");

            mInstance = (T)(object)this;
            mRunning[GetType()] = this;
            base.BackendInit();
        }
    }
}

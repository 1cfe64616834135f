using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Cyterix
{
    /// <summary>
    /// Base of every framework and game component. OnConstructor runs from Awake, OnInit from Start
    /// (services run it later, in their category order), and OnCompDestroy/_OnDestroy once when the
    /// object goes away.
    /// </summary>
    public class CyterixComponent : MonoBehaviour
    {
        public delegate void OnTaskTickFunPtr();

        protected bool mIsInited = false;
        protected bool mIsBackendInit = false;
        protected bool mIsInitFinished = false;
        protected bool mIsDestory = false;
        protected List<CyterixComponent> mDependentComps = null;

        public bool IsInited
        {
            get { return mIsInited; }
        }

        /// <summary>
        /// True when every CyterixComponent below this object has run OnInit.
        /// </summary>
        public bool IsChildInited
        {
            get
            {
                foreach (CyterixComponent comp in GetComponentsInChildren<CyterixComponent>(true))
                {
                    if (comp != this && !comp.IsInited)
                        return false;
                }
                return true;
            }
        }

        #region Unity
        protected void Awake()
        {
            OnConstructor();
        }

        protected void Start()
        {
            if (mIsInited)
                return;

            OnInit();
            mIsInited = true;
            mIsInitFinished = true;
        }

        protected void OnDestroy()
        {
            if (mIsDestory)
                return;

            mIsDestory = true;
            if (mIsInited)
                OnCompDestroy();
            _OnDestroy();
        }
        #endregion

        #region Virtual
        protected virtual void OnConstructor()
        {
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnCompDestroy()
        {
        }

        protected virtual void _OnDestroy()
        {
        }
        #endregion

        /// <summary>
        /// Keeps this object across scene loads.
        /// </summary>
        public void DontDestroy()
        {
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Initialises at once, outside the ordered start; a service takes no turn slot when this
        /// runs from OnConstructor.
        /// </summary>
        public void BackendInit()
        {
            mIsBackendInit = true;
            if (mIsInited)
                return;

            OnInit();
            mIsInited = true;
            mIsInitFinished = true;
        }

        /// <summary>
        /// Calls fun once, delay seconds from now.
        /// </summary>
        public void DelayMethod(OnTaskTickFunPtr fun, float delay)
        {
            StartCoroutine(WaitDelayMethod(fun, delay));
        }

        private IEnumerator WaitDelayMethod(OnTaskTickFunPtr fun, float delay)
        {
            yield return new WaitForSeconds(delay);
            if (fun != null)
                fun();
        }

        #region Static
        /// <summary>
        /// Depth-first search of the descendants of parent for a transform named name.
        /// </summary>
        public static Transform FindChild(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                    return child;

                Transform found = FindChild(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Sets the layer of obj and of everything below it.
        /// </summary>
        public static void SetObjectLayer(GameObject obj, int layer)
        {
            obj.layer = layer;
            foreach (Transform child in obj.transform)
            {
                SetObjectLayer(child.gameObject, layer);
            }
        }
        #endregion
    }
}

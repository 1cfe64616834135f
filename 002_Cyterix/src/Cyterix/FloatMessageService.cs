/*
 * Routes floating on-screen messages to UI objects registered under a string key, once the layouts
 * that host them have loaded. Layout names are collected first: the error layout is added in
 * OnPreInit and others through RegisterLayout. OnWaitInit then loads them one at a time into the
 * in-game GUI layer. Hosting objects register under a key. ShowMessage waits for initialization
 * and passes the payload on with Unity's SendMessage("AddMessage"), while the enable and disappear
 * calls pass theirs on at once. Keys must match exactly, and the Type overloads use
 * Type.ToString(), which includes the namespace.
 */
using UnityEngine;
using System.Collections;

namespace Cyterix
{
    public class FloatMessageService : InstanceService<FloatMessageService>
    {
        protected override void OnPreInit()
        {
            mFloatMessageUILayouts.Add(ErrorMessageUI);
        }

        /// <summary>
        /// A name is loaded only if it is added before OnWaitInit walks the list.
        /// </summary>
        public void RegisterLayout(string layoutName)
        {
            mFloatMessageUILayouts.Add(layoutName);
        }

        /// <summary>
        /// Layouts load in sequence, because each yielded StartCoroutine finishes before the next
        /// one begins.
        /// </summary>
        protected override IEnumerator OnWaitInit()
        {
            foreach (string ui in mFloatMessageUILayouts)
            {
                //wait load ui layout
                yield return StartCoroutine(LayoutService.Instance.WaitLoadLayout(ui, null, null, GuiLayer.InGame));
            }
        }

        /// <summary>
        /// Polls once per frame until initialization finishes. A key with no registered object
        /// drops the message without any error.
        /// </summary>
        public IEnumerator ShowMessage(string floatMsgItemCompName, object userData)
        {
            while (IsInited == false)
            {
                yield return false;
            }

            if (mFloatMessages.ContainsKey(floatMsgItemCompName))
            {
                mFloatMessages[floatMsgItemCompName].SendMessage("AddMessage", userData);
            }
        }

        public void ShowMessage(System.Type floatMsgItemType, object userData)
        {
            string comp_name = floatMsgItemType.ToString();
            StartCoroutine(ShowMessage(comp_name, userData));
        }

        /// <summary>
        /// A second registration under a key that is already present is ignored, so the first
        /// object stays the target until UnRegisterFloatMessage removes it.
        /// </summary>
        public void RegisterFloatMessage(string itemUserComp, GameObject obj)
        {
            if (!mFloatMessages.ContainsKey(itemUserComp))
            {
                mFloatMessages.Add(itemUserComp, obj);
            }
        }

        public void UnRegisterFloatMessage(string itemUserComp)
        {
            mFloatMessages.Remove(itemUserComp);
        }

        public void ShowErrorMessage(string msg)
        {
            ErrorMessageItem.ItemData data = new ErrorMessageItem.ItemData();
            data.Text = msg;

            // Takes the same wait-for-init path, and is delivered only if an object was registered
            // under exactly "ErrorMessageItem".
            StartCoroutine(ShowMessage("ErrorMessageItem", data));
        }

        /// <summary>
        /// Unlike ShowMessage, this does not wait for initialization, and types that are not
        /// registered are skipped.
        /// </summary>
        public void EnableMessage(System.Type floatMsgItemType, bool isEnable)
        {
            string comp_name = floatMsgItemType.ToString();
            if(mFloatMessages.ContainsKey(comp_name))
            {
                mFloatMessages[comp_name].SendMessage("EnableMessage", isEnable);
            }
        }

        public void DisappearImmediately(System.Type floatMsgItemType)
        {
            string comp_name = floatMsgItemType.ToString();
            if(mFloatMessages.ContainsKey(comp_name))
            {
                mFloatMessages[comp_name].SendMessage("DisappearImmediately");
            }
        }

        public void DisappearImmediately()
        {
            foreach(var info in mFloatMessages.Values)
            {
                info.SendMessage("DisappearImmediately");
            }
        }


        /// <summary>
        /// This is read in OnPreInit, so changing it afterwards does not change which layout gets
        /// loaded.
        /// </summary>
        public static string ErrorMessageUI = "ErrorMessageUI";

        public void ShowErrorMessage(string msg, GuiState state)
        {
            ErrorMessageItem.ItemData data = new ErrorMessageItem.ItemData();
            data.Text = msg;
            data.GuiState = state;

            StartCoroutine(ShowMessage("ErrorMessageItem", data));
        }

        CyterixSTL.Dictionary<string, GameObject> mFloatMessages = new CyterixSTL.Dictionary<string, GameObject>();

    

        CyterixSTL.List<string> mFloatMessageUILayouts = new CyterixSTL.List<string>();
    }
}

/*
 * Holds app-wide settings set on the component and applies them once on construction. It settles
 * the zoom mode, the date format, the fallback UI resolution, the download cache flag and, in test
 * mode, the debug service. Every update measures real elapsed time from the UTC clock. It also
 * sends browser events to the handlers registered for each event type. These events come from a
 * comma-separated string message and from Unity's pause and focus callbacks.
 */
using UnityEngine;
using System;

using Cyterix;

namespace Cyterix
{
using CyterixSTL;

public class SingletonService : InstanceService<SingletonService>
{
    public enum WebBrowserEvent
    {
        none,
        onFocus,
        onBlur,
    }

    /// <summary>
    /// Handlers get the trimmed fields after the event name, or null when pause or focus raised the
    /// event.
    /// </summary>
    public delegate void OnWebBrowserFunPtr(List<object> args);

    [Serializable]
	public class KeyType
	{
        public FontService.LanguageType _Language;
		public string _FacebookAppId;
		public string _Adwhirlkey;
	}

    [Serializable]
    public class AnalyticsConfig
    {
        public AnalyticsToolName _ToolName;
        public string _Key;
    }

    public bool _UseDownload;
    public bool _IsUseTableAssets;
    public BuildTarget _BuildTarget;

    public FontService.LanguageType _Language;
    public ZOOM_MODE ZoomMode;

    public bool _IsUseMouse = true;
    public AppVersion _AppVersion = AppVersion.pc;
    public bool _IsTestModel = false;
    public bool _IsMessageEncrypt = true;
    public string _EncryptPassword = "ENCRYPT_PASSWORD_PLACEHOLDER";
    public SmartFoxService.EncryptType _EncryptType = SmartFoxService.EncryptType.XOR;
	public SingletonService.KeyType[] _KeyType;
    public SingletonService.KeyType _TestKeyType;

    public bool _UseAnalytics = false;
    public SingletonService.AnalyticsConfig[] _AnalyticsConfigs;

    public Vector2 UIResolution = Vector2.zero;
    public float _SmartZoomResolutionLimit = 1.5f;

    /// <summary>
    /// More than one handler can be registered for the same event type.
    /// </summary>
    private MultiMap<WebBrowserEvent, OnWebBrowserFunPtr> mWebBrowserEventHandlers = new MultiMap<WebBrowserEvent, OnWebBrowserFunPtr>();

    protected override void OnConstructor()
	{
        CyterixDebug.Log(CyterixDebug.Type.Info, CyterixDebug.Level.Normal, "Use Android MelviNix");
		
		Singleton<UrlService>.Instance.SetSrcValue();

        // SMART becomes HEIGHT in landscape and WIDTH otherwise, unless the ratio of long side to
        // short side is below the limit. For example, 1920x1080 gives 1.78 and becomes HEIGHT,
        // while 1024x768 gives 1.33 and becomes AUTO.
        if (ZoomMode == ZOOM_MODE.SMART)
        {
            float long_side = 0;
            float short_side = 0;
            if (Screen.width > Screen.height)
            {
                long_side = Screen.width;
                short_side = Screen.height;
                ZoomMode = ZOOM_MODE.HEIGHT;
            }
            else
            {
                long_side = Screen.height;
                short_side = Screen.width;
                ZoomMode = ZOOM_MODE.WIDTH;
            }

            if ((long_side / short_side) < _SmartZoomResolutionLimit)
                ZoomMode = ZOOM_MODE.AUTO;
        }

		CyterixConvert.SetDateTimeStringFormat("yyyy-MM-dd", "HH:mm:ss");

		SetServiceType(ServiceType.Singleton);

        // Zero means unset, so the current screen size is used.
        if (UIResolution == Vector2.zero)
        {
            UIResolution.x = Screen.width;
            UIResolution.y = Screen.height;
        }

		CyterixNetwork.IsUseCacheAPI = _UseDownload;

		if(_IsTestModel)
			Singleton<DebugService>.Instance.Init();
	}

    /// <summary>
    /// The 0.001 factor below treats these clock readings as milliseconds.
    /// </summary>
    private long mLastRecorded;
    private float mRealDeltaTime = 0;
    public float RealDeltaTime
    {
        get { return mRealDeltaTime; }
    }

    private double mProcessTime = 0;//程序持续运行的时间
    public double ProcessTime
    {
        get { return mProcessTime; }
    }

    protected override void OnUpdate(float dt)
    {
        long now = CyterixUtils.GetUtcNowTime();

        // The first update yields a zero delta. The clamp keeps a backward clock step from
        // reducing ProcessTime.
        if (mLastRecorded == 0) mLastRecorded = now;
        mRealDeltaTime = ((now - mLastRecorded) * 0.001f);
        if (mRealDeltaTime < 0) mRealDeltaTime = 0;
        mProcessTime += mRealDeltaTime;

        mLastRecorded = now;
        
        base.OnUpdate(dt);
    }

    /// <summary>
    /// 向Unity 注册JS调用事件处理函数
    /// </summary>
    public void RegisterWebBrowserEventHandler(WebBrowserEvent eventType, OnWebBrowserFunPtr onCall)
    {
        mWebBrowserEventHandlers.Add(eventType, onCall);
    }

    /// <summary>
    /// 向Unity 取消js调用对应的事件处理函数
    /// </summary>
    public void UnRegisterWebBrowserEventHandler(WebBrowserEvent eventType, OnWebBrowserFunPtr onCall)
    {
        mWebBrowserEventHandlers.Remove(eventType, onCall);
    }

    /// <summary>
    /// Expects "eventName, arg1, ...". For example, "onFocus, a, b" calls every onFocus handler
    /// with args ["a", "b"]. A message whose event parses to none is ignored.
    /// </summary>
    private void OnWebBrowserCall(string param)
    {
        if (!string.IsNullOrEmpty(param))
        {
            UnityEngine.Debug.Log("OnWebBrowserCall(" + param + ")");
            string[] param_arr = param.Split(',');

            int n = 0;
            WebBrowserEvent eventType = WebBrowserEvent.none;
            List<object> args = new List<object>();
            for (int i = 0, l = param_arr.Length; i < l; i++)
            {
                string str = param_arr[i].Trim();
                if (n == 0)
                    eventType = (WebBrowserEvent)CyterixConvert.ToEnum(typeof(WebBrowserEvent), str);
                else
                    args.Add(str);

                n++;
            }

            if (eventType != WebBrowserEvent.none)
            {
                List<OnWebBrowserFunPtr> onCalls = mWebBrowserEventHandlers[eventType];
                foreach (OnWebBrowserFunPtr onCall in onCalls)
                    onCall(args);
            }
        }
    }

    /// <summary>
    /// Pausing raises onBlur and resuming raises onFocus.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        List<OnWebBrowserFunPtr> onCalls= null;
        if (isPause)
            onCalls = mWebBrowserEventHandlers[WebBrowserEvent.onBlur];
        else
            onCalls = mWebBrowserEventHandlers[WebBrowserEvent.onFocus];

        if (onCalls != null)
        {
            foreach (OnWebBrowserFunPtr onCall in onCalls)
                onCall(null);
        }
    }

    /// <summary>
    /// Losing focus raises onBlur and gaining it raises onFocus.
    /// </summary>
    void OnApplicationFocus(bool isFocus)
    {
        List<OnWebBrowserFunPtr> onCalls = null;
        if (!isFocus)
            onCalls = mWebBrowserEventHandlers[WebBrowserEvent.onBlur];
        else
            onCalls = mWebBrowserEventHandlers[WebBrowserEvent.onFocus];

        if (onCalls != null)
        {
            foreach (OnWebBrowserFunPtr onCall in onCalls)
                onCall(null);
        }
    }
	
	/// <summary>
	/// In test mode only the test key is checked, and an empty test id goes straight to the error.
	/// Otherwise the first entry matching _Language with a non-empty id wins. Without a match it
	/// logs an error and returns "".
	/// </summary>
	public string GetFacebookAppId()
	{
        if (_IsTestModel)
        {            
            if (_TestKeyType._FacebookAppId != "")
                return _TestKeyType._FacebookAppId;
        }
        else
        {
		    for(int n = 0, l = _KeyType.Length; n < l; n++)
		    {
                if (_KeyType[n]._Language == _Language && _KeyType[n]._FacebookAppId != "")
                    return _KeyType[n]._FacebookAppId;
		    }
        }

        UnityEngine.Debug.LogError("Your Language Type: " + _Language + " Is No FacebookAppId");
        return "";
	}

    protected override void OnChangedSceneComplete()
    {
        // Forces a full garbage collection each time a scene change completes.
        System.GC.Collect();
    }
}
}

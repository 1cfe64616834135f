/*
 * Static bridge from C# to the Android activity for social login and sharing, friend lists, ads,
 * in-app purchases, connectivity checks and the clipboard. Each public call gets the current
 * activity through the lazily cached JavaObject property and invokes a Java method named by one of
 * the mF_ fields. When no activity object is available, the call does nothing and returns a fixed
 * default. Login and purchase states come back as ints and are cast to the enums here, so the enum
 * declaration order must match the Java side's numbering. Friend lists arrive as a JSON string,
 * which is decoded into Friend objects.
 */
using System;
using System.Collections;
using UnityEngine;
using CyterixSTL;
using Hashtable = System.Collections.Hashtable;
using ArrayList = System.Collections.ArrayList;
using CyterixJson;

public class MobileSdkPlugin  
{
    /// <summary>
    /// Wraps one decoded JSON object whose fields are read by key through GetUserInfo. TAG_ID and
    /// TAG_NAME supply the "id" and "name" keys.
    /// </summary>
    public class Friend
    {
        public static string TAG_ID
        {
            get { return mId; }
        }

        public static string TAG_NAME
        {
            get { return mName; }
        }

        public Friend(System.Collections.Hashtable datas)
        {
            mUserInfo = datas;
        }

        /// <summary>
        /// Returns null both when the key is absent and when no table was supplied.
        /// </summary>
        public object GetUserInfo(string tag)
        {
            if(mUserInfo != null && mUserInfo.ContainsKey(tag))
            {
                return mUserInfo[tag];
            }
            return null;
        }

        /// <summary>
        /// Expects a JSON object whose "data" entry is an array of objects. For example,
        /// {"data":[{"id":"1","name":"A"}]} gives one Friend. A string that does not decode, or one
        /// without "data", yields an empty list.
        /// </summary>
        public static List<Friend> Parse(string friends)
        {
            List<Friend> friendList = new List<Friend>();
            Hashtable table = (Hashtable)JSON.JsonDecode(friends);
            if (table != null && table.Contains("data"))
            {
                ArrayList datas = (ArrayList)table["data"];
                foreach (Hashtable data in datas)
                {
                    friendList.Add(new Friend(data));
                }
            }
            return friendList;
        }

        private static string mId = "id";
        private static string mName = "name";
        private Hashtable mUserInfo;
    }
    public delegate void OnAdActionResultFunPtr(bool success);
    public delegate void GetFriendsFunPrt(List<Friend> friends);

    public enum SocialType
    {
        None, FaceBook, Sina, Twitter, Google,
        /// <summary>
        /// An alias with the same underlying value as FaceBook, so both send 1 to Java.
        /// </summary>
        Facebook = FaceBook
    };

    public static OnAdActionResultFunPtr OnTapjoyActionResultHandle;

    /// <summary>
    /// Starts at None. The setter compares against it, so setting the same type again never reaches
    /// Java.
    /// </summary>
    private static SocialType mSocialType = SocialType.None;
    
    public static SocialType SocialSDKType
    {
        get
        {
            return mSocialType;
        }

        // Java is called only when the value actually changes. The field is updated even when no
        // activity is available.
        set
        {
            if (mSocialType != value)
            {
                mSocialType = value;

                if (JavaObject != null)
                {
                    JavaObject.Call(mF_SetSocialType, (int)mSocialType);
                }
            }
        }
    }

    private static void xc_Login(string appId, string[] permissions, int permission_count)
    {
    }

    private static void xc_PublishStory(string name, string caption, string description, string link, string picture)
    {

    }

    private static void xc_Publish(string name, string caption, string description, string link, string picturse)
    {

    }

    private static string xc_ShowFriendsList()
    {
        return null;
    }

    private static void xc_SendGetFriendsRequest()
    {

    }

    private static bool xc_IsGetFriendsResponse()
    {
        return false;
    }

    private static void xc_PickFriendsList()
    {

    }

    private static void xc_LoginFacebook(string appId, string[] permissions, int permission_count)
    {

    }

    private static string xc_GetAccessToken()
    {
        return null;
    }

    private static bool xc_IsLogined()
    {
        return true;
    }

    private static void xc_SetSocialType(int type)
    {

    }

    private static string xc_GetUserID()
    {
        return null;
    }


    private static void xc_InitAdView()
    {

    }

    private static void xc_SetActiveAd(bool active)
    {
    }

    private static void xc_EnableInterstitialAds()
    {
    }

    
    private static bool xc_GetAdVisible()
    {
        return false;
    }

    private static void xc_SetAdVisible(bool visible)
    {

    }

    private static void xc_TapjoyGetPoints()
    {

    }

    private static void xc_TapjoySpendPoints()
    {

    }

    private static void xc_TapjoyAwardPoints()
    {

    }

    private static void xc_TapjoyOffers()
    {
    }

    private static void xc_TapjoyGetFeaturedApp()
    {
    }

    private static void xc_TapjoyDisplayAd()
    {
    }

    private static bool xc_CanMakePayments()
    {
        return false;
    }

    private static SKPaymentTransactionState xc_GetBuyState()
    {
        return SKPaymentTransactionState.SKPaymentTransactionStateFailed;
    }


    private static void xc_BuyProduct(string product_id)
    {

    }

    private static void xc_BuyProduct2(int money, string order_id, string product_id)
    {

    }

    private static string xc_GetReceipt()
    {
        return null;
    }

    private static string xc_GetTransactionId()
    {
        return null;
    }

    private static string xc_SerialNumber()
    {
        return null;
    }

    private static string xc_UniqueDeviceIdentifier()
    {
        return null;
    }

    /// <summary>
    /// Java receives the permissions joined with a comma after each one, including the last. For
    /// example, {"email","user_friends"} becomes "email,user_friends,".
    /// </summary>
    public static void Login(string appId, string[] permissions)
    {
        if (JavaObject != null)
        {
            string permissions_string = "";
            for (int i = 0; i < permissions.Length; ++i)
            {
                permissions_string = permissions_string + permissions[i] + ",";
            }

            JavaObject.Call(mF_Login, appId, permissions_string);
        }
    }


    /// <summary>
    /// Returns null when there is no activity, whereas GetAccessToken returns an empty string in
    /// that case.
    /// </summary>
    public static string GetUserId()
    {
        string user_id = null;
        if (JavaObject != null)
        {
            user_id = JavaObject.Call<string>(mF_GetUserId);
        }
        return user_id;
    }

    public static string GetAccessToken()
    {
        string token = "";
        if (JavaObject != null)
        {
            token = JavaObject.Call<string>(mF_GetAccessToken);
        }
        return token;
    }

    public static bool IsLogined()
    {
        bool is_logined = false;
        if (JavaObject != null)
        {
            is_logined = JavaObject.Call<bool>(mF_IsLogined);
        }
        return is_logined;
    }

    /// <summary>
    /// The Java int maps by declaration order: 0 is LoginWait, 1 is LoginFailure, 2 is
    /// LoginSuccess. Without an activity the result is LoginFailure.
    /// </summary>
    public static LoginState GetLoginState()
    {
        LoginState state = LoginState.LoginFailure;
        if (JavaObject != null)
        {
            state = (LoginState)JavaObject.Call<int>(mF_GetLoginState);
        }
        return state;
    }

    public static void PublishStory(string msg, string name, string caption, string description, string link, string picture)
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_PublishStory, msg, name, caption, description, link, picture);
        }
    }

    public static void PublishFeedDialog(string name, string caption, string description, string link, string picture)
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_PublishFeedDialog, name, caption, description, link, picture);
        }
    }

    /// <summary>
    /// link and deeplink default to empty strings and are passed to Java as they are.
    /// </summary>
    public static void Sharing(string content, string link = "", string deeplink = "")
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_Sharing, content, link, deeplink);
        }
    }

    /// <summary>
    /// Coroutine that sends the request, polls the Java response flag once per frame until it is
    /// set, then fetches the JSON and passes the parsed list to callback. Without an activity it
    /// ends at once and callback is never called. With a null callback it still waits for the
    /// response.
    /// </summary>
    public static IEnumerator GetFriends(GetFriendsFunPrt callback)
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_SendGetFriendsRequest);

            while (!JavaObject.Call<bool>(mF_IsGetFriendsResponse))
            {
                yield return false;
            }

            string friends = JavaObject.Call<string>(mF_GetFriends);
            if (callback != null)
            {
                callback(Friend.Parse(friends));
            }
        }
    }

    public static void PickFriend()
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_PickFriend);
        }
    }

    /// <summary>
    /// Only enables ads, through EnableAds.
    /// </summary>
    public static void InitAdView()
    {
        EnableAds();
    }

    public static bool GetAdVisible()
    {
        bool is_visible = false;
        if (JavaObject != null)
        {
            is_visible = JavaObject.Call<bool>(mF_GetAdVisible);
        }
        return is_visible;
    }

    //关闭所有广告
    public static void CloseAds()
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_RemoveAllViews);
        }
    }

    public static void EnableAds()
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_EnableAds);
        }
    }

    public static void EnableInterstitialAds()
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_EnableInterstitialAds);
        } 
    }

    public static void DisableAds()
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_DisableAds);
        }
    }
    
    /// <summary>
    /// False whenever TapjoyService.IsNull() reports that there is no service.
    /// </summary>
    public static bool TapjoyIsConnect
    {
        get
        {
            return !TapjoyService.IsNull() && TapjoyService.Instance.IsConnect;
        }
    }

    public static bool AdIsConnect(AdType type)
    {
        bool is_connect = false;
        return is_connect;
    }

    public static void TapjoySetMultiplier(float rate = 1)
    {
        if(TapjoyService.IsNull())
        {
            return;
        }
    }

    public static void ShowAd(AdType type, OnAdActionResultFunPtr callback, int account_id, string placementName = "")
    {
        
        switch (type)
        {
            case AdType.Tapjoy:
                {
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                break;
        }
    }

    public static bool CanMakePayments()
    {
        bool can_make_payments = false;
        if (JavaObject != null)
        {
            can_make_payments = JavaObject.Call<bool>(mF_CanMakePayments);
        }
        return can_make_payments;
    }

    /// <summary>
    /// Defaults to Failed when no activity is available. The Java int maps by declaration order,
    /// from 0 for Purchasing to 4 for UnKnow.
    /// </summary>
    public static SKPaymentTransactionState GetBuyState()
    {
        SKPaymentTransactionState buy_state = SKPaymentTransactionState.SKPaymentTransactionStateFailed;
        if (JavaObject != null)
        {
            buy_state = (SKPaymentTransactionState)JavaObject.Call<int>(mF_GetBuyState);
        }
        return buy_state;
    }


    /// <summary>
    /// Starts a purchase only when the store is not already mid-purchase, so repeated taps during
    /// one transaction send a single buyItem.
    /// </summary>
    public static void BuyProduct(string product_id)
    {
        if (GetBuyState() != SKPaymentTransactionState.SKPaymentTransactionStatePurchasing)
        {
            if (JavaObject != null)
            {
                JavaObject.Call(mF_BuyItem, product_id);
            }
        }
    }

    /// <summary>
    /// Uses the same buyItem name as the one-argument overload. The Java method is chosen by the
    /// number and types of the arguments.
    /// </summary>
    public static void BuyProduct(int money, string order_id, string product_id)
    {
        if (GetBuyState() != SKPaymentTransactionState.SKPaymentTransactionStatePurchasing)
        {
            if (JavaObject != null)
            {
                JavaObject.Call(mF_BuyItem, money, order_id, product_id);
            }
        }
        
    }
    public static string GetReceipt()
    {
        // Returns an empty string without an activity, as GetTransactionId does.
        string receipt = "";
        if (JavaObject != null)
        {
            receipt = JavaObject.Call<string>(mF_GetReceipt);
        }
        return receipt;
    }
    public static string GetTransactionId()
    {
        string transtion_id = "";
        if (JavaObject != null)
        {
            transtion_id = JavaObject.Call<string>(mF_GetTransactionId);
        }
        return transtion_id;
    }

    /// <summary>
    /// False whenever no activity is available, whatever the actual connectivity.
    /// </summary>
    public static bool IsHaveInternet()
    {
        bool have = false;
        if (JavaObject != null)
        {
            have = JavaObject.Call<bool>(mF_HaveInternet);
        }
        return have;
    }

    /// <summary>
    /// Reads Unity's SystemInfo directly, so it does not need the activity.
    /// </summary>
    public static string GetDeviceIdentifier()
    {
        string identifier = "";
        identifier = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        return identifier;
    }

    /// <summary>
    /// Passes the text to the activity, and does nothing when there is none.
    /// </summary>
    public static void CopyToClipboard(string text)
    {
        if (JavaObject != null)
        {
            JavaObject.Call(mF_CopyToClipboard, text);
        }
    }

    public enum LoginState
    {
        LoginWait,
        LoginFailure,
        LoginSuccess
    }

    public enum AdType
    {
        AdMob,
        Tapjoy
    }

    public enum SKPaymentTransactionState
    {
        SKPaymentTransactionStatePurchasing,
        SKPaymentTransactionStatePurchased,
        SKPaymentTransactionStateFailed,
        SKPaymentTransactionStateRestored,
        // No result from the market yet.
        SKPaymentTransactionStateUnKnow
    }

    /// <summary>
    /// The Java class whose static currentActivity field supplies the object that every call goes
    /// through.
    /// </summary>
    private static string mAndroidJavaClassName = "com.unity3d.player.UnityPlayer";
    private static string mCurrentActivityName = "currentActivity";
    /// <summary>
    /// Names of Java methods invoked on the activity. Each must exist there and accept the
    /// arguments passed to it.
    /// </summary>
    private static string mF_Login = "login";
    private static string mF_IsLogined = "isLogined";
    private static string mF_GetLoginState = "getLoginState";
    private static string mF_GetAccessToken = "getAccessToken";
    private static string mF_HaveInternet = "haveInternet";
    private static string mF_CanMakePayments = "canMakePayments";
    private static string mF_GetBuyState = "getBuyState";
    private static string mF_BuyItem = "buyItem";
    private static string mF_GetReceipt = "getReceipt";
    private static string mF_RemoveAllViews = "removeAllViews";
    private static string mF_GetAdVisible = "getAdVisible";
    private static string mF_GetTransactionId = "getTransactionId";
    private static string mF_EnableAds = "enableAds";
    private static string mF_EnableInterstitialAds = "enableInterstitialAds";
    private static string mF_DisableAds = "disableAds";
    private static string mF_PublishStory = "publishStory";
    private static string mF_PublishFeedDialog = "publishFeedDialog";
    private static string mF_Sharing = "sharing";
    private static string mF_SendGetFriendsRequest = "sendGetFriendsRequest";
    private static string mF_IsGetFriendsResponse = "isGetFriendsResponse";
    private static string mF_GetFriends = "getFriends";
    private static string mF_PickFriend = "pickFriend";
    private static string mF_GetUserId = "getUserId";
    private static string mF_SetSocialType = "setSocialType";
    private static string mF_CopyToClipboard = "copyToClipboard";

    /// <summary>
    /// The cached activity, which stays null until the first successful lookup.
    /// </summary>
    private static AndroidJavaObject mAndroidJavaObject = null;
    private static AndroidJavaObject JavaObject
    {
        get
        {
            // Looked up on first use and kept afterwards. If the static field comes back null, the
            // lookup runs again on the next access.
            if (mAndroidJavaObject == null)
            {
                AndroidJavaClass jc = new AndroidJavaClass(mAndroidJavaClassName);
                mAndroidJavaObject = jc.GetStatic<AndroidJavaObject>(mCurrentActivityName);
            }
            return mAndroidJavaObject;
        }
    }
}

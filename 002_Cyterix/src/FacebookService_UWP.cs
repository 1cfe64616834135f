/*
 * Reads the token, user id and user name from URL parameters during data loading, then posts feed
 * messages through Facebook Graph URLs. ShowFeed builds a form POST to a user's feed with the
 * token, text, optional picture and app link, and runs the send as a coroutine. GraphAPI supplies
 * URL builders and a lazy JSON helper. LogOut maps the logout event to a message with no extension
 * type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CyterixJson;
using UnityEngine;

public class FacebookService : Cyterix.InstanceService<FacebookService>
{
	/// <summary>
	/// ShowFeed returns without posting while this is null.
	/// </summary>
	public static string FacebookAccountID;

    public static string FacebookAppId
    {
        get
        {
            // Fetched from SingletonService on first read and cached. An empty result counts as
            // not loaded, so it is fetched again on the next read.
            if (mFacebookAppId == "")
            {
                mFacebookAppId = Cyterix.SingletonService.Instance.GetFacebookAppId();
            }
            return mFacebookAppId;
        }
    }
    public static string mFacebookAppId = "";

    public static readonly string[] FacebookPermissions = new string[]
    {
        "read_stream"
    };

	/// <summary>
	/// 圖檔放到client上需要設定的影音名稱
	/// </summary>
	public string MainAlbumName = "Pig";

	/// <summary>
	/// 圖檔放到client上需要設定的影音敘述
	/// </summary>
	public string MainAlbumComment = "Test Pig";

    private string mFbUserId = "";
    public string FbUserId
    {
        get
        {
            return mFbUserId;
        }
    }
    private string mFbUserName = "";
    public string FbUserName
    {
        get
        {
            return mFbUserName;
        }
    }
    private string mFbAccessToken = "";
    public string FbAccessToken
    {
        get
        {
            return mFbAccessToken;
        }
    }

	public class GraphAPI
	{
		/// <summary>
		/// 取得我的資料
		/// </summary>
		/// <returns></returns>
		public static string GetMyInfoUrl()
		{
			return "https://graph.facebook.com/me";
		}
		
		/// <summary>
		/// 取得朋友列表資料URL
		/// </summary>
		/// <param name="fb_uid"></param>
		/// <returns></returns>
		public static string GetFriendsUrl(string fb_uid)
		{
			return "https://graph.facebook.com/" + fb_uid + "/friends";
		}
		
		/// <summary>
		/// 取得朋友大頭照資料URL
		/// </summary>
		/// <param name="fb_uid"></param>
		/// <returns></returns>
		public static string GetPictureUrl(string fb_uid)
		{
			return "http://graph.facebook.com/" + fb_uid + "?fields=picture";
		}
		
		/// <summary>
		/// 發布每則訊息的URL
		/// </summary>
		/// <param name="fb_uid"></param>
		/// <returns></returns>
		public static string GetFeedUrl(string fb_uid)
		{
			return "https://graph.facebook.com/" + fb_uid + "/feed";
		}
		
		/// <summary>
		/// 上傳相片URL
		/// </summary>
		/// <param name="album_id"></param>
		/// <returns></returns>
		public static string GetUploadPhotosUrl(string album_id)
		{
			return "https://graph.facebook.com/" + album_id + "/photos";
		}
		
		/// <summary>
		/// 取得相簿的URL
		/// </summary>
		/// <param name="fb_uid"></param>
		/// <returns></returns>
		public static string GetAlbumsUrl(string fb_uid)
		{
			return "https://graph.facebook.com/" + fb_uid + "/albums";
		}

        /// <summary>
        /// 解碼資料，會把Data展開讓外界可以用foreach取值
        /// </summary>
        /// <param name="webData"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public static IEnumerable<Hashtable> ParseGraphData(string webData, string tag)
        {
            // Nothing is decoded until enumeration begins. An empty tag yields the whole object,
            // and otherwise each element of the array stored under tag is yielded. A null decode
            // or an absent tag yields nothing.
            Hashtable hashData = (Hashtable)JSON.JsonDecode(webData);
            if (hashData != null)
            {
                if (tag == "")
                {
                    yield return hashData;
                }
                else if (hashData.Contains(tag))
                {
                    ArrayList arrData = (ArrayList)hashData[tag];
                    foreach (Hashtable graphObject in arrData)
                    {
                        yield return graphObject;
                    }
                }
            }
        }
	}

	protected override void OnConstructor()
	{
	}
	
	protected override IEnumerator OnLoadData()
	{
        // Values come from UrlService source parameters. All three must be loaded before ShowFeed,
        // because the token is sent with each post.
        mFbAccessToken = Cyterix.UrlService.Instance.GetSrcValue("access_token");
        mFbUserId = Cyterix.UrlService.Instance.GetSrcValue("fb_uid");
        mFbUserName = Cyterix.UrlService.Instance.GetSrcValue("fb_name");
		return base.OnLoadData();
	}

	/// <summary>
	/// 發送張貼文章請求，執行上傳
	/// </summary>
	/// <param name="message"></param>
	/// <param name="comment"></param>
	/// <param name="img_name"></param>
	public void ShowFeed(string message, string comment, string img_name)
	{
		ShowFeed(message, comment, img_name, FbUserId);
	}

	public void ShowFeed(string message, string comment, string img_name, string trgFbUid)
	{
		if (FacebookAccountID == null) return;

        string url = GraphAPI.GetFeedUrl(trgFbUid);
        CyterixNetwork webRequest = new CyterixNetwork(url);
        webRequest.SendType = CyterixNetwork.WebSendType.Post;
        webRequest.IsUseDefaultRootUrl = false;
        webRequest.AddField("access_token", FbAccessToken);
        webRequest.AddField("message", message);
        webRequest.AddField("caption", comment);
        // The picture field joins UiUrl with img_name, and it is left out when img_name is null or
        // empty.
        if (string.IsNullOrEmpty(img_name)==false)
        {
            webRequest.AddField("picture", Cyterix.UrlService.Instance.UiUrl+img_name);
        }
        // Reading FacebookAppId here may trigger its first lookup.
        webRequest.AddField("link", "http://www.facebook.com/apps/application.php?id=" + FacebookAppId);
        StartCoroutine(webRequest.SendData());
	}
}

/// <summary>
/// Identifies the logout event message with SFSXtType.None as its extension type.
/// </summary>
public class LogOut : Cyterix.CyterixMessageObject
{
	protected override Cyterix.SFSXtType GetXtType()
	{
		return Cyterix.SFSXtType.None;
	}
	
	protected override Cyterix.MessageType GetMessageType()
	{
		return Cyterix.MessageType.EVENT_LOGOUT;
	}
}

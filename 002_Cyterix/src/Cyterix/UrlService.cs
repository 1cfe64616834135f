using System.Security;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// The addresses the game loads from, read from the config's UrlSetup node (one child per
    /// address, named by its tag: TextureUrl, UiUrl, AudioUrl, TableAssetUrl, DataUrl, AppUrl ...),
    /// and the values the page that runs the game passes in its query string ("src" values such as
    /// lang, account or access_token).
    /// </summary>
    public class UrlService
    {
        public const string UrlSetupTag = "UrlSetup";

        #region Fields

        private CyterixSTL.Dictionary<string, string> mUrls = new CyterixSTL.Dictionary<string, string>();
        private CyterixSTL.Dictionary<string, string> mSrcValues = new CyterixSTL.Dictionary<string, string>();

        #endregion

        public static UrlService Instance
        {
            get { return Singleton<UrlService>.Instance; }
        }

        public string TextureUrl { get { return GetUrlPath("TextureUrl"); } }
        public string UiUrl { get { return GetUrlPath("UiUrl"); } }
        public string AudioUrl { get { return GetUrlPath("AudioUrl"); } }
        public string TableAssetUrl { get { return GetUrlPath("TableAssetUrl"); } }
        public string DataUrl { get { return GetUrlPath("DataUrl"); } }

        /// <summary>
        /// A ResourceGroupService config handler: keeps every address of the UrlSetup node.
        /// </summary>
        public void OnLoadUrlConfig(SecurityElement configNode)
        {
            if (configNode.Tag != UrlSetupTag || configNode.Children == null)
                return;

            foreach (SecurityElement child in configNode.Children)
            {
                if (child.Tag == "#comment")
                    continue;
                mUrls[child.Tag] = child.Text == null ? "" : child.Text;
            }
        }

        /// <summary>
        /// The address named tagName, or "" when the config has none.
        /// </summary>
        public string GetUrlPath(string tagName)
        {
            string url;
            if (mUrls.TryGetValue(tagName, out url))
                return url;
            return "";
        }

        /// <summary>
        /// Reads the key=value pairs of the query string of the address the game runs from.
        /// </summary>
        public void SetSrcValue()
        {
            mSrcValues.Clear();
            string url = Application.absoluteURL;
            int start = url == null ? -1 : url.IndexOf('?');
            if (start < 0)
                return;

            foreach (string pair in url.Substring(start + 1).Split('&'))
            {
                int equal = pair.IndexOf('=');
                if (equal <= 0)
                    continue;
                mSrcValues[pair.Substring(0, equal)] = System.Uri.UnescapeDataString(pair.Substring(equal + 1));
            }
        }

        /// <summary>
        /// The query value named key, or "" when the address has none.
        /// </summary>
        public string GetSrcValue(string key)
        {
            string value;
            if (mSrcValues.TryGetValue(key, out value))
                return value;
            return "";
        }
    }
}

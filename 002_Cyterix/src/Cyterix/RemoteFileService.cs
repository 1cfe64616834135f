using System;
using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// Pictures kept on the game server (player photos and the like), fetched by name through the
    /// RemoteFileService extension. GetTexture hands back a texture at once and fills it when the
    /// server's PictureDownloadResponse arrives (bin_data is the file in base64); until then the
    /// image shows the waiting part of its texture, WaitTextureUV and WaitTextureUVDimensions.
    /// </summary>
    public class RemoteFileService : InstanceService<RemoteFileService>
    {
        public delegate void OnPictureDownloadFinishFunPtr(Texture texture);

        public static Vector2 WaitTextureUV = Vector2.zero;
        public static Vector2 WaitTextureUVDimensions = new Vector2(1, 1);

        #region Fields

        private CyterixSTL.Dictionary<string, Texture2D> mTextures = new CyterixSTL.Dictionary<string, Texture2D>();
        private CyterixSTL.Dictionary<string, OnPictureDownloadFinishFunPtr> mWaitings = new CyterixSTL.Dictionary<string, OnPictureDownloadFinishFunPtr>();

        #endregion

        protected override void OnInit()
        {
            if (!SmartFoxService.IsNull())
                SmartFoxService.Instance.RegisterMessageHandler(MessageType.EVENT_PICTURE_DOWNLOAD, OnPictureDownload);
        }

        protected override void OnCompDestroy()
        {
            if (!SmartFoxService.IsNull())
                SmartFoxService.Instance.UnRegisterMessageHandler(MessageType.EVENT_PICTURE_DOWNLOAD, OnPictureDownload);
        }

        /// <summary>
        /// The picture's texture; a picture already downloaded calls back at once. Null when the
        /// name is empty or there is no server to ask.
        /// </summary>
        public Texture GetTexture(string name, OnPictureDownloadFinishFunPtr callback)
        {
            if (string.IsNullOrEmpty(name) || SmartFoxService.IsNull())
                return null;

            Texture2D texture;
            if (mTextures.TryGetValue(name, out texture) && !mWaitings.ContainsKey(name))
            {
                if (callback != null)
                    callback(texture);
                return texture;
            }

            if (texture == null)
            {
                texture = new Texture2D(1, 1);
                texture.name = name;
                mTextures.Add(name, texture);
            }

            if (mWaitings.ContainsKey(name))
            {
                mWaitings[name] += callback;
                return texture;
            }
            mWaitings.Add(name, callback);

            PictureDownloadRequest request = new PictureDownloadRequest();
            request.name = name;
            SmartFoxService.Instance.SendServerMessage(request);
            return texture;
        }

        private void OnPictureDownload(CyterixMessageObject mo)
        {
            PictureDownloadResponse response = mo as PictureDownloadResponse;
            if (response == null)
                return;

            Texture2D texture;
            if (!mTextures.TryGetValue(response.name, out texture))
                return;
            if (!string.IsNullOrEmpty(response.bin_data))
                texture.LoadImage(Convert.FromBase64String(response.bin_data));

            OnPictureDownloadFinishFunPtr callback;
            if (mWaitings.TryGetValue(response.name, out callback))
            {
                mWaitings.Remove(response.name);
                if (callback != null)
                    callback(texture);
            }
        }
    }
}

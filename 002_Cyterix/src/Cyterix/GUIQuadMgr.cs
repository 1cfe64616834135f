using UnityEngine;

namespace Cyterix
{
    /// <summary>
    /// One batch of GUI sprite quads that share a material (one texture, an optional mask). The
    /// GuiSpriteService makes one per texture key from the prefab "prefab/GUIQuadMgr"; each Image's
    /// GUIQuadObj joins the batch of its texture.
    /// </summary>
    public class GUIQuadMgr : MonoBehaviour
    {
        #region Fields

        private Material mMainMaterial;
        private bool mIsHasUV1 = false;
        private CyterixSTL.List<GUIQuadObj> mQuads = new CyterixSTL.List<GUIQuadObj>();

        #endregion

        /// <summary>
        /// The batch's material; its shader is the prefab's unless a mask swaps it.
        /// </summary>
        public Material MainMaterial
        {
            get { return mMainMaterial; }
            set { mMainMaterial = value; }
        }

        /// <summary>
        /// A second UV set, for the mask texture; set before InitQuadMgr.
        /// </summary>
        public bool IsHasUV1
        {
            get { return mIsHasUV1; }
            set { mIsHasUV1 = value; }
        }

        public int QuadCount
        {
            get { return mQuads.Count; }
        }

        /// <summary>
        /// Takes the prefab renderer's material, or a new one with the default GUI shader.
        /// </summary>
        public void InitQuadMgr()
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null && r.material != null)
                mMainMaterial = r.material;
            else
                mMainMaterial = new Material(Shader.Find("GUIManager/Default"));
            mQuads.Clear();
        }

        public void AddQuad(GUIQuadObj quad)
        {
            if (!mQuads.Contains(quad))
                mQuads.Add(quad);
        }

        public void RemoveQuad(GUIQuadObj quad)
        {
            mQuads.Remove(quad);
        }
    }
}

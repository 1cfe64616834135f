/* -----------------------------------------------
Billboard object
----------------------------------------------- */
using UnityEngine;

namespace Cyterix {
	/// <summary>
	/// Builds a single quad mesh on its own GameObject in OnConstructor and turns it each
	/// LateUpdate to match the main camera; every setter below works through mMeshRenderer, so
	/// OnConstructor must have run before any of them is called.
	/// </summary>
	public class Billboard : AdvanceComponent {
		
		private Vector2 mBillboardSize = Vector2.zero;
		private MeshFilter mMeshFilter;
		private MeshRenderer mMeshRenderer;

		private bool mIsVisible = true;
		public bool IsVisible
		{
			get{ return mIsVisible; }
			set{
				mIsVisible = value;
				// Before OnConstructor has created the renderer, only the flag is stored.
				if(mMeshRenderer != null) mMeshRenderer.enabled = mIsVisible;
			}
		}
		public Vector2 BillboardSize{
			get{ return mBillboardSize; }
		}

		protected override void OnConstructor()
		{
			mMeshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
			mMeshRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
			// The Vector3 converts implicitly to the Vector2 (1, 1), giving a unit quad whose
			// corners sit at plus or minus 0.5 around the origin.
			mBillboardSize = new Vector3 (1, 1);
			CreateBillboard (mMeshFilter.mesh,Vector3.zero, mBillboardSize);
			mMeshRenderer.material = (Material)InstanceService<ResourceGroupService>.Instance.LoadResource(ResourceGroupService.ResourceGroup.Material, "default_billboard");
		}

		protected void LateUpdate(){
			// mIsInited comes from the base class; until it is set, and while hidden, the rotation
			// is skipped.
			if(!mIsInited || !IsVisible) return;
			if (Camera.main != null) {
                // The quad copies the camera's orientation rather than aiming at the camera's
                // position, so its local +Z normal points back along the view direction.
                transform.forward = -Camera.main.transform.forward;
			}
		}
		public void SetUVDimensions(float scaleX, float scaleY){
			// Going through material rather than sharedMaterial changes only this renderer's own
			// material instance.
			mMeshRenderer.material.SetTextureScale ("_MainTex", new Vector2(scaleX,scaleY));
		}
		public void SetUV(float x, float y){
			mMeshRenderer.material.SetTextureOffset ("_MainTex", new Vector2(x,y));
		}
		public void SetTexture(Texture materialTexture){
			mMeshRenderer.material.SetTexture ("_MainTex",materialTexture);
		}
		public void SetTextureTwo(Texture materialTexture){
			mMeshRenderer.material.SetTexture ("_SedTex",materialTexture);
		}
		public void SetUVOneAnim(float x, float y){
			mMeshRenderer.material.SetFloat("_MoveSpeedOneX", x);
			mMeshRenderer.material.SetFloat("_MoveSpeedOneY", y);
		}
		public void SetUVTwoAnim(float x, float y){
			mMeshRenderer.material.SetFloat("_MoveSpeedTwoX", x);
			mMeshRenderer.material.SetFloat("_MoveSpeedTwoY", y);
		}
		public void SetMaterial(Material mat){
			mMeshRenderer.material = mat;
		}
		public void SetShader(string shaderName){
			mMeshRenderer.material.shader = Shader.Find (shaderName);
		}
		public Vector3 LocalTransformPos{
			get{ return gameObject.transform.localPosition; }
			set{ gameObject.transform.localPosition = value;}
		}
		/*------------------
		Create billboard
	    ------------------*/
		private void CreateBillboard(Mesh mesh, Vector3 vPos, Vector2 v2Size)
		{
			// Corners are top-left, bottom-right, top-right, bottom-left; for size (1, 1) at the
			// origin these are (-0.5, 0.5), (0.5, -0.5), (0.5, 0.5) and (-0.5, -0.5).
			Vector3[] v3Vertices = {	new Vector3 (vPos.x - (v2Size.x / 2), vPos.y + (v2Size.y / 2), vPos.z), 
										new Vector3 (vPos.x + (v2Size.x / 2), vPos.y - (v2Size.y / 2), vPos.z),
										new Vector3 (vPos.x + (v2Size.x / 2), vPos.y + (v2Size.y / 2), vPos.z), 
										new Vector3 (vPos.x - (v2Size.x / 2), vPos.y - (v2Size.y / 2), vPos.z)};
			 mesh.vertices = v3Vertices;

			Vector3[] v3Normals = {new Vector3(0, 0, 1), 
	                               new Vector3(0, 0, 1), 
	                               new Vector3(0, 0, 1), 
	                               new Vector3(0, 0, 1)
			};
			 mesh.normals = v3Normals;

			// u runs from 1 at the left edge to 0 at the right, and v runs from 0 at the bottom to
			// 1 at the top.
			Vector2[] v2UVs = { new Vector2 (1, 1), 
								new Vector2 (0, 0), 
								new Vector2 (0, 1), 
								new Vector2 (1, 0)
			}; 
			 mesh.uv = v2UVs;

			//The order does matter!
			int[] iTriangles = {0, 1, 2, 0, 3, 1};
			 // The two triangles, 0-1-2 and 0-3-1, share the 0-1 diagonal, and their index order
			 // decides which side of the quad counts as front.
			 mesh.triangles = iTriangles;
		}
	}
}

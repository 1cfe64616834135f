/*
 * Keeps one GUIQuadMgr batch per key, built from texture name, mask name, suffix and GUI camera
 * layer. GetGUIQuadMgr returns the stored batch or builds one from the prefab, and
 * DestoryGUIQuadMgr drops the entry and destroys its object. OnInit must run first, since it
 * creates the dictionary both rely on. All batches sit under one "GUIQuadMgrList" object, created
 * on first need.
 */
using System;
using System.Collections;

namespace Cyterix
{
	public class GuiSpriteService : InstanceService<GuiSpriteService>
	{
		private CyterixSTL.Dictionary<string, GUIQuadMgr> mGUIQuadMgrList;
		private UnityEngine.GameObject mGUIQuadMgrParent;
		
		protected override void OnInit() 
		{
			mGUIQuadMgrList = new CyterixSTL.Dictionary<string, GUIQuadMgr>();
		}
		private GUIQuadMgr CreateGUIQuadMgr(UnityEngine.Texture texture, string textureName, string maskName, string suffix, Int2 urlTextureSize, GuiLayer layer)
		{
			UnityEngine.GameObject go = null;
			go = CyterixResources.LoadGameObject("prefab/GUIQuadMgr");
			// Layers below UI_BG draw with GUI camera layer 0 and the rest with layer 1.
			// GetGUIQuadMgrKey makes the same split, so the object's name matches its dictionary
			// key.
			if(layer < GuiLayer.UI_BG) 
			{
				go.layer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(0);
			} 
			else
			{
				go.layer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(1);
			}
			go.name = GetGUIQuadMgrKey(textureName, maskName, suffix, layer);
			if(mGUIQuadMgrParent == null)
			{
				mGUIQuadMgrParent = new UnityEngine.GameObject("GUIQuadMgrList");
			}
			go.transform.parent = mGUIQuadMgrParent.transform;
			GUIQuadMgr gUIQuadMgr = go.GetComponent(typeof(GUIQuadMgr)) as GUIQuadMgr;
			// IsHasUV1 must be set before InitQuadMgr runs.
			if(maskName != null && maskName != "")
			{
				gUIQuadMgr.IsHasUV1 = true;
			}
			gUIQuadMgr.InitQuadMgr();
			if(maskName != null && maskName != "")
			{
				// The mask swaps the shader on the material InitQuadMgr just took and binds the
				// mask texture to _MaskTex.
				UnityEngine.Texture maskTex = InstanceService<TextureService>.Instance.LoadTexture(maskName, urlTextureSize, TextureService.PathType.Ui);
				UnityEngine.Material mtl = gUIQuadMgr.MainMaterial;
				mtl.shader = UnityEngine.Shader.Find("GUIManager/Mask");
				mtl.SetTexture("_MaskTex", maskTex);
			}
			// A texture passed in wins; without one, the texture is loaded by name. A null result
			// is only logged, and the batch is still stored.
			if(texture != null)
			{
				gUIQuadMgr.MainMaterial.mainTexture = texture;
			}
			else
			{
				gUIQuadMgr.MainMaterial.mainTexture = InstanceService<TextureService>.Instance.LoadTexture(textureName, urlTextureSize, TextureService.PathType.Ui);
			}
			if(gUIQuadMgr.MainMaterial.mainTexture == null)
			{
				CyterixDebug.Log(CyterixDebug.Type.UI, CyterixDebug.Level.Error, "GuiSpriteService::CreateGUIQuadMgr Error load texture " + textureName + " is null");
			}
			mGUIQuadMgrList.Add(GetGUIQuadMgrKey(textureName, maskName, suffix, layer), gUIQuadMgr);
			return gUIQuadMgr;
		}
		public GUIQuadMgr GetGUIQuadMgr(UnityEngine.Texture texture, string textureName, string maskName, string suffix, Int2 urlTextureSize, GuiLayer layer)
		{
			GUIQuadMgr gUIQuadMgr = null;

			bool isSuccess = mGUIQuadMgrList.TryGetValue(GetGUIQuadMgrKey(textureName, maskName, suffix, layer), out gUIQuadMgr);
			if(isSuccess == false)
			{
				gUIQuadMgr = CreateGUIQuadMgr(texture, textureName, maskName, suffix, urlTextureSize, layer);
			}
			else if(gUIQuadMgr == null)
			{
				mGUIQuadMgrList.Remove(GetGUIQuadMgrKey(textureName, maskName, suffix, layer));
				gUIQuadMgr = CreateGUIQuadMgr(texture, textureName, maskName, suffix, urlTextureSize, layer);
			}
			return gUIQuadMgr;
		}
		public void DestoryGUIQuadMgr(UnityEngine.Texture texture, string textureName, string maskName, string suffix, GuiLayer layer)
		{
			GUIQuadMgr gUIQuadMgr = null;
			string key = GetGUIQuadMgrKey(textureName, maskName, suffix, layer);
			bool isSuccess = mGUIQuadMgrList.TryGetValue(key, out gUIQuadMgr);
			// The entry goes even when its object was already destroyed elsewhere.
			if(isSuccess == true)
			{
				mGUIQuadMgrList.Remove(key);
				if(gUIQuadMgr != null && gUIQuadMgr.gameObject != null)
				{
					CyterixResources.Destroy(gUIQuadMgr.gameObject);
				}
			}
		}
		private string GetGUIQuadMgrKey(string textureName, string maskName, string suffix, GuiLayer layer)
		{
            string key = textureName;
            if (maskName != null && maskName != "")
			{
                key += "_" + maskName;
			}
			if(suffix != null && suffix != "")
			{
				key += "_" + suffix;
			}
			int cameraLayer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(0);
			if(layer >= GuiLayer.UI_BG)
			{
				cameraLayer = InstanceService<GuiService>.Instance.GetGuiCameraLayer(1);
			}
			// Example: texture "btn", mask "m", empty suffix, layer at or above UI_BG, with
			// GetGuiCameraLayer(1) returning 9, gives the key "9_btn_m".
			key = cameraLayer + "_" + key;
			return key;
		}
	}
}

/*
 * Builds a stack of child cameras under a parent object, one per render layer from 8 upward, and
 * finds them again by the "GUICameraL" name plus index. Init must run first, because both lookups
 * search the children of the parent it stores.
 */
using UnityEngine;

namespace Cyterix
{
	public class GUICameras
	{
		public enum CameraMode
		{
			Standard,
			Perspective
		}
		
		private CameraMode mCameraModes;
		private GameObject mGameObject;
		
		public Camera GetGuiCamera(int index)
		{
			// Returns null when the parent has no child for that index.
			Transform cam = mGameObject.transform.FindChild ( "GUICameraL" + index.ToString() );
			
			if (cam == null)
				return null;
			
			return (Camera) cam.GetComponent(typeof(Camera));
		}
		
		public int GetGuiCameraLayer(int index)
		{
			Transform cam = mGameObject.transform.FindChild ( "GUICameraL" + index.ToString() );
			
			if (cam == null)
				return 0;
			
			return cam.gameObject.layer;
		}
		
		public void Init(GameObject parent, int length)
		{
			float offset = 0;
			// On Direct3D 9 devices every camera is moved half a unit down and left.
			if ( SystemInfo.graphicsDeviceVersion.ToLower().StartsWith("direct3d 9") )
				offset = 0.5f;
			mGameObject = parent;
			Camera cam;
			GameObject newObject;
			string newName = "";
			for(int i = 0; i < length; i++)
			{
				int layer = 8 + i;
				newName = "GUICameraL"+ i.ToString();
				newObject = new GameObject();
				newObject.name = newName;
				newObject.AddComponent(typeof(Camera));
				// Only the last camera, which is drawn on top, gets a GUILayer.
				if(i == length-1)
					newObject.AddComponent(typeof(GUILayer));
				newObject.transform.position = new Vector3(-offset, -offset, -5000);
				newObject.layer = layer;
				newObject.transform.parent = parent.transform;
				
				cam = (Camera) newObject.GetComponent(typeof(Camera));
				cam.clearFlags = CameraClearFlags.Depth;
				cam.backgroundColor = Color.black;
				cam.nearClipPlane = .1f;
				cam.farClipPlane = 5000;
				// The camera sits 5000 units back, so this angle makes the plane at z = 0 span
				// exactly ScreenHeight units vertically, the same as the orthographic size below.
				cam.fieldOfView = Mathf.Atan(0.5f * GuiService.ScreenHeight / 5000) * 2 * Mathf.Rad2Deg;
				
				if(mCameraModes == CameraMode.Standard)
				{
					cam.orthographic = true;
				}
				else
				{
					cam.orthographic = false;
				}
				
				cam.orthographicSize = GuiService.ScreenHeight/2f;
				// For i = 2 this gives layer 10, depth 100 and culling mask 1024, so each camera
				// draws only its own layer, above the lower indices.
				cam.depth = 90 + i * 5;
				cam.cullingMask = 1 << layer;
			}
		}
		
		public GUICameras ()
		{
			
		}
	}
}

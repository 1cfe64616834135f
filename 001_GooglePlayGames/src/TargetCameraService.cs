/*
 * Creates and manages named extra cameras that can follow a GameObject. Each TargetCamera wraps a
 * newly created Camera GameObject and remembers its target and offsets. The service keeps every
 * camera in a name dictionary, plus an update list of cameras that OnUpdate re-aims each frame so
 * they track a moving target. The viewport helpers turn coordinates given in UI resolution into a
 * normalized camera rect, centred on the screen by the screen proportion. The name-based wrappers
 * look a camera up and forward to its instance method.
 */
using System;
using UnityEngine;
using Cyterix;
using CyterixSTL;

public class TargetCameraService : InstanceService<TargetCameraService>
{
	/// <summary>
	/// Chooses the camera depth relative to the GUI cameras in SetUILayer.
	/// </summary>
	public enum UILayer
	{
		Bottom,
		Middle,
		Top
	}
	
	public class TargetCamera
	{
		readonly Camera mCamera;
		GameObject mTarget;
		/// <summary>
		/// Offsets are stored so OnUpdate can reapply the same placement every frame.
		/// </summary>
		Vector3 mPosOffset = Vector3.zero;
		Vector3 mAngleOffset = Vector3.zero;
		public GameObject gameObject
		{
			get
			{
				return mCamera.gameObject;
			}
		}
		public Transform transform
		{
			get
			{
				return mCamera.transform;
			}
		}
		public bool IsEnable
		{
			get
			{
				return mCamera.enabled;
			}
			set
			{
				mCamera.enabled = value;
			}
		}
		public bool IsActive
		{
			get
			{
				return gameObject.activeSelf;
			}
			set
			{
				gameObject.SetActive(value);
			}
		}
		public bool IsOrthoGraphic
		{
			get
			{
				return mCamera.orthographic;
			}
			set
			{
				mCamera.orthographic = value;
			}
		}
		public Camera Camera
		{
			get
			{
				return this.mCamera;
			}
		}
		public GameObject Target
		{
			get
			{
				return this.mTarget;
			}
		}
		public Vector3 PosOffset
		{
			get
			{
				return this.mPosOffset;
			}
		}
		public Vector3 AngleOffset
		{
			get
			{
				return this.mAngleOffset;
			}
		}
		public TargetCamera (string cameraName, Vector3 defaultPos)
		{
			GameObject newCamera = new GameObject(cameraName);
			newCamera.transform.position = defaultPos;
			this.mCamera = newCamera.AddComponent(typeof(Camera)) as Camera;
			// A culling mask of 1 renders only layer 0 at first; the Depth clear flag draws over
			// the existing image instead of clearing colour.
			this.mCamera.cullingMask = 1;
			this.mCamera.clearFlags = CameraClearFlags.Depth;			
		}
		public void SetTarget(GameObject target, Vector3 posOffset)
		{
			mCamera.transform.position = target.transform.position;
			// The camera faces opposite the target's forward direction. An offset along the
			// target's forward therefore places it in front, looking back at the target.
			mCamera.transform.forward = -target.transform.forward;
			Vector3 offset_pos = target.transform.forward * posOffset.z;
			// x runs along the flipped camera's right, z along the target's forward and y along
			// world up. Example: posOffset (0, 1, 3) puts the camera 3 units in front of the
			// target and 1 up, facing it.
			offset_pos += mCamera.transform.right * posOffset.x;
			offset_pos.y += posOffset.y;
			mCamera.transform.position += offset_pos;
			this.mTarget = target;
			this.mPosOffset = posOffset;
		}
		public void SetTarget(GameObject target, Vector3 posOffset, Vector3 angleOffset)
		{
			this.SetTarget(target, posOffset);
			
			// Local rotations are applied in x, y, z order after the look direction is set.
			// Because SetTarget resets the forward direction, reapplying every frame does not
			// accumulate angles.
			mCamera.transform.Rotate(Vector3.right, angleOffset.x);
			mCamera.transform.Rotate(Vector3.up, angleOffset.y);
			mCamera.transform.Rotate(Vector3.forward, angleOffset.z);
			
			this.mAngleOffset = angleOffset;
		}
		/// <summary>
		/// Inputs are in UI-resolution units, measured from the top. They are scaled by
		/// ScreenProportion, shifted by half the unused screen to centre them, normalized, and y is
		/// flipped for the bottom-origin camera rect.
		/// </summary>
		public void SetViewPortRect(float x, float y, float width, float height)
		{
			Rect viewPortRect = CyterixUtils.DefaultRect;
			viewPortRect.x = x * GuiService.ScreenProportion.x;
			viewPortRect.width = width * GuiService.ScreenProportion.x;
			viewPortRect.y = y * GuiService.ScreenProportion.y;
			viewPortRect.height = height * GuiService.ScreenProportion.y;
			
			float xShift=(Screen.width - InstanceService<SingletonService>.Instance.UIResolution.x * GuiService.ScreenProportion.x) / 2f;
			viewPortRect.x += xShift;			
			float yShif=(Screen.height - GuiService.ScreenProportion.y * InstanceService<SingletonService>.Instance.UIResolution.y) / 2f;
			viewPortRect.y += yShif;
			
			viewPortRect.width /= Screen.width;
			viewPortRect.height /= Screen.height;
			
			viewPortRect.x /= Screen.width;
			// Example: screen height 700 with no vertical shift, y 0 and height 700 give
			// normalized height 1 and y = 700/700 - 1 = 0.
			viewPortRect.y = (Screen.height - viewPortRect.y) / Screen.height - viewPortRect.height;
			
			setViewPortRect(viewPortRect);
		}
		/// <summary>
		/// Takes fractions of the UI area and maps them into the centred UI area, with no y flip.
		/// Example: a UI width of 1000 on a 1200-wide screen maps rect.x 0.5 to (500 + 100) / 1200
		/// = 0.5.
		/// </summary>
		public void SetViewPortRect(Rect rect)
		{
			Vector2 unionSize = new Vector2(InstanceService<SingletonService>.Instance.UIResolution.x * GuiService.ScreenProportion.x, InstanceService<SingletonService>.Instance.UIResolution.y * GuiService.ScreenProportion.y);
			rect.x = (rect.x * unionSize.x + (Screen.width - unionSize.x) / 2f) / Screen.width;
			rect.y = (rect.y * unionSize.y + (Screen.height - unionSize.y) / 2f) / Screen.height;
			rect.height = rect.height * unionSize.y / Screen.height;
			rect.width = rect.width * unionSize.x / Screen.width;
			setViewPortRect(rect);
		}
		void setViewPortRect(Rect rect)
		{
			mCamera.rect = rect;
		}
		public void SetUILayer(UILayer  layer)
		{
			// Bottom gets depth 0. Middle and Top sit one above GUI camera 0 or 1 when that camera
			// exists, otherwise they use 100 or 200.
			this.mCamera.depth = 100f;
			if(layer == UILayer.Bottom)
			{
				this.mCamera.depth = 0f;
			}
			else if(layer == UILayer.Middle)
			{
				this.mCamera.depth = 100f;
				Camera guiCamera = InstanceService<GuiService>.Instance.GetGuiCamera(0);
				if(guiCamera != null)
				{
					this.mCamera.depth = guiCamera.depth + 1f;
				}
			}
			else if(layer == UILayer.Top)
			{
				this.mCamera.depth = 200f;
				Camera guiCamera = InstanceService<GuiService>.Instance.GetGuiCamera(1);
				if(guiCamera != null)
				{
					this.mCamera.depth = guiCamera.depth + 1f;
				}
			}
		}
		public void AddLayerMask(params UnityLayerConfig[] layers)
		{
			foreach(UnityLayerConfig layer in layers)
			{
				// The & 31 keeps the shift within the 32 bits of the culling mask.
				mCamera.cullingMask |= (1 << ((int)layer & 31));
			}
		}
		public void RemoveLayerMask(params UnityLayerConfig[] layers)
		{
			foreach(UnityLayerConfig layer in layers)
			{
				mCamera.cullingMask &= ~(1 << ((int)layer & 31));
			}
		}
		public void SetBackgroundOpacity(bool isOpacity)
		{
			// An opaque background clears to the skybox; otherwise only depth is cleared, so the
			// view overlays what is already drawn.
			mCamera.clearFlags = !isOpacity ? CameraClearFlags.Depth : CameraClearFlags.Skybox;
		}
		public void SetBackgroundColor(Color color)
		{
			mCamera.backgroundColor = color;
		}
		/// <summary>
		/// Orthographic cameras treat depth as orthographicSize. Perspective cameras move back
		/// along their view axis by depth on each call, so repeated calls add up until the next
		/// SetTarget resets the position.
		/// </summary>
		public void SetDepth(float depth)
		{
			if(mCamera.orthographic)
			{
				mCamera.orthographicSize = depth;
			}			
			else
			{
				Vector3 targetPos = mCamera.transform.position;
				targetPos -= mCamera.transform.forward * depth;
				mCamera.transform.position = targetPos;
			}
		}
	}
	/// <summary>
	/// The dictionary holds all cameras by name; the update list is the subset re-aimed every
	/// frame.
	/// </summary>
	Dictionary<string, TargetCamera> mTargetCameraDic;
	List<TargetCamera> mCameraUpdateList;
	protected override void OnConstructor ()
	{
		mTargetCameraDic = new Dictionary<string, TargetCamera>();
		mCameraUpdateList = new List<TargetCamera>();
	}
	protected override void OnUpdate (float dt)
	{
		foreach(TargetCamera target_camera in mCameraUpdateList)
		{
			// Cameras without a target, or whose target was destroyed (Unity's overloaded null
			// check), are skipped.
			if (target_camera.Target == null) 
			{
				continue;
			}
			target_camera.SetTarget(target_camera.Target,target_camera.PosOffset, target_camera.AngleOffset);	
		}
	}
	public TargetCamera CreateTargetCamera(string cameraName)
	{
		// The default spawn point is 100 units above the origin.
		return CreateTargetCamera(cameraName, Vector3.up * 100);
	}
	public TargetCamera CreateTargetCamera(string cameraName, Vector3 defaultPos)
	{
		TargetCamera res;
		if(!mTargetCameraDic.ContainsKey(cameraName))
		{
			res = new TargetCamera(cameraName, defaultPos);
			mTargetCameraDic.Add(cameraName, res);
		}
		else
		{
			// A duplicate name returns null and leaves the existing camera untouched.
			CyterixDebug.Log(CyterixDebug.Type.All,CyterixDebug.Level.Warning,"TargetCamera Name is already exist");
			return null;
		}
		return res;
	}
	public TargetCamera GetTargetCamera(string cameraName)
	{
		if(mTargetCameraDic.ContainsKey(cameraName))
		{
			return mTargetCameraDic[cameraName];
		}
		return null;
	}
	public void SetTarget(string cameraName, GameObject target, Vector3 offset)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera != null)
		{
			// Keeps the camera's current angle offset and changes only target and position offset.
			this.SetTarget(camera, target, offset, camera.AngleOffset);
		}
	}
	public void SetTarget(string cameraName, GameObject target, Vector3 posOffset, Vector3 angleOffset)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera != null)
		{
			this.SetTarget(camera, target, posOffset, angleOffset);
		}
	}
	public void SetTarget(TargetCamera targetCamera, GameObject target, Vector3 posOffset, Vector3 angleOffset)
	{
		targetCamera.SetTarget(target,posOffset,angleOffset);
	}
	public GameObject GetTarget(string cameraName)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera != null)
		{
			return camera.Target;
		}
		return null;
	}
	public void SetViewPortRect(string cameraName, float x, float y, float width, float height)
	{
		Rect viewPortRect = CyterixUtils.DefaultRect;
		viewPortRect.width = width;
		viewPortRect.height = height;
		viewPortRect.x = x;
		viewPortRect.y = y;
		TargetCamera targetCamera = GetTargetCamera(cameraName);
		// Passes the components on unchanged to the UI-unit overload.
		targetCamera.SetViewPortRect(viewPortRect.x, viewPortRect.y, viewPortRect.width, viewPortRect.height);
	}
	public void SetViewPortRect(string cameraName, Rect rect)
	{
		TargetCamera targetCamera = GetTargetCamera(cameraName);
		targetCamera.SetViewPortRect(rect);
	}
	public void DeleteTargetCamera(string cameraName)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		// Besides destroying the GameObject, the camera is dropped from both collections so
		// OnUpdate no longer touches it.
		UnityEngine.Object.Destroy(camera.gameObject);
		mTargetCameraDic.Remove(cameraName);
		if(mCameraUpdateList.Contains(camera))
		{
			mCameraUpdateList.Remove(camera);
		}
	}
	public void SetUILayer(string cameraName, UILayer layer)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		camera.SetUILayer(layer);
	}
	
	public void SetCameraUpdate(string cameraName, bool bUpdate)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		// Adds at most once, so a camera is never re-aimed twice per frame.
		if(bUpdate && !mCameraUpdateList.Contains(camera))
		{
			mCameraUpdateList.Add(camera);
		}
		else if(!bUpdate && mCameraUpdateList.Contains(camera))
		{
			mCameraUpdateList.Remove(camera);
		}
	}
	public void AddLayerMask(string cameraName, params UnityLayerConfig[] layers)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		camera.AddLayerMask(layers);
	}
	public void RemoveLayerMask(string cameraName, params UnityLayerConfig[] layers)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		camera.RemoveLayerMask(layers);
	}
	public void SetBackgroundOpacity(string cameraName, bool isOpacity)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		camera.SetBackgroundOpacity(isOpacity);
	}
	public void SetBackgroundColor(string cameraName, Color color)
	{
		TargetCamera camera = GetTargetCamera(cameraName);
		if(camera == null)
		{
			return;
		}
		camera.SetBackgroundColor(color);
	}
}

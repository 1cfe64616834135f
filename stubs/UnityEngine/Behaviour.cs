// Stand-in for UnityEngine.Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value) return;
				mEnabled = value;
				if (this is MonoBehaviour mb && !ReferenceEquals(mGameObject, null) && mGameObject.activeInHierarchy && mb.mAwoken)
					Host.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}

		/// <summary>
		/// Not in Unity: changes enabled without sending OnEnable or OnDisable.
		/// </summary>
		internal void SetEnabledSilently(bool value) { mEnabled = value; }

		public bool isActiveAndEnabled { get { return mEnabled && mGameObject != null && mGameObject.activeInHierarchy; } }
	}
}

/*
 * A UI panel that can carry a box collider sized to its own width and height, shrinking it to zero
 * whenever the panel or its parent is hidden. Visibility, parent-visibility and size changes all
 * route into the same update or disable steps. When a restrict property is set, the panel
 * subscribes after parsing to the GUI service's restriction event and shows itself only while its
 * same-named custom float property is at or below the restriction's value, unsubscribing on
 * destruction.
 */
using UnityEngine;

namespace Cyterix
{
	public class Panel : BaseUI
	{
		private BoxCollider mBoxCollider;
		private bool mIsUseCollider;
		private string mRestrictProperty = null;

		protected override void OnConstructor () {
			base.OnConstructor ();
		}

		public bool IsUseCollider {
			get {
				return mIsUseCollider;
			}
			set {
				mIsUseCollider = value;
				// The collider is created once and kept even if later switched off;
				// OnVisibleChanged then sizes or zeroes it.
				if (mIsUseCollider && mBoxCollider == null) {
					CreateBoxCollider ();
				}
				OnVisibleChanged ();
			}
		}

		private void CreateBoxCollider () {
			this.gameObject.AddComponent (typeof(BoxCollider));
			mBoxCollider = (BoxCollider)this.gameObject.GetComponent (typeof(BoxCollider));
			// Starts at zero size so it catches nothing until UpdateCollider sizes it.
			mBoxCollider.size = Vector3.zero;
		}

		private void UpdateCollider() {
			if (!IsUseCollider) {
				return;
			}
			
			if (mBoxCollider == null || !IsVisible || !IsParentVisible) {
				return;
			}
			Vector3 tmp_box_collider_size = mBoxCollider.size;
			tmp_box_collider_size.x = Size.x;
			tmp_box_collider_size.y = Size.y;
			// Depth is zero, so a panel of size 200x50 gets a flat 200x50x0 collider.
			tmp_box_collider_size.z = 0;
			mBoxCollider.size = tmp_box_collider_size;
		}

		private void DisableCollider() {
			if (mBoxCollider == null) {
				return;
			}
			mBoxCollider.size = Vector3.zero;
		}


		protected override void OnVisibleChanged () {
			if (IsUseCollider && IsVisible && IsParentVisible) {
				UpdateCollider ();
			} else {
				DisableCollider ();
			}
		}

		protected override void OnParentVisibleChanged (BaseUI parent) {
			OnVisibleChanged ();
		}

		protected override void OnSizeChanged () {
			UpdateCollider ();
		}


		public string RestrictProperty {
			get {
				return mRestrictProperty;
			}
			set {
				mRestrictProperty = value;
			}
		}

		protected override void OnParseEnd () {
			base.OnParseEnd ();

			if (!string.IsNullOrEmpty (mRestrictProperty)) {
				// Subscribing before reading the current value means later changes are caught, and
				// the direct call applies the present value at once.
				InstanceService<GuiService>.Instance.OnLiftingRestrict += OnLiftingRestrict;

				object tmp_restrict_value = InstanceService<GuiService>.Instance.GetRestrictValue (mRestrictProperty);
				OnLiftingRestrict (mRestrictProperty, tmp_restrict_value);
			}
		}

		private void OnLiftingRestrict (string restrict_property, object restrict_value) {

			if (restrict_property != mRestrictProperty) {
				return;
			}
			if (restrict_value == null) {
				return;
			}

			// Only float values change visibility; for example a property value of 3 against a
			// restriction of 5 makes the panel visible, while 6 hides it.
			if (restrict_value.GetType() == typeof(float)) {
				float tmp_property_value = GetCustomProperty<float>(restrict_property);
				IsVisible = tmp_property_value <= (float)restrict_value;
			}

		}

		protected override void OnCompDestroy () {
			// Unsubscribing is skipped when the service instance is already null.
			if (!InstanceService<GuiService>.IsNull ())
				InstanceService<GuiService>.Instance.OnLiftingRestrict -= OnLiftingRestrict;
			base.OnCompDestroy ();
		}


	}
}

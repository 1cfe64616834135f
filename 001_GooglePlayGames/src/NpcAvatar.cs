/*
 * NPC renderer built from three BaseAvatar.AvatarCategory slots: body, left weapon and right
 * weapon. The slots are created on construction, with the GameSettingComp version when that
 * service exists. Callers set a model, color and texture per slot, and textures are loaded
 * asynchronously by URL. When the body model finishes loading, both weapon slots are bound to
 * dummy bones found under this transform and every slot is made visible. Each loaded weapon that
 * still needs an update is then attached, and OnLoadBodyModelCompletedHandle fires. A weapon that
 * loads later tries to attach again from its own load callback.
 */
using System;
using Cyterix;
using UnityEngine;

[AddComponentMenu("Avatar/NpcAvatar")]
public class NpcAvatar : CyterixComponent
{
	public enum NpcAvatarCategoryType
	{
		body,
		weapon_l,
		weapon_r,
	};

	public delegate void OnLoadBodyModelCompletedFunPtr ();
	/// <summary>
	/// Invoked after the body has loaded and the weapons have been bound and attached; null means
	/// no listener.
	/// </summary>
	public OnLoadBodyModelCompletedFunPtr OnLoadBodyModelCompletedHandle;

	private BaseAvatar.AvatarCategory mAvatarBody;
	private BaseAvatar.AvatarCategory mAvatarLWeapon;
	private BaseAvatar.AvatarCategory mAvatarRWeapon;

	private string mLWeaponBoneName = "dummy_weapon_l";
	private string mRWeaponBoneName = "dummy_weapon_r";

	protected override void OnConstructor ()
	{
		// A null version is passed when GameSettingComp has no instance.
		var version = InstanceService<GameSettingComp>.Instance == null ? null : InstanceService<GameSettingComp>.Instance._Version;
		mAvatarBody = new BaseAvatar.AvatarCategory (NpcAvatarCategoryType.body.ToString (), gameObject, version);
		mAvatarLWeapon = new BaseAvatar.AvatarCategory (NpcAvatarCategoryType.weapon_l.ToString(), gameObject, version);
		mAvatarRWeapon = new BaseAvatar.AvatarCategory (NpcAvatarCategoryType.weapon_r.ToString(), gameObject, version);

		mAvatarBody.OnLoadComplete = new BaseAvatar.AvatarCategory.OnLoadCompleteFunPtr (OnLoadBodyModelCompleted);
		mAvatarLWeapon.OnLoadComplete = new BaseAvatar.AvatarCategory.OnLoadCompleteFunPtr (OnLoadLWeaponModelCompleted);
		mAvatarRWeapon.OnLoadComplete = new BaseAvatar.AvatarCategory.OnLoadCompleteFunPtr (OnLoadRWeaponModelCompleted);
	}
		
	public void SetModel(NpcAvatarCategoryType type, string modelName)
	{
		var avatarCategory = GetAvatarCategoryByType (type);
		// The type must be one of the three enum values, since the looked-up slot is used without
		// a null check.
		avatarCategory.ModelFileName = modelName;
	}

	public void SetColor(NpcAvatarCategoryType type, Color color)
	{
		var avatarCategory = GetAvatarCategoryByType (type);
		if (avatarCategory != null)
			avatarCategory.SetColor (color);
	}

	public void SetTexture(NpcAvatarCategoryType type, string textureName)
	{
		// If the URL load yields no texture, the callback loads the same file from the local
		// GENERAL_AVATAR_TEXTURE group instead, then applies it.
		Singleton<GameResourceGroupService>.Instance.LoadResourceFromUrl (ResourceGroupService.ResourceGroup.GENERAL_AVATAR_TEXTURE, textureName,
			(UnityEngine.Object res, ResourceGroupService.ResourceGroup group, string file) => {
				Texture texture = (Texture)res; 
				if (texture == null)
					texture = (Texture)InstanceService<ResourceGroupService>.Instance.LoadResource (ResourceGroupService.ResourceGroup.GENERAL_AVATAR_TEXTURE, file);
				SetTexture (type, texture);
			});
	}

	private void SetTexture(NpcAvatarCategoryType type, Texture texture)
	{
		var avatarCategory = GetAvatarCategoryByType (type);
		if (avatarCategory != null)
			avatarCategory.SetTexture(texture);
	}

	private void SetAllAvatarCategoryBone()
	{
		// Bones are searched under this transform; a missing bone leaves that slot's previous Bone
		// unchanged.
		var weapon_l = FindChild (transform, mLWeaponBoneName);
		if (weapon_l != null)
			mAvatarLWeapon.Bone = weapon_l.gameObject; 
		var weapon_r = FindChild (transform, mRWeaponBoneName);
		if (weapon_r != null)
			mAvatarRWeapon.Bone = weapon_r.gameObject; 
	}

	private void SetAllAvatarCategoryVisible(bool isVisible)
	{
		mAvatarBody.IsVisible = isVisible;
		mAvatarLWeapon.IsVisible = isVisible;
		mAvatarRWeapon.IsVisible = isVisible;
	}

	private void OnLoadBodyModelCompleted()
	{
		SetAllAvatarCategoryBone ();
		// Slots become visible only once the body has loaded.
		SetAllAvatarCategoryVisible (true);
		UpdateAttach ();
		if (OnLoadBodyModelCompletedHandle != null)
			OnLoadBodyModelCompletedHandle ();
	}

	private void UpdateAttach()
	{
		UpdateAttach (NpcAvatarCategoryType.weapon_l);
		UpdateAttach (NpcAvatarCategoryType.weapon_r);
	}

	private void UpdateAttach(NpcAvatarCategoryType type)
	{
		switch (type)
		{
			case NpcAvatarCategoryType.weapon_l:
				// Attaches only when the slot has a pending change and its model is loaded;
				// otherwise a later load callback retries.
				if (mAvatarLWeapon.IsNeedUpdate && mAvatarLWeapon.IsLoadComplete)
					mAvatarLWeapon.UpdateAttach ();
				break;
			case NpcAvatarCategoryType.weapon_r:
				if (mAvatarRWeapon.IsNeedUpdate && mAvatarRWeapon.IsLoadComplete)
					mAvatarRWeapon.UpdateAttach ();
				break;
		}
	}

	private void OnLoadLWeaponModelCompleted()
	{
		UpdateAttach (NpcAvatarCategoryType.weapon_l);
	}

	private void OnLoadRWeaponModelCompleted()
	{
		UpdateAttach (NpcAvatarCategoryType.weapon_r);
	}

	/// <summary>
	/// Maps each enum value to its slot; any other value returns null.
	/// </summary>
	private BaseAvatar.AvatarCategory GetAvatarCategoryByType(NpcAvatarCategoryType type)
	{
		BaseAvatar.AvatarCategory avatarCategory = null;
		switch (type)
		{
			case NpcAvatarCategoryType.body:
				avatarCategory = mAvatarBody;
				break;
			case NpcAvatarCategoryType.weapon_l:
				avatarCategory = mAvatarLWeapon;
				break;
			case NpcAvatarCategoryType.weapon_r:
				avatarCategory = mAvatarRWeapon;
				break;
		}
		return avatarCategory;
	}
}

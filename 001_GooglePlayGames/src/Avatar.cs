/*
 * Avatar component on top of BaseAvatar that defines the named category slots, from head to right
 * shoulder; NpcCharacter passes these enum names as strings to SetAvatarCategory, SetAvatarColor
 * and SetAvatarTexture.
 */
using System;
using UnityEngine;
using Cyterix;

[AddComponentMenu("Avatar/Avatar")]
public class Avatar : BaseAvatar
{
	public enum AvatarCategoryType
	{
		head,
		hair,
		accessory,
		weapon_l,
		weapon_r,
		back,
		shoulder_l,
		shoulder_r,
	};



	protected override void OnConstructor ()
	{
		base.OnConstructor ();
	}

	private string[] EnumToStringArray(Array array)
	{
		string[] output = new string[array.Length];
		for (int i = 0; i < output.Length; i++)
		{
			output [i] = array.GetValue (i).ToString ();
		}
		return output;
	}

	protected override void SetAllAvatarCategoryTypeBone()
	{
		if(mCharacterObj == null)
			return;
	}
}

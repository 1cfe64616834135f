/*
 * Inspector-configured NPC that, on init, adds either an Avatar or an NpcAvatar component to its
 * game object according to _RenderType, then feeds it the matching serialized arrays. Avatar mode
 * applies the character name and element data, plus any category data, and requests textures from
 * the Battle bundle. NpcAvatar mode sets a model for each entry, applying a color only when it
 * isn't white and a texture only when one is named. Both renderers report back through
 * OnLoadAvatarComplete, which forwards to OnLoadComplete.
 */
using System;
using UnityEngine;
using Cyterix;

[AddComponentMenu("Character/NpcCharacter")]
public class NpcCharacter : CyterixComponent
{
	public delegate void OnLoadCompleteFunPtr ();
	/// <summary>
	/// Raised when the chosen renderer reports that loading is done; may be null.
	/// </summary>
	public OnLoadCompleteFunPtr OnLoadComplete;

	public enum RenderType
	{
		Avatar,
		NpcAvatar,
	};

	[Serializable]
	public class AvatarElementData
	{
		public BaseAvatar.AvatarElementType type;
		public string fileName = string.Empty;
		public Color color = Color.white;
		public string textureName = string.Empty;
	}

	[Serializable]
	public class AvatarCategoryData
	{
		public Avatar.AvatarCategoryType type;
		public string fileName = string.Empty;
		public Color color = Color.white;
		public string textureName = string.Empty;
	}

	[Serializable]
	public class NpcAvatarData
	{
		public NpcAvatar.NpcAvatarCategoryType type;
		public string fileName = string.Empty;
		public Color color = Color.white;
		public string textureName = string.Empty;
	}

	public AvatarElementData[] _AvatarElementData;
	public AvatarCategoryData[] _AvatarCategoryData;
	public NpcAvatarData[] _NpcAvatarData;
	public RenderType _RenderType = RenderType.NpcAvatar;
	public string _CharacterName = string.Empty;
	public string _StartPlayAnimName = string.Empty;

	protected override void OnInit ()
	{
		switch (_RenderType)
		{
			case RenderType.Avatar:
				var avatar = gameObject.AddComponent<Avatar> ();
				avatar.OnLoadCharacterElementsCompleteHandle = new BaseAvatar.OnLoadCharacterElementsCompleteFunPtr (OnLoadAvatarComplete);
				avatar.SetAvatar (_CharacterName);
				var bundleType = CustomAssetBundleType.Battle.ToString ();
				// In Avatar mode _AvatarElementData must be assigned, although it may be empty;
				// _AvatarCategoryData may be null.
				foreach (var avatarElementData in _AvatarElementData)
				{
					avatar.SetAvatarCategory (avatarElementData.type, avatarElementData.fileName);
					avatar.SetAvatarColor (avatarElementData.type, avatarElementData.color);
					// An empty texture name skips the texture request, so the default texture is
					// left as it is.
					if (avatarElementData.textureName != string.Empty)
						avatar.SetAvatarTexture (bundleType, avatarElementData.type, avatarElementData.textureName);
				}
				if (_AvatarCategoryData != null)
				{
					foreach (var avatarCategoryData in _AvatarCategoryData)
					{
						// Category enum names such as head or weapon_l are passed as strings.
						avatar.SetAvatarCategory (avatarCategoryData.type.ToString(), avatarCategoryData.fileName);
						avatar.SetAvatarColor (avatarCategoryData.type.ToString(), avatarCategoryData.color);
						if (avatarCategoryData.textureName != string.Empty)
							avatar.SetAvatarTexture (bundleType, avatarCategoryData.type.ToString(), avatarCategoryData.textureName);
					}
				}
				break;
			case RenderType.NpcAvatar:
				var npcAvatar = gameObject.AddComponent<NpcAvatar> ();
				npcAvatar.OnLoadBodyModelCompletedHandle = new NpcAvatar.OnLoadBodyModelCompletedFunPtr (OnLoadAvatarComplete);
				// In NpcAvatar mode _NpcAvatarData must be assigned.
				foreach (var npcAvatarData in _NpcAvatarData)
				{
					npcAvatar.SetModel (npcAvatarData.type, npcAvatarData.fileName);
					// White counts as no tint, so white is never applied explicitly.
					if (npcAvatarData.color != Color.white)
						npcAvatar.SetColor (npcAvatarData.type, npcAvatarData.color);
					if (npcAvatarData.textureName != string.Empty)
						npcAvatar.SetTexture (npcAvatarData.type, npcAvatarData.textureName);
				}
				break;
		}

	}

	private void OnLoadAvatarComplete()
	{
		if (OnLoadComplete != null)
			OnLoadComplete ();
	}

}

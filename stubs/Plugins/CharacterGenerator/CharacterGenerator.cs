// Stands in for the CharacterGenerator of Unity's character-customisation sample: it holds the chosen parts and, once they have all loaded, gives a plain root object (no meshes are combined).
using System.Collections.Generic;
using UnityEngine;
using Cyterix;

public class CharacterGenerator
{
	private string mCharacterName = string.Empty;
	private Dictionary<string, CharacterElement> mConfiguration = new Dictionary<string, CharacterElement>();

	public CharacterGenerator(string version)
	{
	}

	public void SetCurrentCharacter(string characterName)
	{
		mCharacterName = characterName;
	}

	public void SetCurrentConfiguration(Dictionary<string, CharacterElement> configuration)
	{
		mConfiguration = configuration;
	}

	/// <summary>
	/// True once every chosen part's bundle has loaded; asking starts the loads that have not begun.
	/// </summary>
	public bool ConfigReady
	{
		get
		{
			bool ready = true;
			foreach (CharacterElement element in mConfiguration.Values)
			{
				if (!element.IsLoaded)
					ready = false;
			}
			return ready;
		}
	}

	public GameObject Generate()
	{
		return Generate(new GameObject(mCharacterName));
	}

	public GameObject Generate(GameObject root)
	{
		return root;
	}

	public void ClearData()
	{
		mConfiguration = new Dictionary<string, CharacterElement>();
	}
}

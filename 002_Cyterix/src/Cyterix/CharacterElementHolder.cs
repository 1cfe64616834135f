/*
 * A Unity asset type whose only data is a serialized list of CharacterElement entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cyterix
{
  public class CharacterElementHolder : ScriptableObject
  {
    public List<CharacterElement> content;
  }
}

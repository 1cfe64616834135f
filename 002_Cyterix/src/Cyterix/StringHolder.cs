/*
 * A Unity asset type whose only data is a serialized string array.
 */
using UnityEngine;

namespace Cyterix
{
  public class StringHolder : ScriptableObject
  {
    public string[] content;
  }
}

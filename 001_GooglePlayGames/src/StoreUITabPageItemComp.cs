/*
 * Declares an empty CyterixComponent subclass with no members of its own.
 */
using UnityEngine;
using Cyterix;

public class StoreUITabPageItemComp : CyterixComponent
{
}

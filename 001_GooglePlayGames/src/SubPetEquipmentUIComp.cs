/*
 * Declares an internal CyterixComponent subclass with no members of its own.
 */
using UnityEngine;
using Cyterix;

class SubPetEquipmentUIComp : CyterixComponent
{

}

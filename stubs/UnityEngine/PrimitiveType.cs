// Stand-in for UnityEngine.PrimitiveType (the primitives GameObject.CreatePrimitive makes).
namespace UnityEngine
{
	public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}

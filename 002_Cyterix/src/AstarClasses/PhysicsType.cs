/*
 * Four physics check kinds valued 0 to 3; OverlapSphere is the default.
 */
namespace AstarClasses
{
    public enum PhysicsType
    {
        OverlapSphere,
        TouchSphere,
        TouchCapsule,
        Raycast,
    }
}

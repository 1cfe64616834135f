/*
 * Coordinate handedness choice; LeftHanded is the zero default.
 */
namespace AstarClasses
{
    public enum CoordinateSystem
    {
        LeftHanded,
        RightHanded
    }
}

/*
 * Five debug display options, Areas through F, valued 0 to 4.
 */
namespace AstarClasses
{
    public enum DebugMode
    {
        Areas,
        Angles,
        H,
        G,
        F
    }
}

/*
 * Four link kinds valued 0 to 3; Link is the default.
 */
namespace AstarClasses
{
    public enum LinkType
    {
        Link,
        NodeDisabler,
        NodeEnabler,
        Disabler,
    }
}

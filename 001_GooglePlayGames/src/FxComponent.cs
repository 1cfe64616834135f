/// <summary>
/// A concrete subclass of the Cyterix base that Unity can attach to scene objects.
/// </summary>
public class FxComponent : Cyterix.FxComponent
{
}

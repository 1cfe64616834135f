/// <summary>
/// Empty subclass that exposes Cyterix.StringHolder under the global namespace.
/// </summary>
public class StringHolder : Cyterix.StringHolder 
{  
}

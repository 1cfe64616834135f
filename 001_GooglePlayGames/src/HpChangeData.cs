using UnityEngine;

/// <summary>
/// Tracks an HP change from StartValue to TargetValue. Diff is target minus start, so 100 to 80
/// gives -20.
/// </summary>
public class HpChangeData 
{
    public bool IsShowing;
    public int TargetValue;
    public int StartValue;
    public int NowValue;
    public float AlreadyChangeValue;

    public float Diff
    {
        get { return TargetValue - StartValue; }
    }


}

/*
 * A battle period whose start step does nothing.
 */
using UnityEngine;
using Cyterix;

public class TeachDialogPeriod : BaseBattlePeriod
{
    #region implement interface ==========
    protected override void OnStart()
    {

    }
    #endregion
}

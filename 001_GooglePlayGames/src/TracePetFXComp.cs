/*
 * Fades the particle effects under this object step by step. Each ReduceExistence call lowers
 * every child system's start alpha by _Value, so from alpha 1 with 0.1, ten calls reach 0.
 */
using UnityEngine;

public class TracePetFXComp : Cyterix.CyterixComponent 
{
    private ParticleSystem[] mParticleSystems;

    public float _Value = 0.1f;
    #region Method

    protected override void OnConstructor()
    {
        // Children are collected once here, so systems added later are not faded.
        mParticleSystems = GetComponentsInChildren<ParticleSystem>();
    }

    public void ReduceExistence()
    {
        if(mParticleSystems == null)
        {
            CyterixDebug.Log(CyterixDebug.Type.Game, CyterixDebug.Level.Info, "TracePetFXComp => ReduceExistence : ParticleSystems is null");
            return;
        }

        for (int i = 0, max = mParticleSystems.Length; i < max; i++ )
        {
            ParticleSystem ps = mParticleSystems[i];
            Color color = ps.startColor;
            color.a -= _Value;
            ps.startColor = color;
        }
    }

    #endregion 
}

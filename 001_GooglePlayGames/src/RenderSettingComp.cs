/*
 * Copies the fog, ambient light, skybox, halo and flare values set on the component into Unity's
 * scene-wide RenderSettings when it awakes. Later edits to the fields have no effect until Awake
 * runs again, and with several such components, the last to awake wins.
 */
using UnityEngine;

public class RenderSettingComp : MonoBehaviour
{
    public bool _Fog = false;
    public Color _FogColor = Color.gray;
    public FogMode _FogMode = FogMode.ExponentialSquared;
    /// <summary>
    /// Used by the exponential fog modes, while _FogStart and _FogEnd apply to Linear.
    /// </summary>
    public float _FogDensity = 0.01f;
    public float _FogStart;
    public float _FogEnd = 300f;
    public Color _AmbintLight = Color.grey;
    public Material _SkyboxMaterial;
    public float _HaloStrength = 0.5f;
    public float _FlareStrength = 1;

    // Use this for initialization
    public void Awake()
    {
        RenderSettings.fog = _Fog;
        RenderSettings.fogColor = _FogColor;
        RenderSettings.fogMode = _FogMode;
        RenderSettings.fogDensity = _FogDensity;
        RenderSettings.fogStartDistance = _FogStart;
        RenderSettings.fogEndDistance = _FogEnd;
        RenderSettings.ambientLight = _AmbintLight;
        RenderSettings.skybox = _SkyboxMaterial;
        RenderSettings.haloStrength = _HaloStrength;
        RenderSettings.flareStrength = _FlareStrength;
    }
}

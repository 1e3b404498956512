/*
 * Holds a planet's lighting and sky looks as editable presets for day, night and twilight, along
 * with dome, terrain and storm settings. TimeParameters blends two presets, or copies one, into
 * itself. EnvironmentParameters pushes its dome tint to every construction whenever the tint
 * changes.
 */
using System;
using UnityEngine;

[Serializable]
public class TimeParameters
{
    [Header("Textures")]
    public Cubemap ReflectionCubemap;
    public Texture2D SkyTexture;
    [Header("Light")]
    public Color AmbientLight = new Color(0.333f, 0.333f, 0.333f);
    public Color LightColor = Color.white;
    [Range(0.0f, 90.0f), Tooltip("Light angle")]
    public float LightVerticalAngle = 15.0f;
    [Range(0.0f, 2.0f)]
    public float LightIntensity = 0.4f;
    [Header("Sky"), Range(0.0f, 0.003f)]
    public float ScatteringIntensity = 0.002f;
    [Range(0.0f, 10.0f)]
    public float ScatteringHeightFalloff = 1.0f;
    public float GradientFactor = 7.0f;
    public Color SkyColor = new Color(0.1f, 0.1f, 0.2f);
    public Color HorizonColor = new Color(1.0f, 0.7f, 0.5f);

    // Interpolate between two time presets
    public void interpolate(TimeParameters a, TimeParameters b, float t)
    {
        // Color.Lerp and Mathf.Lerp clamp t to 0..1. With a.LightIntensity 0.4, b.LightIntensity
        // 0.8 and t 0.25, the result is 0.5. ReflectionCubemap and LightVerticalAngle are not
        // touched, so they keep this instance's own values.
        AmbientLight            = Color.Lerp(a.AmbientLight, b.AmbientLight, t);
        LightColor              = Color.Lerp(a.LightColor, b.LightColor, t);
        LightIntensity          = Mathf.Lerp(a.LightIntensity, b.LightIntensity, t);
        GradientFactor          = Mathf.Lerp(a.GradientFactor, b.GradientFactor, t);
        ScatteringIntensity     = Mathf.Lerp(a.ScatteringIntensity, b.ScatteringIntensity, t);
        ScatteringHeightFalloff = Mathf.Lerp(a.ScatteringHeightFalloff, b.ScatteringHeightFalloff, t);
        SkyColor                = Color.Lerp(a.SkyColor, b.SkyColor, t);
        HorizonColor            = Color.Lerp(a.HorizonColor, b.HorizonColor, t);

        // Skydome texture; fake another dimension to make day transition smoother than just AM/PM
        SkyTexture              = (t < 0.5f) ? a.SkyTexture : b.SkyTexture;
    }

    /// <summary>
    /// Takes the same fields that interpolate sets, from a and with no blending; ReflectionCubemap
    /// and LightVerticalAngle again keep their current values.
    /// </summary>
    public void copyFrom(TimeParameters a)
    {
        AmbientLight            = a.AmbientLight;
        LightColor              = a.LightColor;
        LightIntensity          = a.LightIntensity;
        GradientFactor          = a.GradientFactor;
        ScatteringIntensity     = a.ScatteringIntensity;
        ScatteringHeightFalloff = a.ScatteringHeightFalloff;
        SkyColor                = a.SkyColor;
        SkyTexture              = a.SkyTexture;
        HorizonColor            = a.HorizonColor;
    }
}

public class EnvironmentParameters : MonoBehaviour
{
    public TimeParameters DayParameters;
    public TimeParameters NightParameters;
    public TimeParameters TwilightParameters;
    public Texture2D SunRamp;

    public GameObject EnvironmentParticles;

    [Header("General")]
    public Color DomeTint = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    [Range(0.0f, 1.0f)]
    public float BloomFactor = 1.0f;

    [Range(0.5f, 2.0f)]
    public float DomeLightIntensity = 1.0f;
    [Range(0.1f, 6.0f), Tooltip("This is expressed in multiples of the dome radius")]
    public float DomeLightRange = 3.0f;
    [Range(0.05f, 0.95f), Tooltip("0=Floor 1=Roof")]
    public float DomeLightHeight = 0.8f;
    public Color DomeLightColor = Color.white;

    [Range(1.0f, 100.0f)]
    public float TerrainTileSize = 15.0f;

    [Header("Thunderstorm")]

    [Tooltip("When a thunderstorm is active, how much to fade the reflection when it's cloudy")]
    public float CloudyReflectionScale = 0.02f;
    [Tooltip("When it's cloudy, how much do we dampen the light")]
    public float CloudyLightScale = 0.5f;

    /// <summary>
    /// Starts as white, while DomeTint defaults to half grey with half alpha, so the first Update
    /// pushes the tint to constructions even if nobody has edited it.
    /// </summary>
    private Color mOldDomeTint = Color.white;
    /// <summary>
    /// Polls every frame instead of reacting to a setter, so an edit to DomeTint from the inspector
    /// or from code reaches constructions on the next Update.
    /// </summary>
    void Update()
    {
        if (mOldDomeTint != DomeTint)
        {
            mOldDomeTint = DomeTint;

            // Apply dome tint immediately to all constructions
            Planetbase.Construction.setAllTints(DomeTint);
        }
    }
}

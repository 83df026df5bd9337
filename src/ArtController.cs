/*
 * Collects the scene's art settings in the Inspector and copies them into Unity's global shader
 * properties, so shaders that declare those names read them without per-material wiring. Awake
 * keeps one static Instance. Start can lock the frame rate, then waits a frame, runs
 * SetupArtController once, waits again, and deactivates or destroys its own GameObject. The pushed
 * values stay in global shader state after the object is gone, so later Inspector edits reach the
 * shaders only if SetupArtController runs again. SaveDepth is a separate path that writes
 * DepthRenderTexture to a PNG in the project's Art folder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

/// <summary>
/// ExecuteInEditMode lets Awake and Start run in the editor outside Play mode as well.
/// </summary>
[ExecuteInEditMode]
public class ArtController : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// When true, Start destroys the GameObject right after deactivating it; either way the shader
    /// globals set before that stay in effect.
    /// </summary>
    [SerializeField] private bool destroyAfterSetup;

   /// <summary>
   /// Points at the most recently awakened controller. It is not cleared when Start deactivates or
   /// destroys the object, but after Destroy Unity's null check treats it as null, so the next
   /// controller's Awake simply takes over.
   /// </summary>
   public static ArtController Instance;

    /// <summary>
    ///  Car Stuff
    /// </summary>
    [Header("Car Stuff")]
    public Color carDirtColor;
    public Texture2D CarMatcap;

    [Header("GradientAssetsSettings")]
    public Texture2D GradientSample; //Main Lighting Gradient color
    /// <summary>
    /// Range clamps only the Inspector slider; values assigned from code reach the shaders
    /// unclamped.
    /// </summary>
    [Range(0, 1f)] public float InLightGradient; //Main light influence
    [Range(0, 1f)] public float InShadowGradient; //Shadow color gradient influence

    [Header("LightSettings")]
    public Light MainLight;
    [Range(0, 1f)] public float ShadowStrenght;
    public Color ShadowColor;

    [Header("SkySettings")]
    [Header("SkySettings_SunDisc")]
    public Color SunColor; //Sun disc color
    public float SunColorIntensity; //Main Sun intensity
    [Range(0, 1f)] public float SunDiscSize;
    [Range(0, 1f)] public float SunDiscSmooth;

    public Color SunGlowColor; // Sun glow color
    public float SunGlowIntensity; // Sun glow intensity
    public float GlowSize;
    public float GlowSmooth;
    [Range(0, 1f)] public float GlowBoost;
    [Range(1,25f)] public float GlowShrink;

    [Header("SkySettings_SkyBackground")]
    public Color TopColor; //Sky color
    public Color BotColor; //Sky end color

    [Range(-1,1f)] public float BackgroundColorHeight; //Sky to End Gradient Height
    [Range(0, 1f)] public float BackgroundColorBlur; //sky to End Gradient Blur

    public Color HorizontColor; //Background Horizon color
    [Range(0, 1f)] public float HorizontColorInfluence; //Background Horizon color
    public float HorizontShrink; //Horizont Highlight Light
    public float HorizontHeight; //Position of the horizont highlight


    /// <summary>
    /// Being private and unserialized, these four and HeightMaskLevels cannot be edited in the
    /// Inspector. SetupArtController still pushes their current values to _Intensity, _BlurWidth,
    /// _Samples, _Power and _HeightMaskLevels.
    /// </summary>
    [Range(0f, 1f)] private float intensity; //Sun Blur intensity
    [Range(0, 1f)] private float blurWidth; //Sun Blur Width
    [Range(0f, 100)] private float Samples; //Blur Samples
    [Range(1f, 5f)] private float Power; //Sun Rays Power

    private Vector2 HeightMaskLevels; //Height Mask Levels

    [Header("SkySettings_Clouds")]
    public Cubemap Clouds; //Cloud Texture
    public Color CloudColor; //Cloud color
    public Color Cloud_DepthColor; //Fake Depth Color

    [Range(0, 1f)] public float SkyColorInfluence;
    [Range(0, 5f)] public float CloudWiggleStrenght; //Clouds Wiggle force
    public float WiggleSpeed; //Clouds wiggle speed
    public float WiggleScale; //Clouds wiggle scale
    [Range(0, 1f)] public float CloudOpacity; //Clouds Opacity
    [Range(0, 1f)] public float CloudOpacityHardness; //Clouds opacity hardness
    public Vector2 CloudMaskLevels; //Clouds mask levels

    public float CloudRotationSpeed; //Cloud rotation speed



    /// <summary>
    /// Fog Settings
    /// </summary>


    [Header("FogSettings")]
    public Texture2D FogGradient;
    [Range(0,1)] public float OverallOpacity;
    public float FogDistance;
    public float FogOpacityDistance;
    /// <summary>
    /// These Vector2 fields, like the later ones, are widened to float4 globals with z and w set to
    /// zero, so only x and y carry the two levels.
    /// </summary>
    public Vector2 FogLevels;
    public Vector2 FogTransparency;
    public Vector2 TopDownFog;
    public float TopDownFogRange;
    public Vector2 TopDownFarLevels;
    public Color TopDownColorFog;

    /// <summary>
    /// Splat and Mask
    /// </summary>




    [Header("Depth and Splat Textures")]
    public RenderTexture DepthRenderTexture;
    public Texture2D DepthMask;
    public Texture2D SplatMap;

    /// <summary>
    /// Ground Elements
    /// </summary>
    [Header("Ground")]
    public Texture2D GroundSketchPattern;
    public float GroundSketchPattern_Tile;
    public Vector2 GroundSketchPattern_Levels;

    ///GroundChannels

    public Texture2D Ground_Red_Channel; public Color Ground_R_Tint; public float Ground_R_Tile;
    public Texture2D Ground_Green_Channel; public Color Ground_G_Tint; public float Ground_G_Tile;
    public Texture2D Ground_Blue_Channel; public Color Ground_B_Tint; public float Ground_B_Tile;
    /// <summary>
    /// Ground_Non_Channel and Ground_N_Tint feed the alpha-slot globals _Ground_A and _Tint_A.
    /// Ground_Tiling defaults to 1 and is pushed as _Ground_Tiling.
    /// </summary>
    public Texture2D Ground_Non_Channel; public Color Ground_N_Tint; public float Ground_N_Tile; public float Ground_Tiling = 1;

    /// <summary>
    /// Road Elements
    /// </summary>


    [Header("Road")]
    [Range(-1,1f)]public float PushToGround;

    /// <summary>
    /// The three remap pairs go to _HeightRemap, _HeightRemap_2 and _HeightRemap_3. RoadGround_4
    /// gets the _RoadTex_4 texture slot but has no remap of its own.
    /// </summary>
    public Texture2D RoadGround_1; public Vector2 RoadHeight_Remap;
    public Texture2D RoadGround_2; public Vector2 RoadHeight_Remap_2;
    public Texture2D RoadGround_3; public Vector2 RoadHeight_Remap_3;
    public Texture2D RoadGround_4; 

    public Texture2D EdgeInfluenceMask;
    public Texture2D MaskMap;

    /// <summary>
    /// Each of the R, G, B and A edge groups is published under its own suffix, such as
    /// _EdgeTexTiling_R or _Mask_A_Hardness, so renaming a field here does not change what the
    /// shader receives.
    /// </summary>
    public Vector2 EdgeTexTiling_R;
    public Vector2 EdgeTexLevels_R;
    public float EdgeRotationpattern_R;
    [Range(0f, 1f)] public float Mask_R_Influence;
    public Vector2 Mask_R_Hardness; //x = blurr level min, y =  blurr level max

    public Vector2 EdgeTexTiling_G;
    public Vector2 EdgeTexLevels_G;
    public float EdgeRotationpattern_G;
    [Range(0f, 1f)] public float Mask_G_Influence;
    public Vector2 Mask_G_Hardness; //x = blurr level min, y =  blurr level max

    public Vector2 EdgeTexTiling_B;
    public Vector2 EdgeTexLevels_B;
    public float EdgeRotationpattern_B;
    [Range(0f, 1f)] public float Mask_B_Influence;
    public Vector2 Mask_B_Hardness; //x = blurr level min, y =  blurr level max

    public Vector2 EdgeTexTiling_A;
    public Vector2 EdgeTexLevels_A;
    public float EdgeRotationpattern_A;
    [Range(0f, 1f)] public float Mask_A_Influence;
    public Vector2 Mask_A_Hardness; //x = blurr level min, y =  blurr level max


    #endregion Variables

    /// <summary>
    /// If another controller already registered, Awake destroys that controller's whole GameObject,
    /// not just the component, and then claims Instance.
    /// </summary>
    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
    }

    /// <summary>
    /// Pushed as _OrthographicCamSize. RenderTexture_Target writes the same global from its
    /// camera's orthographicSize, so whichever runs later decides the value.
    /// </summary>
    public float OrthographicCameraSize = 1024f;
    /// <summary>
    /// When setTarget is true, Start replaces this with the display refresh rate before applying
    /// it; a 144 Hz monitor gives 144. When setTarget is false, this class sets no frame-rate cap
    /// at all.
    /// </summary>
    public int target = 60;
    public bool setTarget = true;

    IEnumerator Start() //Start called when the scene has been loaded, not like awake
    {
        if (setTarget) {
            target = Screen.currentResolution.refreshRate;
            Application.targetFrameRate = target;
        }
        yield return null; //wait for graphics to handle
        SetupArtController();
        yield return null;
        // Deactivating stops this object's coroutines only at their next yield, so the Destroy
        // below still runs in this same pass.
        gameObject.SetActive(false);
        if (destroyAfterSetup) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Publishes every setting by property-name string, plus the light's shadow strength. A name
    /// that matches no shader property binds nothing and raises no error, so these strings must
    /// match the shaders exactly, odd casing included.
    /// </summary>
    void SetupArtController()
    {
        // Without a main light nothing at all is pushed, including fog and sky values that do not
        // depend on it.
        if(MainLight == null) { return; }

        // Re-applies the cap in case targetFrameRate was changed during the frame Start waited.
        if (setTarget && Application.targetFrameRate != target)
        {
            Application.targetFrameRate = target;
        }

        Shader.SetGlobalFloat("_OverallOpacity", OverallOpacity);
        Shader.SetGlobalFloat("_FogDistance", FogDistance);
        Shader.SetGlobalFloat("_FogOpacityDistance", FogOpacityDistance);

        Shader.SetGlobalFloat("_TopDownRange", TopDownFogRange);
        Shader.SetGlobalVector("_FogColorsLevels", FogLevels);
        Shader.SetGlobalVector("_TransparencyLevels", FogTransparency);
        Shader.SetGlobalVector("_TopDownFogLevels", TopDownFog);
        Shader.SetGlobalVector("_TopDownFar", TopDownFarLevels);
        Shader.SetGlobalColor("_TopDownFogColor", TopDownColorFog);

        // The same value drives Unity's own shadow strength on MainLight and the _shadowstr global
        // read by custom shaders.
        MainLight.shadowStrength = ShadowStrenght;
        Shader.SetGlobalFloat("_shadowstr", ShadowStrenght);
        Shader.SetGlobalFloat("_InLightGradientState", InLightGradient);
        Shader.SetGlobalFloat("_InShadowGradientState", InShadowGradient);
        Shader.SetGlobalFloat("_PushToGround", PushToGround);

        Shader.SetGlobalFloat("_Mask_R_Influence", Mask_R_Influence);
        Shader.SetGlobalFloat("_Mask_G_Influence", Mask_G_Influence);
        Shader.SetGlobalFloat("_Mask_B_Influence", Mask_B_Influence);
        Shader.SetGlobalFloat("_Mask_A_Influence", Mask_A_Influence);

        Shader.SetGlobalFloat("_Rotate_EdgePattern_R", EdgeRotationpattern_R);
        Shader.SetGlobalFloat("_Rotate_EdgePattern_G", EdgeRotationpattern_G);
        Shader.SetGlobalFloat("_Rotate_EdgePattern_B", EdgeRotationpattern_B);
        Shader.SetGlobalFloat("_Rotate_EdgePattern_A", EdgeRotationpattern_A);

        Shader.SetGlobalFloat("_SunDiscSmooth", SunDiscSmooth);
        Shader.SetGlobalFloat("_SunDiscSize", SunDiscSize);

        Shader.SetGlobalFloat("_GlowSize", GlowSize);
        Shader.SetGlobalFloat("_GlowSMooth", GlowSmooth);

        Shader.SetGlobalFloat("_Boost", GlowBoost);
        Shader.SetGlobalFloat("_Shrink", GlowShrink);


        // The generic names _Height and _Blur carry the sky gradient's height, on a -1 to 1
        // slider, and its blur.
        Shader.SetGlobalFloat("_Height", BackgroundColorHeight);
        Shader.SetGlobalFloat("_Blur", BackgroundColorBlur);

        Shader.SetGlobalFloat("_HorizontColorInfluence", HorizontColorInfluence);
        Shader.SetGlobalFloat("_HorizontShrink", HorizontShrink);
        Shader.SetGlobalFloat("_HorizontHeight", HorizontHeight);

        Shader.SetGlobalFloat("_CloudColorFromSkyIInfluence", SkyColorInfluence);
        Shader.SetGlobalFloat("_CloudDisplacement", CloudWiggleStrenght);
        Shader.SetGlobalFloat("_NoiseSpeed", WiggleSpeed);
        Shader.SetGlobalFloat("_NoiseScale", WiggleScale);
        Shader.SetGlobalFloat("_CloudOpacity", CloudOpacity);
        Shader.SetGlobalFloat("_CloudOpacityHardness", CloudOpacityHardness);
        Shader.SetGlobalFloat("_RotationSpeed", CloudRotationSpeed);

        Shader.SetGlobalFloat("_Intensity", intensity);
        Shader.SetGlobalFloat("_BlurWidth", blurWidth);
        Shader.SetGlobalFloat("_Samples", Samples);
        Shader.SetGlobalFloat("_Power", Power);


        Shader.SetGlobalVector("_Mask_R_Hardness", Mask_R_Hardness);
        Shader.SetGlobalVector("_Mask_G_Hardness", Mask_G_Hardness);
        Shader.SetGlobalVector("_Mask_B_Hardness", Mask_B_Hardness);
        Shader.SetGlobalVector("_Mask_A_Hardness", Mask_A_Hardness);

        Shader.SetGlobalVector("_EdgeTexTiling_R", EdgeTexTiling_R);
        Shader.SetGlobalVector("_EdgeTexLevels_R", EdgeTexLevels_R);

        Shader.SetGlobalVector("_EdgeTexTiling_G", EdgeTexTiling_G);
        Shader.SetGlobalVector("_EdgeTexLevels_G", EdgeTexLevels_G);

        Shader.SetGlobalVector("_EdgeTexTiling_B", EdgeTexTiling_B);
        Shader.SetGlobalVector("_EdgeTexLevels_B", EdgeTexLevels_B);

        Shader.SetGlobalVector("_EdgeTexTiling_A", EdgeTexTiling_A);
        Shader.SetGlobalVector("_EdgeTexLevels_A", EdgeTexLevels_A);

        Shader.SetGlobalVector("_HeightRemap", RoadHeight_Remap);
        Shader.SetGlobalVector("_HeightRemap_2", RoadHeight_Remap_2);
        Shader.SetGlobalVector("_HeightRemap_3", RoadHeight_Remap_3);

        Shader.SetGlobalVector("_CloudMaskLevels", CloudMaskLevels);
        Shader.SetGlobalVector("_HeightMaskLevels", HeightMaskLevels);

        Shader.SetGlobalTexture("_CarMatcap", CarMatcap);

        Shader.SetGlobalTexture("_FogGradient", FogGradient);

        Shader.SetGlobalTexture("_LightGradient", GradientSample);

        Shader.SetGlobalTexture("_RoadTex", RoadGround_1);
        Shader.SetGlobalTexture("_RoadTex_2", RoadGround_2);
        Shader.SetGlobalTexture("_RoadTex_3", RoadGround_3);
        Shader.SetGlobalTexture("_RoadTex_4", RoadGround_4);

        Shader.SetGlobalTexture("_MaskMap", MaskMap);
        Shader.SetGlobalTexture("_EdgeInfluenceTex", EdgeInfluenceMask);
        Shader.SetGlobalTexture("_Clouds", Clouds);

        Shader.SetGlobalColor("_ShadowColorGround", ShadowColor);
        // Multiplying scales all four channels, alpha included. For example, SunColor (1, 0.5, 0,
        // 1) at intensity 2 becomes (2, 1, 0, 2), handing the shader values above 1.
        Shader.SetGlobalColor("_SunColor", SunColor * SunColorIntensity);
        Shader.SetGlobalColor("_GlowColor", SunGlowColor * SunGlowIntensity);

        Shader.SetGlobalColor("_HorizontColor", HorizontColor);
        Shader.SetGlobalColor("_TopColor", TopColor);
        Shader.SetGlobalColor("_BottomColor", BotColor);
        Shader.SetGlobalColor("_CloudColor", CloudColor);

        // Cloud_DepthColor is published under the name _FakeSKyColor.
        Shader.SetGlobalColor("_FakeSKyColor", Cloud_DepthColor);

        Shader.SetGlobalTexture("_Ground_R", Ground_Red_Channel);
        Shader.SetGlobalTexture("_Ground_G", Ground_Green_Channel);
        Shader.SetGlobalTexture("_Ground_B", Ground_Blue_Channel);
        Shader.SetGlobalTexture("_Ground_A", Ground_Non_Channel);

        Shader.SetGlobalTexture("_GroundSketchPattern", GroundSketchPattern);
        Shader.SetGlobalFloat("_GroundSketchPattern_Tile", GroundSketchPattern_Tile);
        Shader.SetGlobalVector("_GroundSketchPattern_Levels", GroundSketchPattern_Levels);

        Shader.SetGlobalTexture("_SplatMap", SplatMap);

        Shader.SetGlobalFloat("_OrthographicCamSize", OrthographicCameraSize);
        Shader.SetGlobalTexture("_DepthMask", DepthMask);
        Shader.SetGlobalFloat("_Ground_Tiling", Ground_Tiling);

        Shader.SetGlobalColor("_Tint_R", Ground_R_Tint);
        Shader.SetGlobalColor("_Tint_G", Ground_G_Tint);
        Shader.SetGlobalColor("_Tint_B", Ground_B_Tint);
        Shader.SetGlobalColor("_Tint_A", Ground_N_Tint);

    }
    /// <summary>
    /// Depth Texture Generation
    /// </summary>

    public void SaveDepth()
    {
         // Encodes the captured depth as PNG and writes it to Art/DepthTexture.png under
         // Application.dataPath, which in the editor is the Assets folder. An existing file is
         // overwritten, and WriteAllBytes throws if the Art folder does not exist.
         var bytes = toDepthTexture2D(DepthRenderTexture).EncodeToPNG(); 
    
         System.IO.File.WriteAllBytes(Application.dataPath +"/Art/DepthTexture.png", bytes);
    
    }
    /// <summary>
    /// ReadPixels copies from whatever RenderTexture is active, so rTex is made active first, and
    /// Apply uploads the copied pixels. The texture is sized from DepthRenderTexture, which
    /// SaveDepth also passes as rTex, so the read rectangle fits. RGB24 drops alpha.
    /// </summary>
    private Texture2D toDepthTexture2D(RenderTexture rTex)
    {
        Texture2D tex = new Texture2D(DepthRenderTexture.width, DepthRenderTexture.height,TextureFormat.RGB24, false);
        RenderTexture.active = rTex;
        tex.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
        tex.Apply();
        return tex;
    }

}

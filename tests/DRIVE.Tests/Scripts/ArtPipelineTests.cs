using System.Collections.Generic;
using DRIVE.IntroOutro;
using DRIVE.Rally.Car;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static DRIVE.Tests.Scripts.SceneObjects;

namespace DRIVE.Tests.Scripts
{
    /// <summary>Job 17, the art pipeline: shader globals, grass culling with jobs, culling
    /// distances, volumetrics, sky and render textures.</summary>
    public class ArtPipelineTests : EngineTest
    {
        /// <summary>The menu's art controller prefab, as HomeWindow holds it: an asset that is
        /// not in the scene, so it never wakes itself.</summary>
        private static ArtController Prefab()
        {
            var assets = Root("Assets");
            var prefab = Child(assets, "ArtController", Vector3.zero, typeof(ArtController)).GetComponent<ArtController>();
            // Sun colour white (1, 1, 1, 1) times intensity 3 is expected as (3, 3, 3, 3), alpha
            // included.
            prefab.FogDistance = 350f;
            prefab.SunColor = Color.white;
            prefab.SunColorIntensity = 3f;
            prefab.ShadowStrenght = 0.6f;
            prefab.FogGradient = new Texture2D(4, 1, TextureFormat.RGBA32, false);
            return prefab;
        }

        [Fact]
        public void TheArtControllerSetsItsShaderGlobalsAndANewOneReplacesTheOld()
        {
            var prefab = Prefab();
            var sun = new GameObject("Sun", typeof(Light)).GetComponent<Light>();
            Application.targetFrameRate = -1;

            // HomeWindow's Flow: an instance, given the scene's main light.
            var first = Object.Instantiate(prefab);
            first.MainLight = sun;
            // Three frames for the controller's setup; afterwards it switches its own object off.
            EngineLoop.RunFrames(3);

            Assert.Equal(350f, Shader.GetGlobalFloat("_FogDistance"));
            Assert.Equal(new Color(3, 3, 3, 3), Shader.GetGlobalColor("_SunColor"));
            Assert.Equal(0.6f, Shader.GetGlobalFloat("_shadowstr"));
            Assert.Same(prefab.FogGradient, Shader.GetGlobalTexture("_FogGradient"));
            // The prefab sets no ground tiling; 1 is the controller's own value.
            Assert.Equal(1f, Shader.GetGlobalFloat("_Ground_Tiling"));
            Assert.Equal(0.6f, sun.shadowStrength);
            Assert.Equal(Screen.currentResolution.refreshRate, Application.targetFrameRate);
            Assert.False(first.gameObject.activeSelf);

            // Back from the garage: another instance; the older one goes.
            var second = Object.Instantiate(prefab);
            second.MainLight = sun;
            EngineLoop.Frame();

            // Unity's overloaded == reports a destroyed object as null while the C# reference
            // remains, so Assert.Null would not do here.
            Assert.True(first == null);
            Assert.Same(second, ArtController.Instance);
        }

        [Fact]
        public void WithoutAMainLightNothingIsPushedAndDestroyAfterSetupRemovesTheController()
        {
            var prefab = Prefab();
            SceneObjects.Set(prefab, "destroyAfterSetup", true);

            var controller = Object.Instantiate(prefab);
            EngineLoop.RunFrames(4);

            // With no MainLight set, the globals keep their unset values: 0 and no texture.
            Assert.Equal(0f, Shader.GetGlobalFloat("_FogDistance"));
            Assert.Null(Shader.GetGlobalTexture("_FogGradient"));
            Assert.True(controller == null);
        }

        private GameObject level, near, far;

        /// <summary>A stage with a container of plants 30 m and 150 m up the road from the start,
        /// and the culling script that the test adds.</summary>
        private T BuildGrass<T>() where T : MonoBehaviour
        {
            level = Root("Level");
            var culling = level.AddComponent<T>();
            var container = Child(level, "Grass", Vector3.zero);
            near = Child(container, "Near", new Vector3(0, 0, 30));
            far = Child(container, "Far", new Vector3(0, 0, 150));
            Set(culling, "containers", new List<Transform> { container.transform });
            // CustomCulling keeps its list as "objects", GrassCullingManager as "grasses".
            Set(culling, culling is CustomCulling ? "objects" : "grasses", new List<Transform>());
            return culling;
        }

        /// <summary>The player's car, which the race spawns once the stage is loaded.</summary>
        private static CarController SpawnCar(Vector3 position)
        {
            var go = Root("Car");
            go.transform.position = position;
            var car = go.AddComponent<CarController>();
            Set(car, "wheelAxles", new WheelAxle[0]);
            go.SetActive(true);
            return car;
        }

        [Fact]
        public void GrassCullingWithJobsHidesTheGrassBeyondItsDistanceAndShowsItWithin()
        {
            var culling = BuildGrass<GrassCullingManager>();
            // Near plants are 30 m from the start, far ones 150 m: one inside and one outside 100
            // m.
            Set(culling, "maxDistance", 100f);
            level.SetActive(true);
            Assert.False(near.activeSelf || far.activeSelf);

            // Before the car spawns, the grass is culled around the scene's car position.
            EngineLoop.RunFrames(2);
            Assert.True(near.activeSelf);
            Assert.False(far.activeSelf);

            // From z = 200, near is 170 m away (hidden) and far 50 m (shown).
            var car = SpawnCar(new Vector3(0, 0, 200));
            EngineLoop.RunFrames(2);
            Assert.False(near.activeSelf);
            Assert.True(far.activeSelf);

            // From z = 10, near is 20 m away and far 140 m, so the two swap back.
            car.transform.position = new Vector3(0, 0, 10);
            EngineLoop.RunFrames(2);
            Assert.True(near.activeSelf);
            Assert.False(far.activeSelf);
        }

        [Fact]
        public void CustomCullingShowsOnlyWhatIsWithinAHundredMetresOfTheCar()
        {
            var culling = BuildGrass<CustomCulling>();
            var car = SpawnCar(new Vector3(0, 0, 200));
            Set(culling, "car", car);
            level.SetActive(true);

            EngineLoop.Frame();
            Assert.False(near.activeSelf);
            Assert.True(far.activeSelf);

            car.transform.position = new Vector3(0, 0, 10);
            EngineLoop.Frame();
            Assert.True(near.activeSelf);
            Assert.False(far.activeSelf);
        }

        private static float[] Layers(int layer, float distance)
        {
            // One entry per Unity layer, 32 in all; 0 makes that layer use the camera's far clip.
            var distances = new float[32];
            distances[layer] = distance;
            return distances;
        }

        [Fact]
        public void LayerCullingGivesItsDistancesToTheCamerasAndTheSunsShadows()
        {
            var stage = Root("Stage");
            var intro = Child(stage, "IntroCamera", Vector3.zero, typeof(Camera), typeof(MapIntroCamera));
            // The intro camera is inactive and still has to receive the distances.
            intro.SetActive(false);
            var sun = Child(stage, "Sun", Vector3.zero, typeof(Light)).GetComponent<Light>();
            var main = Child(stage, "MainCamera", Vector3.zero, typeof(Camera), typeof(LayerCulling));
            var culling = main.GetComponent<LayerCulling>();
            culling.layerDistances = Layers(9, 200f);
            culling.shadowDistances = Layers(9, 80f);
            culling.mainDirectionalLight = sun;
            stage.SetActive(true);
            EngineLoop.Frame();

            Assert.Equal(200f, main.GetComponent<Camera>().layerCullDistances[9]);
            Assert.Equal(200f, intro.GetComponent<Camera>().layerCullDistances[9]);
            Assert.Equal(80f, sun.layerShadowCullDistances[9]);
        }

        [Fact]
        public void WithoutTheSunLayerCullingStillSetsTheCamerasAndSaysSo()
        {
            var main = Root("MainCamera");
            main.AddComponent<Camera>();
            var culling = main.AddComponent<LayerCulling>();
            culling.layerDistances = Layers(9, 200f);
            culling.shadowDistances = Layers(9, 80f);

            var logged = Logged(() =>
            {
                main.SetActive(true);
                EngineLoop.Frame();
            });

            Assert.Equal(200f, main.GetComponent<Camera>().layerCullDistances[9]);
            // The message is matched exactly, exclamation marks included.
            Assert.Contains("Attach main directional light for correct shadow culling!!!", logged);
        }

        [Fact]
        public void RenderTexturesSkyAndVolumetricsFollowTheCamerasAndTheCar()
        {
            var stage = Root("Stage");
            var car = Child(stage, "Car", new Vector3(30, 0, -40), typeof(GrassInteractive));
            // The top-down camera that draws the effects' render texture.
            var effects = Child(stage, "EffectsCamera", new Vector3(0, 100, 0), typeof(Camera), typeof(RenderTexture_Target));
            var effectsCamera = effects.GetComponent<Camera>();
            effectsCamera.orthographicSize = 60f;
            effectsCamera.farClipPlane = 300f;
            var target = effects.GetComponent<RenderTexture_Target>();
            var effectsTexture = new RenderTexture(512, 512, 0);
            Set(target, "rt", effectsTexture);
            Set(target, "Followtarget", car.transform);
            // The player's camera, the sky mask and the sun's volumetric helper.
            var view = Child(stage, "MainCamera", Vector3.zero, typeof(Camera), typeof(SkyRender), typeof(VolumetricHelper));
            var sky = view.GetComponent<SkyRender>();
            sky.SkyMaskRT = new RenderTexture(1, 1, 0);
            sky.divide = 4;
            view.GetComponent<VolumetricHelper>().currentCamera = view.GetComponent<Camera>();
            var sun = Child(stage, "Sun", Vector3.zero, typeof(Light));
            RenderSettings.sun = sun.GetComponent<Light>();
            stage.SetActive(true);
            EngineLoop.Frame();

            Assert.Same(effectsTexture, Shader.GetGlobalTexture("_GlobalEffectRT"));
            Assert.Equal(60f, Shader.GetGlobalFloat("_OrthographicCamSize"));
            // Camera height 100 less far clip 300 gives the expected -200.
            Assert.Equal(-200f, Shader.GetGlobalFloat("TB_OFFSET_Y"));
            Assert.Equal(300f, Shader.GetGlobalFloat("TB_FARCLIP"));
            // The car's x and z with the effects camera's height 100: (30, 100, -40).
            Assert.Equal(new Vector4(30, 100, -40, 0), Shader.GetGlobalVector("_Position"));
            Assert.False(effects.activeSelf);
            // divide 4 sizes the mask to the screen over four, with integer division.
            Assert.Equal((Screen.width / 4, Screen.height / 4), (sky.SkyMaskRT.width, sky.SkyMaskRT.height));
            // A sun at identity faces the same way as the camera, so its point falls at the
            // viewport centre (0.5, 0.5).
            Assert.Equal(new Vector4(0.5f, 0.5f, 0, 0), Shader.GetGlobalVector("_Middle"));
            Assert.Equal(new Vector4(30, 0, -40, 0), Shader.GetGlobalVector("_PositionMoving"));

            // Each frame: the sun moves right of the view and the car drives on.
            sun.transform.rotation = Quaternion.Euler(0, 10, 0);
            car.transform.position = new Vector3(30, 0, 0);
            EngineLoop.Frame();

            Assert.True(Shader.GetGlobalVector("_Middle").x > 0.5f);
            Assert.Equal(new Vector4(30, 0, 0, 0), Shader.GetGlobalVector("_PositionMoving"));
        }
    }
}

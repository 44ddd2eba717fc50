using System.Collections.Generic;

using UnityEngine;

namespace Example
{
    /// <summary>
    /// Registers a builder for every scene the game loads: the splash (boot) scene, the main scene,
    /// the SteamVR platform scene (SteamVRPlatform, or SteamARPlatform with its room), the shared VR
    /// scene, the start world and the four level worlds.
    /// </summary>
    public static partial class Scenes
    {
        public const int FadeEnvironmentLayer = 8;

        public static void RegisterAll(bool ar)
        {
            LayerMask.DefineLayer(FadeEnvironmentLayer, "FadeEnvironment");
            Input.DefineButton("CaptureCamera");

            Engine.RegisterScene("SplashScreen", BuildSplash);
            Engine.RegisterScene(MainScene, BuildMain);
            Engine.RegisterScene("SteamVR", () => BuildSteamVR(ar));
            Engine.RegisterScene("AdditiveVR", BuildAdditiveVR);
            Engine.RegisterScene("AdditiveVRStart", () => BuildWorldScene("Start", WorldType.Start));
            Engine.RegisterScene(WorldSceneNames[0], () => BuildWorldScene("Beach", WorldType.Beach));
            Engine.RegisterScene(WorldSceneNames[1], () => BuildWorldScene("Cliff", WorldType.Cliff));
            Engine.RegisterScene(WorldSceneNames[2], () => BuildWorldScene("Snow", WorldType.Snow));
            Engine.RegisterScene(WorldSceneNames[3], () => BuildWorldScene("Peak", WorldType.Peak));
        }

        static void BuildSplash()
        {
            GameObject root = Root("Splash");
            Go("SplashCamera", root.transform, V(0f, 1.7f, 0f)).AddComponent<Camera>();
            GameObject bar = Go("ProgressBar", root.transform, V(0f, 1.5f, 2f));
            var meter = bar.AddComponent<ProgressMeter>();
            meter.renderer = bar.AddComponent<MeshRenderer>();
            meter.mainProgress = 0f;
            var splash = root.AddComponent<SplashScreenHandler>();
            Set(splash, "mainScene", MainScene);
            Set(splash, "progressPerSecond", 1.0f);
            Set(splash, "optionalProgressMeter", meter);
            Set(splash, "optionalProgressText", Text(root.transform, "ProgressText", V(0f, 1.3f, 2f), "0%"));
            root.SetActive(true);
        }

        /// <summary>
        /// The platform scene. For AR the platform also gets the room as a world-impact surface: a
        /// 6 m by 6 m floor (top at y = 0) that the platform moves under the AR world root.
        /// </summary>
        static void BuildSteamVR(bool ar)
        {
            GameObject root = Root("[SteamVR]");
            Add<SteamVR_Render>(root);
            var right = Go("Controller (right)", root.transform).AddComponent<SteamVR_TrackedObject>();
            right.index = (SteamVR_TrackedObject.EIndex)Host.RightDeviceIndex;
            var left = Go("Controller (left)", root.transform).AddComponent<SteamVR_TrackedObject>();
            left.index = (SteamVR_TrackedObject.EIndex)Host.LeftDeviceIndex;

            GameObject holder = Go("Prefabs", root.transform);
            holder.SetActive(false);
            GameObject mask = Go("ARClippingMask", holder.transform);
            mask.AddComponent<MeshFilter>();
            mask.AddComponent<MeshRenderer>().sharedMaterial = Mat("ClippingMask", Color.black);

            PalazzoPlatform platform = ar ? root.AddComponent<SteamARPlatform>() : (PalazzoPlatform)root.AddComponent<SteamVRPlatform>();
            Set(platform, "rightController", right);
            Set(platform, "leftController", left);
            Set(platform, "fieldOfViewSettings", new FieldOfViewSettings
            {
                ARClippingMask = mask, active = false, width = 1.0f, height = 1.0f,
                fovHorizontal = 110f, fovVertical = 100f, distanceToMask = 0.2f,
            });
            if (ar)
            {
                GameObject room = Go("ARRoom", root.transform, V(0f, -0.5f, 0f));
                Box(room, V(6f, 1f, 6f));
                var roomImpact = room.AddComponent<WorldImpactComponent>();
                roomImpact.blockType = BlockType.Wood;
                roomImpact.prefabImpactFx = FindEffect("ImpactFX");
                roomImpact.soundImpact = "world/room/impact";
                Set(platform, "arRoom", roomImpact);
            }
            root.SetActive(true);
        }

        /// <summary>The shared VR scene: sky and light, and a platform marker at the origin.</summary>
        static void BuildAdditiveVR()
        {
            GameObject root = Root("AdditiveVR");
            GameObject environment = Go("SkyEnvironment", root.transform);
            Go("Sun", environment.transform, V(0f, 50f, 0f), V(50f, -30f, 0f));
            var platform = root.AddComponent<PalazzoPlatformVR>();
            platform.enviromentTransform = environment.transform;
            platform.startPosition = Go("StartPosition", root.transform, V(0f, 0f, -6f)).transform;
            platform.impactComponents = new ImpactComponent[0];
            root.SetActive(true);
        }

        /// <summary>
        /// A world scene. Its environment is authored in level coordinates: ground top at y = 0 out
        /// to 30 m, water beyond, a rock the head can bump into (FadeEnvironment), and the start
        /// position 6 m in front of the level facing it. When the level root already exists the
        /// environment is posed under it, so the game's re-parenting keeps it aligned.
        /// </summary>
        static void BuildWorldScene(string name, WorldType world)
        {
            GameObject root = Root("AdditiveVR" + name);
            GameObject environment = Go(name + "Environment", root.transform);

            var impacts = new List<ImpactComponent>();
            GameObject ground = Go("Ground", environment.transform, V(0f, -0.5f, 0f));
            float groundSize = world == WorldType.Start ? 40f : 60f;
            Box(ground, V(groundSize, 1f, groundSize));
            if (world != WorldType.Start)
            {
                var groundImpact = ground.AddComponent<WorldImpactComponent>();
                groundImpact.blockType = world == WorldType.Snow ? BlockType.Ice : BlockType.Rock;
                groundImpact.prefabImpactFx = FindEffect("SandFX");
                groundImpact.soundImpact = "world/" + name.ToLowerInvariant() + "/impact";
                impacts.Add(groundImpact);

                GameObject water = Go("Water", environment.transform, V(0f, -1.0f, 0f));
                Box(water, V(200f, 1f, 200f), true);
                var waterImpact = water.AddComponent<WorldImpactComponent>();
                waterImpact.blockType = BlockType.Water;
                waterImpact.prefabImpactFx = FindEffect("SplashFX");
                waterImpact.soundImpact = "world/water/splash";
                impacts.Add(waterImpact);
            }

            GameObject rock = Go("BigRock", environment.transform, V(6f, 1.5f, -4f));
            Box(rock, V(2f, 3f, 2f));
            rock.layer = FadeEnvironmentLayer;
            Go("StartPosition", environment.transform, V(0f, 0f, -6f));

            var platform = root.AddComponent<PalazzoPlatformVR>();
            platform.enviromentTransform = environment.transform;
            platform.startPosition = environment.transform.Find("StartPosition");
            platform.impactComponents = impacts.ToArray();

            if (LevelRoot != null)
            {
                environment.transform.SetPositionAndRotation(LevelRoot.position, LevelRoot.rotation);
            }
            root.SetActive(true);
        }

        /// <summary>The main scene's pooled effect prefab of that name (world impacts spawn it).</summary>
        static ParticleEffectComponent FindEffect(string name)
        {
            ParticleEffectComponent fx;
            return CurrentPrefabs != null && CurrentPrefabs.effects.TryGetValue(name, out fx) ? fx : null;
        }
    }
}

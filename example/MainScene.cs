/*
 * Builds the main scene in code: a root holding an inactive prefab holder, an AR rig of world,
 * level and camera roots, then hands, bird platform, menus, intro, outro and literal tuning
 * settings. The parts come from BuildPrefabs, BuildMenus and BuildWorlds, and all of them are
 * handed to a PalazzoEntryPoint through string-named Set calls. The entry point's GameObject stays
 * inactive until every field is set, and is switched on last. The rig transforms are also kept in
 * static fields, so each build replaces what the previous one left there.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.Rendering;

namespace Example
{
    /// <summary>
    /// The main scene: PalazzoEntryPoint and everything its serialized fields point at. Sizes are
    /// metres and every visual scale is 1, so a level stands life-size in front of the player.
    /// </summary>
    public static partial class Scenes
    {
        public const string MainScene = "Main";
        /// <summary>
        /// Handed to the entry point as isTwoHanded; the one-handed and two-handed slingshot
        /// settings are both supplied whatever its value.
        /// </summary>
        public const bool TwoHanded = true;

        /// <summary>The rig of the last main scene built (the host moves the head camera).</summary>
        public static Transform WorldRoot, LevelRoot, CameraRoot, HeadCamera;
        /// <summary>
        /// Prefab set of the most recent build, overwritten on each BuildMain call like the rig
        /// fields above.
        /// </summary>
        static Prefabs CurrentPrefabs;

        /// <summary>
        /// Order matters here: every object the entry point refers to is created and wired while
        /// its GameObject is inactive, so its Awake and OnEnable only run after the last Set call.
        /// </summary>
        static void BuildMain()
        {
            GameObject root = Root("MainRoot");
            GameObject holder = Go("Prefabs", root.transform);
            // Switched off before BuildPrefabs fills it, so every prefab copy under it is inactive
            // in the hierarchy and its scripts stay asleep; they serve only as templates, as does
            // the trajectory marker parented here further down.
            holder.SetActive(false);
            Prefabs p = BuildPrefabs(holder.transform);
            CurrentPrefabs = p;

            // The AR rig: the camera root and the menus stand in the world root, which placing the
            // level turns; the level root beside it (unturned, as the birds' world-space turning
            // needs) holds the level and the world scene's environment.
            GameObject worldRoot = Go("ARWorldRoot", root.transform);
            GameObject levelRoot = Go("ARLevelRoot", root.transform);
            GameObject cameraRoot = Go("ARCameraRoot", worldRoot.transform);
            // The head sits 1.7 m above the camera root, the same height as the ambient audio
            // anchor below.
            GameObject head = Go("arCamera", cameraRoot.transform, V(0f, 1.7f, 0f));
            var camera = Add<Camera>(head);
            // Scene scripts: a high-resolution capture of the head camera (input CaptureCamera) and
            // the slow-motion key, set to run on this device.
            Add<EvbeDex.CaptureCamera>(head).cameraToCapture = camera;
            Add<EvbeDex.SpeedControl>(root).enableOnDevice = true;
            var fade = Add<CameraFadeComponent>(head);
            Set(fade, "fadeMaterial", Mat("CameraFade", Color.black));
            GameObject probe = Go("HeadProbe", head.transform);
            // A 0.1 m sphere with a kinematic, gravity-free body follows the head instead of being
            // moved by physics, while its collider can still take part in contacts for
            // FadeOnImpactComponent.
            Sphere(probe, 0.1f, true);
            var probeBody = Add<Rigidbody>(probe);
            probeBody.isKinematic = true;
            probeBody.useGravity = false;
            var fadeOnImpact = Add<FadeOnImpactComponent>(probe);
            // Published for the host, which moves HeadCamera; the next build overwrites all four.
            WorldRoot = worldRoot.transform;
            LevelRoot = levelRoot.transform;
            CameraRoot = cameraRoot.transform;
            HeadCamera = head.transform;

            // All three scale factors are 1, so physical and visual level sizes match and nothing
            // is scaled between them.
            var arTransforms = new ARTransforms
            {
                ARWorldRoot = worldRoot.transform,
                ARLevelRoot = levelRoot.transform,
                ARCameraRoot = cameraRoot.transform,
                arCamera = head.transform,
                arCameraComponent = camera,
                physicalLevelScaleUp = 1.0f,
                visualLevelScaleDown = 1.0f,
                vrVisualScaleUpMultiplier = 1.0f,
            };

            // Hands: the slingshot and the tension hand follow the controllers in camera-root space.
            GameObject slingshotGo = Go("Slingshot", cameraRoot.transform, V(-0.25f, 1.2f, 0.3f));
            // The slingshot sits at x -0.25 and the tension hand at x +0.25, mirrored at 1.2 m
            // height and 0.3 m along z.
            var slingshot = Add<PalazzoComponentSlingshot>(slingshotGo);
            slingshot.anim = Add<Animator>(slingshotGo);
            // The projectile spawns 0.15 m up and 0.02 m along z from the slingshot's origin.
            slingshot.projectileLocation = Go("ProjectileLocation", slingshotGo.transform, V(0f, 0.15f, 0.02f)).transform;
            slingshot.pulseFX = Particles(slingshotGo.transform, "PulseFX");
            Visual(Go("Fork", slingshotGo.transform), V(0.12f, 0.2f, 0.03f), Mat("Slingshot", new Color(0.5f, 0.3f, 0.1f)));
            GameObject tensionHandGo = Go("TensionHand", cameraRoot.transform, V(0.25f, 1.2f, 0.3f));
            var tensionHand = Add<TensionHand>(tensionHandGo);

            GameObject ambient = Go("AmbientAudio", cameraRoot.transform, V(0f, 1.7f, 0f));
            var ambientAudio = Add<AmbientAudioComponent>(ambient);
            // The ambient left and right anchors stand 2 m either side of the listener point.
            ambientAudio.right = Go("AmbientRight", ambient.transform, V(2f, 0f, 0f)).transform;
            ambientAudio.left = Go("AmbientLeft", ambient.transform, V(-2f, 0f, 0f)).transform;

            // The platform the birds wait on; the teleport handler places it beside the point.
            GameObject platformGo = Go("BirdPlatform", levelRoot.transform);
            var birdPlatform = Add<PalazzoComponentBirdPlatform>(platformGo);
            birdPlatform.highLight = Go("Highlight", platformGo.transform);
            // Five slots, 0.35 m apart along x and 0.16 m up: x = 0, 0.35, 0.70, 1.05 and 1.40,
            // named BirdPosition1 to BirdPosition5.
            birdPlatform.birdPositions = new Transform[5];
            for (int i = 0; i < 5; ++i)
            {
                birdPlatform.birdPositions[i] = Go("BirdPosition" + (i + 1), platformGo.transform, V(0.35f * i, 0.16f, 0f)).transform;
            }

            GameObject windsock = Go("Windsock", levelRoot.transform, V(-3f, 2f, 0f));
            // Parented to the world root, not the level root, so it turns with the rest of the
            // world-root content.
            GameObject placeLevelIndicator = Go("PlaceLevelIndicator", worldRoot.transform);
            // Turned 180° about y, the same turn every menu screen gets.
            GameObject tutorialPlacement = Go("TutorialPlacement", cameraRoot.transform, V(0.4f, 1.5f, 1.2f), V(0f, 180f, 0f));
            GameObject lookTarget = Go("LookTarget", levelRoot.transform, V(0f, 1.5f, -4f));

            Menus menus = BuildMenus(worldRoot.transform, p);

            // Intro and outro: a pig balloon on a timeline, and the final balloon crash.
            GameObject introGo = Go("Intro", levelRoot.transform, V(0f, 6f, 10f));
            var intro = Add<IntroComponent>(introGo);
            intro.timeLine = Add<PlayableDirector>(introGo);
            intro.balloon = Go("IntroBalloon", introGo.transform);
            GameObject outroGo = Go("Outro", levelRoot.transform, V(0f, 8f, 12f));
            var outro = Add<OutroComponent>(outroGo);
            outro.balloonAnimator = Add<Animator>(Go("OutroBalloon", outroGo.transform));
            // The 6.0 s given with PlayOutro and CrashComplete equals the end of the last outro
            // clip below: 4.0 s start plus 2.0 s duration.
            outro.balloonAnimator.WhenTriggered("PlayOutro", "CrashComplete", 6.0f);
            outro.despawnEffect = p.effects["OutroPoofFX"];
            // The clips overlap by half a second each: king pig 0.5–2.5 s, birds 2.0–4.5 s, crash
            // 4.0–6.0 s.
            var outroSettings = new OutroSettings
            {
                clips = new[]
                {
                    new OutroClip { obj = Go("OutroKingPig", outroGo.transform), sound = "outro/kingpig", startAfterXSec = 0.5f, duration = 2.0f },
                    new OutroClip { obj = Go("OutroBirds", outroGo.transform), sound = "outro/birds", startAfterXSec = 2.0f, duration = 2.5f },
                    new OutroClip { obj = Go("OutroCrash", outroGo.transform), sound = "outro/crash", startAfterXSec = 4.0f, duration = 2.0f },
                },
            };

            // Both exposed volumes start at 0.0; the Music and Sound groups go to the entry point
            // as its music and sound audio groups.
            var mixer = new AudioMixer();
            mixer.name = "MasterMixer";
            mixer.Expose("MusicVolume", 0.0f);
            mixer.Expose("SoundVolume", 0.0f);
            var musicGroup = new AudioMixerGroup(mixer) { name = "Music" };
            var soundGroup = new AudioMixerGroup(mixer) { name = "Sound" };

            Add<Fabric.EventManager>(Go("Fabric", root.transform));

            // Shader.Find returns null when no shader of that name is loaded, and every variant
            // below would then carry null.
            var shader = Shader.Find("Palazzo/Standard");
            var variants = new List<PalazzoShaderVariant>();
            // Six variants: the empty entry becomes an empty keyword array (the plain variant),
            // and each other name a one-keyword variant; no keyword combinations are listed.
            foreach (string keyword in new[] { "", "FOG", "SHADOWS", "WIREFRAME", "OCCLUSION", "FADE" })
            {
                variants.Add(new PalazzoShaderVariant { shader = shader, passType = PassType.Normal, keywords = keyword.Length == 0 ? new string[0] : new[] { keyword } });
            }

            // Densities relative to wood at 600: rock and rock sphere at 2400 are four times it,
            // ice 900 is 1.5 times, the balloon's 20 is one thirtieth.
            var physicsSettings = new PhysicsSettings
            {
                gravity = V(0f, -9.81f, 0f),
                maxAngularVelocity = 7.0f,
                impactMagnitudeThreshold = 2.0f,
                densityMultiplier = 1.0f,
                iceDensity = 900f, woodDensity = 600f, rockDensity = 2400f, pigDensity = 500f, tntDensity = 700f,
                fanDensity = 800f, balloonDensity = 20f, redDensity = 500f, yellowDensity = 450f, blueDensity = 400f,
                blackDensity = 700f, bossPigDensity = 600f, rockSphereDensity = 2400f,
                iceHealth = 30f, woodHealth = 50f, rockHealth = 150f, pigHealth = 40f, tntHealth = 20f,
                fanHealth = 80f, balloonHealth = 5f, bossPigHealth = 160f, rockSphereHealth = 150f,
                birdVelocityMultiplier = 1.0f,
                birdAirDragMul = 0.001f,
                yellowDashVelocityMul = 30.0f,
                yellowDashDensityMul = 2.0f,
                fanAirDragMul = 0.05f,
                balloonBuoyancyStartHeight = 3.0f,
                balloonAirDensityMul = 100.0f,
                balloonAirDragMul = 0.5f,
            };
            var damageSettings = new DamageSettings { scoreMultiplier = 10 };
            SetAllEndingWith(damageSettings, "VelocityRetain", 0.3f);

            var tutorialSettings = new TutorialSettings { grabHintId = "Tutorial-Grab", pullHintId = "Tutorial-Pull", teleportHintId = "Tutorial-Teleport" };
            // Only one level GUID is registered for the tutorial.
            tutorialSettings.levelGuids.Add("b7c1a3e0-beach-0001");

            var markerPrefab = Go("TrajectoryMarker", holder.transform);
            // The marker template is 0.04 m across and lives under the inactive holder.
            Visual(markerPrefab, 0.04f * Vector3.one, Mat("TrajectoryMarker", Color.white));

            // One button material, border material and boss sprite for each of the four worlds, in
            // the same Beach, Cliff, Snow, Peak set the world-select screen uses.
            var levelSelectSettings = new LevelSelectSettings
            {
                beachButton = Mat("BeachButton", new Color(1f, 0.9f, 0.6f)), beachBorder = Mat("BeachBorder", new Color(0.9f, 0.7f, 0.3f)), beachBossSprite = Sprite("BeachBoss"),
                cliffButton = Mat("CliffButton", new Color(0.7f, 0.6f, 0.5f)), cliffBorder = Mat("CliffBorder", new Color(0.5f, 0.4f, 0.3f)), cliffBossSprite = Sprite("CliffBoss"),
                snowButton = Mat("SnowButton", new Color(0.9f, 0.95f, 1f)), snowBorder = Mat("SnowBorder", new Color(0.6f, 0.8f, 1f)), snowBossSprite = Sprite("SnowBoss"),
                peakButton = Mat("PeakButton", new Color(0.8f, 0.7f, 0.9f)), peakBorder = Mat("PeakBorder", new Color(0.5f, 0.3f, 0.6f)), peakBossSprite = Sprite("PeakBoss"),
            };

            GameObject entryGo = Go("PalazzoEntryPoint", root.transform);
            entryGo.SetActive(false);
            var ep = Add<PalazzoEntryPoint>(entryGo);
            // Bird wind is off, but a wind velocity of 1 along x and the windsock are still
            // supplied.
            Set(ep, "experimentalSettings", new ExperimentalSettings { useBirdWindAndDrag = false, windVelocity = V(1f, 0f, 0f), windsock = windsock.transform });
            Set(ep, "prefabPoolContainer", Go("PrefabPool", root.transform).transform);
            // Each string names a serialized field of the entry point and must match it exactly as
            // spelled there, e.g. noEntitelmentScreen.
            Set(ep, "blockScoreEffectComponentPrefab", p.blockScore);
            Set(ep, "birdScoreEffectComponentPrefab", p.birdScore);
            Set(ep, "pigScoreEffectComponentPrefab", p.pigScore);
            Set(ep, "levelPrefabsAR", new PalazzoComponentLevel[0]);
            Set(ep, "worldPrefabs", BuildWorlds(Go("Worlds", root.transform).transform, p));
            // The array follows the dictionary's enumeration order, not any order given in code.
            Set(ep, "particleEffectPrefabs", new List<ParticleEffectComponent>(p.effects.Values).ToArray());
            Set(ep, "levelBlockPrefabs", p.blocks);
            // The block prefabs and their maximum counts come from the same prefab set and are
            // passed side by side.
            Set(ep, "levelBlockPrefabMaxCount", p.maxCounts);
            Set(ep, "isTwoHanded", TwoHanded);
            Set(ep, "arShaderVariantCollection", variants.ToArray());
            Set(ep, "placeLevelIndicator", placeLevelIndicator);
            Set(ep, "slingshot", slingshot);
            Set(ep, "tensionHand", tensionHand);
            Set(ep, "startScreen", menus.start);
            Set(ep, "worldSelect", menus.worldSelect);
            Set(ep, "levelSelect", menus.levelSelect);
            Set(ep, "pauseScreen", menus.pause);
            Set(ep, "scoreboard", menus.scoreboard);
            Set(ep, "loseScreen", menus.lose);
            Set(ep, "instructionScreen", menus.instruction);
            Set(ep, "settingsMenu", menus.settings);
            Set(ep, "privacyMenu", menus.privacy);
            Set(ep, "noEntitelmentScreen", menus.noEntitlement);
            Set(ep, "cameraFadeComponent", fade);
            Set(ep, "birdPlatform", birdPlatform);
            Set(ep, "tutorialComponent", menus.tutorial);
            Set(ep, "tutorialPlacement", tutorialPlacement.transform);
            Set(ep, "storyScreen", menus.story);
            Set(ep, "intro", intro);
            Set(ep, "outro", outro);
            Set(ep, "musicAudioGroup", musicGroup);
            Set(ep, "soundAudioGroup", soundGroup);
            Set(ep, "ambientAudioComponent", ambientAudio);
            Set(ep, "arTransforms", arTransforms);
            Set(ep, "physicsSettings", physicsSettings);
            Set(ep, "damageSettings", damageSettings);
            Set(ep, "slingshotSettingsOneHanded", new SlingshotSettings { grabRange = 0.2f, maxPullDistance = 0.5f, minLaunchTension = 0.2f, launchVelocity = 20.0f });
            // Two-handed play allows a 0.6 m pull against 0.5 m one-handed; range, minimum tension
            // and launch velocity are the same.
            Set(ep, "slingshotSettingsTwoHanded", new SlingshotSettings { grabRange = 0.2f, maxPullDistance = 0.6f, minLaunchTension = 0.2f, launchVelocity = 20.0f });
            // 200 steps of 0.02 s cover 4 s of flight; one marker per 4 steps would give 50, above
            // the 32 in maxMarkers.
            Set(ep, "trajectoryMarkerSettings", new TrajectoryMarkerSettings { markerPrefab = markerPrefab, maxMarkers = 32, timeStep = 0.02f, maxSteps = 200, stepsPerMarker = 4 });
            Set(ep, "tensionHandSettings", new TensionHandSettings { maxScale = 1.3f, timeToScaleUp = 0.25f });
            Set(ep, "scoreboardSettings", new ScoreboardSettings { startDelay = 0.5f, countDuration = 1.0f, pauseBetweenItems = 0.3f });
            // Three look targets: the head, the projectile spawn point, and a point 4 m along -z
            // at 1.5 m height.
            Set(ep, "characterLookAtTargets", new[] { head.transform, slingshot.projectileLocation, lookTarget.transform });
            Set(ep, "characterPortraitsLookup", new[] { Sprite("PortraitRed"), Sprite("PortraitKingPig") });
            Set(ep, "levelSelectSettings", levelSelectSettings);
            // The start and world menus both start 3.5 m along -z at 1.6 m height; screens are
            // otherwise kept 2 m from the face and 0.2 m lower.
            Set(ep, "menuSettings", new MenuSettings { distanceFromFace = 2.0f, heightOffset = -0.2f, startMenuPosition = V(0f, 1.6f, -3.5f), worldMenuStartPosition = V(0f, 1.6f, -3.5f) });
            Set(ep, "tutorialSettings", tutorialSettings);
            Set(ep, "outroSettings", outroSettings);
            Set(ep, "fadeOnImpactComponent", fadeOnImpact);

            // The root goes on first, then the entry point, which is the last object to wake.
            root.SetActive(true);
            entryGo.SetActive(true);
        }
    }
}

/*
 * Runs the whole VR game session from one MonoBehaviour. Awake hides and rescales scene objects.
 * The Start coroutine loads additive scenes, warms shaders, builds prefab pools, event queues and
 * the gameplay and menu handlers while it reports splash progress, then hands control to a
 * GameState machine. Update ticks the shared subsystems and runs the current state, using
 * gameStatePrev to run one-time entry code on the first frame a state is seen. FixedUpdate drains
 * the impact queues that physics components fill and clears them after each step. Callbacks given
 * to the handlers, plus coroutines for scene changes and despawning, move the machine between
 * states, and the win step saves unlocked worlds and star counts in gameDataPersistent.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

using Random = UnityEngine.Random;

public sealed class PalazzoEntryPoint : MonoBehaviour
{
    /// <summary>
    /// Each value selects one case of the switch in Update. Initialize is the zero value, so
    /// gameState and gameStatePrev both start there, and the first real state always differs from
    /// gameStatePrev and runs its entry code.
    /// </summary>
    private enum GameState
    {
        Initialize,
        PlaceLevel,
        Start,
        SelectWorld,
        SelectLevel,
        Settings,
        SpawnLevel,
        Play,
        Pause,
        Win,
        Scoreboard,
        Lose,
        DespawnLevel,
        /// <summary>
        /// Held while the ChangeScene coroutine unloads and loads world scenes; Update does nothing
        /// in this state, so the coroutine alone decides the next state.
        /// </summary>
        ChangeScene,
        Outro,
        ShowStory,
        Privacy,
        /// <summary>
        /// Shows a screen, then quits the application once showNoEntitlementTimer runs out.
        /// </summary>
        NoEntitlement,
    }

    [Header("Experimental")]
    [SerializeField] private ExperimentalSettings experimentalSettings = null;

    [Header("Prefabs")]
    [SerializeField] private Transform prefabPoolContainer = null;
    [SerializeField] private ScoreEffectComponent blockScoreEffectComponentPrefab = null;
    [SerializeField] private ScoreEffectComponent birdScoreEffectComponentPrefab = null;
    [SerializeField] private ScoreEffectComponent pigScoreEffectComponentPrefab = null;
    [SerializeField] private PalazzoComponentLevel[] levelPrefabsAR = null;
    /// <summary>
    /// Order matters: Start flattens the levels of these worlds into levelPrefabs in this order,
    /// and ChangeScene reads entries 0, 1 and 2 to find where the Beach, Cliff and Snow levels end,
    /// so at least three entries are needed.
    /// </summary>
    [SerializeField] private PalazzoWorld[] worldPrefabs;
    [SerializeField] private ParticleEffectComponent[] particleEffectPrefabs = null;
    [SerializeField] private PalazzoComponentLevelBlock[] levelBlockPrefabs = null;
    /// <summary>
    /// Parallel to levelBlockPrefabs: entry i is the pool size for prefab i, so this array must be
    /// at least as long as levelBlockPrefabs.
    /// </summary>
    [SerializeField] private int[] levelBlockPrefabMaxCount = null;

    [Header("Data Fields")]
    [SerializeField] private bool isTwoHanded = false;
    [SerializeField] private PalazzoShaderVariant[] arShaderVariantCollection = null;
    [SerializeField] private GameObject placeLevelIndicator = null;
    /// <summary>
    /// Longest time Play keeps running after the last pig is gone before it moves to Win. The
    /// countdown ends early once every active block has come to rest.
    /// </summary>
    [SerializeField] private float noPigsEndGameSeconds = 2.0f;
    /// <summary>
    /// Longest time Play keeps running after every bird is dead before it moves to Lose. Like the
    /// pig timer, it is reset when SpawnLevel hands over to Play.
    /// </summary>
    [SerializeField] private float noBirdsEndGameSeconds = 7.0f;
    /// <summary>
    /// Minimum wait before a loss can trigger. With the defaults of 7 and 2, Lose is held back
    /// until noBirdsTimer drops below 5, so it takes at least 2 seconds of all birds dead.
    /// </summary>
    [SerializeField] private float noBirdsEndGameAlwaysWaitSeconds = 2.0f;
    /// <summary>
    /// A speed in unscaled units: Play multiplies it by physicalLevelScaleUp and squares it before
    /// comparing with each rigidbody's squared velocity. The angular threshold is squared but not
    /// scaled.
    /// </summary>
    [SerializeField] private float gameEndSpeedThreshold = 1.5f;
    [SerializeField] private float gameEndAngularSpeedThreshold = 0.3f;
    [SerializeField] private PalazzoComponentSlingshot slingshot = null;
    [SerializeField] private TensionHand tensionHand;
    [SerializeField] private StartScreen startScreen = null;
    [SerializeField] private WorldSelect worldSelect = null;
    [SerializeField] private LevelSelect levelSelect = null;
    [SerializeField] private PauseScreen pauseScreen = null;
    [SerializeField] private Scoreboard scoreboard = null;
    [SerializeField] private LoseScreen loseScreen = null;    
    [SerializeField] private InstructionScreen instructionScreen = null;
    [SerializeField] private SettingsMenu settingsMenu = null;
    [SerializeField] private PrivacyMenu privacyMenu = null;
    [SerializeField] private GameObject noEntitelmentScreen = null;
    [SerializeField] private CameraFadeComponent cameraFadeComponent = null;
    [SerializeField] private PalazzoComponentBirdPlatform birdPlatform = null;
    [SerializeField] private TutorialComponent tutorialComponent = null;
    [SerializeField] private Transform tutorialPlacement = null;
    [SerializeField] private StoryScreen storyScreen = null;
    [SerializeField] private IntroComponent intro = null;
    [SerializeField] private OutroComponent outro = null;
    [SerializeField] private AudioMixerGroup musicAudioGroup = null;
    [SerializeField] private AudioMixerGroup soundAudioGroup = null;
    [SerializeField] private AmbientAudioComponent ambientAudioComponent = null;

    [Header("Foldouts")]
    [SerializeField] private ARTransforms            arTransforms                  = null;
    [SerializeField] private PhysicsSettings         physicsSettings               = null;
    [SerializeField] private DamageSettings          damageSettings                = null;
    [SerializeField] private SlingshotSettings       slingshotSettingsOneHanded    = null;
    [SerializeField] private SlingshotSettings       slingshotSettingsTwoHanded    = null;
    [SerializeField] private TrajectoryMarkerSettings trajectoryMarkerSettings     = null;
    [SerializeField] private TensionHandSettings     tensionHandSettings           = null;
    [SerializeField] private ScoreboardSettings      scoreboardSettings            = null;
    [SerializeField] private Transform[]             characterLookAtTargets        = null;
    [SerializeField] private Sprite[]                characterPortraitsLookup      = null;
    [SerializeField] private LevelSelectSettings     levelSelectSettings           = null;
    [SerializeField] private MenuSettings            menuSettings                  = null;
    [SerializeField] private TutorialSettings        tutorialSettings              = null;
    [SerializeField] private OutroSettings           outroSettings                 = null;
    [SerializeField] private FadeOnImpactComponent   fadeOnImpactComponent         = null;

    //data
    private readonly LevelContext levelContext = new LevelContext();
    private readonly ScoreboardContext scoreboardContext = new ScoreboardContext();
    private readonly WorldContext worldContext = new WorldContext();
    /// <summary>
    /// Guid of each non-null level prefab in levelPrefabs order, filled in Start before any handler
    /// is built. The same list instance is passed by reference to the world, level, pause and lose
    /// handlers.
    /// </summary>
    private readonly List<string> levelSelectGuids = new List<string>(32);

    private PalazzoGameDataPersistent gameDataPersistent = null;
    private float defaultMusicVolume = 0.0f;
    private float defaultSoundVolume = 0.0f;
    /// <summary>
    /// Target state. ChangeState only writes this field, so the work of a new state happens the
    /// next time Update reaches its case.
    /// </summary>
    private GameState gameState     = 0;
    /// <summary>
    /// The state whose entry code last ran. Each case compares it with gameState to detect the
    /// first frame and copies gameState into it, which makes the entry block run once per visit.
    /// </summary>
    private GameState gameStatePrev = 0;
    /// <summary>
    /// All levels of all worlds in a single array. Its index is the global levelIndex used by
    /// levelContext, the Win step, story lookups and ChangeScene.
    /// </summary>
    private PalazzoComponentLevel[] levelPrefabs = null;
    /// <summary>
    /// Counts down only while Play sees no pigs; once it is at or below zero, Play stops waiting
    /// for blocks to settle.
    /// </summary>
    private float noPigsTimer = 0.0f;
    private float noBirdsTimer = 0.0f;
    /// <summary>
    /// Makes OnGameStart fire only on the first visit to PlaceLevel, not on later placements.
    /// </summary>
    private bool gameHasStarted = false;

    //internal
    private ComponentPrefabPool<ScoreEffectComponent>[] scoreEffectPrefabPoolLookup = null;
    private ComponentPrefabPool<ParticleEffectComponent>[] particleEffectPrefabPoolLookup = null;
    private ComponentPrefabPool<PalazzoComponentLevelBlock>[] levelBlockPrefabPoolLookup = null;
    //
    private DamageQueue damageQueue;
    private BirdImpactQueue birdImpactQueue;
    private WorldImpactQueue worldImpactQueue;
    private HealthBarData healthBarData;
    //
    private InputHandler inputHandler = null;
    private PalazzoTriggers palazzoTriggers = null;
    private LevelBlockFactory levelBlockFactory = null;
    private LevelFactory levelFactory = null;
    private WorldTracker worldTracker;
    //
    private StartScreenHandler startScreenHandler = null;
    private WorldSelectHandler worldSelectHandler = null;
    private LevelSelectHandler levelSelectHandler = null;
    private ScoreboardHandler scoreboardHandler = null;
    private PauseScreenHandler pauseScreenHandler = null;
    private LoseScreenHandler loseScreenHandler = null;
    private TrajectoryHandler trajectoryHandler = null;
    private SlingshotLoader slingshotLoader = null;
    private SlingshotAimHandler slingshotAimHandler = null;
    private TeleportAimHandler teleportAimHandler = null;
    private SlingshotSettings slingshotSettings = null;
    private BirdsRemainingHandler birdsRemainingHandler = null;
    private DamageHandler damageHandler = null;
    private BirdSpecialAbilityHandler birdSpecialAbilityHandler = null;
    private EnvironmentPhysicsHandler environmentPhysicsHandler = null;
    private PigEmotionalStateHandler pigEmotionalStateHandler = null;
    private CharacterLookAtHandler characterLookAtHandler = null;
    private TutorialHandler tutorialHandler = null;
    private InstructionScreenHandler instructionScreenHandler = null;
    private TeleportationHandler teleportationHandler = null;
    private HealthBarHandler healthBarHandler = null;
    private StoryScreenHandler storyScreenHandler = null;
    private FadeHandler fadeHandler = null;
    private SettingsMenuHandler settingsMenuHandler = null;
    private PlayerConstraintsHandler playerConstraintsHandler = null;
    private PrivacyMenuHandler privacyMenuHandler = null;
    private OutroHandler outroHandler = null;

    //
    private float showNoEntitlementTimer = 3.0f;

    /// <summary>
    /// Static, so it outlives this component. A second load of this scene in the same process skips
    /// the shader warm-up.
    /// </summary>
    private static bool isShaderWarmedUp = false;

    private void Awake()
    {
        //set all off so they dont flicker
        arTransforms.arCameraComponent.enabled = false;
        experimentalSettings.windsock.gameObject.SetActive(false);
        worldSelect.gameObject.SetActive(false);
        levelSelect.gameObject.SetActive(false);
        instructionScreen.gameObject.SetActive(false);
        pauseScreen.gameObject.SetActive(false);
        scoreboard.gameObject.SetActive(false);
        loseScreen.gameObject.SetActive(false);
        placeLevelIndicator.SetActive(false);
        slingshot.gameObject.SetActive(false);
        tensionHand.gameObject.SetActive(false);
        storyScreen.gameObject.SetActive(false);
        birdPlatform.gameObject.SetActive(false);
        tutorialComponent.gameObject.SetActive(false);
        startScreen.gameObject.SetActive(false);
        intro.gameObject.SetActive(false);
        outro.gameObject.SetActive(false);
        settingsMenu.gameObject.SetActive(false);
        privacyMenu.gameObject.SetActive(false);
        noEntitelmentScreen.SetActive(false);

        //our scaling values assume no scaling on this object
        arTransforms.visualLevelScaleDown /= arTransforms.vrVisualScaleUpMultiplier;
        slingshot.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
        worldSelect.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
        levelSelect.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
        pauseScreen.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
        scoreboard.transform.localScale  *= arTransforms.vrVisualScaleUpMultiplier;
        loseScreen.transform.localScale  *= arTransforms.vrVisualScaleUpMultiplier;
        instructionScreen.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
        startScreen.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
        tutorialComponent.transform.localScale *= arTransforms.vrVisualScaleUpMultiplier;
    }

    /// <summary>
    /// A coroutine that spreads setup over frames so the splash screen can show progress. gameState
    /// stays Initialize the whole time, which keeps Update and FixedUpdate from touching handlers
    /// and queues that are still null until the final ChangeState.
    /// </summary>
    private IEnumerator Start()
    {
        // Both additive loads start at once and are awaited much later, so they load while shaders
        // warm up and pools are built.
        AsyncOperation loadPlatformSceneAsync    = SceneManager.LoadSceneAsync("SteamVR"     , LoadSceneMode.Additive);
        AsyncOperation loadAdditiveSceneAsync    = SceneManager.LoadSceneAsync("AdditiveVR"  , LoadSceneMode.Additive);

        if (!isShaderWarmedUp)
        {
            //warmup all ShaderVariantCollections
            ShaderVariantCollection svc = new ShaderVariantCollection();
            for (int i = 0, n = arShaderVariantCollection.Length; i < n; ++i)
            {
                PalazzoShaderVariant variant = arShaderVariantCollection[i];

                svc.Clear();
                svc.Add(variant.AsUnityVariant());
                svc.WarmUp();

                // Maps warm-up to the first 60% of splash progress. For example, with 30 variants
                // the 15th one reports 15/30 * 0.6 = 0.3. With no variants the loop does not run
                // and progress next jumps to 0.633.
                SplashScreenHandler.warmupShaderProgress = ((float)(i + 1) / n) * 0.6f;
                yield return null;
            }
            isShaderWarmedUp = true;
        }

        // Short-circuit order means TryLoad runs only when saved data exists. A missing save or a
        // failed load both fall back to fresh default data.
        if (!PalazzoLoadSave.HasData() || !PalazzoLoadSave.TryLoad(out gameDataPersistent))
        {
            gameDataPersistent = new PalazzoGameDataPersistent();
        }

        //normalize physics gravity for arbitrary physical world size
        Physics.gravity = arTransforms.physicalLevelScaleUp * physicsSettings.gravity;

        //scale visual and physical by a smaller amount so things appear in the right place
        arTransforms.ARWorldRoot.localScale        = arTransforms.visualLevelScaleDown * Vector3.one;
        arTransforms.ARLevelRoot.localScale        = arTransforms.physicalLevelScaleUp * Vector3.one;
        // Clip planes follow the visual scale. For example, with visualLevelScaleDown 0.5 the near
        // plane is 0.025 and the far plane 50.
        arTransforms.arCameraComponent.nearClipPlane = arTransforms.visualLevelScaleDown * 0.05f;
        arTransforms.arCameraComponent.farClipPlane  = arTransforms.visualLevelScaleDown * 100.0f;
        arTransforms.arCameraComponent.clearFlags    = CameraClearFlags.Skybox;

        //organize worlds and levels
        int numberOfLevels = 0;
        // The first pass only counts levels, so levelPrefabs can be allocated at its exact size
        // before the second pass fills it.
        for (int i = 0, n = worldPrefabs.Length; i < n; ++i)
        {
            numberOfLevels += worldPrefabs[i].levels.Length;
        }

        levelPrefabs = new PalazzoComponentLevel[numberOfLevels];

        int accumulatedLevelCount = 0;
        for (int i = 0, n = worldPrefabs.Length; i < n; ++i)
        {
            PalazzoWorld world = worldPrefabs[i];
            PalazzoComponentLevel[] worldLevels = world.levels;
            for (int j = 0, m = worldLevels.Length; j < m; ++j)
            {
                PalazzoComponentLevel level = worldLevels[j];
                // Writes the owning world into each prefab's settings. Later checks rely on it:
                // the Win unlock, the world comparison in OnClickSelectLevel and the NextLevel
                // branch.
                level.levelSettings.world = world.world;
                // accumulatedLevelCount offsets each world's levels. For example, with worlds of 5
                // and 8 levels, the second world's first level lands at index 5 and its last at
                // index 12.
                levelPrefabs[accumulatedLevelCount + j] = level;
            }
            accumulatedLevelCount += worldLevels.Length;
        }
        SplashScreenHandler.warmupShaderProgress = 0.633f;
        yield return null;

        //setup for new levels to track which one have been unlocked on lock
        //NOTE HACK! start in active so it can set its gui's lock state accordingly without duplicating the code to assert which levels are unlocked or not
        levelSelect.gameObject.SetActive(true);
        // Null prefabs are logged and skipped, so they add no guid to levelSelectGuids.
        for (int i = 0, n = levelPrefabs.Length; i < n; ++i)
        {
            PalazzoComponentLevel level = levelPrefabs[i];
            if (level == null)
            {
                PalazzoDebug.Error($"[PalazzoEntryPoint::Start] level prefab is null for index '{i}'");
                continue;
            }
            levelSelectGuids.Add(level.levelSettings.guid);
        }
        levelSelect.gameObject.SetActive(false);
        SplashScreenHandler.warmupShaderProgress = 0.667f;
        yield return null;

        //create queues
        damageQueue = new DamageQueue(2048);
        birdImpactQueue = new BirdImpactQueue(16);
        worldImpactQueue = new WorldImpactQueue(128);

        //create helper object
        LevelBlockHelper levelBlockHelper = new LevelBlockHelper(arTransforms, physicsSettings);

        // Computed once from the scale and physics settings and handed only to the DamageHandler.
        float impactMagnitudeThreshold = levelBlockHelper.CalcImpactMagnitudeThreshold();

        //create HealthData
        healthBarData = new HealthBarData();
        healthBarData.Init();
        SplashScreenHandler.warmupShaderProgress = 0.7f;
        yield return null;

        //affect particle & prefab poolTokens
        blockScoreEffectComponentPrefab.prefabPoolToken = 1;
        birdScoreEffectComponentPrefab.prefabPoolToken = 2;
        pigScoreEffectComponentPrefab.prefabPoolToken = 3;

        //create ScoreEffect prefab factory
        scoreEffectPrefabPoolLookup = new ComponentPrefabPool<ScoreEffectComponent>[4]
        {
            null,
            new ComponentPrefabPool<ScoreEffectComponent>(prefabPoolContainer,  blockScoreEffectComponentPrefab, 128),
            new ComponentPrefabPool<ScoreEffectComponent>(prefabPoolContainer,    birdScoreEffectComponentPrefab,   8),
            new ComponentPrefabPool<ScoreEffectComponent>(prefabPoolContainer,     pigScoreEffectComponentPrefab,   8),
        };
        SplashScreenHandler.warmupShaderProgress = 0.733f;
        yield return null;

        //create ParticleEffect prefab factory
        int nParticleEffectPrefabs = particleEffectPrefabs.Length;
        // Sized n + 1 so prefab i gets token i + 1 and its pool sits at that same index.
        particleEffectPrefabPoolLookup = new ComponentPrefabPool<ParticleEffectComponent>[1 + nParticleEffectPrefabs];
        for (int i = 0; i < nParticleEffectPrefabs; ++i)
        {
            int poolToken = i + 1;
            ParticleEffectComponent particleEffectComponentPrefab = particleEffectPrefabs[i];
            particleEffectComponentPrefab.prefabPoolToken = poolToken;

            int max;
            // Pool size is chosen by prefab name: the two smoke effects get 512 and 256 instances,
            // and any other effect gets 64.
            switch (particleEffectComponentPrefab.name)
            {
                case "SmokePoofFX"     : max = 512; break;
                case "SmallSmokePoofFX": max = 256; break;
                default                : max =  64; break;
            }

            particleEffectPrefabPoolLookup[poolToken] = new ComponentPrefabPool<ParticleEffectComponent>(prefabPoolContainer, particleEffectComponentPrefab, max);
        }
        SplashScreenHandler.warmupShaderProgress = 0.767f;
        yield return null;

        //create LevelBlock prefab factory
        int nLevelBlockPrefabs = levelBlockPrefabs.Length;
        levelBlockPrefabPoolLookup = new ComponentPrefabPool<PalazzoComponentLevelBlock>[1 + nLevelBlockPrefabs];
        for (int i = 0; i < nLevelBlockPrefabs; ++i)
        {
            int poolToken = i + 1;
            PalazzoComponentLevelBlock levelBlockComponentPrefab = levelBlockPrefabs[i];
            levelBlockComponentPrefab.prefabPoolToken = poolToken;

            //apply physics to block
            Rigidbody rigidBodyComponent = levelBlockComponentPrefab.optionalRigidbody;
            if (rigidBodyComponent != null)
            {
                float volume = levelBlockHelper.CalcVolume(levelBlockComponentPrefab);
                rigidBodyComponent.mass = levelBlockHelper.CalcMass(levelBlockComponentPrefab, volume);
                rigidBodyComponent.interpolation = RigidbodyInterpolation.Interpolate;
                rigidBodyComponent.collisionDetectionMode = CollisionDetectionMode.Continuous;
                rigidBodyComponent.maxAngularVelocity = physicsSettings.maxAngularVelocity;
            }

            //apply health to block
            DamageComponent damageComponent = levelBlockComponentPrefab.optionalDamageComponent;
            if (damageComponent != null)
            {
                // Starts each block at full health, since health is set to the newly computed
                // maximum.
                damageComponent.maxHealth = levelBlockHelper.CalcHealth(levelBlockComponentPrefab);
                damageComponent.health = damageComponent.maxHealth;
            }

            // Reads the parallel size array with the prefab's own index i, not its token.
            int maxCount = levelBlockPrefabMaxCount[i];
            levelBlockPrefabPoolLookup[poolToken] = new ComponentPrefabPool<PalazzoComponentLevelBlock>(prefabPoolContainer, levelBlockComponentPrefab, maxCount);
        }
        SplashScreenHandler.warmupShaderProgress = 0.8f;
        yield return null;
        SplashScreenHandler.warmupShaderProgress = 0.85f;

        //wait until steam alt platform has loaded
        yield return loadPlatformSceneAsync;

        //grab platform ahead of time since it is slow to load
        PalazzoPlatform palazzoPlatform = PalazzoPlatform.Instance;

        //initialize alt platform input handling
        {
            PalazzoInputDevice inputDevice = palazzoPlatform.CreateInputDevice(arTransforms);
            isTwoHanded &= palazzoPlatform.HasTwoHandedSupport();
            if (isTwoHanded)
            {
                // The slingshotSettings field is chosen together with the input handler and must
                // be set here, because the aim and tutorial handlers built below receive it.
                this.inputHandler = new InputHandlerTwoHanded(arTransforms, inputDevice, this.slingshot, this.levelContext, tensionHandSettings, tensionHand, gameDataPersistent);
                this.slingshotSettings = slingshotSettingsTwoHanded;
            }
            else
            {
                this.inputHandler = new InputHandlerOneHanded(arTransforms, inputDevice, this.slingshot, this.levelContext, gameDataPersistent);
                this.slingshotSettings = slingshotSettingsOneHanded;
            }
        }

        // Construction order follows the dependencies: palazzoTriggers first, since nearly every
        // handler takes it; levelBlockFactory before levelFactory, damageHandler and
        // birdSpecialAbilityHandler; fadeHandler before teleportationHandler and
        // playerConstraintsHandler. The On... methods passed in are how handlers ask this class to
        // change state.
        palazzoTriggers            = new PalazzoTriggers(arTransforms, damageSettings, inputHandler, levelContext, OnPauseGame, scoreEffectPrefabPoolLookup, particleEffectPrefabPoolLookup);
        trajectoryHandler          = new TrajectoryHandler(trajectoryMarkerSettings);
        levelBlockFactory          = new LevelBlockFactory(levelBlockPrefabPoolLookup, damageQueue, birdImpactQueue, healthBarData);
        levelFactory               = new LevelFactory(this, arTransforms, palazzoTriggers, levelPrefabs, levelBlockFactory);
        fadeHandler                = new FadeHandler(cameraFadeComponent, palazzoTriggers);
        worldTracker               = palazzoPlatform.CreateWorldTracker(arTransforms, palazzoTriggers, worldImpactQueue);
        startScreenHandler         = new StartScreenHandler(startScreen, inputHandler, palazzoTriggers, trajectoryHandler, menuSettings, OnClickPlay);
        worldSelectHandler         = new WorldSelectHandler(arTransforms, worldSelect, inputHandler, palazzoTriggers, trajectoryHandler, worldPrefabs, gameDataPersistent, worldContext, menuSettings, levelSelectGuids, OnClickWorldSelect, OnClickSettings);
        levelSelectHandler         = new LevelSelectHandler(arTransforms, inputHandler, palazzoTriggers, trajectoryHandler, levelContext, levelSelect, levelSelectGuids, gameDataPersistent, worldContext, menuSettings, worldPrefabs, levelPrefabs, levelSelectSettings, OnClickPlaceLevel, OnClickSelectLevel, OnClickWorldSelect);
        pauseScreenHandler         = new PauseScreenHandler(arTransforms, inputHandler, palazzoTriggers, trajectoryHandler, levelContext, pauseScreen, gameDataPersistent, menuSettings, worldPrefabs, levelSelectGuids, OnClickPauseScreen);
        scoreboardHandler          = new ScoreboardHandler(arTransforms, inputHandler, palazzoTriggers, trajectoryHandler, scoreboardContext, scoreboard, scoreboardSettings, menuSettings, worldPrefabs, OnClickLevelGui, OnScoreBoardAnimationDone);
        loseScreenHandler          = new LoseScreenHandler(arTransforms, inputHandler, palazzoTriggers, trajectoryHandler, levelContext, loseScreen, gameDataPersistent, menuSettings, worldPrefabs, levelSelectGuids, OnClickLevelGui);
        slingshotLoader            = new SlingshotLoader(levelContext, palazzoTriggers, slingshot, inputHandler);
        slingshotAimHandler        = new SlingshotAimHandler(arTransforms, physicsSettings, slingshotSettings, slingshot, inputHandler, levelContext, palazzoTriggers, trajectoryHandler, tensionHand);
        teleportAimHandler         = new TeleportAimHandler(slingshot, inputHandler, levelContext, trajectoryHandler, tensionHand, OnTeleportHovering);
        birdsRemainingHandler      = new BirdsRemainingHandler(arTransforms, levelContext, inputHandler, birdPlatform);
        damageHandler              = new DamageHandler(arTransforms, inputHandler, levelContext, palazzoTriggers, levelBlockFactory, damageSettings, damageQueue, birdImpactQueue, impactMagnitudeThreshold, levelBlockHelper, healthBarData);
        birdSpecialAbilityHandler  = new BirdSpecialAbilityHandler(arTransforms, inputHandler, levelContext, palazzoTriggers, physicsSettings, levelBlockFactory, levelBlockPrefabs);
        environmentPhysicsHandler  = new EnvironmentPhysicsHandler(arTransforms, levelContext, physicsSettings, experimentalSettings);
        pigEmotionalStateHandler   = new PigEmotionalStateHandler(levelContext, palazzoTriggers, inputHandler, slingshot, trajectoryHandler);
        characterLookAtHandler     = new CharacterLookAtHandler(levelContext, characterLookAtTargets);
        instructionScreenHandler   = new InstructionScreenHandler(arTransforms, inputHandler, palazzoTriggers, trajectoryHandler, instructionScreen, menuSettings, OnClickExitInstructionScreen);
        teleportationHandler       = new TeleportationHandler(arTransforms, inputHandler, palazzoTriggers, worldContext, levelContext, fadeHandler, OnTeleport, birdPlatform);
        tutorialHandler            = new TutorialHandler(tutorialComponent, tutorialPlacement, inputHandler, levelContext, palazzoTriggers, slingshot, slingshotSettings, tutorialSettings);
        healthBarHandler           = new HealthBarHandler(arTransforms, levelContext, inputHandler);
        storyScreenHandler         = new StoryScreenHandler(levelContext, inputHandler, palazzoTriggers, trajectoryHandler, storyScreen, characterPortraitsLookup, levelPrefabs, OnClickEndPreLevelStory, OnClickEndPostLevelStory);
        settingsMenuHandler        = new SettingsMenuHandler(arTransforms, settingsMenu, inputHandler, palazzoTriggers, trajectoryHandler, musicAudioGroup, soundAudioGroup, gameDataPersistent, menuSettings, worldContext, OnClickSettingsMenu);
        playerConstraintsHandler   = new PlayerConstraintsHandler(arTransforms, fadeHandler, fadeOnImpactComponent);
        privacyMenuHandler         = new PrivacyMenuHandler(inputHandler, palazzoTriggers, trajectoryHandler, privacyMenu, menuSettings, gameDataPersistent, OnAcceptPrivacyPolicy);
        outroHandler               = new OutroHandler(inputHandler, palazzoTriggers, outroSettings, outro, gameDataPersistent, OnOutroDone);
        SplashScreenHandler.warmupShaderProgress = 0.9f;
        yield return null;


        //unload the splashscreen
        if (SceneManager.GetSceneByName("SplashScreen").isLoaded)
        {
            while(!SplashScreenHandler.done)
            {
                yield return null;
            }

            SplashScreenHandler.warmupShaderProgress = 0.95f;
            yield return null;
            AsyncOperation unloadSplashScreenSceneAsync = SceneManager.UnloadSceneAsync("SplashScreen");
            
            yield return unloadSplashScreenSceneAsync;
        }

        // Waits for the shared additive scene that was started at the top of Start.
        yield return loadAdditiveSceneAsync;

        worldContext.activeWorldScene = "AdditiveVRStart";
        {
            // Loads the start world only if it is not already open. When the operation stays null,
            // yield return null simply waits one frame.
            AsyncOperation loadIslandSceneAsync = null;
            if (!SceneManager.GetSceneByName(worldContext.activeWorldScene).isLoaded)
            {
                loadIslandSceneAsync = SceneManager.LoadSceneAsync(worldContext.activeWorldScene, LoadSceneMode.Additive);
            }
            yield return loadIslandSceneAsync;
        }

        // Making the world scene active means objects created from now on belong to it and its
        // lighting settings apply.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(worldContext.activeWorldScene));

        // Parenting under ARLevelRoot gives the environment the same physical scale as the level.
        PalazzoPlatformVR.Instance.enviromentTransform.SetParent(arTransforms.ARLevelRoot);

        SteamVR_Render.pauseRendering = false;

        //gather values for audio volume control
        musicAudioGroup.audioMixer.GetFloat("MusicVolume", out defaultMusicVolume);
        soundAudioGroup.audioMixer.GetFloat("SoundVolume", out defaultSoundVolume);
        soundAudioGroup.audioMixer.SetFloat("SoundVolume", gameDataPersistent.soundEnabled ? defaultSoundVolume : -80f);
        musicAudioGroup.audioMixer.SetFloat("MusicVolume", gameDataPersistent.musicEnabled ? defaultMusicVolume : -80f);

        //level has now loaded successfully
        inputHandler.Recenter();
        slingshot.gameObject.SetActive(true);
        arTransforms.arCameraComponent.enabled = true;
        if (isTwoHanded)
        {
            tensionHand.gameObject.SetActive(true);
        }
        // Leaves Initialize. From the next Update on, the subsystems tick and PlaceLevel's entry
        // code runs.
        ChangeState(GameState.PlaceLevel);
    }

    private void FixedUpdate()
    {
        // World impacts are handled only in states where a level exists or is being spawned or
        // removed.
        if (gameState == GameState.SpawnLevel
        ||  gameState == GameState.Play
        ||  gameState == GameState.Win
        ||  gameState == GameState.Scoreboard 
        ||  gameState == GameState.Lose
        ||  gameState == GameState.DespawnLevel)
        {
            // The loop reads only the first Size entries of the queue's backing buffer, which hold
            // this step's events.
            WorldImpactQueue.Data[] worldImpactQueueData = worldImpactQueue.Buffer;
            for (int i = 0, n = worldImpactQueue.Size; i < n; ++i)
            {
                WorldImpactComponent worldImpactComponent = worldImpactQueueData[i].worldImpactComponent;
                palazzoTriggers.OnWorldImpact(worldImpactComponent, worldImpactQueueData[i].impactPosition);

                // Water impacts set a block's damage to its current health and set a bird's impact
                // magnitude to 1. Other block types only raise the trigger.
                if (worldImpactComponent.blockType == BlockType.Water)
                {
                    PalazzoComponentLevelBlock levelBlock = worldImpactQueueData[i].levelBlock;

                    DamageComponent damageComponent = levelBlock.optionalDamageComponent;
                    if (damageComponent != null)
                    {
                        damageComponent.damage = damageComponent.health;
                    }

                    PalazzoComponentBird bird = levelBlock.optionalBirdComponent;
                    if (bird != null)
                    {
                        bird.impactMagnitude = 1.0f;
                    }
                }                
            }
        
            //run environment physics
            environmentPhysicsHandler.FixedTick();
        }

        //run damage system
        if (gameState == GameState.Play && levelContext.birdCountLaunched > 0)
        {
            damageHandler.FixedTick();
        }        

        // Queues are cleared after processing on every fixed step outside Initialize (they are
        // null before then), including each fan's vortex queue. Events added after this are read
        // on the next step.
        if (gameState != GameState.Initialize)
        {
            //clear queues for next frame
            damageQueue.Clear();
            birdImpactQueue.Clear();
            worldImpactQueue.Clear();
            List<FanComponent> fans = levelContext.fans;
            for (int i = 0, n = fans.Count; i < n; ++i)
            {
                fans[i].windVortex.windVortexImpactQueue.Clear();
            }
        }
    }

    private void Update()
    {
        //tick all subsystems
        if (gameState != GameState.Initialize)
        {
            // Shared subsystems tick every frame in every state except Initialize, before the
            // state-specific work below.
            palazzoTriggers.Tick();
            inputHandler.Tick();
            fadeHandler.Tick();
            worldTracker.Tick();
            playerConstraintsHandler.Tick();
            
            // The secondary menu button recenters the view in any state.
            if (inputHandler.SecondaryMenuPressDown())
            {
                inputHandler.Recenter();                
            }
            
            // Keeps the ambient audio source at the camera's local position.
            ambientAudioComponent.transform.localPosition = arTransforms.arCamera.localPosition;
        }

        //state machine
        switch (gameState)
        {
            case GameState.Initialize:
            {
                //ignore until initialized

            } break;

            case GameState.PlaceLevel:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;

                    if (!gameHasStarted)
                    {
                        palazzoTriggers.OnGameStart();
                        gameHasStarted = true;
                    }

                    //hide level when placing it again
                    arTransforms.ARWorldRoot.localPosition = Vector3.zero;
                    arTransforms.ARWorldRoot.localRotation = Quaternion.identity;

                    worldTracker.OnLevelUnplaced();
                }

                //NOTE! always push level to the center-ish of the ground plane
                OnPlaceLevel(new Vector3(0.0f, -0.55f, 1.2f*arTransforms.vrVisualScaleUpMultiplier));
                
            } break;

            case GameState.Start:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    startScreenHandler.Reset();
                }

                //update handlers
                startScreenHandler.Tick();
            } break;

            case GameState.SelectWorld:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    // Menus use wireframe world rendering, and any instruction screen is hidden
                    // when entering world or level select.
                    worldTracker.SetRenderMode(WorldTrackerRenderMode.Wireframe);
                    instructionScreenHandler.Hide();
                }

                //update handlers
                worldSelectHandler.Tick();

            } break;

            case GameState.SelectLevel:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    worldTracker.SetRenderMode(WorldTrackerRenderMode.Wireframe);
                    instructionScreenHandler.Hide();
                }

                //update handlers
                levelSelectHandler.Tick();

            } break;

            // Stays here until the level factory's spawn effect has finished, ticking the bird
            // counter and health bars meanwhile.
            case GameState.SpawnLevel:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    worldTracker.SetRenderMode(WorldTrackerRenderMode.Occlusion);
                    tutorialHandler.Reset();

                    //NOTE HACK! stop done intro when player starts a level while its still running 
                    if (intro.gameObject.activeSelf)
                    {
                        palazzoTriggers.OnIntroStop(intro);
                    }
                }

                //update handlers
                birdsRemainingHandler.Tick();
                healthBarHandler.Tick();

                if (levelContext.levelSpawnEffect == null)
                {
                    //reset delay before level end when pigs run out or birds run out
                    noPigsTimer = noPigsEndGameSeconds;
                    noBirdsTimer = noBirdsEndGameSeconds;

                    ChangeState(GameState.Play);
                }
                
            } break;

            case GameState.ShowStory:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    // StartStory is called on entry; the story handler's end callbacks decide
                    // whether the level then starts or the scoreboard returns.
                    storyScreenHandler.StartStory();
                }

                //update handlers
                birdsRemainingHandler.Tick();
                storyScreenHandler.Tick();

            } break;

            case GameState.Play:
            {
                // Runs on the first frame of a level and again after each return from Pause or a
                // Close button, so the trajectory markers, tutorial and teleport UI are shown each
                // time.
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    trajectoryHandler.SetNumberTrajectoryMarkers(10);
                    trajectoryHandler.SetDoFadeTrajectoryMarkers(true);
                    tutorialHandler.Show();
                    teleportationHandler.Show();
                }

                GameState? changeGameState = null;

                // Menu opens Pause only while time runs at normal speed, so a press while time is
                // stopped or scaled is ignored.
                if (inputHandler.MenuPressDown() && Mathf.Approximately(Time.timeScale, 1.0f))
                {
                    changeGameState = GameState.Pause;
                }
                else
                {
                    // Taken before the handlers tick, so a launch during this frame can be
                    // detected by comparing the count before and after.
                    int birdCountLaunchedPrev = levelContext.birdCountLaunched;

                    //player activates the bird's special ability
                    if (inputHandler.TriggerPressDown())
                    {
                        birdSpecialAbilityHandler.ActivateSpecialAbilities();
                    }

                    //update handlers
                    slingshotLoader.Tick();
                    slingshotAimHandler.Tick();
                    teleportAimHandler.Tick();
                    teleportationHandler.Tick();
                    birdsRemainingHandler.Tick();
                    healthBarHandler.Tick();
                    tutorialHandler.Tick();
                    damageHandler.Tick();
                    pigEmotionalStateHandler.Tick();

                    //handle initial launch condition
                    if (birdCountLaunchedPrev == 0 && levelContext.birdCountLaunched != 0)
                    {
                        //clear damage for not launched pigs and blocks
                        damageQueue.Clear();
                    }

                    //-----

                    //determine if x-seconds should elapse before gameover
                    bool doDelayGameOver = false;

                    //no pigs is huge YAY!    
                    if (levelContext.pigs.Count == 0)
                    {
                        changeGameState = GameState.Win;

                        //NOTE HACK! tick down until no-pigs-left animations finish before going to scoreboard
                        noPigsTimer -= Time.deltaTime;
                        if (noPigsTimer > 0.0f)
                        {
                            doDelayGameOver = true;
                        }
                    }
                    else //check for lose condition
                    {
                        // A bird counts as used only when its flight state is Dead. An empty bird
                        // list therefore counts as all used.
                        bool areAllBirdsUsed = true;
                        List<PalazzoComponentBird> levelBirds = levelContext.birds;
                        for (int i = 0, n = levelBirds.Count; i < n; ++i)
                        {
                            if (levelBirds[i].flightState != BirdFlightState.Dead)
                            {
                                areAllBirdsUsed = false;
                                break;
                            }
                        }

                        if (areAllBirdsUsed)
                        {
                            changeGameState = GameState.Lose;

                            //NOTE HACK! tick down until no-birds-left animations finish before going to loseScreen
                            noBirdsTimer -= Time.deltaTime;
                            if (noBirdsTimer > 0.0f)
                            {
                                doDelayGameOver = true;
                            }
                        }
                    }

                    //always wait a minimum time before losing
                    if (levelContext.pigs.Count != 0 && noBirdsTimer > noBirdsEndGameSeconds - noBirdsEndGameAlwaysWaitSeconds)
                    {
                        changeGameState = null;
                    }
                    //waiting for the level to come to a rest
                    else if (doDelayGameOver)
                    {
                        // For example, with physicalLevelScaleUp 10 and the default 1.5, blocks
                        // count as at rest below 15 units per second, compared as 225 against the
                        // squared velocity.
                        float speedThresholdSqr = Mathf.Pow(arTransforms.physicalLevelScaleUp * gameEndSpeedThreshold, 2);
                        float angularSpeedThresholdSqr = gameEndAngularSpeedThreshold * gameEndAngularSpeedThreshold;

                        List<PalazzoComponentLevelBlock> levelBlocks = levelContext.blocks;
                        for (int i = 0, n = levelBlocks.Count; i < n; ++i)
                        {
                            PalazzoComponentLevelBlock levelBlock = levelBlocks[i];
                            // Inactive blocks, blocks without a rigidbody and sleeping bodies
                            // never delay the end. Any other body that is at or over either
                            // threshold cancels the change for this frame.
                            if (!levelBlock.gameObject.activeSelf)
                            {
                                continue;
                            }

                            Rigidbody body = levelBlock.optionalRigidbody;
                            if (body == null || body.IsSleeping())
                            {
                                continue;
                            }

                            if (body.velocity.sqrMagnitude < speedThresholdSqr)
                            {
                                if (body.angularVelocity.sqrMagnitude < angularSpeedThresholdSqr)
                                {
                                    continue;
                                }
                            }

                            changeGameState = null;
                            break;
                        }
                    }
                }

                // On leaving Play, the markers become unlimited and unfaded, the rubber band is
                // put out of reach, and the tutorial, teleport UI and aim state are cleared.
                if (changeGameState != null)
                {
                    //NOTE HACK! trail end points and fade can have a huge impact on the rank-up particles, reset value upon death
                    trajectoryHandler.SetNumberTrajectoryMarkers(int.MaxValue);
                    trajectoryHandler.SetDoFadeTrajectoryMarkers(false);

                    slingshot.isRubberbandInGrabRange = false;
                    ChangeState(changeGameState.Value);
                    tutorialHandler.Hide();
                    teleportationHandler.Hide();
                    slingshotAimHandler.Reset();
                }

            } break;

            case GameState.Pause:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                    // Pause stops time on entry. A second menu press reverses everything set here
                    // and goes straight back to Play.
                    Time.timeScale = 0.0f;
                    pauseScreenHandler.Show();
                    worldTracker.SetRenderMode(WorldTrackerRenderMode.Wireframe);
                }

                pauseScreenHandler.Tick();                

                if (inputHandler.MenuPressDown())
                {
                    pauseScreenHandler.Hide();
                    worldTracker.SetRenderMode(WorldTrackerRenderMode.Occlusion);
                    Time.timeScale = 1.0f;
                    ChangeState(GameState.Play);
                    
                }

            } break;
            
            case GameState.Win:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;

                    // Win's entry block always ends by changing state, so Win lasts a single visit
                    // and the scoring below runs once per victory.
                    levelContext.level.levelSettings.finished = true;
                    // Scoreboard buttons stay disabled while a post-level story is due;
                    // OnClickEndPostLevelStory enables them again.
                    scoreboard.disableButtons = storyScreenHandler.LevelHasStory(levelContext.levelIndex);

                    // True only for the last level of the whole game; it later also needs at least
                    // one star before the outro plays.
                    bool levelThemeChangeOutroCheck = (levelContext.levelIndex == levelPrefabs.Length - 1);

                    slingshotAimHandler.Reset();
                    slingshotLoader.Reset();
                    List<PalazzoComponentBird> birds = levelContext.birds;
                    // Birds still alive are despawned and marked Dead. Each bird that was never
                    // launched adds 10000 to unusedBirdScore, so two unlaunched birds add 20000.
                    for (int i = 0, n = birds.Count; i < n; ++i)
                    {
                        PalazzoComponentBird bird = birds[i];
                        if (bird.flightState == BirdFlightState.Dead)
                        {
                            continue;
                        }
                        if (bird.flightState < BirdFlightState.Launched)
                        {
                            levelContext.unusedBirdScore += 10000;
                            palazzoTriggers.OnLevelBlockDespawn(bird.levelBlock);
                        }
                        palazzoTriggers.OnLevelBlockDespawn(bird.levelBlock);
                        bird.flightState = BirdFlightState.Dead;
                        bird.gameObject.SetActive(false);
                    }

                    scoreboardHandler.UpdateScoreboardContext(levelContext);

                    PalazzoComponentLevel level = levelContext.level;
                    String levelGuid = level.levelSettings.guid;

                    // Thresholds are checked from the highest down. For example, with thresholds
                    // 30000, 50000 and 70000, a total of 55000 gives 2 stars and 25000 gives 0.
                    int totalScore = levelContext.pigScore + levelContext.blockScore + levelContext.unusedBirdScore;
                    int star = 0;
                    if (totalScore >= level.levelSettings.scoreStar3)
                    {
                        star = 3;
                    }
                    else if (totalScore >= level.levelSettings.scoreStar2)
                    {
                        star = 2;
                    }
                    else if (totalScore >= level.levelSettings.scoreStar1)
                    {
                        star = 1; 
                    }

                    levelThemeChangeOutroCheck &= (star > 0);

                    // levelGuid and levelStarCount are parallel lists. A first clear appends the
                    // guid with its stars, even 0; a replay only raises the stored count and never
                    // lowers it.
                    int levelIndex = gameDataPersistent.levelGuid.IndexOf(levelGuid);
                    if (levelIndex < 0)
                    {
                        gameDataPersistent.levelGuid.Add(level.levelSettings.guid);
                        gameDataPersistent.levelStarCount.Add(star);
                    }
                    else if (gameDataPersistent.levelStarCount[levelIndex] < star)
                    {
                        gameDataPersistent.levelStarCount[levelIndex] = star;
                    }
                    
                    // Unlocks the next level's world when it differs from this one. The last level
                    // has no next entry, so nothing is unlocked for it.
                    int nextLevelIndex = levelContext.levelIndex + 1;
                    if (nextLevelIndex < levelPrefabs.Length)
                    {
                        WorldType currentWorld = levelPrefabs[levelContext.levelIndex].levelSettings.world;
                        WorldType nextWorld = levelPrefabs[nextLevelIndex].levelSettings.world;
                        if (nextWorld != currentWorld)
                        {
                            gameDataPersistent.worldUnlocked[(int)nextWorld] = true;
                        }
                    }

                    // Progress is saved after every win, before the outro or scoreboard is shown.
                    PalazzoLoadSave.TrySave(gameDataPersistent);

                    if (levelThemeChangeOutroCheck)
                    {
                        // PrepareOutro despawns the level and starts the outro while the state is
                        // Outro; OnOutroDone later moves on to Scoreboard.
                        StartCoroutine(PrepareOutro());
                        ChangeState(GameState.Outro);
                    }
                    else
                    {
                        ChangeState(GameState.Scoreboard);
                    }
                }

            } break;

            // Has no entry code. OnScoreBoardAnimationDone moves on to ShowStory when the level
            // has a story, and the scoreboard buttons go through OnClickLevelGui.
            case GameState.Scoreboard:
            {
                scoreboardHandler.Tick();                
                birdsRemainingHandler.Tick();

            } break;

            case GameState.Lose:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                }

                // The lose screen's buttons reach OnClickLevelGui through its callback.
                birdsRemainingHandler.Tick();
                loseScreenHandler.Tick();
                healthBarHandler.Tick();

            } break;

            case GameState.DespawnLevel:
            {
                if (gameStatePrev != gameState)
                {
                    // DespawnLevel's entry resets the loader, pig emotions and look-at targets.
                    // The DespawnLevel coroutine waits one frame after entering this state so this
                    // runs before the level is destroyed.
                    gameStatePrev = gameState;
                    slingshotLoader.Reset();
                    pigEmotionalStateHandler.Reset();
                    characterLookAtHandler.Reset();
                }
                healthBarHandler.Tick();

            } break;

            case GameState.Outro:
            {
                // Only the outro handler runs, until it calls OnOutroDone.
                outroHandler.Tick();

            } break;

            case GameState.ChangeScene:

            break;

            case GameState.Settings:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                }

                settingsMenuHandler.Tick();
            } break;

            case GameState.Privacy:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;
                }

                privacyMenuHandler.Tick();
            } break;

            case GameState.NoEntitlement:
            {
                if (gameStatePrev != gameState)
                {
                    gameStatePrev = gameState;

                    // Places the screen at the world menu's start position, turned 180 degrees
                    // about the vertical axis.
                    noEntitelmentScreen.SetActive(true);
                    noEntitelmentScreen.transform.localPosition = menuSettings.worldMenuStartPosition;
                    noEntitelmentScreen.transform.localRotation = Quaternion.Euler(0, -180, 0);
                }
                // With the default of 3, the application quits about three seconds after this
                // state is entered.
                showNoEntitlementTimer -= Time.deltaTime;
                if (showNoEntitlementTimer <= 0f)
                {
                    Application.Quit();
                }
                
            } break;

            default:
            {
                PalazzoDebug.Error($"[PalazzoEntryPoint::Update] unhandled game state '{gameState}'");

            } break;
        }
    }

    /// <summary>
    /// Look-at and aim corrections run after Update and animation, and only while a level is being
    /// played.
    /// </summary>
    private void LateUpdate()
    {
        if (gameState == GameState.Play)
        {
            characterLookAtHandler.LateTick();
            slingshotAimHandler.LateTick();
        }
    }

    /// <summary>
    /// Only logs and stores the new state. When several calls happen in one frame, the last one
    /// wins, and entry code runs on the next Update.
    /// </summary>
    private void ChangeState(GameState newGameState)
    {
        PalazzoDebug.Log($"[PalazzoEntryPoint::ChangeState] {gameState} -> {newGameState}");

        gameState = newGameState;
    }

    /// <summary>
    /// Builds a rotation that turns the direction from the chosen point toward the camera into +Z,
    /// then offsets the root so the chosen point lands at the parent's origin: a level point p maps
    /// to R·p + R·(−p) = 0.
    /// </summary>
    private void OnPlaceLevel(Vector3 arWorldPosition)
    {
        Vector3 levelWorldPosition = arTransforms.ARWorldToLevelWorld(arWorldPosition);

        // The camera's level-space position is its root position plus its local position, and the
        // difference is passed through PalazzoAux.x0z before the look rotation is built.
        Vector3 levelPositionDirection = PalazzoAux.x0z( arTransforms.ARWorldToLevelWorld(arTransforms.ARCameraRoot.localPosition + arTransforms.arCamera.localPosition) - levelWorldPosition);
        Quaternion levelPositionOrientation = Quaternion.Inverse(Quaternion.LookRotation(levelPositionDirection));

        //position up and orient towards player
        //don't interfere with fadeTransform system
        arTransforms.ARWorldRoot.localPosition = levelPositionOrientation * -levelWorldPosition;
        arTransforms.ARWorldRoot.localRotation = levelPositionOrientation;

        worldTracker.OnPlaceLevel();

        // Immediately replaced by Start below, so the state after this call is Start; the log
        // shows both steps.
        ChangeState(GameState.SelectWorld);

        //actually move around the player now
        arTransforms.ARCameraRoot.position = PalazzoAux.x0z(PalazzoPlatformVR.Instance.startPosition.position) + new Vector3(0.0f, arTransforms.ARCameraRoot.position.y, 0.0f);
        arTransforms.ARCameraRoot.rotation = PalazzoPlatformVR.Instance.startPosition.rotation;

        ChangeState(GameState.Start);
    }
    
    private void OnClickSettings()
    {
        ChangeState(GameState.Settings);
    }

    private void OnClickPlaceLevel()
    {
        ChangeState(GameState.PlaceLevel);
    }

    private void OnClickWorldSelect()
    {
        ChangeState(GameState.SelectWorld);
    }

    /// <summary>
    /// The world index from world select is cast directly to WorldType and handed to the level
    /// select screen.
    /// </summary>
    private void OnClickWorldSelect(int worldIndex)
    {
        levelSelect.world = (WorldType)worldIndex;
        ChangeState(GameState.SelectLevel);
    }

    private void OnClickExitInstructionScreen()
    {
        ChangeState(GameState.SelectWorld);
    }

    private void OnClickSelectLevel(int levelIndex)
    {
        palazzoTriggers.OnSelectLevel(levelContext.level);

        // The world is derived from the active scene name. The start scene or any other name
        // leaves it null, and a null world always forces a scene change.
        WorldType? currentWorld = null;
        currentWorld = worldContext.activeWorldScene == "AdditiveVRBeach" ? WorldType.Beach : currentWorld;
        currentWorld = worldContext.activeWorldScene == "AdditiveVRCliff" ? WorldType.Cliff : currentWorld;
        currentWorld = worldContext.activeWorldScene == "AdditiveVRSnow" ? WorldType.Snow : currentWorld;
        currentWorld = worldContext.activeWorldScene == "AdditiveVRPeak" ? WorldType.Peak : currentWorld;
        bool shouldChangeWorld = levelPrefabs[levelIndex].levelSettings.world != currentWorld.GetValueOrDefault() || !currentWorld.HasValue;

        if (shouldChangeWorld)
        {
            // Set directly instead of through ChangeState, so no log line is written; the
            // coroutine then decides the next state.
            gameState = GameState.ChangeScene;
            StartCoroutine(ChangeScene(levelIndex));
        }
        else
        {
            StartLevelOrStory(levelIndex, true);
        }
    }

     private void OnClickEndPreLevelStory()
    {
        // Uses the levelIndex that StartLevelOrStory stored before it showed the pre-level story.
        StartLevelWithoutStory(levelContext.levelIndex, true);
    }

    private void OnClickEndPostLevelStory()
    {
        // After the story, the game goes back to the scoreboard, so the one-time win processing
        // is not repeated.
        ChangeState(GameState.Scoreboard);
        scoreboard.disableButtons = false;
    }

    private void OnScoreBoardAnimationDone()
    {
        // The post-level story is shown only once, from the Scoreboard state. The scoreboard
        // animation finishing in any other state does nothing here.
        if (gameState == GameState.Scoreboard && storyScreenHandler.LevelHasStory(levelContext.levelIndex))
        {
            ChangeState(GameState.ShowStory);
        }
    }

    private void OnClickPlay(int buttonIndex)
    {
        // Checks run in order: entitlement first, then privacy acceptance; only a user who passes
        // both starts the intro.
        if (!PalazzoPlatform.Instance.IsUserEntitled())
        {
            ChangeState(GameState.NoEntitlement);
        }
        else if (!gameDataPersistent.acceptedPrivacyPolicy)
        {
            ChangeState(GameState.Privacy);
        }
        else
        {
            StartIntro();
        }
    }

    private void StartIntro()
    {
        // The intro plays while world select is already active; SpawnLevel stops the intro if a
        // level starts before it ends.
        ChangeState(GameState.SelectWorld);
        palazzoTriggers.OnIntroStart(intro);
    }

    private void OnClickSettingsMenu(SettingsMenuButtonType button)
    {
        // Only Cancel changes state here; other buttons are left to the settings handler.
        switch (button)
        {
            case SettingsMenuButtonType.Cancel:
            {
                ChangeState(GameState.SelectWorld);
            } break;
        }
    }

    private void OnClickPauseScreen(ScoreboardButton button)
    {
        // Restores occlusion rendering that Pause switched to wireframe, then shares the
        // scoreboard and lose screen path.
        worldTracker.SetRenderMode(WorldTrackerRenderMode.Occlusion);
        OnClickLevelGui(button);
    }

    private void OnClickLevelGui(ScoreboardButton button)
    {        
        // Time is restored first because the coroutine below waits with WaitForSeconds, which uses
        // scaled time and would not advance while timeScale is 0.
        Time.timeScale = 1.0f;
        switch (button.buttonType)
        {
            case ScoreBoardButtonType.Close:
            {
                ChangeState(GameState.Play);
            } break;        

            default:
            {
                StartCoroutine(DelayedClickEndOfLevelScreen(button.buttonType));                
            } break;
        }
    }

    /// <summary>
    /// Cached once and reused by every despawn, so no new wait object is allocated each time; it
    /// waits half a second of scaled time.
    /// </summary>
    private static readonly WaitForSeconds endOfLevelDelaySeconds = new WaitForSeconds(0.5f);

    /// <summary>
    /// Called through palazzoTriggers. Resuming restores the saved volumes, or -80 for channels
    /// that are turned off; pausing sets both to -70.
    /// </summary>
    private void OnPauseGame(bool pause)
    {
        if (!pause)
        {
            float soundValue = gameDataPersistent.soundEnabled ? defaultSoundVolume : -80f;
            soundAudioGroup.audioMixer.SetFloat("SoundVolume", soundValue);
            float musicValue = gameDataPersistent.musicEnabled ? defaultMusicVolume : -80f;
            musicAudioGroup.audioMixer.SetFloat("MusicVolume", musicValue);
        }
        else
        {
            musicAudioGroup.audioMixer.SetFloat("SoundVolume", -70.0f);
            musicAudioGroup.audioMixer.SetFloat("MusicVolume", -70.0f);
        }

        // During Play, pausing goes through the Pause state, whose entry stops time and shows the
        // menu. In any other state, time is stopped here and a running intro timeline is paused.
        if (pause)
        {
            if (gameState == GameState.Play)
            {
                ChangeState(GameState.Pause);
            }
            else
            {
                Time.timeScale = 0.0f;

                if (intro.gameObject.activeSelf)
                {
                    intro.timeLine.Pause();
                }
            }
        }
        else
        {
            // Resuming from Pause mirrors the menu press in the Pause state. Elsewhere, time
            // resumes and a running intro timeline plays again.
            if (gameState == GameState.Pause)
            {
                pauseScreenHandler.Hide();
                worldTracker.SetRenderMode(WorldTrackerRenderMode.Occlusion);
                Time.timeScale = 1.0f;
                ChangeState(GameState.Play);
            }
            else
            {
                Time.timeScale = 1.0f;

                if (intro.gameObject.activeSelf)
                {
                    intro.timeLine.Play();
                }
            }
        }
    }

    private void OnTeleport()
    {
        //if player teleports during level, reenable birds remaining
        birdsRemainingHandler.Reset();
        tutorialHandler.OnTeleport();

        //NOTE HACK! only restart this when teleporting after outro is done, outro teleport is handled elsewhere
        if (outro.done && outro.gameObject.activeSelf)
        {
            outro.done = false;
            palazzoTriggers.OnEnterPartyPeak(outro);
        }
        // Moves the menu of the current state to the player's new position; other states need
        // nothing.
        switch (gameState)
        {
            case GameState.Pause:
            {
                pauseScreenHandler.PositionGui();
            }
            break;

            case GameState.Win:
            case GameState.Scoreboard:
            {
                scoreboardHandler.PositionGui();
            }
            break;

            case GameState.Lose:
            {
                loseScreenHandler.PositionGui();
            }
            break;

            default:
            {

            }
            break;
        }
    }

    private void StartLevelOrStory(int levelIndex, bool teleportToStartPoint)
    {
        // Stores the index before showing a pre-level story, because OnClickEndPreLevelStory
        // starts the level from levelContext.levelIndex.
        if (storyScreenHandler.LevelHasStory(levelIndex))
        {
            levelContext.levelIndex = levelIndex;
            ChangeState(GameState.ShowStory);
            return;
        }

        StartLevelWithoutStory(levelIndex, teleportToStartPoint);
    }

    private void StartLevelWithoutStory(int levelIndex, bool teleportToStartPoint)
    {
        // SpawnLevel is set before the factory runs, so on the next Update it waits for whatever
        // spawn effect Create leaves in levelContext.
        ChangeState(GameState.SpawnLevel);

        levelFactory.Create(levelContext, levelIndex);
        if (teleportToStartPoint)
        {
            // The second argument is true only after the outro has finished while its object is
            // active.
            teleportationHandler.GoToLevelStartPosition(levelContext.level, outro.done && outro.gameObject.activeSelf);
        }

        palazzoTriggers.OnStartLevel(levelContext.level);
    }

    private IEnumerator ChangeScene(int levelIndex)
    {
        // Fades out and waits until the screen is fully covered before any scene is swapped.
        fadeHandler.FadeOut(0.4f);

        while(!fadeHandler.IsFaded)
        {
            yield return null;
        }

        // Cumulative level counts mark where each world ends. For example, with worlds of 10, 12
        // and 15 levels the bounds are 10, 22 and 37, so index 25 is Snow, 37 or more is Peak, and
        // -1 means the start world.
        int beachCount = worldPrefabs[0].levels.Length;
        int cliffCount = worldPrefabs[0].levels.Length + worldPrefabs[1].levels.Length;
        int snowCount  = worldPrefabs[0].levels.Length + worldPrefabs[1].levels.Length + worldPrefabs[2].levels.Length;

        WorldType iWorld = WorldType.Beach;
        
        if (levelIndex == -1)
        {
            iWorld = WorldType.Start;
        }
        else if (levelIndex >= snowCount)
        {
            iWorld = WorldType.Peak;
        }
        else if (levelIndex >= cliffCount)
        {
            iWorld = WorldType.Snow;
        }
        else if (levelIndex >= beachCount)
        {
            iWorld = WorldType.Cliff;
        }

        // WorldNames is indexed by the WorldType value, so its order must follow the enum.
        string scene = worldContext.WorldNames[(int)iWorld];

        // The old world is fully unloaded before the new one starts loading; both waits poll
        // isDone each frame.
        AsyncOperation async = SceneManager.UnloadSceneAsync(worldContext.activeWorldScene);

        while (!async.isDone)
        {
            yield return null;
        }

        async = SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
        while (!async.isDone)
        {
            yield return null;
        }

        //reload environment transform
        PalazzoPlatformVR.Instance.enviromentTransform.SetParent(arTransforms.ARLevelRoot);

        // The new scene's impact components are pointed at this worldImpactQueue, so their impacts
        // reach FixedUpdate.
        ImpactComponent[] impactComponents = PalazzoPlatformVR.Instance.impactComponents;
        for (int i = 0; i < impactComponents.Length; ++i)
        {
            impactComponents[i].worldImpactQueue = this.worldImpactQueue;
        }

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
        worldContext.activeWorldScene = scene;

        // The outro object is active only in the Peak world and is switched off when any other
        // world loads.
        if (iWorld == WorldType.Peak)
        {
            outro.gameObject.SetActive(true);
        }
        else if (outro.gameObject.activeSelf)
        {
            outro.gameObject.SetActive(false);
        }
        

        palazzoTriggers.OnSwitchWorld(iWorld, ambientAudioComponent.right, ambientAudioComponent.left);

        fadeHandler.FadeIn(0.4f);

        // The fade-in starts first, so a level or story begins while the screen fades back in.
        // Going to the start world instead resets the teleport offset and the rig pose and returns
        // to Start.
        if (iWorld != WorldType.Start)
        {
            StartLevelOrStory(levelIndex, true);
        }
        else
        {
            teleportationHandler.SetLocalPositionAndLocalRotation(Vector3.zero, Quaternion.identity);
            arTransforms.ARCameraRoot.position = PalazzoAux.x0z(PalazzoPlatformVR.Instance.startPosition.position) + new Vector3(0.0f, arTransforms.ARCameraRoot.position.y, 0.0f);
            arTransforms.ARCameraRoot.rotation = PalazzoPlatformVR.Instance.startPosition.rotation;
            ChangeState(GameState.Start);
        }
    }

    /// <summary>
    /// The one-frame yield lets Update run the DespawnLevel entry resets before the level is
    /// destroyed. Afterwards the coroutine waits for any spawn effect to clear plus the fixed
    /// half-second.
    /// </summary>
    private IEnumerator DespawnLevel()
    {
        ChangeState(GameState.DespawnLevel);
        yield return null;
        levelFactory.Destroy(levelContext);
        while (levelContext.levelSpawnEffect != null)
        {
            yield return null;
        }
        yield return endOfLevelDelaySeconds;
    }

    private IEnumerator DelayedClickEndOfLevelScreen(ScoreBoardButtonType buttonType)
    {
        // Despawns only a level that has been initialized. Yielding the nested enumerator runs
        // DespawnLevel inline, so the buttons below act only after it has finished.
        if (levelContext.isInitialized)
        {
            yield return DespawnLevel();
        }

        palazzoTriggers.OnScoreboardClose();

        switch (buttonType)
        {
            case ScoreBoardButtonType.LevelSelect:
            {
                teleportationHandler.Reset();
                ChangeState(GameState.SelectLevel);
                birdPlatform.gameObject.SetActive(false);
            } break;

            case ScoreBoardButtonType.Retry:
            {
                // A retry teleports to the start point only on the final level after the outro, so
                // otherwise the player stays where they are.
                teleportationHandler.RestartLevel();
                StartLevelWithoutStory(levelContext.levelIndex, levelContext.levelIndex == levelPrefabs.Length - 1 && outro.done && outro.gameObject.activeSelf);
            } break;

            case ScoreBoardButtonType.NextLevel:
            {
                teleportationHandler.Reset();
                int nextLevelIndex = levelContext.levelIndex + 1;
                // After the final level, the game returns to the start world via ChangeScene(-1).
                // A next level in another world opens world select; otherwise the next level or
                // its story starts.
                if (nextLevelIndex == levelPrefabs.Length)
                {
                    ChangeState(GameState.ChangeScene);
                    StartCoroutine(ChangeScene(-1));
                    birdPlatform.gameObject.SetActive(false);                
                }
                else if (levelPrefabs[nextLevelIndex].levelSettings.world != levelPrefabs[levelContext.levelIndex].levelSettings.world)
                {
                    ChangeState(GameState.SelectWorld);
                }
                else
                {
                    StartLevelOrStory(nextLevelIndex, true);
                }
            }
            break;

            default:
            {
                PalazzoDebug.Error($"[PalazzoEntryPoint::DelayedClickEndOfLevelScreen] Unhandled Scoreboard button state '{buttonType}'");
            } break;
        }        
    }

    private IEnumerator PrepareOutro()
    {
        // The level is read before DespawnLevel runs, so it can still be passed to the teleport
        // afterwards.
        PalazzoComponentLevel level = levelContext.level;
        yield return StartCoroutine(DespawnLevel());
         
        teleportationHandler.GoToLevelStartPosition(level, true);
        outroHandler.Start();
        palazzoTriggers.OnOutroStart(outro);
    }

    private void OnOutroDone()
    {
        // Setting done lets OnTeleport and StartLevelWithoutStory treat the outro as finished, and
        // returning to Scoreboard shows the win results.
        outro.done = true;
        outroHandler.Reset();
        ChangeState(GameState.Scoreboard);
    }

    private void OnAcceptPrivacyPolicy()
    {
        StartIntro();
    }

    private void OnTeleportHovering(bool hovering)
    {
        tutorialHandler.OnTeleportHovering(hovering);
    }
}

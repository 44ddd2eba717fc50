/*
 * Drives single components on hand-built scenes by stepping the engine one frame at a time; two
 * tests boot the whole game through Game.Boot instead. Most tests begin with Host.ResetAll, which
 * Game.Boot also calls, so each test sees only the objects it creates. Add makes a named object at
 * a height and returns the attached component for inline setup. Key holds a key down for one frame
 * and releases it for the next. Frames advances by Host.FrameSeconds per step, so every frame
 * count below stands for a fixed stretch of game time.
 */
using System;
using System.IO;
using System.Linq;

using AQUAS;
using EvbeDex;
using Example;
using SkiaSharp;
using UnityEngine;
using UnityEngine.SceneManagement;
using static EvbeDex.CaptureCamera;

// Issue 3: the engine runs the game's scripts, each on a small scene built here.
public sealed class EngineJobTests
{
    /// <summary>
    /// Empty subclasses give each generic base its own type argument. The singleton test expects
    /// Solo to keep the first instance and Last to keep the most recent one.
    /// </summary>
    public sealed class Solo : SingletonBehavior<Solo> { }
    public sealed class Last : SingleInstanceBehavior<Last> { }

    /// <summary>
    /// Uses a fixed step instead of real time, so assertions after n frames are repeatable from run
    /// to run.
    /// </summary>
    internal static void Frames(int n) { for (int i = 0; i < n; ++i) Engine.Step(Host.FrameSeconds); }

    /// <summary>
    /// The key is held for one whole frame so components polling input see it down. It is then
    /// released and stepped again, so the next press starts from up; each press costs two frames.
    /// </summary>
    static void Press(Action<bool> set) { set(true); Frames(1); set(false); Frames(1); }

    static void Key(KeyCode k) => Press(down => Input.SetKey(k, down));

    /// <summary>
    /// The y argument only sets the world height, which the physics and speaker tests use to stack
    /// or separate objects.
    /// </summary>
    internal static T Add<T>(string name, float y = 0f) where T : Component
    {
        var g = new GameObject(name);
        g.transform.position = new Vector3(0f, y, 0f);
        return g.AddComponent<T>();
    }

    [Fact]
    public void SpeedControlTogglesOnlyWhenEnabledOnDevice()
    {
        Host.ResetAll();
        // A bare SpeedControl on a reset scene ignores Alpha0, so the time scale stays at 1.
        Add<SpeedControl>("off");
        Key(KeyCode.Alpha0);
        Assert.Equal(1f, Time.timeScale);
        string data = Directory.CreateTempSubdirectory().FullName;
        Host host = Game.Boot(data, false); // the main scene's, set to run on this device
        // Each press flips between 0.2 and 1, so two presses return to normal speed.
        host.Run("key Alpha0");
        Assert.Equal(0.2f, Time.timeScale);
        host.Run("key Alpha0");
        Assert.Equal(1f, Time.timeScale);
        Directory.Delete(data, true);
    }

    [Fact]
    public void ToggleActiveFlipsEachObject()
    {
        Host.ResetAll();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        b.SetActive(false);
        // One T press inverts every listed object: a goes from active to inactive and b the other
        // way.
        Add<ToggleActive>("t").objects = new[] { a, b };
        Key(KeyCode.T);
        Assert.Equal((false, true), (a.activeSelf, b.activeSelf));
    }

    [Fact]
    public void SpeakerTakesAListedPose()
    {
        Host.ResetAll();
        var poses = new[] { new GameObject("p0").transform, new GameObject("p1").transform };
        (poses[1].localPosition, poses[1].localRotation, poses[1].localScale) = (Vector3.one, Quaternion.Euler(0f, 90f, 0f), Vector3.one * 2f);
        // Starting at height 5 puts the speaker away from both poses, so a match below can only
        // come from the component.
        var speaker = Add<RandomSpeakerEffectPosition>("speaker", 5f);
        Scenes.Set(speaker, "positions", poses);
        // A short effect lets the 40 frames that follow cover at least one pose change.
        Scenes.Set(speaker, "effectDuration", 0.5f);
        Frames(40);
        // Single fails unless the position equals exactly one pose, and rotation and scale must
        // then come from that same pose.
        Transform s = speaker.transform, p = poses.Single(t => t.localPosition == s.localPosition);
        Assert.Equal((p.localRotation, p.localScale), (s.localRotation, s.localScale));
    }

    [Fact]
    public void AquasWalkBubbleAndRenderQueue()
    {
        Host.ResetAll();
        // The box is 1 high and centred at -1.5, so its top is at -1, where a default-sized
        // CharacterController centred at 0 stands; the walker's height should therefore stay near
        // 0.
        Add<BoxCollider>("ground", -1.5f).size = new Vector3(100f, 1f, 100f);
        var walker = Add<AQUAS_Walk>("walker");
        walker.gameObject.AddComponent<CharacterController>();
        // These axes stay held for the whole test; the expected end point (2.5, 0, 5) keeps their
        // 1:2 ratio of x to z.
        Input.SetAxis("Vertical", 1f);
        Input.SetAxis("Horizontal", 0.5f);
        var bubble = Add<AQUAS_SmallBubbleBehaviour>("bubble");
        (bubble.averageUpdrift, bubble.waterLevel, bubble.mainCamera) = (1f, 1f, new GameObject("camera"));
        var water = Add<MeshRenderer>("water");
        // A null shader is enough here, since only the material's render queue is read.
        water.sharedMaterial = new Material((Shader)null);
        water.gameObject.AddComponent<AQUAS_RenderQueueEditor>().renderQueueIndex = 3000;

        Frames(31);
        Assert.True(Vector3.Distance(walker.transform.position, new Vector3(2.5f, 0f, 5f)) < 0.3f);
        // The engine's bool conversion is false for a destroyed object, so this checks the bubble
        // still exists and has risen above its start.
        Assert.True(bubble && bubble.transform.position.y > 0.1f);
        Assert.Equal(3000, water.sharedMaterial.renderQueue);
        Frames(300);
        // After 300 more frames the bubble has been destroyed, which the engine's overloaded
        // equality reports as null.
        Assert.True(bubble == null);
    }

    [Fact]
    public void DontDestroyOnLoadAndSingletons()
    {
        Host.ResetAll();
        GameObject kept = null, plain = null;
        // Loading B in single mode unloads A, so the plain object goes while the DontDestroyOnLoad
        // one survives; three frames let the asynchronous load finish.
        Engine.RegisterScene("A", () => { kept = Add<DontDestroyOnLoad>("kept").gameObject; plain = new GameObject("plain"); });
        Engine.RegisterScene("B", () => { });
        Engine.LoadFirstScene("A");
        SceneManager.LoadSceneAsync("B");
        Frames(3);
        Assert.True(kept != null && plain == null);

        Solo first = Add<Solo>("s1"), second = Add<Solo>("s2");
        // The duplicate Solo is already gone right after AddComponent, with no frame stepped.
        Assert.True(second == null && first && Solo.Instance == first);
        Add<Last>("l1");
        Assert.Same(Add<Last>("l2"), Last.Instance);
    }

    [Fact]
    public void LoaderFadesLoadsWaitsAndActivates()
    {
        Host.ResetAll();
        // Filled inside the scene callback, since the faders exist only once LoadFirstScene runs
        // it.
        var groups = new CanvasGroup[2];
        Loader loader = null;
        Engine.RegisterScene("Boot", () =>
        {
            loader = Add<Loader>("loader");
            (loader.scene, loader.minimumTime) = ("Next", 1f);
            for (int i = 0; i < 2; ++i)
            {
                groups[i] = Add<CanvasGroup>("fader");
                // Durations are 0.25 s and 0.5 s, so the second fader is still partway when
                // checked after 72 frames.
                groups[i].gameObject.AddComponent<Fader>().duration = 0.25f * (i + 1);
            }
        });
        Engine.RegisterScene("Next", () => { });
        Engine.LoadFirstScene("Boot");
        Func<bool> next = () => SceneManager.GetSceneByName("Next").isLoaded;

        // By 48 frames both faders are fully opaque while Next is not yet loaded.
        Frames(48);
        Assert.True(groups.All(g => g.alpha == 1f) && !next());
        Frames(24);
        Assert.True(groups[1].alpha is > 0f and < 1f && !next());
        // The loader may not activate Next before minimumTime. The loop stops on the first loaded
        // frame, which must land between 1.5 s and 1.7 s.
        for (int n = 0; n < 120 && !next(); ++n) Frames(1);
        Assert.InRange(Time.time, 1.5f, 1.7f);
        Frames(2);
        // Two frames after activation the Boot scene is gone, taking the loader and its faders
        // with it.
        Assert.True(loader == null && groups[0] == null);
    }

    [Fact]
    public void CaptureWritesImageFiles()
    {
        string dir = Directory.CreateTempSubdirectory().FullName, cwd = Directory.GetCurrentDirectory();
        // Capture files are written relative to the working directory, so it is pointed at the
        // temporary folder that the search below reads.
        Directory.SetCurrentDirectory(dir);
        Host host = Game.Boot(dir, false);
        var capture = UnityEngine.Object.FindObjectOfType<CaptureCamera>();
        Assert.Same(Scenes.HeadCamera, capture.cameraToCapture.transform);
        capture.resolution = new Vector2Int(64, 32);
        foreach (var (format, magic) in new[] { (FileFormat.PNG, "89504E47"), (FileFormat.JPG, "FFD8FF"), (FileFormat.EXR, "762F3101") })
        {
            capture.fileFormat = format;
            host.Run("key CaptureCamera");
            // Single requires exactly one file per extension, so each key press writes one new
            // file.
            byte[] b = File.ReadAllBytes(Directory.GetFiles(dir, "camera-*." + format.ToString().ToLowerInvariant()).Single());
            string hex = Convert.ToHexString(b);
            // IndexOf counts hex characters, two per byte, so halving gives the byte offset used
            // by BitConverter.
            int box = hex.IndexOf("626F78326900") / 2 + 18; // EXR dataWindow (box2i) xMax
            // SkiaSharp decodes PNG and JPG headers; for EXR the info stays default with width 0,
            // so the check below reads the stored window instead.
            SKImageInfo info = format == FileFormat.EXR ? default : SKCodec.Create(new MemoryStream(b)).Info;
            Assert.StartsWith(magic, hex);
            // EXR stores inclusive maximum indices, so one is added: xMax 63 gives width 64.
            Assert.Equal((64, 32), info.Width > 0 ? (info.Width, info.Height) : (BitConverter.ToInt32(b, box) + 1, BitConverter.ToInt32(b, box + 4) + 1));
            Assert.Null(RenderTexture.active); // the capture's target is let go after the read
        }
        Directory.SetCurrentDirectory(cwd);
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Wood gets a kinematic body so it stays put as a floor; every other type falls freely.
    /// </summary>
    static PalazzoComponentLevelBlock Block(string name, float y, BlockType type)
    {
        var block = Add<PalazzoComponentLevelBlock>(name, y);
        (block.blockTypeData = block.gameObject.AddComponent<BlockTypeData>()).type = type;
        (block.optionalRigidbody = block.gameObject.AddComponent<Rigidbody>()).isKinematic = type == BlockType.Wood;
        return block;
    }

    [Fact]
    public void PhysicsFillsImpactQueues()
    {
        Host.ResetAll();
        Block("wood", 0f, BlockType.Wood).gameObject.AddComponent<BoxCollider>();

        // The trigger sphere sits between the wood at 0 and the red block at 2, so the falling
        // block passes through it.
        var probe = Add<SphereCollider>("probe", 1.1f);
        (probe.isTrigger, probe.radius) = (true, 0.3f);
        var fade = probe.gameObject.AddComponent<FadeOnImpactComponent>();

        var red = Block("red", 2f, BlockType.Red);
        var bird = red.gameObject.AddComponent<PalazzoComponentBird>();
        (bird.levelBlock, bird.rb, bird.col, bird.birdImpactQueue) = (red, red.optionalRigidbody, red.gameObject.AddComponent<SphereCollider>(), new BirdImpactQueue(4));
        var damage = red.gameObject.AddComponent<DamageComponent>();
        (damage.levelBlock, damage.damageQueue) = (red, new DamageQueue(4));

        // In 60 frames the red block falls through the probe and lands on the wood once; each
        // queue holds one entry, and the probe counts one collision.
        Frames(60);
        // Damage encodes source + count * target, a bird impact count * source + bird.
        Assert.Equal((1, 2 + 17 * 8, 1, 17 * 2 + 8, true, 1), (damage.damageQueue.Size, damage.damageQueue.Buffer[0].damageType, bird.birdImpactQueue.Size, bird.birdImpactQueue.Buffer[0].impactType, fade.fade, fade.collisionCounter));
    }
}

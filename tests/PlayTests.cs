/*
 * Plays the tutorial level through the host's simulated controllers and checks the birds, the
 * slingshot, the aim arc, teleporting and the tutorial. Enter boots without a saved profile,
 * selects a level by index, waits for play and holds the pouch at the right hand. Each test then
 * moves the hands with hand commands, presses the trigger and waits on level state, slingshot
 * flags or posted sounds. Hand positions are given in camera-root space and compared in world
 * space through Scenes.CameraRoot.
 */
using System;
using System.Globalization;
using System.IO;

using Example;
using UnityEngine;
using static Game;

/// <summary>
/// Issue 6, playing a level of the example (Beach-1, the tutorial level): loading, aiming and
/// launching, teleporting and the tutorial, driven through the host's controllers.
/// </summary>
public sealed class PlayTests : IDisposable
{
    readonly string data = Directory.CreateTempSubdirectory("palazzo-play-").FullName;
    Host host;

    public void Dispose() => Directory.Delete(data, true);

    /// <summary>
    /// Read on every use, so tests always see the current level context rather than one captured
    /// earlier.
    /// </summary>
    LevelContext Level => Ep<LevelContext>("levelContext");
    PalazzoComponentSlingshot Slingshot => Ep<PalazzoComponentSlingshot>("slingshot");

    /// <summary>Boots to the start screen, picks the level as level select does and holds the pouch at the right hand.</summary>
    void Enter(int levelIndex)
    {
        host = Boot(data, false);
        SelectLevel(levelIndex);
        // Allows up to 900 frames for the level to load, more than the 300-frame default of the
        // Until helper below.
        Game.Until(host, "Play", 900);
        HoldPouchAtRightHand(host);
    }

    /// <summary>
    /// Polls done for at most frames frames, 300 by default.
    /// </summary>
    void Until(Func<bool> done, int frames = 300) => Game.Until(host, done, frames);

    void Hand(string side, Vector3 p)
    {
        // Invariant formatting keeps dots as decimal separators in the command.
        Assert.True(host.Run(string.Format(CultureInfo.InvariantCulture, "hand {0} {1} {2} {3}", side, p.x, p.y, p.z)));
    }

    /// <summary>
    /// Checks presence only: true if the sound was posted at any point earlier in the test.
    /// </summary>
    static bool Posted(string sound) { return Fabric.EventManager.Instance.Posted.Contains(sound); }

    /// <summary>
    /// Looks up localized text by key, so the assertions follow the shipped strings.
    /// </summary>
    static string Text(string id) { return EvbeDex.Singleton<EvbeDex.Locale>.Instance.GetString(id); }

    [Fact]
    public void BirdsTakeThePlatformAndTheFrontOneJumpsIntoTheSlingshot()
    {
        Enter(0);
        var birds = Level.birds;
        var platform = Ep<PalazzoComponentBirdPlatform>("birdPlatform");
        Until(() => birds[0].flightState == BirdFlightState.InSlingshot);
        Assert.True(Posted("bird/select"));
        // The slingshot is in the left hand, the tension hand is the right one.
        Assert.Equal(SteamVR_Controller.Input(Host.LeftDeviceIndex).transform.pos, Slingshot.transform.localPosition);
        Assert.Equal(SteamVR_Controller.Input(Host.RightDeviceIndex).transform.pos, Ep<TensionHand>("tensionHand").transform.localPosition);

        // After 40 more frames the front bird rests within 1 cm of the projectile location, and
        // the second bird waits within 6 cm of its platform slot.
        host.Frames(40);
        Assert.True(Slingshot.isRubberbandInGrabRange);
        Assert.True(Vector3.Distance(birds[0].transform.position, Slingshot.projectileLocation.position) < 0.01f);
        Assert.Equal(BirdFlightState.OnGround, birds[1].flightState);
        Assert.True(Vector3.Distance(birds[1].transform.position, platform.birdPositions[1].position) < 0.06f);
    }

    [Fact]
    public void AimDropsAWeakPullAndLaunchesAStrongOne()
    {
        Enter(0);
        var bird = Level.birds[0];
        var input = Ep<InputHandler>("inputHandler");
        Until(() => Slingshot.isRubberbandInGrabRange);
        // pullOffset is the gap between the hand's aiming position and its plain position. The
        // bird is expected at the pulled hand plus this gap.
        Vector3 grab = input.GetHandLocalPosition(InputType.TensionHand);
        Vector3 pullOffset = input.GetHandLocalPositionWhileAiming(InputType.TensionHand) - grab;

        // A click is too little pull: the bird stays.
        host.Run("press trigger");
        host.Frames(2);
        Assert.True(Slingshot.isAiming);
        Assert.True(Posted("slingshot/stretch/hard") && Posted("slingshot/grab"));
        host.Run("release trigger");
        host.Frames(2);
        Assert.False(Slingshot.isAiming);
        Assert.Equal(BirdFlightState.InSlingshot, bird.flightState);
        // Releasing a weak pull plays woosh but launches nothing.
        Assert.True(Posted("woosh"));
        Assert.Equal(0, Level.birdCountLaunched);

        host.Run("press trigger");
        host.Frames(1);
        int pulses = SteamVR_Controller.Input(Host.RightDeviceIndex).HapticPulses.Count;
        // A pull of 0.1 m down and 0.3 m back has a length of sqrt(0.01 + 0.09) ≈ 0.316 m, so the
        // expected tension is 0.316 / 0.6 ≈ 0.527.
        Vector3 back = grab + new Vector3(0f, -0.1f, -0.3f);
        Hand("right", back);
        host.Frames(3);
        Vector3 pull = back - grab;
        float tension = pull.magnitude / 0.6f;
        Assert.Equal(tension, Slingshot.tensionMagnitude, 3);
        Assert.True(SteamVR_Controller.Input(Host.RightDeviceIndex).HapticPulses.Count > pulses);
        Vector3 birdAt = bird.transform.position;
        // The bird follows the pulled hand, converted to world space.
        Assert.Equal(Scenes.CameraRoot.TransformPoint(back + pullOffset), birdAt);
        bool arcFromBird = false;
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            // Some active trajectory marker must sit within a millimetre of the bird.
            arcFromBird |= t.name.StartsWith("TrajectoryMarker") && t.gameObject.activeInHierarchy && Vector3.Distance(t.position, birdAt) < 0.001f;
        }
        Assert.True(arcFromBird, "the aim arc starts at the bird");

        host.Run("release trigger");
        host.Frames(1);
        Assert.Equal(BirdFlightState.InFlight, bird.flightState);
        Assert.Equal(1, Level.birdCountLaunched);
        Assert.True(Posted("slingshot/fire"));
        // The launch velocity is 20 × tension along the reverse of the pull, in world space. With
        // tension 0.527 that is about 10.5 m/s, checked to within 1%.
        Vector3 expected = 20.0f * tension * Scenes.CameraRoot.TransformDirection(-pull.normalized);
        Assert.True(Vector3.Distance(expected, bird.rb.velocity) < 0.01f * expected.magnitude, $"{bird.rb.velocity} vs {expected}");
        Assert.False(bird.rb.isKinematic);
    }

    [Fact]
    public void TheBirdLandsWhereTheAimArcEnded()
    {
        Enter(0);
        var input = Ep<InputHandler>("inputHandler");
        var trajectory = Ep<TrajectoryHandler>("trajectoryHandler");
        // A short pull and a long pull each launch the next bird that has not been launched yet.
        foreach (float pull in new[] { 0.3f, 0.6f })
        {
            var bird = Level.birds[Level.birdCountLaunched];
            Until(() => Slingshot.isRubberbandInGrabRange && bird.flightState == BirdFlightState.InSlingshot);
            Vector3 grab = input.GetHandLocalPosition(InputType.TensionHand);
            host.Run("press trigger");
            host.Frames(1);
            // The direction is normalized, so pull is the distance pulled in metres along 0.3 down
            // for every 1 back.
            Hand("right", grab + pull * new Vector3(0f, -0.3f, -1f).normalized);
            host.Frames(3);
            Vector3 end = trajectory.EndPoint;
            host.Run("release trigger");
            Until(() => bird.hasImpacted);
            // The tolerance is the bird's world-space radius: the collider radius times its x
            // scale.
            float radius = bird.GetComponent<SphereCollider>().radius * bird.transform.lossyScale.x;
            float missed = Vector3.Distance(end, bird.transform.position);
            Assert.True(missed < radius, $"pull {pull}: landed {missed} m from the arc's end");
            // Returns the hand to the grab point so the next bird can be grabbed.
            Hand("right", grab);
        }
    }

    [Fact]
    public void PointingAtATeleportPointAndPressingMovesThePlayerBehindAFade()
    {
        Enter(0);
        var points = Level.teleportationPoints;
        // Picks whichever of the first two points is not the current one.
        TeleportationComponent target = points[0].state == TeleportationPointState.Current ? points[1] : points[0];
        var platform = Ep<PalazzoComponentBirdPlatform>("birdPlatform");
        var fade = Ep<CameraFadeComponent>("cameraFadeComponent");
        Until(() => Level.birds[0].flightState == BirdFlightState.InSlingshot);

        // Places the left hand 0.3 m above the target, converted to camera-root space for the hand
        // command.
        Hand("left", Scenes.CameraRoot.InverseTransformPoint(target.transform.position + 0.3f * Vector3.up));
        host.Frames(2);
        Assert.Equal(TeleportationPointState.Hover, target.state);
        Assert.True(Posted("hoover"));
        Assert.Equal(Text("Tutorial-Teleport"), Ep<TutorialComponent>("tutorialComponent").hintText.text);

        host.Run("press trigger");
        host.Frames(1);
        host.Run("release trigger");
        // A press while hovering a teleport point teleports the player instead of starting an aim.
        Assert.False(Slingshot.isAiming);
        Vector3 start = Scenes.CameraRoot.position;
        // Waits up to 60 frames for the rig to move. At that moment the fade must be fully black.
        Until(() => Scenes.CameraRoot.position != start, 60);
        Assert.Equal(1f, fade.currentAlpha, 3);
        Assert.True(Posted("teleport"));
        Assert.Equal(TeleportationPointState.Current, target.state);
        Assert.True(target.hidden);

        Vector3 p = target.transform.position;
        Vector3 head = Scenes.HeadCamera.position;
        // The head ends up directly over the point horizontally. Height is not checked.
        Assert.True(new Vector2(head.x - p.x, head.z - p.z).magnitude < 0.001f);
        // Beach-1's second point places the platform itself: 1 m left, 0.5 m ahead, turned 30 degrees.
        Vector3 expectedPlatform = target.transform.TransformPoint(new Vector3(-1.0f, 0f, 0.5f));
        Assert.True(Vector3.Distance(expectedPlatform, platform.transform.position) < 0.01f);
        Assert.Equal(target.transform.eulerAngles.y + 30f, platform.transform.eulerAngles.y, 1);
        // The waiting bird moves with the platform to its slot.
        Assert.Equal(platform.birdPositions[1].position, Level.birds[1].transform.position);
    }

    [Fact]
    public void TutorialShowsGrabThenPullAndGoesAfterTheFirstLaunch()
    {
        Enter(0);
        var tutorial = Ep<TutorialComponent>("tutorialComponent");
        // One frame for the tutorial to appear.
        host.Frames(1);
        Assert.True(tutorial.gameObject.activeSelf);
        Assert.True(Posted("tutorialshow"));
        Assert.Equal(Text("Tutorial-Grab"), tutorial.hintText.text);

        Until(() => Slingshot.isRubberbandInGrabRange);
        host.Run("press trigger");
        host.Frames(2);
        // Holding the trigger while the band is in grab range switches the hint from Grab to Pull.
        Assert.Equal(Text("Tutorial-Pull"), tutorial.hintText.text);
        host.Run("hand right 0.25 1.2 -0.2");
        host.Frames(2);
        host.Run("release trigger");
        host.Frames(2);
        Assert.Equal(1, Level.birdCountLaunched);
        // The tutorial hides after the first launch.
        Assert.False(tutorial.gameObject.activeSelf);
    }
}

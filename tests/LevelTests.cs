/*
 * Plays the example's levels through the booted game. Each test boots into its own temporary data
 * folder, picks a level through the entry point's private selection callback, skips a pre-level
 * story when one is shown, and then drives play. It moves blocks, launches birds directly and
 * sends hand, head and trigger commands to the host. lc is the entry point's LevelContext, read by
 * reflection after each boot, and its lists of blocks, pigs, birds, fans, balloons and damages are
 * what the assertions inspect. Waits go through Until with a frame cap, so a state that never
 * arrives fails instead of hanging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Example;
using UnityEngine;
using static Game;

/// <summary>
/// Issue 6, playing a level: spawn and despawn, bird abilities, damage and scores, wind and
/// balloons, pig reactions, health bars and look-at, in the example's levels.
/// </summary>
public sealed class LevelTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh folder, removed by
    /// Dispose.
    /// </summary>
    readonly string data = Directory.CreateTempSubdirectory("palazzo-level-").FullName;
    Host host;
    LevelContext lc;

    public void Dispose() => Directory.Delete(data, true);

    /// <summary>
    /// Looks up the private method whose parameter types match the arguments' runtime types; with
    /// no arguments it finds the parameterless overload.
    /// </summary>
    void Call(string name, params object[] args) { typeof(PalazzoEntryPoint).GetMethod(name, Any, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(EntryPoint, args); }

    void Until(Func<bool> done, int frames = 900) => Game.Until(host, done, frames);

    // Boots to the start screen as an owner, then picks the level the way level select does.
    void Enter(int levelIndex, Action beforeSpawn = null)
    {
        host = Boot(data, true);
        lc = Ep<LevelContext>("levelContext");
        // Runs after boot but before selection, so edits to level prefabs are in place when the
        // level spawns.
        beforeSpawn?.Invoke();
        SelectLevel(levelIndex);
        // Levels with a story stop at ShowStory first; calling the story's end handler skips it
        // straight to spawning.
        Until(() => Host.GameState() == "ShowStory" || Host.GameState() == "SpawnLevel");
        if (Host.GameState() == "ShowStory") Call("OnClickEndPreLevelStory");
    }

    void Play() { Until(() => Host.GameState() == "Play"); }

    // As a player launches: the level has settled and the first bird has landed in the slingshot.
    void Ready() { Until(() => Host.GameState() == "Play" && lc.birds[0].anim.TriggersSet.Intersect(new[] { "IdleSlingshot", "IdleInTensionHand" }).Any()); }

    // Launched as the slingshot does it, from a level position.
    PalazzoComponentBird Launch(BlockType type, Vector3 at, Vector3 velocity)
    {
        // Takes the first bird of the type that is not yet launched; the < comparison depends on
        // the pre-launch states coming before Launched in the enum.
        var bird = lc.birds.First(b => b.levelBlock.BlockType == type && b.flightState < BirdFlightState.Launched);
        bird.transform.localPosition = at;
        // The launch hook runs before the bird is marked in flight and counted, as in the
        // slingshot's own order.
        Ep<PalazzoTriggers>("palazzoTriggers").OnBirdLaunch(bird);
        bird.flightState = BirdFlightState.InFlight;
        lc.birdCountLaunched++;
        bird.rb.velocity = velocity;
        return bird;
    }

    /// <summary>
    /// A single right-hand click, with press and release one frame apart.
    /// </summary>
    void Trigger() { host.Run("press trigger right"); host.Frames(1); host.Run("release trigger right"); }

    [Fact]
    public void SpawnsInOrderThenDespawnsWithoutLeftovers()
    {
        // The first star threshold is zeroed on the prefab, yet the spawned level reports 5000
        // below, so spawning replaces it.
        Enter(2, () => Ep<PalazzoComponentLevel[]>("levelPrefabs")[2].levelSettings.scoreStar1 = 0);
        var seen = new List<PalazzoComponentLevelBlock>();
        while (Host.GameState() == "SpawnLevel")
        {
            host.Frames(1);
            // Records blocks in the order they become active, skipping teleport points and ones
            // already seen.
            seen.AddRange(lc.blocks.Where(b => b.gameObject.activeSelf && b.optionalTeleportationComponent == null && !seen.Contains(b)));
            bool physicsOn = lc.blocks.Any(b => b.optionalBirdComponent == null && b.optionalTeleportationComponent == null && b.col.enabled);
            // Physics on any plain block must not come before every bird is shown.
            Assert.True(!physicsOn || lc.birds.All(b => b.gameObject.activeSelf));
            // Once birds appear, the first balloon's joint is already attached.
            if (lc.birds.Any(b => b.gameObject.activeSelf)) Assert.NotNull(lc.balloons[0].joint.connectedBody);
        }
        // Kind is 0 for plain blocks, 1 for pigs and 2 for birds, so the sorted check requires
        // plain blocks, then pigs, then birds.
        int Kind(PalazzoComponentLevelBlock b) => b.optionalPigComponent ? 1 : b.optionalBirdComponent ? 2 : 0;
        Assert.Equal(seen.Select(Kind).OrderBy(k => k), seen.Select(Kind));
        var plain = seen.Where(b => Kind(b) == 0).Select(b => b.transform.localPosition.sqrMagnitude).ToList();
        // Plain blocks appear nearest to the level origin first; squared length keeps the same
        // order without a square root.
        Assert.Equal(plain.OrderBy(d => d), plain);
        // Ten blocks are seen, and ten plus two gives twelve.
        Assert.Equal(12, seen.Count + 2);
        var fan = lc.fans[0];
        Assert.Equal((4f, 3f), (fan.range, fan.speed));
        Assert.Equal(TeleportationPointState.Current, lc.teleportationPoints.Single(p => p.transform.localPosition.z == -8f).state);
        Assert.Equal(5000, lc.level.levelSettings.scoreStar1);
        // After spawning only birds may keep kinematic bodies.
        Assert.True(lc.blocks.All(b => b.optionalRigidbody == null || b.optionalBirdComponent || !b.optionalRigidbody.isKinematic));

        Transform level = lc.level.transform;
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        // Console output is captured so the despawn can be checked for any line mentioning
        // lingering objects.
        Console.SetOut(log);
        try
        {
            // A throwaway button of type LevelSelect is passed as if the scoreboard had sent it.
            var button = new GameObject("b").AddComponent<ScoreboardButton>();
            button.buttonType = ScoreBoardButtonType.LevelSelect;
            Call("OnClickLevelGui", button);
            Until(() => Host.GameState() == "SelectLevel");
        }
        finally
        {
            // Restored in finally, so a failed wait does not leave the console redirected for
            // later tests.
            Console.SetOut(stdout);
        }
        // The destroyed level compares equal to null through the engine's overloaded equality.
        Assert.True(level == null && lc.level == null);
        Assert.DoesNotContain("lingering", log.ToString());
        Assert.Empty(lc.blocks.Concat<object>(lc.pigs).Concat(lc.birds).Concat(lc.fans).Concat(lc.balloons).Concat(lc.damages));
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<PalazzoComponentLevelBlock>(), b => b.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TriggerFiresEachBirdsAbility()
    {
        Enter(4);
        Play();
        // Red is sent straight up at 6 m/s; its trigger does nothing, so the bird simply flies
        // until it dies.
        var red = Launch(BlockType.Red, new Vector3(-6f, 4f, -6f), new Vector3(0f, 6f, 0f));
        host.Frames(2);
        Trigger();
        Assert.False(red.hasUsedSpecialAbility);
        Until(() => red.flightState == BirdFlightState.Dead, 700);

        var yellow = Launch(BlockType.Yellow, new Vector3(-6f, 4f, -6f), new Vector3(0f, 6f, 0f));
        host.Frames(2);
        Trigger();
        // Yellow's ability sets its speed to exactly 30.
        Assert.Equal(30f, yellow.rb.velocity.magnitude, 0);
        Assert.True(yellow.optionalSpeedTrail.gameObject.activeSelf);

        var blue = Launch(BlockType.Blue, new Vector3(6f, 4f, -6f), new Vector3(0f, 6f, 0f));
        host.Frames(2);
        Trigger();
        // Blue splits into three blue birds in flight, all moving at the original's speed to one
        // decimal.
        var split = lc.birds.Where(b => b.levelBlock.BlockType == BlockType.Blue && b.flightState == BirdFlightState.InFlight).ToList();
        Assert.Equal(3, split.Count);
        Assert.All(split, b => Assert.Equal(blue.rb.velocity.magnitude, b.rb.velocity.magnitude, 1));

        var black = Launch(BlockType.Black, new Vector3(0f, 4f, -6f), new Vector3(0f, 6f, 0f));
        host.Frames(2);
        Trigger();
        // Black explodes within three frames of the trigger and posts its destroy sound.
        host.Frames(3);
        Assert.Equal(BirdFlightState.Dead, black.flightState);
        Assert.Contains("bird/black/destroy", Fabric.EventManager.Instance.Posted);
    }

    [Fact]
    public void BirdHitsDamageScoreAndExplode()
    {
        Enter(1);
        Ready();
        var pig = lc.pigs.Single(p => p.transform.localPosition.x > 0f);
        var damage = pig.levelBlock.optionalDamageComponent;
        Assert.Equal(1f, damage.optionalHealthBar.mainProgress);
        // Placed 0.6 to the pig's right and moving left at 3.5, so the red bird hits it almost at
        // once.
        Launch(BlockType.Red, pig.transform.localPosition + new Vector3(0.6f, 0f, 0f), new Vector3(-3.5f, 0f, 0f));
        Until(() => damage.health < damage.maxHealth, 60);
        // The first damage switches the pig to its half-broken material; the health bar catches up
        // one frame later.
        Assert.Equal(pig.halfBrokenMaterial, pig.skinnedMeshRenderer.sharedMaterial);
        host.Frames(1);
        Assert.True(damage.optionalHealthBar.mainProgress < 1f);
        Vector3 toHead = lc.level.transform.InverseTransformPoint(Scenes.HeadCamera.position).normalized;
        // The bar faces away from the head, within one degree, using the head's direction from the
        // level origin.
        Assert.True(Vector3.Angle(-toHead, damage.optionalHealthBar.renderer.transform.forward) < 1f);

        // Into the TNT under the pig: it blows up, kills what is close and hurts and pushes the rest.
        var tnt = lc.blocks.Single(b => b.BlockType == BlockType.Tnt);
        var other = lc.pigs.Single(p => p != pig);
        Vector3 before = other.transform.localPosition;
        // Yellow starts one unit right of the TNT, flying left at 30.
        Launch(BlockType.Yellow, tnt.transform.localPosition + new Vector3(1f, 0f, 0f), new Vector3(-30f, 0f, 0f));
        Until(() => lc.pigs.Count == 1, 60);
        host.Frames(2);
        // Two blocks at 5000 each and one pig at 50000 are scored, matching the 50,000 popup.
        Assert.Equal((2 * 5000, 50000), (lc.blockScore, lc.pigScore));
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ScoreEffectComponent>(), e => e.scoreText.text == "50,000" && e.gameObject.activeSelf);
        Assert.Equal(other.halfBrokenMaterial, other.skinnedMeshRenderer.sharedMaterial);
        Assert.Contains(lc.damages, d => d.damageState == DamageState.HalfBroken && d.meshFilter.sharedMesh == d.optionalHalfBrokenMesh);
        Assert.True(other.transform.localPosition.x < before.x);

        // The pig left dropped below the level dies.
        other.transform.localPosition = new Vector3(0f, -20f, 0f);
        // A pig below the level dies within ten frames, and the second pig doubles the pig score
        // to 100000.
        Until(() => lc.pigs.Count == 0, 10);
        Assert.Equal(100000, lc.pigScore);
    }

    [Fact]
    public void WaterSinksABlockAndTheBlackFuseExplodes()
    {
        Enter(3);
        Ready();
        // Black is dropped onto the level so that its impact starts the fuse.
        var black = Launch(BlockType.Black, new Vector3(0f, 1f, 0f), new Vector3(0f, -3f, 0f));
        var ice = lc.blocks.Single(b => b.BlockType == BlockType.Ice && b.transform.localPosition.z > 0.5f);
        // At x 40 the ice block is in the water, which sinks it; its removal scores 5000.
        ice.transform.localPosition = new Vector3(40f, 0.5f, 0f);
        Until(() => !lc.blocks.Contains(ice), 60);
        Assert.Equal(5000, lc.blockScore);
        Until(() => black.hasImpacted, 60);
        host.Seconds(2.8f);
        // Black's fuse lasts between 2.8 s and 3.2 s after impact: still flying with two pigs left
        // at 2.8, dead with none left at 3.2.
        Assert.Equal((2, BirdFlightState.InFlight), (lc.pigs.Count, black.flightState));
        host.Seconds(0.4f);
        Assert.Equal((0, BirdFlightState.Dead), (lc.pigs.Count, black.flightState));
    }

    [Fact]
    public void FansPushAndMarkPigsWhileBalloonsFloatOnCurvedRopes()
    {
        Enter(2);
        Play();
        var pig = lc.pigs[0];
        float x = pig.transform.localPosition.x;
        // Waits until the pig is marked inside the fan, then checks that ten more frames push it
        // toward positive x.
        Until(() => pig.inFan, 60);
        host.Frames(10);
        Assert.True(pig.transform.localPosition.x > x);

        var balloon = lc.balloons[0];
        Assert.Equal(-balloon.rb.GetComponent<Collider>().bounds.extents.y, balloon.joint.anchor.y, 3); // the rope hangs from its bottom
        float top = balloon.transform.localPosition.y;
        // Lowered by 0.4, the balloon floats back to within 0.05 of its height in two seconds.
        balloon.transform.localPosition -= new Vector3(0f, 0.4f, 0f);
        host.Seconds(2f);
        Assert.True(balloon.transform.localPosition.y > top - 0.05f);
        // The rope's ten points run from the balloon body to the joint's anchor.
        var rope = Enumerable.Range(0, 10).Select(balloon.rope.GetPosition).ToArray();
        Vector3 anchor = balloon.joint.connectedBody.transform.TransformPoint(balloon.joint.connectedAnchor);
        Assert.Equal(0f, Vector3.Distance(balloon.rb.position, rope[0]), 2);
        Assert.Equal(0f, Vector3.Distance(anchor, rope[9]), 2);
        // A non-zero cross product puts the middle point off the straight line between the ends,
        // so the rope is curved.
        Assert.True(Vector3.Cross(rope[9] - rope[0], rope[4] - rope[0]).magnitude > 0.01f);

        // The outward push grows with the distance from the wind axis alone, not with the way along it:
        // three times as far out, it is many times as strong.
        Transform vortex = lc.fans[0].windVortex.transform;
        // Places the pig one unit along the wind axis and r out to the side, then clears its
        // velocity and wakes it. After two frames it returns the outward speed gained.
        float Push(float r)
        {
            pig.rb.position = pig.transform.position = vortex.position + vortex.forward + r * vortex.right;
            pig.rb.velocity = Vector3.zero;
            pig.rb.WakeUp();
            host.Frames(2);
            return Vector3.Dot(pig.rb.velocity, vortex.right);
        }
        // This first call only moves the pig back into the wind; its result is discarded.
        Push(0.4f); // back in the wind
        float near = Push(0.2f), far = Push(0.6f);
        // Tripling r from 0.2 to 0.6 must give more than eight times the push, far above the three
        // times a linear law would give.
        Assert.True(far > 8f * near, $"{far} vs {near}");
    }

    [Fact]
    public void PigsFearTheAimLaughAtMissesFlinchThenTaunt()
    {
        Enter(0);
        Play();
        HoldPouchAtRightHand(host);
        var pig = lc.pigs[0];
        // Only an arc ending near the pig scares it: at the grab it ends at the player's feet.
        Until(() => Ep<PalazzoComponentSlingshot>("slingshot").isRubberbandInGrabRange);
        // Grabbing alone leaves the pig in Wait.
        host.Run("press trigger right");
        host.Frames(1);
        Assert.Equal(PigReactionState.Wait, pig.reactionState);
        // Pulling to this hand position aims the arc near the pig, which scares it and starts its
        // particles.
        host.Run("hand right 0.25 1.2 -0.2");
        host.Frames(1);
        Assert.Equal(PigReactionState.Scared, pig.reactionState);
        Assert.True(pig.scaredParticleSystem.isPlaying);
        Until(() => Fabric.EventManager.Instance.Posted.Contains("minionpig/idle/scared"), 60);
        // A slightly different pull moves the arc off the pig, returning it to Wait.
        host.Run("hand right 0.25 1.3 -0.3");
        host.Frames(1);
        Assert.Equal(PigReactionState.Wait, pig.reactionState);
        // Released back at the grab point, the bird drops into the pouch.
        host.Run("hand right 0.25 1.2 0.3");
        host.Run("release trigger right");

        // Dropped, it screams and falls until it lands.
        pig.transform.localPosition += 0.5f * Vector3.up;
        // Lifted 0.5, the pig falls screaming; landing ends the scream and posts the fall sound's
        // stop.
        Until(() => pig.screaming && pig.reactionState == PigReactionState.Fall, 60);
        Until(() => !pig.screaming && pig.reactionState == PigReactionState.Wait, 120);
        Assert.Contains("Fall", pig.anim.TriggersSet);
        Assert.Contains(Fabric.EventManager.Instance.Lines, l => l.StartsWith("minionpig/idle/fall StopSound"));
        host.Frames(30); // settled, so no landing impact counts once birds fly

        // A bird far to the side makes the pig happy at the miss; one dropping close by makes it
        // flinch, then get mad and finally taunt.
        Launch(BlockType.Red, new Vector3(5f, 1f, 0f), new Vector3(2f, 0f, 0f));
        Until(() => pig.anim.TriggersSet.Contains("Happy"), 120);
        Launch(BlockType.Red, new Vector3(1f, 1.5f, 0f), new Vector3(0f, -3f, 0f));
        Until(() => pig.anim.TriggersSet.Contains("Flinch"), 120);
        Until(() => pig.anim.TriggersSet.Contains("Mad"), 60);
        Until(() => pig.anim.TriggersSet.Contains("Taunt"), 700);
        Until(() => Fabric.EventManager.Instance.Posted.Contains("minionpig/idle/taunt"), 30);
    }

    [Fact]
    public void LookingCharactersTurnEyesAndNeckToTheirTargets()
    {
        Enter(0);
        Play();
        var character = lc.pigs[0].character;
        Until(() => character.anim.GetBool("LookAtPlayer"), 120);
        // Every look target becomes the head camera, so all characters aim at the moved head.
        Array.Fill(Ep<Transform[]>("characterLookAtTargets"), Scenes.HeadCamera);
        // For each head position, after 60 frames, the eye and the neck must point closer to the
        // head than they did before the move.
        foreach (string head in new[] { "head -3 1.7 0", "head 3 1.7 0", "head 0 0.2 0" })
        {
            Quaternion eye = character.leftEye.rotation, neck = character.neck.rotation;
            host.Run(head);
            host.Frames(60);
            Vector3 eyeToHead = Scenes.HeadCamera.position - character.leftEye.position, neckToHead = Scenes.HeadCamera.position - character.neck.position;
            Assert.True(Vector3.Angle(eyeToHead, eye * Vector3.forward) > Vector3.Angle(eyeToHead, character.leftEye.forward));
            Assert.True(Vector3.Angle(neckToHead, neck * Vector3.forward) > Vector3.Angle(neckToHead, character.neck.forward));
        }
    }
}

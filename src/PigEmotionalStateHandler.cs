/*
 * Each Tick makes two passes over the level's lists. The first judges each launched bird once:
 * pigs near its impact flinch, and if none was near, every pig turns happy. The second runs a
 * state machine per pig on reactionState, where screaming and falling follow the rigidbody
 * velocity and a pending reaction ends once the delayed animation held by the triggers has run.
 * Reset empties the judged list and stops any scream still playing.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the pigs react to what happens in the level: scared while the player aims near them, a
/// flinch and then anger when a bird hits near them, joy when a bird misses them all, screams and
/// falls while they move, now and then a show off, and a taunt once every bird is spent.
/// Reactions are delayed a little at random so pigs do not act in unison.
/// </summary>
public sealed class PigEmotionalStateHandler
{
    /// <summary>
    /// Measured between the local positions of pig and bird; SCARE_DISTANCE is instead measured
    /// between the pig's world position and the trajectory end point.
    /// </summary>
    const float NEAR_HIT_DISTANCE = 1.5f;
    const float MAX_REACTION_DELAY = 0.3f;
    const float SCARE_DISTANCE = 1.5f;
    const float SCREAM_SPEED = 2.5f;
    const float FALL_SPEED = 1.0f;
    /// <summary>
    /// Turned into a per-frame chance of SHOW_OFFS_PER_SECOND times deltaTime; at 60 frames per
    /// second that is about 0.00083, so a waiting pig shows off about once in 20 seconds.
    /// </summary>
    const float SHOW_OFFS_PER_SECOND = 0.05f;

    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly PalazzoComponentSlingshot slingshot;
    readonly TrajectoryHandler trajectoryHandler;
    /// <summary>
    /// Birds whose first hit, or whose end without one, the pigs have already reacted to.
    /// </summary>
    readonly List<PalazzoComponentBird> judgedBirds = new List<PalazzoComponentBird>(16);


    public PigEmotionalStateHandler(LevelContext levelContext, PalazzoTriggers palazzoTriggers, InputHandler inputHandler, PalazzoComponentSlingshot slingshot, TrajectoryHandler trajectoryHandler)
    {
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.slingshot = slingshot;
        this.trajectoryHandler = trajectoryHandler;
    }


    public void Tick()
    {
        var pigs = levelContext.pigs;
        var birds = levelContext.birds;
        // Starts true, so a level whose bird list is empty counts as spent and every waiting pig
        // taunts.
        var birdsSpent = true;
        for (int i = 0, ni = birds.Count; i < ni; i++)
        {
            var bird = birds[i];
            birdsSpent &= bird.flightState == BirdFlightState.Dead;
            // && binds tighter than ||: a bird is skipped while not yet in flight, while alive
            // without an impact, or once judged, so it is judged at its first impact or at its
            // death, whichever comes first.
            if (bird.flightState < BirdFlightState.InFlight || !bird.hasImpacted && bird.flightState != BirdFlightState.Dead || judgedBirds.Contains(bird))
            {
                continue;
            }
            judgedBirds.Add(bird);

            // A bird that died without an impact fails the hasImpacted test for every pig and
            // counts as a miss, as does an impact farther than NEAR_HIT_DISTANCE from all pigs.
            var missed = true;
            for (int j = 0, nj = pigs.Count; j < nj; j++)
            {
                var pig = pigs[j];
                if (bird.hasImpacted && Vector3.Distance(pig.transform.localPosition, bird.transform.localPosition) < NEAR_HIT_DISTANCE)
                {
                    missed = false;
                    ChangeState(pig, PigReactionState.Flinch);
                    palazzoTriggers.OnPigFlinchReaction(pig, Random.Range(0.0f, MAX_REACTION_DELAY));
                }
            }
            // Having missed in the loop condition makes this loop run zero times after any near
            // hit.
            for (int j = 0, nj = pigs.Count; missed && j < nj; j++)
            {
                ChangeState(pigs[j], PigReactionState.Happy);
                palazzoTriggers.OnPigHappyReaction(pigs[j], Random.Range(0.0f, MAX_REACTION_DELAY));
            }
        }

        for (int i = 0, ni = pigs.Count; i < ni; i++)
        {
            var pig = pigs[i];
            // A pending reaction has played once the triggers no longer hold it.
            var reactionPlayed = pig.animationToPlayAfterDelay == null;
            var velocity = pig.rb.velocity;
            var threatened = slingshot.isAiming && Vector3.Distance(pig.transform.position, trajectoryHandler.EndPoint) < SCARE_DISTANCE;
            // Toggles only when the speed test disagrees with the flag, so each crossing of
            // SCREAM_SPEED fires one start or one stop; e.g. speed 3 while not screaming gives
            // true != false and starts.
            if (velocity.magnitude > SCREAM_SPEED != pig.screaming)
            {
                Scream(pig, !pig.screaming);
            }
            // Falling overrides any reaction, Scared included, through ChangeState; the state
            // check keeps OnPigFallStart to once per fall.
            if (velocity.y < -FALL_SPEED && pig.reactionState != PigReactionState.Fall)
            {
                ChangeState(pig, PigReactionState.Fall);
                palazzoTriggers.OnPigFallStart(pig);
            }
            switch (pig.reactionState)
            {
            case PigReactionState.Wait:
                // Taunt wins over Scared, which wins over a show off; no case below leaves Taunt.
                if (birdsSpent)
                {
                    pig.reactionState = PigReactionState.Taunt;
                    palazzoTriggers.OnPigSurviveAtLevelEnd(pig, Random.Range(0.0f, MAX_REACTION_DELAY));
                }
                else if (threatened)
                {
                    pig.reactionState = PigReactionState.Scared;
                    pig.scaredParticleSystem.Play();
                    palazzoTriggers.OnPigScaredReaction(pig, Random.Range(0.0f, MAX_REACTION_DELAY));
                }
                else if (Random.value < SHOW_OFFS_PER_SECOND * Time.deltaTime)
                {
                    pig.reactionState = PigReactionState.ShowOff;
                    palazzoTriggers.OnPigShowOffReaction(pig, Random.Range(0.0f, MAX_REACTION_DELAY));
                }
                break;

            case PigReactionState.Scared:
                if (!threatened)
                {
                    ChangeState(pig, PigReactionState.Wait);
                }
                break;

            case PigReactionState.Fall:
                if (velocity.y >= -FALL_SPEED)
                {
                    pig.reactionState = PigReactionState.Wait;
                    palazzoTriggers.OnPigFallStop(pig);
                }
                break;

            // The flinch plays first; anger follows only once its delayed animation has run.
            case PigReactionState.Flinch:
                if (reactionPlayed)
                {
                    pig.reactionState = PigReactionState.Mad;
                    palazzoTriggers.OnPigMadReaction(pig, Random.Range(0.0f, MAX_REACTION_DELAY));
                }
                break;

            case PigReactionState.Happy:
            case PigReactionState.Mad:
            case PigReactionState.ShowOff:
                if (reactionPlayed)
                {
                    pig.reactionState = PigReactionState.Wait;
                }
                break;
            }
        }
    }


    public void Reset()
    {
        judgedBirds.Clear();
        var pigs = levelContext.pigs;
        for (int i = 0, ni = pigs.Count; i < ni; i++)
        {
            if (pigs[i].screaming)
            {
                Scream(pigs[i], false);
            }
        }
    }


    void Scream(PalazzoComponentPig pig, bool start)
    {
        pig.screaming = start;
        var boss = pig.levelBlock.BlockType == BlockType.BossPig;
        if (start && boss)
        {
            palazzoTriggers.OnBossPigScreamReactionStart(pig);
        }
        else if (start)
        {
            palazzoTriggers.OnPigScreamReactionStart(pig);
        }
        else if (boss)
        {
            palazzoTriggers.OnBossPigScreamReactionStop(pig);
        }
        else
        {
            palazzoTriggers.OnPigScreamReactionStop(pig);
        }
    }


    /// <summary>
    /// Only leaving Scared needs cleanup; the direct assignments in Tick all start from other
    /// states, so they skip this.
    /// </summary>
    static void ChangeState(PalazzoComponentPig pig, PigReactionState state)
    {
        if (pig.reactionState == PigReactionState.Scared)
        {
            pig.scaredParticleSystem.Stop();
        }
        pig.reactionState = state;
    }
}

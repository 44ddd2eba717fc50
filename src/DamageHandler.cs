/*
 * Resolves impacts, explosions and deaths for level blocks, pigs and birds once per physics step,
 * and counts down bird lifetimes once per frame. FixedTick drains the bird impact queue into
 * per-bird totals and adjusts bird velocity and fuses. It then drains the block damage queue into
 * accumulated damage, applies that damage to health and broken looks, detonates queued explosions,
 * collects pigs and fans that fell below the level, and finally scores and destroys dead blocks.
 * The impact type carried by each queue entry is the index into both lookup tables. The lists held
 * by levelContext are shared and shrink here as objects are removed.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class DamageHandler {
    /// <summary>
    /// Both tables hold blockTypeCount * (1 + blockTypeCount) entries, so any index a + b *
    /// blockTypeCount with a below blockTypeCount and b from 0 up to blockTypeCount fits.
    /// </summary>
    static readonly int impactLookupLength = BlockTypeHelper.blockTypeCount * (1 + BlockTypeHelper.blockTypeCount);

    readonly ARTransforms arTransforms;
    readonly LevelContext levelContext;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly LevelBlockFactory levelBlockFactory;
    readonly DamageQueue damageQueue;
    readonly BirdImpactQueue birdImpactQueue;
    readonly float impactMagnitudeThreshold;
    readonly LevelBlockHelper levelBlockHelper;
    readonly HealthBarData healthBarData;
    /// <summary>
    /// Damage multiplier applied to an impact's magnitude, indexed by impact type.
    /// </summary>
    readonly float[] impactDamageMultiplierLookup;
    /// <summary>
    /// Share of the pre-impact bird velocity kept after an impact, indexed by impact type.
    /// </summary>
    readonly float[] impactVelocityRetainLookup;
    /// <summary>
    /// Reused every step and cleared at its end, so a step allocates no new lists.
    /// </summary>
    readonly List<DamageComponent> damageBlocksToDestroy;
    readonly List<ExplosionComponent> explosionsToDetonate;
    /// <summary>
    /// Depth below the level root after which pigs and fans are removed.
    /// </summary>
    float maxDistanceBelowLevelForBlocks;
    int scoreMultiplier;

    public DamageHandler(ARTransforms arTransforms, InputHandler inputHandler, LevelContext levelContext, PalazzoTriggers palazzoTriggers, LevelBlockFactory levelBlockFactory, DamageSettings damageSettings, DamageQueue damageQueue, BirdImpactQueue birdImpactQueue, float impactMagnitudeThreshold, LevelBlockHelper levelBlockHelper, HealthBarData healthBarData){
        this.arTransforms = arTransforms;
        this.levelContext = levelContext;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.levelBlockFactory = levelBlockFactory;
        this.damageQueue = damageQueue;
        this.birdImpactQueue = birdImpactQueue;
        this.impactMagnitudeThreshold = impactMagnitudeThreshold;
        this.levelBlockHelper = levelBlockHelper;
        this.healthBarData = healthBarData;
        // Every impact type not set below deals full damage (multiplier 1) and keeps no velocity
        // (retain 0).
        impactDamageMultiplierLookup = new float[impactLookupLength];
        impactVelocityRetainLookup = new float[impactLookupLength];

        for(var i = 0; i < impactLookupLength; i++){
            impactDamageMultiplierLookup[i] = 1.0f;
            impactVelocityRetainLookup[i] = 0.0f;
        }

        // Each entry sits at offset + row * length, for example 8 + 2 * length; the trailing
        // comments name each pair.
        var length = BlockTypeHelper.blockTypeCount;

        // Damage

        impactDamageMultiplierLookup[8 + 1 * length] = damageSettings.redIceDamageMult; // DamageType_from_block_red_block_ice_dyn
        impactDamageMultiplierLookup[8 + 2 * length] = damageSettings.redWoodDamageMult; // DamageType_from_block_red_block_wood_dyn
        impactDamageMultiplierLookup[8 + 3 * length] = damageSettings.redRockDamageMult; // DamageType_from_block_red_block_rock_dyn
        impactDamageMultiplierLookup[8 + 14 * length] = damageSettings.redBossPigDamageMult; // DamageType_from_block_red_block_boss_pig
        // The rock_Unique row reuses the ordinary rock settings.
        impactDamageMultiplierLookup[8 + 15 * length] = damageSettings.redRockDamageMult; // DamageType_from_block_red_block_rock_Unique

        impactDamageMultiplierLookup[9 + 1 * length] = damageSettings.yellowIceDamageMult; // DamageType_from_block_yellow_block_ice_dyn
        impactDamageMultiplierLookup[9 + 2 * length] = damageSettings.yellowWoodDamageMult; // DamageType_from_block_yellow_block_wood_dyn
        impactDamageMultiplierLookup[9 + 3 * length] = damageSettings.yellowRockDamageMult; // DamageType_from_block_yellow_block_rock_dyn
        impactDamageMultiplierLookup[9 + 14 * length] = damageSettings.yellowBossPigDamageMult; // DamageType_from_block_yellow_block_boss_pig
        impactDamageMultiplierLookup[9 + 15 * length] = damageSettings.yellowRockDamageMult; // DamageType_from_block_yellow_block_rock_Unique

        impactDamageMultiplierLookup[10 + 1 * length] = damageSettings.blueIceDamageMult; // DamageType_from_block_blue_block_ice_dyn
        impactDamageMultiplierLookup[10 + 2 * length] = damageSettings.blueWoodDamageMult; // DamageType_from_block_blue_block_wood_dyn
        impactDamageMultiplierLookup[10 + 3 * length] = damageSettings.blueRockDamageMult; // DamageType_from_block_blue_block_rock_dyn
        impactDamageMultiplierLookup[10 + 14 * length] = damageSettings.blueBossPigDamageMult; // DamageType_from_block_blue_block_boss_pig
        impactDamageMultiplierLookup[10 + 15 * length] = damageSettings.blueRockDamageMult; // DamageType_from_block_blue_block_rock_Unique

        impactDamageMultiplierLookup[11 + 1 * length] = damageSettings.blackIceDamageMult; // DamageType_from_block_black_block_ice_dyn
        impactDamageMultiplierLookup[11 + 2 * length] = damageSettings.blackWoodDamageMult; // DamageType_from_block_black_block_wood_dyn
        impactDamageMultiplierLookup[11 + 3 * length] = damageSettings.blackRockDamageMult; // DamageType_from_block_black_block_rock_dyn
        impactDamageMultiplierLookup[11 + 14 * length] = damageSettings.blackBossPigDamageMult; // DamageType_from_block_black_block_boss_pig
        impactDamageMultiplierLookup[11 + 15 * length] = damageSettings.blackRockDamageMult; // DamageType_from_block_black_block_rock_Unique

        // Velocity Retain

        impactVelocityRetainLookup[8 + 1 * length] = damageSettings.redIceVelocityRetain; // DamageType_from_block_red_block_ice_dyn
        impactVelocityRetainLookup[8 + 2 * length] = damageSettings.redWoodVelocityRetain; // DamageType_from_block_red_block_wood_dyn
        impactVelocityRetainLookup[8 + 3 * length] = damageSettings.redRockVelocityRetain; // DamageType_from_block_red_block_rock_dyn
        impactVelocityRetainLookup[8 + 14 * length] = damageSettings.redBossPigVelocityRetain; // DamageType_from_block_red_block_boss_pig
        // Balloon rows exist only in the retain table, so balloon impacts still deal the default
        // damage multiplier of 1.
        impactVelocityRetainLookup[8 + 7 * length] = damageSettings.redBalloonVelocityRetain; // DamageType_from_block_red_block_balloon
        impactVelocityRetainLookup[8 + 15 * length] = damageSettings.redRockVelocityRetain; // DamageType_from_block_red_block_rock_Unique

        impactVelocityRetainLookup[9 + 1 * length] = damageSettings.yellowIceVelocityRetain; // DamageType_from_block_yellow_block_ice_dyn
        impactVelocityRetainLookup[9 + 2 * length] = damageSettings.yellowWoodVelocityRetain; // DamageType_from_block_yellow_block_wood_dyn
        impactVelocityRetainLookup[9 + 3 * length] = damageSettings.yellowRockVelocityRetain; // DamageType_from_block_yellow_block_rock_dyn
        impactVelocityRetainLookup[9 + 14 * length] = damageSettings.yellowBossPigVelocityRetain; // DamageType_from_block_yellow_block_boss_pig
        impactVelocityRetainLookup[9 + 7 * length] = damageSettings.yellowBalloonVelocityRetain; // DamageType_from_block_yellow_block_balloon
        impactVelocityRetainLookup[9 + 15 * length] = damageSettings.yellowRockVelocityRetain; // DamageType_from_block_yellow_block_rock_Unique

        impactVelocityRetainLookup[10 + 1 * length] = damageSettings.blueIceVelocityRetain; // DamageType_from_block_blue_block_ice_dyn
        impactVelocityRetainLookup[10 + 2 * length] = damageSettings.blueWoodVelocityRetain; // DamageType_from_block_blue_block_wood_dyn
        impactVelocityRetainLookup[10 + 3 * length] = damageSettings.blueRockVelocityRetain; // DamageType_from_block_blue_block_rock_dyn
        impactVelocityRetainLookup[10 + 14 * length] = damageSettings.blueBossPigVelocityRetain; // DamageType_from_block_blue_block_boss_pig
        impactVelocityRetainLookup[10 + 7 * length] = damageSettings.blueBalloonVelocityRetain; // DamageType_from_block_blue_block_balloon
        impactVelocityRetainLookup[10 + 15 * length] = damageSettings.blueRockVelocityRetain; // DamageType_from_block_blue_block_rock_Unique

        impactVelocityRetainLookup[11 + 1 * length] = damageSettings.blackIceVelocityRetain; // DamageType_from_block_black_block_ice_dyn
        impactVelocityRetainLookup[11 + 2 * length] = damageSettings.blackWoodVelocityRetain; // DamageType_from_block_black_block_wood_dyn
        impactVelocityRetainLookup[11 + 3 * length] = damageSettings.blackRockVelocityRetain; // DamageType_from_block_black_block_rock_dyn
        impactVelocityRetainLookup[11 + 14 * length] = damageSettings.blackBossPigVelocityRetain; // DamageType_from_block_black_block_boss_pig
        impactVelocityRetainLookup[11 + 7 * length] = damageSettings.blackBalloonVelocityRetain; // DamageType_from_block_black_block_balloon
        impactVelocityRetainLookup[11 + 15 * length] = damageSettings.blackRockVelocityRetain; // DamageType_from_block_black_block_rock_Unique

        damageBlocksToDestroy = new List<DamageComponent>(128);
        explosionsToDetonate = new List<ExplosionComponent>(16);
        // Converted once here from 10 AR-world units into level units.
        maxDistanceBelowLevelForBlocks = arTransforms.ARWorldToLevelWorld(10.0f);
        scoreMultiplier = damageSettings.scoreMultiplier;
    }

    public void FixedTick(){
        var deltaTime = Time.fixedDeltaTime;
        var blocks = levelContext.blocks;
        var damages = levelContext.damages;
        var fans = levelContext.fans;
        var balloons = levelContext.balloons;
        var pigs = levelContext.pigs;
        var birds = levelContext.birds;

        // Several impacts on one bird in a step are summed, and the retain value is weighted by
        // magnitude: hits of 2 at retain 0.5 and 6 at retain 0 give a magnitude of 8 and a retain
        // value of 1.
        var birdImpactQueueBuffer = birdImpactQueue.Buffer;
        for(int i = 0, length = birdImpactQueue.Size; i < length; i++){
            var bird = birdImpactQueueBuffer[i].bird;
            var impactMagnitude = birdImpactQueueBuffer[i].impactMagnitude;
            bird.impactMagnitude += impactMagnitude;
            bird.velocityRetainValue += impactMagnitude * impactVelocityRetainLookup[birdImpactQueueBuffer[i].impactType];
        }
        // Cleared so the same impacts are not applied again next step.
        birdImpactQueue.Clear();
        
        for(int i = 0, length = birds.Count; i < length; i++){
            var bird = birds[i];
            // Skips birds that are not flying or whose lifetime has run out, including a black
            // bird that has already detonated.
            if(bird.flightState != BirdFlightState.InFlight || bird.stayAliveForSeconds <= 0.0f){
                continue;
            }
            // A black bird's fuse runs once it has hit something or used its special ability.
            if(bird.levelBlock.BlockType == BlockType.Black && (bird.hasImpacted || bird.hasUsedSpecialAbility)){
                bird.optionalExplosionCountdown -= deltaTime;
                // On expiry the lifetime drops to 0, so this loop skips the bird from now on and
                // Tick deactivates it; its explosion detonates later in this same step.
                if(bird.optionalExplosionCountdown < 0.0f){
                    bird.stayAliveForSeconds = 0.0f;
                    bird.optionalSkinnedMeshRenderer.material.SetFloat("_EmissionAdd", 0.0f);
                    explosionsToDetonate.Add(bird.levelBlock.optionalExplosionComponent);
                    palazzoTriggers.OnBirdStopFuse(bird);
                }else{
                    // value runs from 0 to 3 as the fuse burns. The curve changes sign where
                    // e^value - 1 reaches 2, 4, 6 and so on, at value of about 1.10, 1.61 and
                    // 1.95, so blinks come faster toward detonation; the first step always blinks.
                    var value = 3.0f - bird.optionalExplosionCountdown;
                    var valuePrev = 3.0f - bird.optionalExplosionCountdown - deltaTime;
                    var yMax = Mathf.Exp(-value) * Mathf.Sin((Mathf.PI / 2.0f) * (Mathf.Exp(value) - 1.0f));
                    var yMaxPrev = Mathf.Exp(-valuePrev) * Mathf.Sin((Mathf.PI / 2.0f) * (Mathf.Exp(valuePrev) - 1.0f));
                    if(Mathf.Sign(yMax) != Mathf.Sign(yMaxPrev) || value <= deltaTime + float.Epsilon){
                        palazzoTriggers.OnBirdBlink(bird);
                        bird.optionalSkinnedMeshRenderer.material.SetFloat("_EmissionAdd", 1.0f);
                    }else{
                        // Between blinks the glow fades by 10% each step, to about 0.35 after ten
                        // steps.
                        bird.optionalSkinnedMeshRenderer.material.SetFloat("_EmissionAdd", bird.optionalSkinnedMeshRenderer.material.GetFloat("_EmissionAdd") * 0.9f);
                    }
                }
            }

            // Birds with no impact this step keep their velocity.
            if(bird.impactMagnitude <= 0.0f){
                continue;
            }
            // Runs only on the first impact, which starts a black bird's 3-second fuse with 0.1 s
            // of lifetime to spare.
            if(!bird.hasImpacted){
                bird.hasImpacted = true;
                bird.trail.Stop();
                bird.anim.SetBool("Dead", true);//Bird Dying
                switch (bird.levelBlock.BlockType)
                {
                    case BlockType.Yellow:
                        bird.optionalSpeedTrail.gameObject.SetActive(false);
                        break;
                    case BlockType.Black:
                        bird.optionalExplosionCountdown = 3.0f;
                        bird.stayAliveForSeconds = 3.1f;
                        palazzoTriggers.OnBirdStartFuse(bird);
                        break;
                }
            }
            
            // The blend factor is the weighted retain share: 1 / 8 = 0.125 turns the velocity
            // 12.5% of the way back toward lastVelocity, and a share of 0 leaves it unchanged.
            bird.rb.velocity = Vector3.Slerp(bird.rb.velocity, bird.lastVelocity, bird.velocityRetainValue / bird.impactMagnitude);
            // Reset so the next step starts its totals from zero.
            bird.impactMagnitude = 0.0f;
            bird.velocityRetainValue = 0.0f;
        }

        var damageQueueBuffer = damageQueue.Buffer;
        for(int i = 0, length = damageQueue.Size; i < length; i++){
            var damageComponent = damageQueueBuffer[i].damageComponent;
            var damageMagnitude = damageQueueBuffer[i].damageMagnitude;
            // Impacts below the threshold deal no damage but still reach the feedback and pig
            // checks below.
            var damageMultiplier = damageMagnitude < impactMagnitudeThreshold ? 0.0f : impactDamageMultiplierLookup[damageQueueBuffer[i].damageType];

            // The impact point is moved into level-root space for the feedback calls.
            var localImpactPosition = arTransforms.ARLevelRoot.InverseTransformPoint(damageQueueBuffer[i].impactPosition);

            // Only accumulated here; health changes in the next loop, so several hits in one step
            // add up first.
            damageComponent.damage += damageMultiplier * damageMagnitude;

            // Feedbacks
            if(damageComponent.damage > 0.0f && damageComponent.health > 0.0f){
                // Fires only while accumulated damage is positive and the block still has health.
                palazzoTriggers.OnImpact(localImpactPosition, damageComponent.levelBlock.blockTypeData, damageComponent.damage);
            }

            // These eight impact types also raise the pig impact feedback, whatever their damage.
            if(damageQueueBuffer[i].damageType == 8 + BlockTypeHelper.blockTypeCount * 4 ||
                damageQueueBuffer[i].damageType == 9 + BlockTypeHelper.blockTypeCount * 4 ||
                damageQueueBuffer[i].damageType == 10 + BlockTypeHelper.blockTypeCount * 4 ||
                damageQueueBuffer[i].damageType == 11 + BlockTypeHelper.blockTypeCount * 4 ||
                damageQueueBuffer[i].damageType == 8 + BlockTypeHelper.blockTypeCount * 14 ||
                damageQueueBuffer[i].damageType == 9 + BlockTypeHelper.blockTypeCount * 14 ||
                damageQueueBuffer[i].damageType == 10 + BlockTypeHelper.blockTypeCount * 14 ||
                damageQueueBuffer[i].damageType == 11 + BlockTypeHelper.blockTypeCount * 14) {
                    palazzoTriggers.OnBirdImpactPig(localImpactPosition, damageComponent.levelBlock.blockTypeData);
                }

            if(damageQueueBuffer[i].damageType == 16 + BlockTypeHelper.blockTypeCount * 4 ||
                damageQueueBuffer[i].damageType == 16 + BlockTypeHelper.blockTypeCount * 14){
                // For these two types health 0 and damage 1 leave the block at -1 health in the
                // next loop, which always destroys it.
                damageComponent.health = 0.0f;
                damageComponent.damage = 1.0f;
            }
        }
        damageQueue.Clear();

        for(int i = 0, length = damages.Count; i < length; i++){
            var damageComponent = damages[i];
            var damage = damageComponent.damage;
            // Blocks without new damage are skipped; zeroing the damage keeps it from being
            // applied twice.
            if(damage <= 0.0f) continue;
            damageComponent.damage = 0.0f;

            damageComponent.health -= damage;
            var healthBar = damageComponent.optionalHealthBar;
            if(healthBar != null){
                // Health of 30 out of a maximum of 100 shows a bar at 0.3; the shared property
                // block is filled and applied to each bar in turn.
                var progress = damageComponent.health / damageComponent.maxHealth;
                healthBar.mainProgress = progress;
                healthBarData.properties.SetFloat(healthBarData.parameterIds.mainProgress, progress);
                healthBar.renderer.SetPropertyBlock(healthBarData.properties);
            }

            var levelBlock = damageComponent.levelBlock;
            // A dead block is queued for destruction, and its explosion, if it has one, is queued
            // to detonate in this step.
            if(damageComponent.health <= 0.0f){
                damageBlocksToDestroy.Add(damages[i]);
                var optionalExplosionComponent = levelBlock.optionalExplosionComponent;
                if(optionalExplosionComponent != null){
                    explosionsToDetonate.Add(optionalExplosionComponent);
                }
            }else if(damageComponent.damageState <= DamageState.HalfBroken && damageComponent.health < +0.33f * damageComponent.maxHealth){
                damageComponent.damageState = DamageState.Broken;
                var optionalPigComponent = levelBlock.optionalPigComponent;
                // Pigs swap material and other blocks swap mesh; with neither available the state
                // still changes but no feedback fires.
                if(optionalPigComponent != null){
                    optionalPigComponent.skinnedMeshRenderer.sharedMaterial = optionalPigComponent.brokenMaterial;
                    palazzoTriggers.OnDamageComponentSwitchState(damageComponent);
                }else if(damageComponent.optionalBrokenMesh != null){
                    damageComponent.meshFilter.sharedMesh = damageComponent.optionalBrokenMesh;
                    palazzoTriggers.OnDamageComponentSwitchState(damageComponent);
                }
            }else if(damageComponent.damageState <= DamageState.Fine && damageComponent.health < +0.67f * damageComponent.maxHealth){
                damageComponent.damageState = DamageState.HalfBroken;
                var optionalPigComponent = levelBlock.optionalPigComponent;
                if(optionalPigComponent != null){
                    optionalPigComponent.skinnedMeshRenderer.sharedMaterial = optionalPigComponent.halfBrokenMaterial;
                    palazzoTriggers.OnDamageComponentSwitchState(damageComponent);
                }else if(damageComponent.optionalHalfBrokenMesh != null){
                    damageComponent.meshFilter.sharedMesh = damageComponent.optionalHalfBrokenMesh;
                    palazzoTriggers.OnDamageComponentSwitchState(damageComponent);
                }
            }
        }

        // Detect and process explosions
        for(int i = 0, length = explosionsToDetonate.Count; i < length; i++){
            // Damage added here is applied only in the next step, because this step's damage loop
            // has already run.
            var explosionComponent = explosionsToDetonate[i];

            var explosionPosition = explosionComponent.transform.position;
            var explosionRadius = levelBlockHelper.CalcExplosionRadius(explosionComponent);
            var explosionDamage = levelBlockHelper.CalcExplosionDamage(explosionComponent);
            var explosionForce = levelBlockHelper.CalcExplosionForce(explosionComponent);
            var explosionMultiplierForPigs = explosionComponent.explosionMultiplierForPigs;

            for(int j = 0, length2 = blocks.Count; j < length2; j++){
                var block = blocks[j];
                var difference = block.transform.position - explosionPosition;
                var magnitude = difference.magnitude;
                // Blocks outside the radius are skipped, as are blocks at zero distance, which
                // also avoids dividing by zero below.
                if(magnitude <= 0.0f || explosionRadius <= magnitude){
                    continue;
                }
                inputHandler.PlayHapticOnce(HapticType.OnExplosion, InputType.SlingshotHand);
                inputHandler.PlayHapticOnce(HapticType.OnExplosion, InputType.TensionHand);
                // difference becomes the unit direction away from the blast.
                difference /= magnitude;
                // The multiplier falls from 1 at the center to 0 at the edge: with radius 4 and
                // distance 1 it is 0.75.
                var multiplier = Mathf.InverseLerp(explosionRadius, 0.0f, magnitude);

                var damageComponent = block.optionalDamageComponent;
                if(damageComponent != null){
                    // Pigs and boss pigs take the explosion's extra pig multiplier on top of the
                    // falloff.
                    if(block.BlockType == BlockType.Pig || block.BlockType == BlockType.BossPig){
                        damageComponent.damage += (explosionDamage * multiplier) * explosionMultiplierForPigs;
                    }else{
                        damageComponent.damage += explosionDamage * multiplier;
                    }
                }

                var optionalRigidbody = block.optionalRigidbody;
                if(optionalRigidbody != null){
                    // ForceMode.Force spreads the push over this one physics step.
                    optionalRigidbody.AddForce(explosionForce * multiplier * difference, ForceMode.Force);
                }
            }
        }
        explosionsToDetonate.Clear();

        for(int i = 0, length = pigs.Count; i < length; i++){
            var pig = pigs[i];

            // The Contains check keeps a pig that both died and fell in the same step from being
            // destroyed twice.
            if(pig.transform.localPosition.y < -maxDistanceBelowLevelForBlocks && !damageBlocksToDestroy.Contains(pig.levelBlock.optionalDamageComponent)){
                damageBlocksToDestroy.Add(pig.levelBlock.optionalDamageComponent);
            }
        }

        // Walks from the end because fans and blocks shrink inside the loop; fallen fans are
        // destroyed without score.
        for(int i = fans.Count - 1; 0 <= i; i--){
            var fanComponent = fans[i];
            var levelBlock = fanComponent.levelBlock;
            if(fanComponent.transform.localPosition.y < -maxDistanceBelowLevelForBlocks){
                PalazzoAux.ReplaceWithLast(fans, fanComponent);
                PalazzoAux.ReplaceWithLast(blocks, levelBlock);
                levelBlockFactory.Destroy(levelBlock);
            }
        }

        // Each destroyed block adds 500 times scoreMultiplier and each pig adds 5000 times it, so
        // a multiplier of 2 gives 1000 and 10000.
        for(int i = 0, length = damageBlocksToDestroy.Count; i < length; i++){
            var damageComponent = damageBlocksToDestroy[i];
            var levelBlock = damageComponent.levelBlock;
            var pigComponent = levelBlock.optionalPigComponent;
            if(pigComponent == null){
                levelContext.blockScore += scoreMultiplier * 500;//Default value
                palazzoTriggers.OnBlockScore(levelBlock, 500, scoreMultiplier);
                var optionalFanComponent = levelBlock.optionalFanComponent;
                if(optionalFanComponent != null){
                    PalazzoAux.ReplaceWithLast(fans, optionalFanComponent);
                }
                var balloonComponent = levelBlock.optionalBalloonComponent;
                if(balloonComponent != null){
                    // The balloon's joint is disconnected before the block is destroyed.
                    PalazzoAux.DisconnectFromJointBeforeDestroy(balloonComponent.joint);
                    PalazzoAux.ReplaceWithLast(balloons, balloonComponent);
                }
            }else{
                levelContext.pigScore += scoreMultiplier * 5000;//Default value
                palazzoTriggers.OnPigScore(pigComponent, 5000, scoreMultiplier);
                // A pig is also removed from the characters list.
                PalazzoAux.ReplaceWithLast(pigs, pigComponent);
                PalazzoAux.ReplaceWithLast(levelContext.characters, pigComponent.character);
            }
            palazzoTriggers.OnDamageComponentDestroy(levelBlock, damageComponent);
            // Removed from the shared lists before destruction, so later loops never reach a
            // destroyed block.
            PalazzoAux.ReplaceWithLast(blocks, levelBlock);
            PalazzoAux.ReplaceWithLast(damages, damageComponent);
            levelBlockFactory.Destroy(levelBlock);
        }
        damageBlocksToDestroy.Clear();
    }

    /// <summary>
    /// Counts down flying birds' lifetimes once per frame; a black bird given 3.1 seconds is
    /// deactivated 0.1 s after its 3-second fuse would end, or on the next frame if it detonated.
    /// </summary>
    public void Tick(){
        var birds = levelContext.birds;
        var deltaTime = Time.deltaTime;
        for(int i = 0, length = birds.Count; i < length; i++){
            var bird = birds[i];
            if(bird.flightState != BirdFlightState.InFlight){
                continue;
            }
            bird.stayAliveForSeconds -= deltaTime;

            // Birds with lifetime left stay active.
            if(bird.stayAliveForSeconds > 0.0f){
                continue;
            }
            palazzoTriggers.OnLevelBlockDestroy(bird.levelBlock);
            bird.flightState = BirdFlightState.Dead;
            bird.gameObject.SetActive(false);
        }
    }
}

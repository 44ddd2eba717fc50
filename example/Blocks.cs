/*
 * Builds the main scene's prefab set and records it in a Prefabs instance. BuildPrefabs first
 * makes the star materials, the named particle effects and the three score popups. It then builds
 * each block kind, and every builder starts from BlockBase, which looks up those effects and
 * popups, so they must exist first. Each builder then adds a collider, a visual, damage, wind or
 * kind-specific components and links each one back into the block's optional fields. The finished
 * blocks are gathered into blocks, with maxCounts alongside them at matching indices.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Example
{
    /// <summary>
    /// The prefabs the main scene holds: pooled particle effects, score popups and one level-block
    /// prefab per block kind, each wired as the factories and handlers read them. Prefabs live under
    /// an inactive holder, so none of them wakes; pools clone them.
    /// </summary>
    public sealed class Prefabs
    {
        /// <summary>
        /// Keyed by the entries of EffectNames; BlockBase and Bird read it by literal key, so a key
        /// missing from that list throws KeyNotFoundException while the prefabs are being built.
        /// </summary>
        public readonly Dictionary<string, ParticleEffectComponent> effects = new Dictionary<string, ParticleEffectComponent>();
        /// <summary>
        /// BlockBase hands one of these three popups to each block's type data, picking by block
        /// type.
        /// </summary>
        public ScoreEffectComponent blockScore, birdScore, pigScore;
        public PalazzoComponentLevelBlock wood, ice, rock, pig, bossPig, tnt, fan, balloon, red, yellow, blue, black, teleport;
        /// <summary>
        /// Parallel to maxCounts: entry i of each describes the same prefab, e.g. blocks[0] is wood
        /// with 24 and blocks[12] is teleport with 6.
        /// </summary>
        public PalazzoComponentLevelBlock[] blocks;
        public int[] maxCounts;
        public Material litStar, darkStar;
    }

    public static partial class Scenes
    {
        /// <summary>
        /// Every key that BlockBase and Bird look up (spawn, despawn, impact, hit, damage, destroy,
        /// explosion, fuse, launch, special ability) has to appear in this list.
        /// </summary>
        static readonly string[] EffectNames =
        {
            "SmokePoofFX", "SmallSmokePoofFX", "ImpactFX", "HitFX", "DamageFX", "DestroyFX", "FuseFX",
            "ExplosionFX", "FeatherFX", "LaunchFX", "SpecialAbilityFX", "SplashFX", "SandFX", "OutroPoofFX",
        };

        /// <summary>The pig clips' events: each reaction trigger's voice (minion, boss), then the idle clip that looks at the player.</summary>
        static readonly (string trigger, string minion, string boss)[] PigVoices =
        {
            ("Spawn", "pighello", "bosspigjump"), ("ShowOff", "pignoff", "bosspignoff"), ("Scared", "pigscared", "bosspigscared"),
            ("Happy", "piglaugh", "bosspiglaugh"), ("Mad", "pigangry", "bosspigangry"), ("Flinch", "pigerf", "bosspigerf"),
            ("Taunt", "pigtaunt", "bosspigtaunt"),
        };

        static Prefabs BuildPrefabs(Transform holder)
        {
            // The star materials are independent of the blocks, so their place in the order does
            // not matter.
            var p = new Prefabs();
            p.litStar = Mat("LitStar", new Color(1f, 0.85f, 0.1f, 1f));
            p.darkStar = Mat("DarkStar", new Color(0.2f, 0.2f, 0.2f, 1f));

            foreach (string name in EffectNames)
            {
                GameObject go = Go(name, holder);
                var fx = Add<ParticleEffectComponent>(go);
                // Only "SmallSmokePoofFX" matches, so it lives 0.5 and every other effect lives
                // 1.0.
                fx.ttl = name.StartsWith("Small") ? 0.5f : 1.0f;
                Add<ParticleSystem>(go);
                // Indexer assignment, so a repeated name would replace the earlier effect instead
                // of throwing.
                p.effects[name] = fx;
            }

            // These must be set before the first block builder, because BlockBase copies pigScore,
            // birdScore or blockScore into each block's type data at build time.
            p.blockScore = ScorePopup(holder, "BlockScoreFX", 1.2f);
            p.birdScore = ScorePopup(holder, "BirdScoreFX", 1.5f);
            p.pigScore = ScorePopup(holder, "PigScoreFX", 1.5f);

            p.wood = Plain(holder, p, "WoodBlock", BlockType.Wood, V(1.0f, 0.2f, 0.2f), new Color(0.6f, 0.4f, 0.2f), "wood");
            p.ice = Plain(holder, p, "IceBlock", BlockType.Ice, V(0.5f, 0.5f, 0.5f), new Color(0.6f, 0.8f, 1f), "ice");
            p.rock = Plain(holder, p, "RockBlock", BlockType.Rock, V(0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f), "rock");
            p.tnt = Plain(holder, p, "TntBlock", BlockType.Tnt, V(0.4f, 0.4f, 0.4f), new Color(0.8f, 0.1f, 0.1f), "tnt");
            // Added after Plain returns; TNT also gets no broken meshes and destroys with
            // ExplosionFX, both decided by its type inside Plain and BlockBase.
            Explosion(p.tnt, 2.0f, 100.0f, 3000.0f);

            p.pig = Pig(holder, p, "MinionPig", BlockType.Pig, 0.25f);
            p.bossPig = Pig(holder, p, "BossPig", BlockType.BossPig, 0.4f);
            // Pig has already stored its PalazzoComponentPig in optionalPigComponent, so the
            // boss's multiplier can be set here.
            p.bossPig.optionalPigComponent.optionalBossPigDamageMultiplier = 0.5f;

            p.fan = Fan(holder, p);
            p.balloon = Balloon(holder, p);

            p.red = Bird(holder, p, "RedBird", BlockType.Red, new Color(0.9f, 0.1f, 0.1f));
            p.yellow = Bird(holder, p, "YellowBird", BlockType.Yellow, new Color(1f, 0.9f, 0.1f));
            p.blue = Bird(holder, p, "BlueBird", BlockType.Blue, new Color(0.2f, 0.5f, 1f));
            p.black = Bird(holder, p, "BlackBird", BlockType.Black, new Color(0.1f, 0.1f, 0.1f));
            // The yellow and black extras are added after Bird has set optionalBirdComponent; the
            // black bird alone gets a fuse, a 3-second countdown and an explosion of radius 2.5.
            p.yellow.optionalBirdComponent.optionalSpeedTrail = Go("SpeedTrail", p.yellow.transform).AddComponent<TrailRenderer>();
            p.black.optionalBirdComponent.optionalFuseEffect = Particles(p.black.transform, "Fuse");
            p.black.optionalBirdComponent.optionalExplosionCountdown = 3.0f;
            Explosion(p.black, 2.5f, 1500.0f, 4000.0f);

            p.teleport = TeleportPoint(holder, p);

            // The order here must stay in step with maxCounts; both hold 13 entries.
            p.blocks = new[] { p.wood, p.ice, p.rock, p.tnt, p.pig, p.bossPig, p.fan, p.balloon, p.red, p.yellow, p.blue, p.black, p.teleport };
            p.maxCounts = new[] { 24, 12, 12, 4, 8, 2, 2, 4, 6, 6, 8, 6, 6 };
            return p;
        }

        /// <summary>
        /// Over curve time 0 to 1 the popup scales from 0.5 to 1, fades from alpha 1 to 0, stays at
        /// 0 forward and rises from 0 to 0.5.
        /// </summary>
        static ScoreEffectComponent ScorePopup(Transform holder, string name, float seconds)
        {
            GameObject go = Go(name, holder);
            var fx = Add<ScoreEffectComponent>(go);
            fx.effectTransform = go.transform;
            fx.stayAliveForSeconds = seconds;
            fx.scaleAnimation = AnimationCurve.EaseInOut(0f, 0.5f, 1f, 1f);
            fx.alphaAnimation = AnimationCurve.Linear(0f, 1f, 1f, 0f);
            fx.forwardAnimation = AnimationCurve.Constant(0f, 1f, 0f);
            fx.heightAnimation = AnimationCurve.Linear(0f, 0f, 1f, 0.5f);
            fx.scoreText = Text(go.transform, "ScoreText", Vector3.zero);
            return fx;
        }

        /// <summary>The parts every block shares: type data with sounds and effects, collider, body.</summary>
        static PalazzoComponentLevelBlock BlockBase(Transform holder, Prefabs p, string name, BlockType type, string soundPrefix, bool body = true)
        {
            // Every block builder calls this first, and the builders attach their further
            // components to the object it creates.
            GameObject go = Go(name, holder);
            var data = Add<BlockTypeData>(go);
            data.type = type;
            // All sound keys derive from one prefix, e.g. "block/wood" gives "block/wood/spawn"
            // and "block/wood/impact/heavy".
            data.soundSpawn = soundPrefix + "/spawn";
            data.soundDespawn = soundPrefix + "/despawn";
            data.soundDamage = soundPrefix + "/damage";
            data.soundDestroy = soundPrefix + "/destroy";
            data.soundDestroyExtra = soundPrefix + "/destroy/extra";
            data.soundFuse = soundPrefix + "/fuse";
            data.soundImpactLight = soundPrefix + "/impact/light";
            data.soundImpactMedium = soundPrefix + "/impact/medium";
            data.soundImpactHeavy = soundPrefix + "/impact/heavy";
            data.soundImpactHit = soundPrefix + "/impact/hit";
            // Pig and BossPig get pigScore, every BlockType value from Red through Black counts as
            // a bird, and the rest, including the teleport point's Invalid type, get blockScore.
            data.scoreFx = type == BlockType.Pig || type == BlockType.BossPig ? p.pigScore
                         : type >= BlockType.Red && type <= BlockType.Black ? p.birdScore : p.blockScore;
            data.prefabSpawnFx = p.effects["SmallSmokePoofFX"];
            data.prefabDespawnFx = p.effects["SmokePoofFX"];
            data.prefabImpactFx = p.effects["ImpactFX"];
            data.prefabHitFx = p.effects["HitFX"];
            data.prefabDamageFx = p.effects["DamageFX"];
            // Only TNT swaps DestroyFX for ExplosionFX; the black bird keeps DestroyFX even though
            // it carries an ExplosionComponent.
            data.prefabDestroyFx = type == BlockType.Tnt ? p.effects["ExplosionFX"] : p.effects["DestroyFX"];
            data.prefabFuseFx = p.effects["FuseFX"];

            var block = Add<PalazzoComponentLevelBlock>(go);
            block.blockTypeData = data;
            // Of the builders here only TeleportPoint passes false, so its optionalRigidbody stays
            // unset; Wind copies that field and is never called for it.
            if (body)
            {
                block.optionalRigidbody = Add<Rigidbody>(go);
            }
            return block;
        }

        /// <summary>
        /// Pigs, the fan and the balloon pass false and get no broken meshes; Plain passes true for
        /// wood, ice and rock.
        /// </summary>
        static DamageComponent Damage(PalazzoComponentLevelBlock block, MeshFilter filter, Vector3 size, bool brokenMeshes)
        {
            var damage = Add<DamageComponent>(block.gameObject);
            damage.levelBlock = block;
            damage.meshFilter = filter;
            if (brokenMeshes)
            {
                damage.optionalHalfBrokenMesh = CubeMesh(block.name + "HalfBroken", size);
                damage.optionalBrokenMesh = CubeMesh(block.name + "Broken", size);
            }
            block.optionalDamageComponent = damage;
            return damage;
        }

        /// <summary>
        /// Call only after BlockBase made a Rigidbody, since rb is copied from optionalRigidbody at
        /// this moment.
        /// </summary>
        static WindComponent Wind(PalazzoComponentLevelBlock block, float multiplier)
        {
            var wind = Add<WindComponent>(block.gameObject);
            wind.levelBlock = block;
            wind.rb = block.optionalRigidbody;
            wind.centerOffset = Vector3.zero;
            wind.maxWindPoints = 1;
            wind.windMultiplier = multiplier;
            block.optionalWindComponent = wind;
            return wind;
        }

        /// <summary>Wood, ice, rock and TNT: a box with damage meshes.</summary>
        static PalazzoComponentLevelBlock Plain(Transform holder, Prefabs p, string name, BlockType type, Vector3 size, Color color, string sound)
        {
            // The sound prefix becomes "block/" plus the sound argument, e.g. "block/tnt".
            PalazzoComponentLevelBlock block = BlockBase(holder, p, name, type, "block/" + sound);
            block.col = Box(block.gameObject, size);
            MeshFilter filter = Visual(block.gameObject, size, Mat(name, color));
            Damage(block, filter, size, type != BlockType.Tnt);
            // Only wood and ice get wind, at 0.5, which is less than pigs at 1.0 but more than
            // birds at 0.2.
            if (type == BlockType.Wood || type == BlockType.Ice)
            {
                Wind(block, 0.5f);
            }
            return block;
        }

        static void Explosion(PalazzoComponentLevelBlock block, float radius, float damage, float force)
        {
            var explosion = Add<ExplosionComponent>(block.gameObject);
            explosion.explosionRadius = radius;
            explosion.explosionDamage = damage;
            explosion.explosionForce = force;
            block.optionalExplosionComponent = explosion;
        }

        /// <summary>A pig's or bird's "Body" child: a box visual of the given size and a skinned renderer.</summary>
        static SkinnedMeshRenderer Body(GameObject go, string name, float size, Color color, out MeshFilter filter)
        {
            // The visual and the skinned renderer get separate materials, named name and name plus
            // "Skin", in the same colour.
            GameObject body = Go("Body", go.transform);
            filter = Visual(body, size * Vector3.one, Mat(name, color));
            var skin = Add<SkinnedMeshRenderer>(body);
            skin.sharedMaterial = Mat(name + "Skin", color);
            return skin;
        }

        /// <summary>
        /// Neck and eye offsets scale with the radius: at 0.25 the neck sits 0.075 up, and each eye
        /// sits ±0.075 sideways, 0.075 up and 0.2 forward from the neck.
        /// </summary>
        static InteractiveCharacterComponent Character(GameObject go, Animator anim, float radius)
        {
            var character = Add<InteractiveCharacterComponent>(go);
            character.anim = anim;
            character.neck = Go("Neck", go.transform, V(0f, 0.3f * radius, 0f)).transform;
            character.leftEye = Go("LeftEye", character.neck, V(-0.3f * radius, 0.3f * radius, 0.8f * radius)).transform;
            character.rightEye = Go("RightEye", character.neck, V(0.3f * radius, 0.3f * radius, 0.8f * radius)).transform;
            character.frontDirectionEyes = Vector3.forward;
            character.upDirectionEyes = Vector3.up;
            return character;
        }

        static PalazzoComponentLevelBlock Pig(Transform holder, Prefabs p, string name, BlockType type, float radius)
        {
            // The minion and the boss differ in the sound prefix, the sphere radius and the voice
            // chosen from PigVoices.
            PalazzoComponentLevelBlock block = BlockBase(holder, p, name, type, type == BlockType.BossPig ? "bosspig" : "minionpig");
            GameObject go = block.gameObject;
            var col = Sphere(go, radius);
            block.col = col;
            var anim = Add<Animator>(go);
            // Each trigger gets two events: its minion or boss voice with 0.2, then LookAtPlayer
            // with 1.0.
            foreach (var (trigger, minion, boss) in PigVoices)
            {
                anim.WhenTriggered(trigger, 0.2f, type == BlockType.BossPig ? boss : minion);
                anim.WhenTriggered(trigger, 1.0f, "LookAtPlayer");
            }
            // Flinch and Fall also get StopLookingAtPlayer with 0, so Flinch ends up with three
            // events in all.
            anim.WhenTriggered("Flinch", 0f, "StopLookingAtPlayer");
            anim.WhenTriggered("Fall", 0f, "StopLookingAtPlayer");
            var character = Character(go, anim, radius);
            Add<PigEvenListener>(go);

            // The body cube's edge is the sphere's diameter: 0.5 for the minion and 0.8 for the
            // boss.
            var skin = Body(go, name, 2f * radius, new Color(0.4f, 0.8f, 0.2f), out MeshFilter filter);

            // Pigs get no broken meshes; PalazzoComponentPig carries the half-broken and broken
            // materials instead.
            DamageComponent damage = Damage(block, filter, 2f * radius * Vector3.one, false);
            // The bar sits 0.15 above the sphere's top, e.g. at y 0.4 for the minion's radius of
            // 0.25.
            GameObject bar = Go("HealthBar", go.transform, V(0f, radius + 0.15f, 0f));
            var meter = Add<ProgressMeter>(bar);
            meter.renderer = Add<MeshRenderer>(bar);
            // The meter starts full.
            meter.mainProgress = 1.0f;
            damage.optionalHealthBar = meter;

            var pig = Add<PalazzoComponentPig>(go);
            pig.levelBlock = block;
            pig.rb = block.optionalRigidbody;
            pig.col = col;
            pig.anim = anim;
            pig.character = character;
            pig.skinnedMeshRenderer = skin;
            pig.halfBrokenMaterial = Mat(name + "HalfBroken", new Color(0.35f, 0.7f, 0.2f));
            pig.brokenMaterial = Mat(name + "Broken", new Color(0.3f, 0.6f, 0.2f));
            pig.optionalOtherBlockVelocityThreshold = 1.0f;
            pig.scaredParticleSystem = Particles(go.transform, "ScaredFX");
            block.optionalPigComponent = pig;
            // This runs after BlockBase, so it uses the pig's Rigidbody.
            Wind(block, 1.0f);
            return block;
        }

        static PalazzoComponentLevelBlock Fan(Transform holder, Prefabs p)
        {
            PalazzoComponentLevelBlock block = BlockBase(holder, p, "Fan", BlockType.Fan, "block/fan");
            GameObject go = block.gameObject;
            // The box is 0.3 deep, so its front face lies at local z 0.15.
            Vector3 size = V(0.6f, 0.6f, 0.3f);
            block.col = Box(go, size);
            MeshFilter filter = Visual(go, size, Mat("Fan", new Color(0.7f, 0.7f, 0.8f)));
            Damage(block, filter, size, false);

            var fan = Add<FanComponent>(go);
            fan.levelBlock = block;
            fan.rb = block.optionalRigidbody;
            // The blades sit at 0.16 and the wind effect at 0.2, both just past the 0.15 front
            // face.
            fan.optionalBlades = Go("Blades", go.transform, V(0f, 0f, 0.16f)).transform;
            fan.windFX = Go("WindFX", go.transform, V(0f, 0f, 0.2f)).transform;
            Particles(fan.windFX, "WindParticles");
            // The vortex box starts at the fan and reaches forward; LevelFactory stretches it to the range.
            GameObject vortex = Go("WindVortex", go.transform, V(0f, 0f, 0.15f));
            // With its centre at z 0.5, the 1-deep box spans z 0 to 1 from the vortex object,
            // which is 0.15 to 1.15 in the fan's space before LevelFactory stretches it.
            fan.windVortexCol = Box(vortex, V(1.5f, 1.5f, 1f), true);
            fan.windVortexCol.center = V(0f, 0f, 0.5f);
            fan.windVortex = Add<WindVortexComponent>(vortex);
            block.optionalFanComponent = fan;
            return block;
        }

        static PalazzoComponentLevelBlock Balloon(Transform holder, Prefabs p)
        {
            PalazzoComponentLevelBlock block = BlockBase(holder, p, "Balloon", BlockType.Balloon, "block/balloon");
            GameObject go = block.gameObject;
            // The sphere's radius of 0.3 matches the 0.6 visual cube.
            block.col = Sphere(go, 0.3f);
            MeshFilter filter = Visual(go, 0.6f * Vector3.one, Mat("Balloon", new Color(1f, 0.3f, 0.6f)));
            Damage(block, filter, 0.6f * Vector3.one, false);
            var balloon = Add<BalloonComponent>(go);
            balloon.rb = block.optionalRigidbody;
            balloon.joint = Add<SpringJoint>(go);
            balloon.rope = Go("Rope", go.transform).AddComponent<LineRenderer>();
            // The rope line is drawn through 10 points.
            balloon.rope.positionCount = 10;
            block.optionalBalloonComponent = balloon;
            return block;
        }

        static PalazzoComponentLevelBlock Bird(Transform holder, Prefabs p, string name, BlockType type, Color color)
        {
            // The prefix comes from the name, e.g. "BlackBird" gives "bird/black".
            PalazzoComponentLevelBlock block = BlockBase(holder, p, name, type, "bird/" + name.Replace("Bird", "").ToLowerInvariant());
            GameObject go = block.gameObject;
            // A radius of 0.15 makes the sphere 0.3 across, which matches the Body size passed
            // below.
            var col = Sphere(go, 0.15f);
            block.col = col;
            var anim = Add<Animator>(go);
            var character = Character(go, anim, 0.15f);
            var trail = Add<ParticleSystem>(go);
            // The body's mesh filter is discarded because birds get no DamageComponent.
            var skin = Body(go, name, 0.3f, color, out _);

            var bird = Add<PalazzoComponentBird>(go);
            bird.levelBlock = block;
            bird.rb = block.optionalRigidbody;
            bird.col = col;
            bird.anim = anim;
            bird.character = character;
            bird.trail = trail;
            bird.prefabLaunchFx = p.effects["LaunchFX"];
            bird.prefabSpecialAbilityFx = p.effects["SpecialAbilityFX"];
            bird.optionalSkinnedMeshRenderer = skin;
            bird.birdStartScale = 1.0f;
            bird.stayAliveForSeconds = 8.0f;
            block.optionalBirdComponent = bird;
            // Birds take the weakest wind of all the blocks, at 0.2.
            Wind(block, 0.2f);
            return block;
        }

        static PalazzoComponentLevelBlock TeleportPoint(Transform holder, Prefabs p)
        {
            // The teleport point has the Invalid type and no Rigidbody, so nothing here makes it
            // move.
            PalazzoComponentLevelBlock block = BlockBase(holder, p, "TeleportPoint", BlockType.Invalid, "teleport", false);
            GameObject go = block.gameObject;
            block.col = Sphere(go, 0.5f, true);
            var point = Add<TeleportationComponent>(go);
            GameObject visual = Go("Visual", go.transform);
            // The visual is a flat 1 by 1 plate 0.05 high.
            Visual(visual, V(1f, 0.05f, 1f), Mat("TeleportPoint", new Color(0.3f, 0.9f, 1f)));
            point.visualRoot = visual;
            GameObject hover = Go("Hover", go.transform);
            // The hover plate is 1.2 by 1.2 and 0.06 high, slightly larger than the visual, so it
            // extends past it on every side.
            Visual(hover, V(1.2f, 0.06f, 1.2f), Mat("TeleportPointHover", Color.white));
            point.hoverHighlight = hover;
            block.optionalTeleportationComponent = point;
            return block;
        }
    }
}

using UnityEngine;

namespace Example
{
    /// <summary>
    /// The four worlds and their five levels, built from level-block proxies. Level coordinates are
    /// metres, the ground's top at y = 0, the structure around the origin and the start point 8 m
    /// in front of it. Blocks stand 1 cm apart so nothing starts overlapping.
    /// </summary>
    public static partial class Scenes
    {
        public static readonly string[] WorldSceneNames = { "AdditiveVRBeach", "AdditiveVRCliff", "AdditiveVRSnow", "AdditiveVRPeak" };

        sealed class LevelBuilder
        {
            public readonly PalazzoComponentLevel level;
            readonly Prefabs p;
            int count;

            public LevelBuilder(Transform parent, Prefabs p, string name, WorldType world, string guid, int star2, int star3, string music)
            {
                this.p = p;
                level = Go(name, parent).AddComponent<PalazzoComponentLevel>();
                level.levelSettings = new LevelSettings
                {
                    world = world,
                    guid = guid,
                    levelNameId = "Level-" + name,
                    levelDescriptionId = "Level-" + name + "-Description",
                    levelMusic = music,
                    scoreStar1 = 5000,
                    scoreStar2 = star2,
                    scoreStar3 = star3,
                };
            }

            public LevelBlockProxy Block(PalazzoComponentLevelBlock prefab, float x, float y, float z, float yaw = 180f, float roll = 0f)
            {
                GameObject go = Go(prefab.name + "_" + (++count), level.transform, V(x, y, z), V(0f, yaw, roll));
                var proxy = go.AddComponent<LevelBlockProxy>();
                proxy.levelBlockPrefab = prefab;
                return proxy;
            }

            /// <summary>A teleport point on the ground; the first one made is the level's start point.</summary>
            public LevelBlockProxyTeleportationPoint Teleport(float x, float z, bool custom = false)
            {
                LevelBlockProxy proxy = Block(p.teleport, x, 0.03f, z);
                var point = proxy.gameObject.AddComponent<LevelBlockProxyTeleportationPoint>();
                if (custom)
                {
                    point.useCustomPlacement = true;
                    point.birdPlatformOffset = V(-1.0f, 0f, 0.5f);
                    point.birdPlatformRotation = V(0f, 30f, 0f);
                }
                if (level.levelSettings.startPoint == null)
                {
                    level.levelSettings.startPoint = point;
                }
                return point;
            }

            /// <summary>Birds placed beside the start point; at spawn the game moves each into its platform slot.</summary>
            public void Birds(params PalazzoComponentLevelBlock[] birds)
            {
                for (int i = 0; i < birds.Length; ++i)
                {
                    Block(birds[i], -1.5f - 0.4f * i, 0.16f, -8.0f);
                }
            }

            /// <summary>Two ice legs, a wood plank and a pig on top, centred at x.</summary>
            public void Table(float x, float z, PalazzoComponentLevelBlock legs, PalazzoComponentLevelBlock top)
            {
                Block(legs, x - 0.35f, 0.26f, z);
                Block(legs, x + 0.35f, 0.26f, z);
                Block(p.wood, x, 0.62f, z);
                Block(top, x, 0.73f + top.GetComponent<SphereCollider>().radius, z);
            }
        }

        static PalazzoWorld[] BuildWorlds(Transform parent, Prefabs p)
        {
            // Beach 1: the tutorial level, one pig on a table, two red birds.
            var b1 = new LevelBuilder(parent, p, "Beach-1", WorldType.Beach, "b7c1a3e0-beach-0001", 12000, 20000, "music/level/beach");
            b1.Table(0f, 0f, p.ice, p.pig);
            b1.Teleport(0f, -8f);
            b1.Teleport(5f, -6f, true);
            b1.Birds(p.red, p.red);

            // Beach 2: rock, wood and TNT, two pigs; a red and a yellow bird. It opens with a story.
            var b2 = new LevelBuilder(parent, p, "Beach-2", WorldType.Beach, "b7c1a3e0-beach-0002", 16000, 26000, "music/level/beach");
            b2.Table(-0.8f, 0f, p.rock, p.pig);
            b2.Block(p.wood, 0.8f, 0.11f, 0f);
            b2.Block(p.tnt, 0.8f, 0.43f, 0f);
            b2.Block(p.pig, 0.8f, 0.89f, 0f);
            b2.Teleport(0f, -8f);
            b2.Teleport(-5f, -5f);
            b2.Birds(p.red, p.yellow, p.yellow);
            b2.level.levelSettings.story = new[]
            {
                new StoryPage { portraitIndex = 0, textId = "Story-Beach-2-1" },
                new StoryPage { portraitIndex = 1, textId = "Story-Beach-2-2" },
            };

            // Cliff 1: a fan blowing at a pig, a balloon lifting a plank; blue birds.
            var c1 = new LevelBuilder(parent, p, "Cliff-1", WorldType.Cliff, "b7c1a3e0-cliff-0001", 14000, 24000, "music/level/cliff");
            c1.Table(0.6f, 0f, p.ice, p.pig);
            LevelBlockProxy fan = c1.Block(p.fan, -1.5f, 0.31f, 0f, 90f);
            var fanData = fan.gameObject.AddComponent<LevelBlockProxyFan>();
            fanData.range = 4.0f;
            fanData.speed = 3.0f;
            LevelBlockProxy plank = c1.Block(p.wood, 2.0f, 0.11f, 0.8f);
            LevelBlockProxy balloon = c1.Block(p.balloon, 2.0f, 1.4f, 0.8f);
            balloon.gameObject.AddComponent<LevelBlockProxyBalloon>().buoyancyMultiplier = 1.2f;
            var rope = balloon.gameObject.AddComponent<LevelBlockProxyAttachment>();
            rope.connectedBlock = plank;
            rope.connectedAnchor = V(0.4f, 0.1f, 0f);
            c1.Teleport(0f, -8f);
            c1.Teleport(4f, -7f);
            c1.Birds(p.blue, p.blue, p.red);

            // Snow 1: ice towers with two pigs; a black bird and a red one.
            var s1 = new LevelBuilder(parent, p, "Snow-1", WorldType.Snow, "b7c1a3e0-snow-0001", 15000, 25000, "music/level/snow");
            s1.Table(-0.9f, 0f, p.ice, p.pig);
            s1.Table(0.9f, 0f, p.ice, p.pig);
            s1.Block(p.ice, 0f, 0.26f, 0.8f);
            s1.Teleport(0f, -8f);
            s1.Teleport(-4f, -7f);
            s1.Birds(p.black, p.red);

            // Peak 1: the final level; the boss pig in a rock fort, every bird.
            var k1 = new LevelBuilder(parent, p, "Peak-1", WorldType.Peak, "b7c1a3e0-peak-0001", 20000, 32000, "music/level/peak");
            k1.Block(p.rock, -0.8f, 0.26f, 0f);
            k1.Block(p.rock, 0.8f, 0.26f, 0f);
            k1.Block(p.rock, -0.8f, 0.77f, 0f);
            k1.Block(p.rock, 0.8f, 0.77f, 0f);
            k1.Block(p.bossPig, 0f, 0.41f, 0f).gameObject.AddComponent<LevelBlockProxyBossPig>().bossType = WorldType.Peak;
            k1.Block(p.wood, -0.5f, 1.13f, 0f);
            k1.Block(p.wood, 0.52f, 1.13f, 0f);
            k1.Block(p.pig, 0f, 1.5f, 0f);
            k1.Teleport(0f, -8f);
            k1.Teleport(3f, -6f);
            k1.Birds(p.red, p.yellow, p.blue, p.black);

            return new[]
            {
                World(parent, "BeachWorld", WorldType.Beach, b1.level, b2.level),
                World(parent, "CliffWorld", WorldType.Cliff, c1.level),
                World(parent, "SnowWorld", WorldType.Snow, s1.level),
                World(parent, "PeakWorld", WorldType.Peak, k1.level),
            };
        }

        static PalazzoWorld World(Transform parent, string name, WorldType type, params PalazzoComponentLevel[] levels)
        {
            var world = Go(name, parent).AddComponent<PalazzoWorld>();
            world.world = type;
            world.levels = levels;
            return world;
        }
    }
}

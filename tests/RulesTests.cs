using System;
using System.Collections.Generic;
using System.Reflection;

using EvbeDex;
using UnityEngine;

/// <summary>
/// Checks game rules and helpers without booting the game. Each test calls Engine.Reset first.
/// </summary>
public sealed class RulesTests
{
    [Fact] // Floored modulo, Bezier points and the trajectory speed by angle from straight down.
    public void AuxMath()
    {
        Engine.Reset();
        // Mod takes the divisor's sign: -1 mod 5 gives 4 and -1.5 mod 5 gives 3.5, where C#'s %
        // operator would give -1 and -1.5.
        Assert.Equal((4, 3.5f), (PalazzoAux.Mod(-1, 5), PalazzoAux.Mod(-1.5f, 5f)));
        Vector3 a = Vector3.zero, b = new Vector3(0, 3, 0), c = new Vector3(3, 3, 0), d = new Vector3(3, 0, 0);
        Assert.Equal(a, PalazzoAux.CalculateCubicBezierPoint(0f, a, b, c, d));
        Assert.Equal(d, PalazzoAux.CalculateCubicBezierPoint(1f, a, b, c, d));
        // At t = 0.5 the cubic weights are 1/8, 3/8, 3/8 and 1/8. That gives x = 3/8·3 + 1/8·3 =
        // 1.5 and y = 3/8·3 + 3/8·3 = 2.25.
        Assert.Equal(new Vector3(1.5f, 2.25f, 0), PalazzoAux.CalculateCubicBezierPoint(0.5f, a, b, c, d));
        Assert.Equal(13.5f, PalazzoAux.CalcTrajectoryVelocity(Vector3.right).x, 3);
        // Pointing straight down gives zero velocity. Pointing horizontally gives 13.5 along x.
        Assert.Equal(Vector3.zero, PalazzoAux.CalcTrajectoryVelocity(Vector3.down));
    }

    [Fact] // A global level index shows as its number within its world, with the shipped name.
    public void VisibleLevelNameNumbersWithinTheWorld()
    {
        Engine.Reset();
        // Two worlds with 2 and 1 levels, so global index 1 is the second level of world 0 and
        // index 2 is the first level of world 1.
        var worlds = new PalazzoWorld[2];
        for (int i = 0; i < 2; i++)
        {
            worlds[i] = new GameObject("World").AddComponent<PalazzoWorld>();
            worlds[i].levels = new PalazzoComponentLevel[2 - i];
        }
        Assert.Equal("2. Powder Keg", PalazzoAux.CalcVisibleLevelName(1, "Level-Beach-2", worlds));
        Assert.Equal("1. Gusty Ledge", PalazzoAux.CalcVisibleLevelName(2, "Level-Cliff-1", worlds));
        // An unknown key still gets its number within the world, with no name after it.
        Assert.Equal("1. ", PalazzoAux.CalcVisibleLevelName(2, "No-Such-Level", worlds));
    }

    [Fact] // Capacity starts at a power of two, doubles when full, and at the cap reuses the last slot.
    public void ImpactQueueGrowsThenReusesTheLastSlot()
    {
        Engine.Reset();
        var q = new WindVortexImpactQueue(100);
        // A requested capacity of 100 rounds up to 128.
        Assert.Equal(128, q.Buffer.Length);
        for (int i = 0; i < 1030; i++)
        {
            q.Enqueue(null, Vector3.zero, i, 0, 0f);
            // At i == 128 the 129th item has just gone in, which forces the first doubling to 256.
            if (i == 128)
            {
                Assert.Equal((129, 256), (q.Size, q.Buffer.Length));
            }
        }
        // 1030 enqueues against a cap of 1024. Items 0 to 1022 fill slots 0 to 1022, and items
        // 1023 to 1029 all land in slot 1023, which ends up holding 1029.
        Assert.Equal((1024, 1024, 1029, 1022), (q.Size, q.Buffer.Length, q.Buffer[1023].maxWindPoints, q.Buffer[1022].maxWindPoints));
    }

    [Fact] // Volume per collider kind, and mass and health read each type's own settings.
    public void LevelBlockVolumeMassAndHealth()
    {
        Engine.Reset();
        var go = new GameObject("Block");
        // The y scale of 2 doubles every collider volume.
        go.transform.localScale = new Vector3(1, 2, 1);
        var data = go.AddComponent<BlockTypeData>();
        var block = go.AddComponent<PalazzoComponentLevelBlock>();
        block.blockTypeData = data;
        var settings = new PhysicsSettings { densityMultiplier = 2f };
        var helper = new LevelBlockHelper(new ARTransforms { physicalLevelScaleUp = 3f }, settings);
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 2, 3);
        var mesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.one } };
        var volumes = new List<float>();
        foreach (Collider col in new Collider[] { box, go.AddComponent<SphereCollider>(), go.AddComponent<MeshCollider>(), go.AddComponent<CharacterController>(), null })
        {
            if (col is MeshCollider m) m.sharedMesh = mesh;
            block.col = col;
            // Expected volumes: the box is 1·2·3 × 2 = 12, and the default sphere is 4/3·π·0.5³ ≈
            // 0.5236 × 2 ≈ 1.0472. The character controller and the null collider both give 1.
            volumes.Add(helper.CalcVolume(block));
        }
        Assert.Equal(new[] { 12f, 1.0472f, 1.4f, 1f, 1f }, volumes, (x, y) => Math.Abs(x - y) < 1e-4f);
        foreach (BlockType type in Enum.GetValues(typeof(BlockType)))
        {
            data.type = type;
            // Setting field names are the enum name with a lower-case first letter, followed by
            // Density or Health. A type without such a field expects 1.
            string name = char.ToLower(type.ToString()[0]) + type.ToString().Substring(1);
            FieldInfo density = typeof(PhysicsSettings).GetField(name + "Density"), health = typeof(PhysicsSettings).GetField(name + "Health");
            density?.SetValue(settings, 10f + (int)type);
            health?.SetValue(settings, 30f + (int)type);
            // Mass is densityMultiplier 2 × the 0.5 argument × the type's density, for example
            // 2·0.5·(10 + type). Health is expected at 6 times the type's health setting.
            Assert.Equal(2f * 0.5f * (density == null ? 1f : 10f + (int)type), helper.CalcMass(block, 0.5f));
            Assert.Equal(health == null ? 1f : 6f * (30f + (int)type), helper.CalcHealth(block));
        }
    }

    [Fact] // Shipped lookups, the key as fallback, bad templates, and the locale fallback chain.
    public void LocaleLookupsAndFallbacks()
    {
        Engine.Reset();
        var errors = new List<string>();
        // Records only Error-level logs. Exactly one is expected across the lookups below.
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += log;
        Locale l = Locale.Instance;
        try
        {
            // A missing key comes back as the key itself from GetString, while TryGetString
            // reports false with a null result.
            Assert.Equal(("Retry", "No-Such-Key", "Count: 7"), (l.GetString("Menu-Retry"), l.GetString("No-Such-Key"), l.Format("Demo-Counter", 7)));
            Assert.False(l.TryGetString("No-Such-Key", out string missing));
            Assert.Null(missing);
            Assert.Equal("Count: {0}", l.Format("Demo-Counter"));
            Assert.Single(errors);
            // Under en-GB, Menu-Retry comes back as its key.
            l.SetLocale("en-GB");
            Assert.Equal("Menu-Retry", l.GetString("Menu-Retry"));
            // GetLocale returns the current locale when it is offered, and otherwise en-US.
            Assert.Equal(("en-US", "en-GB"), (l.GetLocale(new[] { "en-US" }), l.GetLocale(new[] { "en-US", "en-GB" })));
            l.SetLocale("en-AU");
            // en-AU falls back to en-GB when that is offered.
            Assert.Equal("en-GB", l.GetLocale(new[] { "en-US", "en-GB" }));
            l.SetLocale("de-DE");
            // de-DE takes de-AT, which has the same language. When only fr-FR is offered, the
            // answer is en-US even though it is not in the list.
            Assert.Equal(("de-AT", "en-US"), (l.GetLocale(new[] { "en-US", "de-AT" }), l.GetLocale(new[] { "fr-FR" })));
        }
        finally
        {
            Application.logMessageReceived -= log;
            // Restored in finally, so later tests start from en-US even if an assertion fails.
            l.SetLocale("en-US");
        }
    }
}

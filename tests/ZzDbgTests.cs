using System; using System.IO; using System.Linq; using System.Reflection; using Example; using UnityEngine;
public sealed class ZzDbgTests {
  [Fact] public void Dbg() {
    Host.ResetAll();
    var host = new Host(TextWriter.Null);
    host.Boot(Path.Combine(Path.GetTempPath(), "palazzo-dbg-" + Guid.NewGuid().ToString("N")));
    Steamworks.SteamApps.SetSubscribedForTest(true);
    for (int i=0;i<900 && Host.GameState()!="Start";i++) host.Frames(1);
    var ep = UnityEngine.Object.FindObjectOfType<PalazzoEntryPoint>();
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
    var lc = (LevelContext)typeof(PalazzoEntryPoint).GetField("levelContext", Any).GetValue(ep);
    int lvl = int.Parse(Environment.GetEnvironmentVariable("LVL") ?? "1");
    typeof(PalazzoEntryPoint).GetMethod("OnClickSelectLevel", Any, null, new[]{typeof(int)}, null).Invoke(ep, new object[]{lvl});
    for (int i=0;i<900 && Host.GameState()!="ShowStory" && Host.GameState()!="SpawnLevel";i++) host.Frames(1);
    if (Host.GameState()=="ShowStory") typeof(PalazzoEntryPoint).GetMethod("OnClickEndPreLevelStory", Any, null, Type.EmptyTypes, null).Invoke(ep, null);
    for (int i=0;i<900 && Host.GameState()!="Play";i++) host.Frames(1);
    Console.Error.WriteLine("DBG PLAY t=" + Time.fixedTime);
    foreach (var b in lc.blocks) Console.Error.WriteLine("DBG block " + b.name + " " + b.BlockType + " pos=" + b.transform.localPosition + " sleep=" + (b.optionalRigidbody? b.optionalRigidbody.IsSleeping().ToString():"-") + " v=" + (b.optionalRigidbody? b.optionalRigidbody.velocity.ToString():"-"));
    host.Frames(int.Parse(Environment.GetEnvironmentVariable("WAIT") ?? "30"));
    for (int f=0; f<60; f++) { host.Frames(1); Console.Error.WriteLine("DBG f" + f + " t=" + Time.fixedTime + " awake=" + lc.blocks.Count(b => b.optionalRigidbody && !b.optionalBirdComponent && !b.optionalRigidbody.IsSleeping()) + " birds=" + string.Join(",", lc.birds.Select(b => b.flightState + "/" + b.moveState)) + " trig=" + string.Join(",", lc.birds[0].anim.TriggersSet)); }
    Console.Error.WriteLine("DBG LAUNCH t=" + Time.fixedTime);
    lc.birdCountLaunched++;
    host.Frames(5);
    Console.Error.WriteLine("DBG score " + lc.blockScore + " " + lc.pigScore);
  }
}

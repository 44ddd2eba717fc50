/*
 * Covers localized text on the three text components, the template demo's counter, HTTP tracking
 * against a local TCP listener, and the error-checking tracker's refusals. Each test starts from
 * Engine.Reset and advances time through Engine.Step at 1/60 s, with Scenes.Set assigning named
 * fields on components before they run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using EvbeDex;
using Example;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public sealed class TextAndTrackingTests
{
    [Fact] // LocalizedText shows, switches, fills templates and raw text, and applies the locale font, on all three text kinds.
    public void LocalizedTextOnEveryTextKind()
    {
        Engine.Reset();
        var font = new Font();
        var fontPro = new TMP_FontAsset();
        // One en-US entry with scale 2 doubles each component's size: the TextMesh set to 10 is
        // expected at 20, and the other two at 28 and 72.
        Scenes.Set(new GameObject("Fonts").AddComponent<LocaleFonts>(), "localeSettings",
            new[] { new LocaleFonts.Settings { locale = "en-US", font = font, fontTMPro = fontPro, scale = 2f } });
        var ui = new GameObject("Ui").AddComponent<Text>();
        var mesh = new GameObject("Mesh").AddComponent<TextMesh>();
        mesh.fontSize = 10;
        var pro = new GameObject("Pro").AddComponent<TextMeshPro>();
        Func<string>[] shown = { () => ui.text, () => mesh.text, () => pro.text };
        var texts = new[] { ui.gameObject.AddComponent<LocalizedText>(), mesh.gameObject.AddComponent<LocalizedText>(), pro.gameObject.AddComponent<LocalizedText>() };
        foreach (LocalizedText t in texts)
        {
            Scenes.Set(t, "stringID", "Menu-Retry");
        }
        // A single step runs the components' startup, which shows the set stringID and applies the
        // locale font and size.
        Engine.Step(1f / 60f);
        Assert.Equal((font, 28, font, 20, fontPro, 72f), (ui.font, ui.fontSize, mesh.font, mesh.fontSize, pro.font, pro.fontSize));
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal("Retry", shown[i]());
            texts[i].ShowString("Level-Beach-1");
            Assert.Equal("Sandy Start", shown[i]());
            texts[i].ShowString("Demo-Counter");
            texts[i].SetTemplateArgument(0, 5);
            Assert.Equal("Count: 5", shown[i]());
            // UpdateText after ShowRawText must keep the raw text rather than look a string up
            // again.
            texts[i].ShowRawText("raw");
            texts[i].UpdateText();
            Assert.Equal("raw", shown[i]());
        }
        texts[0].ShowString("Demo-Counter");
        // Setting the argument to its current value 5 leaves the overwritten text alone, while
        // changing it to 6 rewrites it.
        ui.text = "stale";
        texts[0].SetTemplateArgument(0, 5);
        Assert.Equal("stale", ui.text);
        texts[0].SetTemplateArgument(0, 6);
        Assert.Equal("Count: 6", ui.text);
    }

    [Fact] // The demo counts up once every 60 frames, through the int and the string argument.
    public void TemplateDemoCountsEverySixtyFrames()
    {
        Engine.Reset();
        var shown = new TextMeshPro[2];
        for (int i = 0; i < 2; i++)
        {
            var go = new GameObject("Demo");
            shown[i] = go.AddComponent<TextMeshPro>();
            Scenes.Set(go.AddComponent<LocalizedText>(), "stringID", "Demo-Counter");
            go.AddComponent<TextTemplateDemo>().useIntegerArgument = i == 0;
        }
        // The expected count is frame / 60 in integer division: frames 1 to 59 expect "Count: 0",
        // 60 to 119 expect 1, and 120 expects 2, for both the int and the string argument.
        for (int frame = 1; frame <= 120; frame++)
        {
            Engine.Step(1f / 60f);
            Assert.All(shown, t => Assert.Equal("Count: " + frame / 60, t.text));
        }
    }

    [Fact] // An event reaches the listener as a GET with the device id and escaped values (numbers as written in any locale), past a tracker that throws.
    public void HttpTrackingSendsPastAFailingTracker()
    {
        Engine.Reset();
        // Port 0 lets the system pick a free port, read back from LocalEndpoint to build the
        // address.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // In German culture 1.5 would print as "1,5", so the expected "time=1.5" checks
        // culture-invariant formatting; the finally restores the culture and stops the listener
        // even when an assert fails.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Tracking.RegisterTracker(new GameObject("Firebase").AddComponent<FirebaseTracking>());
            var http = new GameObject("Http").AddComponent<HTTPTracking>();
            Scenes.Set(http, "address", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/events/");
            Tracking.Track("level_won").AddParameter("level", "Beach & 1").AddParameter("stars", 3).AddParameter("time", 1.5f).Submit();
            // Sending is awaited by stepping frames with short sleeps, up to 300 rounds, until a
            // connection is pending.
            for (int i = 0; i < 300 && !listener.Pending(); i++)
            {
                Engine.Step(1f / 60f);
                Thread.Sleep(10);
            }
            using TcpClient client = listener.AcceptTcpClient();
            string line = new StreamReader(client.GetStream()).ReadLine();
            Assert.StartsWith("GET /events/", line);
            // The space is escaped as "+" and "&" as "%26", and parameters follow event_name and
            // the device id in the order they were added; the trailing space ends the request
            // target.
            Assert.Contains("?event_name=level_won&http_device_uid=" + WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier) + "&level=Beach+%26+1&stars=3&time=1.5 ", line);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
            listener.Stop();
        }
    }

    [Fact] // ErrorCheckingTracker refuses a new event before submit, a parameter set twice and a second submit.
    public void ErrorCheckingTrackerRefusesMisuse()
    {
        Engine.Reset();
        var tracker = new ErrorCheckingTracker();
        Tracking.TrackingEvent e = tracker.Track("a").AddParameter("p", 1);
        Assert.Throws<ErrorCheckingTracker.Failure>(() => tracker.Track("b"));
        // The refusal is by name, since the second value is a string where the first was an int.
        Assert.Throws<ErrorCheckingTracker.Failure>(() => e.AddParameter("p", "2"));
        e.Submit();
        Assert.Throws<ErrorCheckingTracker.Failure>(() => e.Submit());
        // Once the open event is submitted, a new event is accepted again.
        tracker.Track("b").Submit();
    }
}

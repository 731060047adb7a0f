// The start of the game on the engine stand-in: loads the first scene (ServerController) and
// GamePlay when it asks, runs frames at real time, and takes the host's events from standard input,
// one a line: wait S, press, release, hit Pass|Block|Base, click Type.Method, screen.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

bool quit = false;
Application.quitting += () => quit = true;
// Engine.Frame calls this builder, after Reset, at the end of a frame in which the GamePlay scene
// was requested.
Engine.Scenes["GamePlay"] = GamePlayScene.Build;
// The first command-line argument, when given, replaces the default URL; the object is active, so
// its script wakes at once and starts on the first frame.
new GameObject("ServerController").AddComponent<ServerController>().VideoAdsUrl =
    args.Length > 0 ? args[0] : "http://127.0.0.1:8000/video_ads.php";

BlockingCollection<string> lines = new BlockingCollection<string>();
// Console.ReadLine blocks, so input is read on its own background thread while frames go on; end
// of input completes the collection.
new Thread(() =>
{
    for (string line; (line = Console.ReadLine()) != null;)
        lines.Add(line);
    lines.CompleteAdding();
}) { IsBackground = true }.Start();

Stopwatch clock = Stopwatch.StartNew();
double last = 0, waitUntil = 0;
// Runs until the game quits, or until input has ended and the last wait has run out: input "wait
// 2" followed by end of input gives about two seconds of frames.
while (!quit && !(lines.IsCompleted && clock.Elapsed.TotalSeconds >= waitUntil))
{
    Thread.Sleep(16);
    double now = clock.Elapsed.TotalSeconds;
    // Each frame gets the measured time since the last one, about 16 ms plus the frame's own work.
    Engine.Frame((float)(now - last));
    last = now;
    // At most one event per frame, and none while a wait runs.
    if (now >= waitUntil && lines.TryTake(out string line))
        waitUntil = now + Handle(line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries));
}

// Returns how long to run frames before the next event.
static double Handle(string[] words)
{
    switch (words.Length == 0 ? "" : words[0])
    {
        case "":
            break;
        case "wait":
            return double.Parse(words[1], CultureInfo.InvariantCulture);
        case "press":
            Input.heldKeys.Add(KeyCode.Space);
            break;
        case "release":
            Input.heldKeys.Remove(KeyCode.Space);
            break;
        case "hit":
            if (!GamePlayScene.Hit(words[1]))
                Console.WriteLine("No " + words[1] + " piece to hit");
            break;
        case "click":
            Click(words[1].Split('.'));
            break;
        case "screen":
            Screen();
            break;
        default:
            Console.WriteLine("Unknown event: " + string.Join(" ", words));
            break;
    }
    return 0;
}

// A button: calls that public method of the scene's component.
static void Click(string[] name)
{
    // The type is found by its full name in the game's assembly, so only types with no namespace
    // can be named; GetMethod sees public methods only, and the one found must take no arguments.
    Type type = typeof(PlayerController).Assembly.GetType(name[0]);
    MethodInfo method = name.Length == 2 ? type?.GetMethod(name[1]) : null;
    foreach (GameObject go in Engine.Objects)
        if (method != null && go.GetComponent(type) is Component target)
        {
            method.Invoke(target, null);
            return;
        }
    Console.WriteLine("No button " + string.Join(".", name));
}

static void Screen()
{
    Console.WriteLine("--- screen ---");
    foreach (GameObject go in Engine.Objects)
    {
        if (!go.activeInHierarchy)
            continue;
        if (go.name.EndsWith("Dialog"))
            Console.WriteLine("[" + go.name + " open]");
        if (go.GetComponent<Text>() is Text text && !string.IsNullOrEmpty(text.text))
            Console.WriteLine(go.name + ": " + text.text);
        // Fill shown as a whole percent: 0.5 prints as "50 %" in the invariant culture.
        if (go.GetComponent<Image>() is Image image)
            Console.WriteLine(go.name + ": " + image.fillAmount.ToString("P0", CultureInfo.InvariantCulture));
        if (go.GetComponent<RawImage>() is RawImage video && video.texture != null)
            Console.WriteLine(go.name + ": video " + video.texture.name);
    }
    if (LevelManager.currentLevel != null)
        Console.WriteLine(LevelManager.currentLevel.name + ": " + (LevelManager.currentLevel.transform.Cast<Transform>().Count() - 1) + " rings standing");
    Console.WriteLine("--------------");
}

// Stand-in for the Unity engine's player loop, time, coroutines and scene loading. The host (the
// example, the tests) registers the scenes and runs each frame with Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        internal static string nextScene;
        internal static int frameCount;

        // The scenes that SceneManager.LoadScene builds, by name.
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void Frame(float deltaTime)
        {
            // deltaTime takes the host's value as is; Unity caps it at Time.maximumDeltaTime, a
            // third of a second by default.
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            frameCount++;
            MonoBehaviour[] behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    mb.Send("Start");
                }
            foreach (MonoBehaviour mb in behaviours)
                if (mb.started && Live(mb))
                    mb.Send("Update");
            foreach (Coroutine routine in routines.ToArray())
                routine.Resume();
            routines.RemoveAll(r => r.done);
            foreach (var d in doomed.ToArray())
                if (d.at <= Time.time)
                {
                    doomed.Remove(d);
                    Kill(d.obj);
                }
            if (nextScene != null)
            {
                string scene = nextScene;
                Reset();
                Scenes[scene]();
            }
        }

        // Ends the scene: every object and coroutine goes.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                Kill(go);
            routines.Clear();
            doomed.Clear();
            nextScene = null;
        }

        static bool Live(MonoBehaviour mb) => mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && mb;

        internal static Coroutine Run(IEnumerator routine, Object owner)
        {
            Coroutine c = new Coroutine(routine, owner);
            routines.Add(c);
            c.Step();
            return c;
        }

        internal static void Destroy(Object obj, float t) => doomed.Add((obj, Time.time + t));

        static void Kill(Object o)
        {
            if (o is null || o.destroyed)
                return;
            // No OnDisable or OnDestroy message is sent here; Unity sends both to the active
            // scripts of a destroyed object.
            o.destroyed = true;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform)
                    Kill(child.gameObject);
                go.transform.SetParent(null);
                go.components.ForEach(c => c.destroyed = true);
                objects.Remove(go);
            }
            else if (o is Component c)
                c.gameObject.components.Remove(c);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    // Runs at once up to its first yield, then on later frames: null waits a frame, WaitForSeconds
    // game time, a CustomYieldInstruction (WWW) while it keeps waiting.
    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator routine;
        internal readonly Object owner;
        internal bool stopped, done;
        int frame;
        float until;

        internal Coroutine(IEnumerator routine, Object owner)
        {
            this.routine = routine;
            this.owner = owner;
        }

        internal void Resume()
        {
            // A coroutine keeps running while its owner's object is inactive; Unity stops a
            // script's coroutines when its GameObject is deactivated.
            if (stopped || owner == null)
                done = true;
            else if (frame < Engine.frameCount && Time.time >= until && !(routine.Current is CustomYieldInstruction c && c.keepWaiting))
                Step();
        }

        internal void Step()
        {
            frame = Engine.frameCount;
            if (!routine.MoveNext())
                done = true;
            else if (routine.Current is WaitForSeconds wait)
                until = Time.time + wait.seconds;
        }
    }
}

// Stand-in for the engine's own loop: the calls that play the engine's part for the game's components.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float until;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frameCount;

        static MonoBehaviour[] Behaviours()
        {
            return objects.SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b).ToArray();
        }

        internal static object Send(Component target, string message, params object[] args)
        {
            var method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, args.Select(a => a.GetType()).ToArray(), null);
            return method == null ? null : method.Invoke(target, args);
        }

        // Runs the routine up to its first yield, as StartCoroutine does.
        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
        {
            var routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            var wait = routine.steps.Current as WaitForSeconds;
            routine.frame = frameCount;
            routine.until = Time.realtimeSinceStartup + (wait == null ? 0f : wait.seconds);
        }

        // One frame of the given length: Start where not yet run, Update, then the coroutines that are due.
        public static void Frame(float seconds)
        {
            frameCount++;
            Time.realtimeSinceStartup += seconds;
            Time.smoothDeltaTime = seconds;
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                var steps = Send(b, "Start") as IEnumerator;
                if (steps != null)
                    b.StartCoroutine(steps);
            }
            foreach (var b in Behaviours())
                Send(b, "Update");
            foreach (var r in routines.ToArray())
            {
                if (!r.owner)
                    routines.Remove(r);
                else if (r.frame < frameCount && r.until <= Time.realtimeSinceStartup)
                    Step(r);
            }
        }

        // The app goes to the background for the given time, then comes back.
        public static void Background(float seconds)
        {
            foreach (var b in Behaviours())
                Send(b, "OnApplicationPause", true);
            Time.realtimeSinceStartup += seconds;
            foreach (var b in Behaviours())
                Send(b, "OnApplicationPause", false);
        }

        // Quits: OnDestroy for every component, and the prefs are saved.
        public static void Quit()
        {
            foreach (var b in Behaviours())
            {
                Send(b, "OnDestroy");
                b.destroyed = true;
            }
            objects.Clear();
            routines.Clear();
            PlayerPrefs.Save();
        }
    }
}

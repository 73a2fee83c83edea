// A plain stand-in for the Unity engine: clock, keyboard, application, scenes and the player loop
// that runs the scripts' messages, coroutines and a small box physics, one frame a call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    // The keyboard: the host's part sets the axes and buttons held this frame.
    public static class Input
    {
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly HashSet<string> buttons = new HashSet<string>();
        static HashSet<string> heldBefore = new HashSet<string>();

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;

        // True in the one frame where a button held in the frame before is no longer held.
        public static bool GetButtonUp(string buttonName) => heldBefore.Contains(buttonName) && !buttons.Contains(buttonName);

        internal static void EndFrame() => heldBefore = new HashSet<string>(buttons);
    }

    public static class Application
    {
        public static bool quitRequested { get; internal set; }

        public static void Quit() => quitRequested = true;
    }

    public static class PlayerLoop
    {
        class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public double until;
            public int frame;
        }

        const BindingFlags AnyMethod = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        // Unity's default fixed timestep: FixedUpdate and physics run as often as it fits in the time
        // passed, so some frames have none.
        const double FixedStep = 0.02;
        static double clock, fixedClock;
        static int frame;

        public static IEnumerable<GameObject> objects => all;

        // Runs one frame of dt seconds in Unity's order.
        public static void Step(float dt)
        {
            Time.deltaTime = dt;
            clock += dt;
            Time.time = (float)clock;
            frame++;
            foreach (var b in Behaviours())
                if (!b.started && Live(b)) { b.started = true; Send(b, "Start"); }
            for (; fixedClock + FixedStep <= clock + 1e-6; fixedClock += FixedStep)
            {
                foreach (var b in Behaviours()) if (b.started && Live(b)) Send(b, "FixedUpdate");
                Physics((float)FixedStep);
            }
            foreach (var b in Behaviours()) if (b.started && Live(b)) Send(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (c.frame < frame && clock + 1e-6 >= c.until && coroutines.Remove(c)) Resume(c);
            Input.EndFrame();
            if (SceneManager.pending is string scene)
            {
                SceneManager.pending = null;
                foreach (var o in all.Where(o => !o.kept).ToList())
                {
                    all.Remove(o);
                    StopCoroutines(o);
                }
                SceneManager.activeScene = scene;
                SceneManager.builder?.Invoke(scene);
            }
        }

        // Empties the scene, coroutines, input and clock.
        public static void Reset()
        {
            all.Clear();
            coroutines.Clear();
            touching.Clear();
            Input.axes.Clear();
            Input.buttons.Clear();
            Input.EndFrame();
            clock = fixedClock = frame = 0;
            Time.time = Time.deltaTime = 0;
            SceneManager.pending = null;
            SceneManager.activeScene = "";
            Application.quitRequested = false;
        }

        internal static object Send(MonoBehaviour target, string message, params object[] args) =>
            target.GetType().GetMethod(message, AnyMethod)?.Invoke(target, args);

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps) =>
            Resume(new Coroutine { owner = owner, steps = steps });

        internal static void StopCoroutines(GameObject gameObject) => coroutines.RemoveAll(c => c.owner.gameObject == gameObject);

        static void Resume(Coroutine c)
        {
            if (!c.steps.MoveNext()) return;
            c.until = clock + (c.steps.Current is WaitForSeconds wait ? wait.seconds : 0);
            c.frame = frame;
            coroutines.Add(c);
        }

        static MonoBehaviour[] Behaviours() => all.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();

        static bool Live(Behaviour b) => b.enabled && b.gameObject.activeSelf;

        // Gravity and motion, then each solid body pushed out of solid boxes along the axis of least
        // overlap, then trigger messages to every behaviour of both objects, disabled ones too.
        static void Physics(float dt)
        {
            var boxes = all.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
            foreach (var body in all.Where(o => o.activeSelf).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList())
            {
                var t = body.transform;
                body.velocity.y -= 9.81f * body.gravityScale * dt;
                t.position = t.position + new Vector3(body.velocity.x * dt, body.velocity.y * dt, 0);
                var own = body.GetComponent<Collider2D>();
                if (own == null || own.isTrigger || !boxes.Contains(own)) continue;
                foreach (var solid in boxes.Where(c => !c.isTrigger && c.gameObject != body.gameObject))
                {
                    var (dx, dy, ox, oy) = Overlap(own, solid);
                    if (ox <= 0 || oy <= 0) continue;
                    if (ox < oy) { t.position.x += dx < 0 ? -ox : ox; body.velocity.x = 0; }
                    else { t.position.y += dy < 0 ? -oy : oy; body.velocity.y = 0; }
                }
            }
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                {
                    Collider2D a = boxes[i], b = boxes[j];
                    var (_, _, ox, oy) = Overlap(a, b);
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || ox <= 0 || oy <= 0) continue;
                    var message = touching.Contains((a, b)) ? "OnTriggerStay2D" : "OnTriggerEnter2D";
                    now.Add((a, b));
                    foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(m, message, b);
                    foreach (var m in b.gameObject.components.OfType<MonoBehaviour>().ToArray()) Send(m, message, a);
                }
            touching = now;
        }

        // How far a's centre lies from b's, and how deep the two boxes overlap on each axis.
        static (float dx, float dy, float ox, float oy) Overlap(Collider2D a, Collider2D b)
        {
            Vector3 p = a.transform.position, q = b.transform.position, s = a.transform.localScale, r = b.transform.localScale;
            float dx = p.x - q.x, dy = p.y - q.y;
            return (dx, dy, (Math.Abs(s.x) + Math.Abs(r.x)) / 2 - Math.Abs(dx), (Math.Abs(s.y) + Math.Abs(r.y)) / 2 - Math.Abs(dy));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static string pending;

        public static string activeScene { get; internal set; } = "";

        // Builds a scene by name once a load is carried out; the host's part sets it.
        public static Action<string> builder;

        // Carried out at the end of the frame.
        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}

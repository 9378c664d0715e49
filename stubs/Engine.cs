// Stand-in for the Unity player loop: scenes, registered assets, the life cycle of components
// (Awake, OnEnable, Start, Update, OnGUI and the mouse and trigger messages), coroutines and the frame.
// The host (example/) registers its scenes and assets here; the player (Player.cs) runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances time by a fixed thirtieth of a second, unlike Unity, where
        /// Time.deltaTime is the measured length of each frame.
        /// </summary>
        public const float deltaTime = 1f / 30f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<string> labels = new List<string>();
        private static readonly List<Component> pending = new List<Component>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, object> assets = new Dictionary<string, object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static GameObject mouseTarget;
        private static string pendingScene;
        private static AsyncOperation pendingOperation;

        internal static int deferred;
        internal static bool buildingAsset;
        internal static float time, timeSinceLevelLoad;
        internal static int frameCount;

        public static string activeScene { get; private set; }
        public static bool quit { get; internal set; }

        /// <summary>Forgets every object, scene and asset: a new start of the game.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) go.Destroy();
            objects.Clear();
            components.Clear();
            pending.Clear();
            routines.Clear();
            labels.Clear();
            scenes.Clear();
            assets.Clear();
            contacts.Clear();
            DG.Tweening.DOTween.KillAll();
            mouseTarget = null;
            pendingScene = activeScene = null;
            deferred = 0;
            quit = false;
            Input.Clear();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void RegisterAsset(string path, object asset) => assets[path] = asset;

        /// <summary>Builds a prefab: its objects take no part in any scene and are never awakened.</summary>
        public static GameObject BuildAsset(string path, Func<GameObject> build)
        {
            buildingAsset = true;
            try
            {
                var go = build();
                assets[path] = go;
                return go;
            }
            finally
            {
                buildingAsset = false;
            }
        }

        internal static void Register(GameObject go)
        {
            if (!go.isAsset) objects.Add(go);
        }

        internal static void Added(Component c)
        {
            if (c.gameObject.isAsset) return;
            components.Add(c);
            pending.Add(c);
            if (deferred == 0) Flush();
        }

        internal static void EndDeferred()
        {
            if (--deferred == 0) Flush();
        }

        /// <summary>Awakens what was made while a scene or a copy was being built: all Awakes, then OnEnable.</summary>
        private static void Flush()
        {
            var list = pending.ToList();
            pending.Clear();
            Awaken(list);
        }

        private static void Awaken(List<Component> list)
        {
            foreach (var c in list)
            {
                if (!c.IsDestroyed && !c.awoken && c.gameObject.activeInHierarchy)
                {
                    c.awoken = true;
                    Send(c, "Awake");
                }
            }
            foreach (var c in list)
            {
                if (!c.IsDestroyed && c.awoken && !c.enabledCalled && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                {
                    c.enabledCalled = true;
                    Send(c, "OnEnable");
                }
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (go.isAsset || wasActive == go.activeInHierarchy) return;
            var list = go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject.activeInHierarchy || wasActive).ToList();
            if (!wasActive)
            {
                if (deferred > 0) pending.AddRange(list);
                else Awaken(list);
                return;
            }
            foreach (var c in list)
            {
                if (c.enabledCalled)
                {
                    c.enabledCalled = false;
                    Send(c, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.awoken || !b.gameObject.activeInHierarchy) return;
            if (b.enabled && !b.enabledCalled) Awaken(new List<Component> { b });
            else if (!b.enabled && b.enabledCalled)
            {
                b.enabledCalled = false;
                Send(b, "OnDisable");
            }
        }

        /// <summary>Calls a message method of a script (private ones too), as Unity finds them by name.</summary>
        internal static object Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) return null;
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
            {
                for (Type t = c.GetType(); t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                }
                methods[key] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static void SendAll(GameObject go, string message, params object[] args)
        {
            if (go.IsDestroyed || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Send(c, message, args);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            routines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs a coroutine up to its next yield.</summary>
        private static void Step(Coroutine co)
        {
            co.lastFrame = frameCount;
            co.wait = null;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        float until = time + w.seconds;
                        co.wait = () => time >= until - 0.0001f;
                        return;
                    case AsyncOperation operation:
                        co.wait = () => operation.isDone;
                        return;
                }
                // Any other yielded value, null or WaitForEndOfFrame alike, resumes on the next
                // frame. Unity resumes WaitForEndOfFrame at the end of the same frame.
                return;
            }
            co.done = true;
        }

        internal static AsyncOperation LoadScene(string name)
        {
            pendingScene = name;
            return pendingOperation = new AsyncOperation();
        }

        private static void SwitchScene()
        {
            string name = pendingScene;
            var operation = pendingOperation;
            pendingScene = null;
            foreach (var go in objects.Where(o => o.transform.parent == null && !o.keep && !o.IsDestroyed).ToList()) go.Destroy();
            Clean();
            if (!scenes.TryGetValue(name, out var build)) throw new InvalidOperationException("No scene named " + name);
            activeScene = name;
            timeSinceLevelLoad = 0;
            deferred++;
            build();
            EndDeferred();
            operation.isDone = true;
        }

        private static void Clean()
        {
            objects.RemoveAll(o => o.IsDestroyed);
            components.RemoveAll(c => c.IsDestroyed);
            routines.RemoveAll(r => r.done || r.owner == null);
            contacts.RemoveWhere(p => p.Item1 == null || p.Item2 == null);
        }

        private static bool Live(Component c) => !c.IsDestroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        /// <summary>One frame: input, physics, mouse messages, Start, Update, coroutines, tweens, OnGUI, scene switch.</summary>
        public static void Frame()
        {
            frameCount++;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            if (frameCount % 300 == 0) Clean();

            // Bodies step once per rendered frame here, unlike Unity, which steps physics at its
            // own fixed interval, possibly zero or several times in one frame.
            foreach (var body in components.OfType<Rigidbody2D>().Where(Live).ToList()) body.Step(deltaTime);
            TriggerContacts();
            MouseMessages();

            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour && !c.started && c.awoken && Live(c))
                {
                    c.started = true;
                    if (Send(c, "Start") is IEnumerator routine) StartCoroutine((MonoBehaviour)c, routine);
                }
            }
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour && c.started && Live(c)) Send(c, "Update");
            }
            foreach (var co in routines.ToList())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.lastFrame != frameCount && (co.wait == null || co.wait())) Step(co);
            }
            routines.RemoveAll(r => r.done);
            DG.Tweening.DOTween.Tick(deltaTime);
            labels.Clear();
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour && c.started && Live(c)) Send(c, "OnGUI");
            }
            Input.EndFrame();
            if (pendingScene != null) SwitchScene();
        }

        private static void TriggerContacts()
        {
            var colliders = components.OfType<Collider2D>().Where(Live).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var trigger in colliders.Where(c => c.isTrigger))
            {
                foreach (var other in colliders.Where(c => !c.isTrigger))
                {
                    // Any live trigger overlapping a live non-trigger collider counts here with no
                    // Rigidbody2D needed, unlike Unity, which sends trigger messages only when one
                    // of the two colliders has a Rigidbody2D.
                    if (trigger.transform.root != other.transform.root && trigger.bounds.Intersects(other.bounds)) now.Add((trigger, other));
                }
            }
            foreach (var pair in contacts.Where(p => !now.Contains(p)).ToList())
            {
                if (pair.Item1 != null && pair.Item2 != null)
                {
                    SendAll(pair.Item1.gameObject, "OnTriggerExit2D", pair.Item2);
                    SendAll(pair.Item2.gameObject, "OnTriggerExit2D", pair.Item1);
                }
            }
            foreach (var pair in now.Where(p => !contacts.Contains(p)).ToList())
            {
                SendAll(pair.Item1.gameObject, "OnTriggerEnter2D", pair.Item2);
                SendAll(pair.Item2.gameObject, "OnTriggerEnter2D", pair.Item1);
            }
            contacts = now;
        }

        private static void MouseMessages()
        {
            // Only the first touch drives mouse messages, and only OnMouseDown and OnMouseUp are
            // sent. Unity also sends OnMouseDrag, OnMouseEnter, OnMouseOver, OnMouseExit and
            // OnMouseUpAsButton.
            if (Input.touchCount == 0) return;
            var touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                var hit = Physics2D.Raycast(Camera.ScreenToWorld(touch.position), Vector2.zero);
                mouseTarget = hit.collider != null ? hit.collider.gameObject : null;
                if (mouseTarget != null) SendAll(mouseTarget, "OnMouseDown");
            }
            else if (touch.phase == TouchPhase.Ended && mouseTarget != null)
            {
                var target = mouseTarget;
                mouseTarget = null;
                SendAll(target, "OnMouseUp");
            }
        }

        internal static IEnumerable<GameObject> Roots => objects.Where(o => !o.IsDestroyed && o.transform.parent == null);
    }
}

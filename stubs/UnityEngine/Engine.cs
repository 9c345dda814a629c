// Stand-in for the engine's player loop: object registry, messages, scene loads, frames, coroutines,
// Instantiate as a prefab copy and contacts from overlapping bounds. Internal: the host drives it
// through EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(string name, LoadSceneMode mode)> pendingLoads = new List<(string, LoadSceneMode)>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly List<GameObject> built = new List<GameObject>();
        static int building;
        internal static string activeScene = "", buildingScene;
        internal static int frameCount, fixedCount;
        internal static double time;
        internal static bool playing = true;

        internal static void Reset()
        {
            foreach (var g in all) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            all.Clear(); coroutines.Clear(); destroyQueue.Clear(); pendingLoads.Clear(); scenes.Clear();
            resources.Clear(); touching.Clear(); built.Clear();
            building = 0; activeScene = ""; buildingScene = null; frameCount = fixedCount = 0; time = 0; playing = true;
        }

        // ---- registry and lifecycle ----
        internal static void Register(GameObject g)
        {
            all.Add(g);
            g.scene = buildingScene ?? activeScene;
            if (building > 0) built.Add(g);
        }

        static GameObject Root(GameObject g) => g.transform.root.gameObject;
        internal static bool InScene(GameObject g) { var r = Root(g); return !g.destroyed && !r.isPrefab && r.scene != null; }
        internal static IEnumerable<GameObject> SceneObjects() => all.Where(InScene).ToList();

        internal static IEnumerable<GameObject> Hierarchy(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToList())
                foreach (var d in Hierarchy(c.gameObject)) yield return d;
        }

        internal static List<Behaviour> LiveUnder(GameObject g) =>
            Hierarchy(g).SelectMany(h => h.components).OfType<Behaviour>().Where(b => b.live).ToList();

        internal static void HierarchyChanged(GameObject g, List<Behaviour> liveBefore)
        {
            if (building > 0) return;
            foreach (var b in liveBefore) Refresh(b, true);
            foreach (var h in Hierarchy(g).ToList()) ActivateOne(h);
        }

        static bool Eligible(Component c) => !c.destroyed && c.go != null && InScene(c.go) && building == 0 && c.go.activeInHierarchy;

        static void ActivateOne(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.awoken && Eligible(mb)) { mb.awoken = true; Send(mb, "Awake"); }
                if (c is Behaviour b) Refresh(b, false);
            }
        }

        internal static void Refresh(Behaviour b, bool stopOnInactive)
        {
            bool should = b._enabled && Eligible(b);
            if (should && !b.live)
            {
                if (b is MonoBehaviour mb && !mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
                b.live = true;
                Send(b, "OnEnable");
            }
            else if (!should && b.live)
            {
                b.live = false;
                Send(b, "OnDisable", true);
                if (stopOnInactive && b is MonoBehaviour mb && !mb.go.activeInHierarchy) StopCoroutines(mb, null);
            }
        }

        internal static void Added(Component c)
        {
            if (building == 0 && c.go.activeInHierarchy) ActivateOne(c.go);
        }

        internal static void BeginBuild() => building++;
        internal static void EndBuild()
        {
            if (--building > 0) return;
            var list = built.ToList();
            built.Clear();
            foreach (var g in list) if (!g.destroyed) ActivateOne(g);
        }

        // Public and [SerializeField] fields left null get what the editor gives them.
        internal static void FillEmpty(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(t));
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false))
                    f.SetValue(c, Activator.CreateInstance(t, true));
            }
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                        yield return f;
        }

        // The engine's own components keep all their settings in a copy.
        static IEnumerable<FieldInfo> BuiltInFields(Type t)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && f.Name != "live") yield return f;
        }

        // ---- messages ----
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
            return methods[(type, name, argc)] = m;
        }

        internal static object Send(Component c, string message, bool force = false, params object[] args)
        {
            if (c.destroyed || (!force && c.go.pendingDestroy)) return null;
            // In edit mode only [ExecuteInEditMode] behaviours run; the editor draws every behaviour's gizmos.
            if (!playing && !message.StartsWith("OnDrawGizmos") && !c.GetType().IsDefined(typeof(ExecuteInEditMode), true)) return null;
            var m = FindMethod(c.GetType(), message, args.Length);
            if (m == null) return null;
            try { return m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        static List<MonoBehaviour> Behaviours(Func<MonoBehaviour, bool> which) =>
            all.Where(g => !g.pendingDestroy && InScene(g) && g.activeInHierarchy)
               .SelectMany(g => g.components).OfType<MonoBehaviour>().Where(which).ToList();

        static void Broadcast(string message)
        {
            foreach (var mb in Behaviours(b => b.live && b.started))
                if (mb.live) Send(mb, message);
        }

        // ---- instantiate ----
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            BeginBuild();
            string keep = buildingScene;
            buildingScene = parent != null ? Root(parent.gameObject).scene : buildingScene ?? activeScene;
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component from && !(from is Transform))
                    foreach (var f in from is MonoBehaviour ? SerializedFields(from.GetType()) : BuiltInFields(from.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
            if (parent != null) copy.transform.SetParent(parent, false);
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            buildingScene = keep;
            EndBuild();
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag };
            g.active = src.active;
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in st)
            {
                var cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(t, false);
            }
            return g;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(CopyValue(e, map));
                    return list;
            }
            Type t = v.GetType();
            if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false))
            {
                var n = Activator.CreateInstance(t, true);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }

        // ---- destroy ----
        internal static void Destroy(Object o)
        {
            if (o == null || o.pendingDestroy) return;
            if (o is GameObject g) foreach (var h in Hierarchy(g)) h.pendingDestroy = true;
            o.pendingDestroy = true;
            destroyQueue.Add(o);
        }

        internal static void FlushDestroys()
        {
            var queue = destroyQueue.ToList();
            destroyQueue.Clear();
            foreach (var o in queue)
            {
                if (o.destroyed) continue;
                if (o is GameObject g) DestroyNow(g);
                else if (o is Component c)
                {
                    if (c is Behaviour b && b.live) { b.live = false; Send(b, "OnDisable", true); }
                    if (c is MonoBehaviour mb) { StopCoroutines(mb, null); Send(mb, "OnDestroy", true); }
                    c.destroyed = true;
                    c.go.components.Remove(c);
                }
            }
        }

        internal static void DestroyNow(GameObject g)
        {
            foreach (var b in LiveUnder(g)) { b.live = false; Send(b, "OnDisable", true); }
            var tree = Hierarchy(g).ToList();
            foreach (var mb in tree.SelectMany(h => h.components).OfType<MonoBehaviour>())
            {
                StopCoroutines(mb, null);
                if (mb.awoken) Send(mb, "OnDestroy", true);
            }
            g.transform._parent?.children.Remove(g.transform);
            foreach (var h in tree) { h.destroyed = true; h.components.ForEach(c => c.destroyed = true); all.Remove(h); }
        }

        // ---- scenes ----
        internal static void ProcessLoads()
        {
            var loads = pendingLoads.ToList();
            pendingLoads.Clear();
            foreach (var (name, mode) in loads)
            {
                if (!scenes.TryGetValue(name, out var builder))
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                    continue;
                }
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var g in all.Where(g => g.transform.parent == null && g.scene != DontDestroyScene && !g.isPrefab && g.scene != null).ToList())
                        DestroyNow(g);
                    touching.Clear();
                    activeScene = name;
                }
                BeginBuild();
                buildingScene = name;
                builder();
                EndBuild();
                buildingScene = null;
                SceneManager.Loaded(name, mode);
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.go.activeInHierarchy || routine == null)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner && (name == null || c.name == name)) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            c.onFixed = false; c.waitingOn = null; c.until = 0;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); if (c.stack.Count == 0) c.done = true; continue; }
                switch (top.Current)
                {
                    case IEnumerator inner: c.stack.Push(inner); continue;
                    case WaitForSeconds w: c.until = time + w.seconds - 1e-6; break;
                    case WaitForFixedUpdate _: c.onFixed = true; c.fixedStep = fixedCount; break;
                    case Coroutine other: c.waitingOn = other; break;
                }
                c.frame = frameCount;
                return;
            }
        }

        static void RunCoroutines(bool fixedPhase)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                bool ready = fixedPhase
                    ? c.onFixed && fixedCount > c.fixedStep
                    : !c.onFixed && (c.waitingOn != null ? c.waitingOn.done || c.waitingOn.owner.destroyed : frameCount > c.frame && time >= c.until);
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- one frame ----
        internal static void Frame()
        {
            frameCount++;
            time += Time.deltaTime;
            ProcessLoads();
            // Behaviours made during Start get theirs in the same pass.
            for (var fresh = Behaviours(b => b.live && !b.started); fresh.Count > 0; fresh = Behaviours(b => b.live && !b.started))
                foreach (var mb in fresh)
                {
                    if (!mb.live || mb.started) continue;
                    mb.started = true;
                    if (Send(mb, "Start") is IEnumerator e) StartCoroutine(mb, e, null);
                }
            if (playing)
            {
                // Exactly one FixedUpdate and one physics step run each frame here, where Unity
                // runs as many fixed steps as elapsed time calls for, possibly none.
                Broadcast("FixedUpdate");
                fixedCount++;
                foreach (var rb in SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
                    rb.Step(Time.deltaTime);
                Contacts();
                RunCoroutines(true);
            }
            Broadcast("Update");
            if (playing) RunCoroutines(false);
            Broadcast("LateUpdate");
            FlushDestroys();
        }

        // ---- contacts and rays ----
        static List<Collider> LiveColliders() =>
            SceneObjects().Where(g => g.activeInHierarchy && !g.pendingDestroy).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.enabled).ToList();

        /// <summary>
        /// Only OnTriggerEnter and OnCollisionEnter are sent, once when a pair starts to overlap,
        /// and no body is pushed apart, unlike Unity, which also sends Stay and Exit messages and
        /// resolves collisions.
        /// </summary>
        static void Contacts()
        {
            var cols = LiveColliders();
            var now = new HashSet<(Collider, Collider)>();
            var bodies = cols.ToDictionary(c => c, c => c.GetComponentInParent<Rigidbody>());
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    Rigidbody ra = bodies[a], rb = bodies[b];
                    if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
                    if (!a.Bounds().Overlaps(b.Bounds()) || (a is CapsuleCollider ca && !ca.Reaches(b)) || (b is CapsuleCollider cb && !cb.Reaches(a))) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    Deliver(a, ra, b, rb, trigger);
                    Deliver(b, rb, a, ra, trigger);
                }
            touching = now;
        }

        static void Deliver(Collider self, Rigidbody body, Collider other, Rigidbody otherBody, bool trigger)
        {
            var targets = new List<GameObject> { self.gameObject };
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            object arg = trigger ? other : new Collision(other, otherBody);
            foreach (var g in targets)
                foreach (var mb in g.GetComponents<MonoBehaviour>())
                    if (mb.awoken && g.activeInHierarchy) Send(mb, trigger ? "OnTriggerEnter" : "OnCollisionEnter", false, arg);
        }

        /// <summary>
        /// Tests the ray against each live collider's axis-aligned box, with no layer mask or
        /// trigger option, where Physics.Raycast in Unity tests the real collider shapes.
        /// </summary>
        internal static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = default;
            float best = float.MaxValue;
            Vector3 d = direction / direction.magnitude;
            foreach (var c in LiveColliders())
            {
                var b = c.Bounds();
                if (b.Contains(origin)) continue;
                float t0 = 0, t1 = maxDistance;
                if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref t0, ref t1) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref t0, ref t1) ||
                    !Slab(origin.z, d.z, b.min.z, b.max.z, ref t0, ref t1)) continue;
                if (t0 < best) { best = t0; hit = new RaycastHit { collider = c }; }
            }
            return hit.collider != null;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-8) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            if (a > b) (a, b) = (b, a);
            t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
            return t0 <= t1;
        }
    }
}

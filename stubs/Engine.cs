// Stand-in for Unity's player loop, scene loading and physics, which example/ drives. A frame of 0.02 s:
// Start, FixedUpdate, physics and its messages, Update, coroutines, due destroys, an asked-for scene load.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal const float step = 0.02f;
        internal static int frame;
        internal static bool loading;
        internal static readonly List<GameObject> objects = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, int wake)> routines = new();
        static readonly List<(Object target, int due)> doomed = new();
        static HashSet<(SphereCollider, SphereCollider)> touching = new();
        static readonly Dictionary<(System.Type, string), MethodInfo> methods = new();

        // Applies a scene load that was asked for, then runs the frames of that many seconds.
        public static void Run(float seconds)
        {
            LoadPending();
            // Each frame here is exactly 0.02 s with one FixedUpdate per Update, where Unity runs
            // as many or as few FixedUpdate calls as real time needs.
            for (int n = (int)System.Math.Round(seconds / step); n > 0; n--) Step();
        }

        // Takes an object and its children out of the scene: a prefab to instantiate.
        public static GameObject Prefab(GameObject original)
        {
            foreach (var g in original.Hierarchy()) objects.Remove(g);
            return original;
        }

        static void Step()
        {
            frame++;
            Call("Start");
            Call("FixedUpdate");
            Simulate();
            Call("Update");
            foreach (var r in routines.ToList())
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
                else if (r.wake <= frame)
                {
                    routines.Remove(r);
                    Advance(r.owner, r.routine);
                }
            foreach (var d in doomed.Where(d => d.due <= frame).ToList())
            {
                doomed.Remove(d);
                Kill(d.target);
            }
            LoadPending();
        }

        // Start goes to the scripts that have not started, the rest to those that have.
        static void Call(string message)
        {
            foreach (var b in Live<Behaviour>().ToList())
                if (b.enabled && b.gameObject.activeInHierarchy && b.started != (message == "Start"))
                {
                    b.started = true;
                    Send(b, message);
                }
        }

        internal static IEnumerable<T> Live<T>() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>();

        static int Frames(float seconds) => (int)System.Math.Ceiling(seconds / step - 0.001);

        // Calls a message by name on one script, public or not, with its parameter or without.
        internal static void Send(Component target, string message, object value = null)
        {
            var key = (target.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { method?.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException e) { Report(target, e.InnerException); }
        }

        static void Report(Component target, System.Exception e) =>
            System.Console.WriteLine($"{e.GetType().Name} in {target.GetType().Name}: {e.Message}");

        // Awake then OnEnable, once, for the scripts of an active object in the scene and its children.
        internal static void Wake(GameObject g)
        {
            if (loading || !objects.Contains(g) || !g.activeInHierarchy) return;
            foreach (var b in g.components.OfType<Behaviour>().ToList())
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                    if (b.enabled) Send(b, "OnEnable");
                }
            foreach (var child in g.transform.children.ToList()) Wake(child.gameObject);
        }

        internal static void Advance(MonoBehaviour owner, IEnumerator routine)
        {
            bool more = false;
            try { more = routine.MoveNext(); }
            catch (System.Exception e) { Report(owner, e); }
            if (more) routines.Add((owner, routine, frame + (routine.Current is WaitForSeconds wait ? System.Math.Max(1, Frames(wait.seconds)) : 1)));
        }

        internal static void Destroy(Object target, float seconds) => doomed.Add((target, frame + Frames(seconds)));

        static void Kill(Object target)
        {
            target.destroyed = true;
            if (target is Component component) component.gameObject.components.Remove(component);
            if (target is GameObject g)
            {
                g.transform.parent = null;
                foreach (var part in g.Hierarchy().ToList())
                {
                    part.destroyed = true;
                    objects.Remove(part);
                    part.components.ForEach(c => c.destroyed = true);
                }
            }
        }

        // A copy of the whole hierarchy; fields that point into the original point into the copy.
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var twins = new Dictionary<Object, Object>();
            var copy = Copy(original, null, twins);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (var c in twins.Values.OfType<Component>())
                for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.GetValue(c) is Object value && twins.TryGetValue(value, out var twin)) field.SetValue(c, twin);
            Wake(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> twins)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            twins[original] = copy;
            twins[original.transform] = copy.transform;
            foreach (var c in original.components.Where(c => !(c is Transform)))
            {
                var twin = (Component)c.Clone();
                twin.gameObject = copy;
                if (twin is Behaviour b) b.awoken = b.started = false;
                copy.components.Add(twin);
                twins[c] = twin;
            }
            foreach (var child in original.transform.children) Copy(child.gameObject, copy.transform, twins);
            return copy;
        }

        static void LoadPending()
        {
            int index = SceneManager.pending;
            if (index < 0) return;
            SceneManager.pending = -1;
            objects.ToList().ForEach(Kill);
            routines.Clear();
            doomed.Clear();
            touching.Clear();
            loading = true;
            SceneManager.scenesInBuild[index]();
            loading = false;
            foreach (var g in objects.ToList()) Wake(g);
            SceneManager.Loaded(index);
        }

        /// <summary>
        /// Unlike Unity's physics, bodies here only drift: velocity is never damped, contacts push
        /// nothing apart, and only SphereCollider shapes are tested, so a solid ball passes through
        /// a hull after its one OnCollisionEnter.
        /// </summary>
        static void Simulate()
        {
            foreach (var body in Live<Rigidbody>().Where(b => !b.isKinematic).ToList())
            {
                if (body.useGravity) body.velocity += Physics.gravity * step;
                var t = body.transform;
                t.position += body.velocity * step;
                float turn = body.angularVelocity.magnitude;
                if (turn > 0) t.rotation = Quaternion.AngleAxis(turn * step * Mathf.Rad2Deg, body.angularVelocity / turn) * t.rotation;
            }
            var live = Live<SphereCollider>().ToList();
            var now = new HashSet<(SphereCollider, SphereCollider)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    SphereCollider a = live[i], b = live[j];
                    if (a.transform.root == b.transform.root || Vector3.Distance(a.transform.position, b.transform.position) >= a.radius + b.radius) continue;
                    now.Add((a, b));
                    if (!touching.Remove((a, b))) Touch(a, b, "Enter");
                }
            foreach (var (a, b) in touching)
                if (live.Contains(a) && live.Contains(b)) Touch(a, b, "Exit");
            touching = now;
        }

        /// <summary>
        /// Unlike Unity, which needs a Rigidbody on at least one side before it sends a trigger or
        /// collision message, this stub sends them for any overlapping pair, and never sends
        /// OnCollisionStay, OnCollisionExit or OnTriggerStay.
        /// </summary>
        static void Touch(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                a.gameObject.SendMessage("OnTrigger" + phase, b);
                b.gameObject.SendMessage("OnTrigger" + phase, a);
            }
            else if (phase == "Enter")
            {
                a.gameObject.SendMessage("OnCollisionEnter", new Collision(b));
                b.gameObject.SendMessage("OnCollisionEnter", new Collision(a));
            }
        }
    }
}

// Stand-in for Unity's GameObject: components, active state (Awake/OnEnable/OnDisable), lookups, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep;
        internal bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.objects.Add(this);
            Attach(new Transform());
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            var before = Engine.ActiveStates(this);
            active = value;
            Engine.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.components.OfType<T>());
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, includeInactive, list);
        }

        public Renderer renderer => GetComponent<Renderer>();

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => !o.destroyed && o.name == name && o.activeInHierarchy);

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (var c in components.OfType<MonoBehaviour>().ToList())
                {
                    var m = Engine.FindMethod(c.GetType(), methodName, value);
                    if (m == null) continue;
                    received = true;
                    Engine.Call(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}

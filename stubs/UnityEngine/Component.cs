// Stand-in for Unity's Component and Behaviour: what sits on a GameObject, its lookups and shortcuts, enabled.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Component also has tag, CompareTag, BroadcastMessage and GetComponentInParent, which
    /// this stub lacks.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get => go; internal set => go = value; }
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => go.SendMessage(methodName, value, options);

        // Unity 4's shortcuts: the first component of the type on this object.
        public AudioSource audio => GetComponent<AudioSource>();
        /// <summary>
        /// Unity 4 had more shortcuts, such as rigidbody and light; this stub has only these six.
        /// </summary>
        public Collider collider => GetComponent<Collider>();
        public Camera camera => GetComponent<Camera>();
        public Renderer renderer => GetComponent<Renderer>();
        public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
        public Animation animation => GetComponent<Animation>();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && go != null && go.activeInHierarchy)
                {
                    if (value) Engine.Awaken(mb);
                    else Engine.Call(mb, "OnDisable");
                }
            }
        }
    }
}

// Stand-in for Unity's Object: the null rule (a destroyed object == null), Instantiate, Destroy, FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original)
        {
            if (original is GameObject go) return Engine.Copy(go, null);
            if (original is Component c) return Engine.Copy(c.gameObject, c);
            var copy = (Object)original.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj)) Engine.destroyQueue.Add((obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindAll(type, false).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T), false).Cast<T>().ToArray();
    }
}

// Stand-in for Unity's Transform: the hierarchy, local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        internal Transform parentTransform;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (value == parentTransform) return;
                // Unity keeps the world position, rotation and scale when the parent changes.
                var pos = position; var rot = rotation; var scale = lossyScale;
                var before = Engine.ActiveStates(gameObject);
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = pos; rotation = rot;
                var ps = value == null ? Vector3.one : value.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                Engine.ApplyActiveChanges(before);
            }
        }

        static float Div(float a, float b) => b == 0 ? a : a / b;

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        // A path "a/b" walks down by name.
        public Transform FindChild(string name)
        {
            var t = this;
            foreach (var part in name.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// Multiplies local scales up the chain and ignores rotation. Unity's lossyScale is taken
        /// from the world matrix, so the two differ under rotated, unevenly scaled parents.
        /// </summary>
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 localEulerAngles
        {
            get => localRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles);
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
    }
}

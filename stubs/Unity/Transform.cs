// Stand-in for Unity's Transform (not Unity's code): a parent, children, and local values; position = parent's position + local.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentT; } set { SetParent(value); } }
        public Vector3 lossyScale => parentT is null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);

        public Vector3 position
        {
            // The parent's rotation and scale are ignored, unlike Unity, where both affect world
            // position.
            get { return parentT is null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT is null ? value : value - parentT.position; }
        }

        public Transform GetChild(int index) => children[index];

        public Quaternion rotation => parentT is null ? localRotation : parentT.rotation * localRotation;

        public void Translate(Vector3 translation) => localPosition += rotation * translation;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (ReferenceEquals(p, parentT))
            {
                return;
            }
            Vector3 world = position;
            bool was = go.activeInHierarchy;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            Host.Activated(go, was);
        }
    }
}

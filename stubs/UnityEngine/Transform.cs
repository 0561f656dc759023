// Stand-in for the Unity engine: position and hierarchy. There is no rotation and scale is not
// inherited: a world position is the parent's world position plus the local position.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform is null ? value : value - parentTransform.position;
        }

        public Transform parent => parentTransform;

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.Refresh(gameObject);
        }

        // The first direct child with that name, or null.
        public Transform Find(string name) => children.Find(child => child.name == name);

        public void SetAsFirstSibling() => MoveTo(0);

        public void SetAsLastSibling() => MoveTo(-1);

        // The children in sibling order, from a snapshot, so the loop may change the hierarchy.
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        private void MoveTo(int index)
        {
            List<Transform> siblings = parentTransform?.children;
            if (siblings != null)
            {
                siblings.Remove(this);
                siblings.Insert(index < 0 ? siblings.Count : index, this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }
}

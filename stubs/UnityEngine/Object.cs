// Stand-in for the Unity engine: the base of every scene object, with Unity's null semantics
// (a destroyed object compares equal to null), Instantiate, Destroy and FindObjectOfType.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        // The first object active in the hierarchy, in creation order, with a component of the
        // type (awake or not yet).
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.objects)
            {
                Component found = go.activeInHierarchy ? go.components.Find(type.IsInstanceOfType) : null;
                if (found is not null)
                {
                    return found;
                }
            }
            return null;
        }

        // A deep copy of the original's GameObject, named with "(Clone)", at the original's world
        // position and without a parent; for a component, the copy's matching component.
        public static T Instantiate<T>(T original) where T : Object => Clone(original, null, true);

        // As Instantiate(original), but under parent, keeping the original's local position
        // unless worldPositionStays.
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return Clone(original, parent, worldPositionStays);
        }

        // Deferred: the object leaves the scene at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj && !Engine.pendingDestroy.Contains(obj))
            {
                Engine.pendingDestroy.Add(obj);
            }
        }

        // Nothing to do: there is only one scene.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        private static T Clone<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                throw new ArgumentException("Instantiate needs a GameObject or a Component of one.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, (Component)pair.Value, map);
                }
            }
            Transform t = copy.transform;
            if (parent is null)
            {
                t.localPosition = source.transform.position;
            }
            else
            {
                t.parentTransform = parent;
                parent.children.Add(t);
                if (worldPositionStays)
                {
                    t.position = source.transform.position;
                }
            }
            Engine.Refresh(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            Type[] types = source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes;
            GameObject copy = new GameObject(source.name, types);
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelf;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is not Transform)
                {
                    Component added = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(added);
                    map[c] = added;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Transform childCopy = CopyTree(child.gameObject, map).transform;
                childCopy.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy);
            }
            return copy;
        }

        // Copies every instance field below the engine's bookkeeping classes. References into the
        // copied hierarchy point at the copy; a UnityEvent becomes a fresh, empty one.
        private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Transform from)
            {
                Transform to = (Transform)copy;
                to.localPosition = from.localPosition;
                to.localScale = from.localScale;
                if (from is RectTransform rect)
                {
                    ((RectTransform)to).sizeDelta = rect.sizeDelta;
                }
                return;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    object value = field.GetValue(source);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                    {
                        value = mapped;
                    }
                    else if (value is UnityEventBase)
                    {
                        value = Activator.CreateInstance(value.GetType(), true);
                    }
                    field.SetValue(copy, value);
                }
            }
        }
    }
}

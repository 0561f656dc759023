// Stand-in for the Unity engine: a scene object holding a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        // With typeof(RectTransform) among the types, the object's transform is a RectTransform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            components = components ?? Type.EmptyTypes;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Attach(transform);
            Engine.objects.Add(this);
            foreach (Type type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    Add(type);
                }
            }
        }

        public Transform transform { get; }

        /// <summary>
        /// Any string is accepted here, while Unity throws when the tag is not defined in the Tag
        /// Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => activeSelfValue;

        // Active itself and under active parents only.
        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parentTransform;
                return activeSelfValue && !destroyed && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue != value)
            {
                activeSelfValue = value;
                Engine.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)Add(typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        private Component Add(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.UpdateState(behaviour);
            }
            return component;
        }
    }
}

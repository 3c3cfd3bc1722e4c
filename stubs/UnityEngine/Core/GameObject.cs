// Stands in for Unity's GameObject: name, tag, layer, active state, components, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized]
        internal readonly List<Component> components = new List<Component>();

        [NonSerialized]
        internal bool activeSelfFlag = true;

        [NonSerialized]
        internal bool isAsset;

        [NonSerialized]
        internal bool keptOnLoad;

        [NonSerialized]
        internal int sceneHandle;

        [NonSerialized]
        private Transform transformComponent;

        public string tag = "Untagged";

        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(string name, bool asRectTransform)
        {
            this.name = name;
            sceneHandle = Host.ActiveSceneHandle;
            transformComponent = asRectTransform ? new RectTransform() : new Transform();
            transformComponent.gameObjectRef = this;
            components.Add(transformComponent);
            Host.Register(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed || !activeSelfFlag)
                {
                    return false;
                }

                Transform parent = transformComponent.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Host.ActivationChanged(this, isActive);
            }
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = transformComponent;
            replacement.gameObjectRef = this;
            replacement.CopyFrom(old);
            components[components.IndexOf(old)] = replacement;
            transformComponent = replacement;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transformComponent;
            }

            if (componentType == typeof(RectTransform))
            {
                if (!(transformComponent is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }

                return transformComponent;
            }

            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null)
                {
                    AddComponent(required.type);
                }
            }

            Component component = Host.CreateComponent(componentType, this);
            Host.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.destroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }

            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return transform.FindInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return transform.FindAllInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return transform.FindAllInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return transform.FindInParent<T>();
        }

        public static GameObject Find(string name)
        {
            return Host.SceneObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);
        }
    }
}

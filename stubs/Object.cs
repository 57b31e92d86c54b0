// Stand-in for UnityEngine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform):
// a plain scene of live objects with the members that src/ and the example call. Not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Anything the scene holds; as a bool it is false once null or destroyed.
    /// </summary>
    public class Object
    {
        [NonSerialized]
        private string _name;
        [NonSerialized]
        internal bool _destroyed;

        public string name
        {
            get { return this is Component component ? component.gameObject.name : _name; }
            set
            {
                if (this is Component component)
                {
                    component.gameObject.name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public static implicit operator bool(Object _object) => _object is not null && !_object._destroyed;

        public override string ToString() => name;

        /// <summary>
        /// Copies a GameObject, or a component's whole GameObject, into the scene; references inside the copied
        /// tree point at the copies. Gives the copy of what it was given.
        /// </summary>
        public static T Instantiate<T>(T _original, Vector3 _position, Quaternion _rotation) where T : Object
        {
            GameObject source = _original as GameObject ?? ((Component)(Object)_original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = source.CopyTree(map);

            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }

            copy.transform.position = _position;
            copy.transform.rotation = _rotation;
            return (T)map[_original];
        }

        /// <summary>
        /// Copies the serialized fields (public or [SerializeField], not [NonSerialized]), as the engine does.
        /// </summary>
        private static void CopyFields(Component _from, Component _to, Dictionary<Object, Object> _map)
        {
            for (Type type = _from.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        field.SetValue(_to, Remap(field.GetValue(_from), _map));
                    }
                }
            }
        }

        private static object Remap(object _value, Dictionary<Object, Object> _map)
        {
            if (_value is Object[] array)
            {
                var copy = (Object[])array.Clone();

                for (int i = 0; i < copy.Length; i++)
                {
                    copy[i] = (Object)Remap(copy[i], _map);
                }

                return copy;
            }

            return _value is Object original && _map.TryGetValue(original, out Object mapped) ? mapped : _value;
        }

        /// <summary>
        /// Destroys at the end of this frame, or once the delay has passed in scaled time.
        /// </summary>
        public static void Destroy(Object _object, float _delay = 0.0f)
        {
            Engine.ScheduleDestroy(_object, _delay);
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        /// <summary>
        /// The components of type T on the live, active objects of the scene.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject._all.Where(_object => _object.inScene && _object.activeInHierarchy).SelectMany(_object => _object._components.OfType<T>()).ToArray();
        }
    }

    /// <summary>
    /// An object of the scene, or of a prefab kept out of it; its first component is its Transform.
    /// </summary>
    public class GameObject : Object
    {
        internal static readonly List<GameObject> _all = new List<GameObject>();
        internal readonly List<Component> _components = new List<Component>();
        internal bool _prefab;
        private bool _active = true;

        public GameObject(string _name)
        {
            name = _name;
            _all.Add(this);
            Attach(new Transform());
        }

        public Transform transform => (Transform)_components[0];

        public GameObject gameObject => this;

        public bool activeSelf => _active;

        public bool activeInHierarchy => _active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal bool inScene => !_destroyed && (transform.parent is null ? !_prefab : transform.parent.gameObject.inScene);

        public void SetActive(bool _value)
        {
            _active = _value;
        }

        public T AddComponent<T>() where T : Component => (T)Attach((Component)Activator.CreateInstance(typeof(T)));

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        private Component Attach(Component _component)
        {
            _component._owner = this;
            _components.Add(_component);
            return _component;
        }

        internal GameObject CopyTree(Dictionary<Object, Object> _map)
        {
            var copy = new GameObject(name + "(Clone)") { _active = _active };

            _map[this] = copy;
            _map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localRotation = transform.localRotation;

            foreach (Component component in _components.Skip(1))
            {
                _map[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }

            foreach (Transform child in transform._children)
            {
                child.gameObject.CopyTree(_map).transform.SetParent(copy.transform, false);
            }

            return copy;
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject _owner;

        public GameObject gameObject => _owner;

        public Transform transform => _owner.transform;

        public T GetComponent<T>() => _owner.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// A script: the frame loop sends it Start, FixedUpdate, Update and the physics messages by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal bool _started;

        public static void print(object _message)
        {
            Debug.Log(_message);
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; the frame loop resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator _routine)
        {
            Engine.StartCoroutine(this, _routine);
        }
    }

    /// <summary>
    /// Position and rotation, local to the parent; a child follows its parent. No scale.
    /// </summary>
    public class Transform : Component
    {
        private Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// Keeps the world position and rotation, as the engine does.
        /// </summary>
        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform _value, bool _keepWorld)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;

            _parent?._children.Remove(this);
            _parent = _value;
            _parent?._children.Add(this);

            if (_keepWorld)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get { return _parent is null ? localPosition : _parent.position + _parent.rotation * localPosition; }
            set { localPosition = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent is null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 up => rotation * Vector3.up;

        public Vector3 right => rotation * Vector3.right;
    }
}

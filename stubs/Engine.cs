// Stand-in for the Unity engine (UnityEngine.CoreModule): objects with Unity's fake null, game objects, components,
// transforms, Instantiate and Destroy, and the lifecycle of scripts (Awake, Start, Update, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

public enum SendMessageOptions
{
    RequireReceiver,
    DontRequireReceiver
}

public class Object
{
    internal bool dead;

    public virtual string name { get; set; }

    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.dead;
    public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    public static T Instantiate<T>(T original) where T : Object => Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent);

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object
    {
        var copy = Clone(original, parent);
        var t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
        t.position = position;
        t.rotation = rotation;
        return copy;
    }

    public static void Destroy(Object obj)
    {
        // Accepts only a GameObject in this stub and throws on a component. Unity's Destroy also
        // removes a single component.
        Host.doomed.Add((GameObject)obj);
    }

    public static void DontDestroyOnLoad(Object target)
    {
        (target as GameObject ?? ((Component)target).gameObject).transform.root.gameObject.keep = true;
    }

    public static T FindObjectOfType<T>() where T : Object => Host.Live<T>().FirstOrDefault();

    // Copies the whole hierarchy; references into it are pointed at the copies, lists and events are copied.
    private static T Clone<T>(T original, Transform parent) where T : Object
    {
        var source = original as GameObject ?? ((Component)(Object)original).gameObject;
        var map = new Dictionary<Object, Object>();
        var copy = Copy(source, map);
        if (parent == null)
        {
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
        }
        else
        {
            copy.transform.SetParent(parent, false);
        }

        foreach (var component in map.Values.OfType<Component>().Where(c => !(c is Transform)))
        {
            for (var type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (var field in type.GetFields(Host.Fields | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    field.SetValue(component, Remap(field.GetValue(component), map));
                }
            }
        }

        Host.Wake(copy);
        return (T)map[original];
    }

    private static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(source.name)
        {
            layer = source.layer,
            activeSelf = source.activeSelf
        };
        map[source] = copy;
        map[source.transform] = copy.transform;
        copy.transform.localPosition = source.transform.localPosition;
        copy.transform.localRotation = source.transform.localRotation;
        copy.transform.localScale = source.transform.localScale;

        foreach (var component in source.components.Where(c => !(c is Transform)))
        {
            // MemberwiseClone copies every field here. Unity's Instantiate copies only serialized
            // fields, so private unserialized fields in a copy start from their initializers.
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            if (clone is MonoBehaviour m)
            {
                m.awoken = m.started = false;
            }

            copy.components.Add(clone);
            map[component] = clone;
        }

        foreach (Transform child in source.transform)
        {
            Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
        }

        return copy;
    }

    private static object Remap(object value, Dictionary<Object, Object> map)
    {
        switch (value)
        {
            case Object o:
                return map.TryGetValue(o, out var copy) ? copy : o;
            case Array array:
                var newArray = (Array)array.Clone();
                for (var i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(Remap(array.GetValue(i), map), i);
                }

                return newArray;
            case IList list when value.GetType().IsGenericType:
                var newList = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list)
                {
                    newList.Add(Remap(item, map));
                }

                return newList;
            case Events.UnityEventBase e:
                return e.Copy();
            default:
                return value;
        }
    }
}

public class ScriptableObject : Object
{
}

public class Sprite : Object
{
}

public class Texture2D : Object
{
}

public class AudioClip : Object
{
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool keep;
    public int layer;

    public GameObject(string name = "GameObject", params Type[] components)
    {
        this.name = name;
        // Only RectTransform is honoured from the types given; Unity also adds every other listed
        // component.
        transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
        transform.gameObject = this;
        this.components.Add(transform);
        Host.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf { get; internal set; } = true;
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        components.Add(component);
        Host.Wake(this);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        activeSelf = value;
        Host.Wake(this);
    }

    /// <summary>
    /// options is ignored in this stub; in Unity, RequireReceiver logs an error when no script has
    /// the method.
    /// </summary>
    public void SendMessage(string methodName, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        Host.Send(this, methodName);
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T[] GetComponentsInChildren<T>()
    {
        var found = new List<T>();
        Collect(transform, found);
        return found.ToArray();
    }

    private static void Collect<T>(Transform t, List<T> found)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }

        found.AddRange(t.gameObject.components.OfType<T>());
        foreach (Transform child in t)
        {
            Collect(child, found);
        }
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine)
    {
        Host.StartRoutine(this, routine);
    }

    public void Invoke(string methodName, float time)
    {
        StartCoroutine(Later(methodName, time));
    }

    private IEnumerator Later(string methodName, float time)
    {
        yield return new WaitForSeconds(time);
        Host.Call(this, methodName);
    }
}

public class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitUntil
{
    internal readonly Func<bool> predicate;

    public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
}

public class Transform : Component, IEnumerable
{
    private Transform _parent;
    private readonly List<Transform> _children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent
    {
        get => _parent;
        set => SetParent(value);
    }

    public void SetParent(Transform newParent, bool worldPositionStays = true)
    {
        var (pos, rot) = (position, rotation);
        _parent?._children.Remove(this);
        _parent = newParent;
        newParent?._children.Add(this);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
        }
    }

    public Vector3 position
    {
        // Parent scale is not applied in this stub. Unity's world position also scales by the
        // parent's scale, and SetParent keeps world scale too.
        get => _parent == null ? localPosition : _parent.position + _parent.rotation * localPosition;
        set => localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
    }

    public Quaternion rotation
    {
        get => _parent == null ? localRotation : _parent.rotation * localRotation;
        set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }

    public Vector3 eulerAngles
    {
        get => rotation.eulerAngles;
        set => rotation = Quaternion.Euler(value);
    }

    public Vector3 up
    {
        get => rotation * Vector3.up;
        set => rotation = Quaternion.FromToRotation(Vector3.up, value);
    }

    public Vector3 forward => rotation * Vector3.forward;
    public Transform root => _parent == null ? this : _parent.root;
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];

    public void SetAsLastSibling()
    {
        _parent?._children.Remove(this);
        _parent?._children.Add(this);
    }

    public IEnumerator GetEnumerator() => _children.ToList().GetEnumerator();
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta;
}

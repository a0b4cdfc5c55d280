// A plain stand-in for the Unity engine: objects, components and the scripts' base class.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public string name { get; set; }

    public static void Destroy(Object obj) => Engine.doomed.Add(obj);

    /// <summary>
    /// The cast throws for a component, which Unity accepts. A child object marks its root as kept,
    /// whereas Unity works only on root objects.
    /// </summary>
    public static void DontDestroyOnLoad(Object target) => Engine.Root((GameObject)target).kept = true;

    public static T FindObjectOfType<T>() where T : Object =>
        Engine.components.Where(c => c.gameObject.activeInHierarchy).OfType<T>().FirstOrDefault();

    public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));

    public static bool operator !=(Object a, Object b) => !(a == b);

    static Object Live(Object o) => o is null || o.destroyed ? null : o;
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool kept;

    public GameObject(string name)
    {
        this.name = name;
        Engine.objects.Add(this);
        transform = AddComponent<Transform>();
    }

    public string tag { get; set; } = "Untagged";
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        activeSelf = value;
        Engine.Wake(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this, name = name };
        components.Add(component);
        Engine.components.Add(component);
        if (component is MonoBehaviour)
            Engine.Wake(this);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public bool CompareTag(string tag) => this.tag == tag;

    /// <summary>
    /// Unity by default logs an error when no script has the method; this stub quietly calls
    /// nothing.
    /// </summary>
    public void SendMessage(string methodName, object value = null)
    {
        foreach (var component in components.ToArray())
            Engine.Call(component, methodName, value);
    }

    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T[] GetComponentsInChildren<T>() => InChildren<T>(gameObject).ToArray();

    static IEnumerable<T> InChildren<T>(GameObject parent) => parent.components.OfType<T>()
        .Concat(parent.transform.children.Where(t => t.gameObject.activeSelf).SelectMany(t => InChildren<T>(t.gameObject)));
}

public class Behaviour : Component
{
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
}

public sealed class Transform : Component
{
    internal readonly List<Transform> children = new();
    Transform parentTransform;

    public Vector3 position { get; set; }
    public Vector3 eulerAngles { get; set; }

    public Transform parent
    {
        get => parentTransform;
        set
        {
            parentTransform = value;
            value?.children.Add(this);
        }
    }

    public void Rotate(Vector3 eulers) => eulerAngles += eulers;
}

public class SerializeField : System.Attribute
{
}

public class HideInInspector : System.Attribute
{
}

public class RangeAttribute : System.Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

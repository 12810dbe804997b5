// Stand-in for Unity 4's UnityEngine (not Unity itself): game objects, components, transforms and the
// script base classes, with only the members the game's scripts call. PlayerLoop runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    public string name;

    public static T FindObjectOfType<T>() where T : Object {
      return FindObjectsOfType<T>().FirstOrDefault();
    }

    // Active objects only, in scene order.
    public static T[] FindObjectsOfType<T>() where T : Object {
      return PlayerLoop.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }

    // A deep copy of a prefab kept outside the scene; Awake runs on the copy at once.
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      GameObject source = original as GameObject ?? ((Component)original).gameObject;
      // The copy keeps the source's name, whereas Unity appends "(Clone)" to the name of an
      // instantiated object.
      GameObject copy = source.Clone(null);
      copy.transform.position = position;
      copy.transform.rotation = rotation;
      foreach (GameObject g in copy.Tree().ToList())
        PlayerLoop.Awake(g);
      if (original is GameObject)
        return copy;
      return copy.components[source.components.IndexOf((Component)original)];
    }
  }

  public sealed class GameObject : Object {
    internal List<Component> components = new List<Component>();
    bool active = true;
    public string tag = "Untagged";
    public Transform transform;

    public GameObject(string name) {
      this.name = name;
      transform = AddComponent<Transform>();
      PlayerLoop.scene.Add(this);
    }

    public bool activeInHierarchy {
      get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
      // This only sets the flag. Unity also calls OnEnable or OnDisable on the object's scripts
      // when its active state changes.
      active = value;
    }

    public static GameObject Find(string name) {
      return PlayerLoop.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    public T AddComponent<T>() where T : Component {
      return (T)AddComponent(typeof(T));
    }

    // Awake runs at once, except while the host builds a scene (the load wakes it as a whole).
    public Component AddComponent(Type componentType) {
      Component c = (Component)Activator.CreateInstance(componentType, true);
      c.gameObject = this;
      components.Add(c);
      if (PlayerLoop.awake && c is MonoBehaviour)
        PlayerLoop.Send(c, "Awake");
      return c;
    }

    public T GetComponent<T>() where T : Component {
      return components.OfType<T>().FirstOrDefault();
    }

    internal IEnumerable<GameObject> Tree() {
      return new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Tree()));
    }

    internal GameObject Clone(Transform parent) {
      GameObject copy = new GameObject(name) { active = active, tag = tag };
      copy.transform.parent = parent;
      copy.transform.localPosition = transform.localPosition;
      copy.transform.eulerAngles = transform.eulerAngles;
      foreach (Component c in components.Where(c => !(c is Transform))) {
        Component d = (Component)Activator.CreateInstance(c.GetType(), true);
        for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
          foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            f.SetValue(d, f.GetValue(c));
        d.gameObject = copy;
        copy.components.Add(d);
      }
      foreach (Transform child in transform.children)
        child.gameObject.Clone(copy.transform);
      return copy;
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }

    public T GetComponent<T>() where T : Component {
      return gameObject.GetComponent<T>();
    }

    public T[] GetComponents<T>() where T : Component {
      return gameObject.components.OfType<T>().ToArray();
    }

    public T[] GetComponentsInChildren<T>() where T : Component {
      return gameObject.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    internal bool started;

    public void Invoke(string methodName, float time) {
      PlayerLoop.timers.Add(new PlayerLoop.Timer { behaviour = this, method = methodName, due = Time.time + time });
    }

    public void StartCoroutine(string methodName) {
      PlayerLoop.Resume(this, PlayerLoop.Send(this, methodName) as System.Collections.IEnumerator);
    }

    public static void print(object message) {
      Debug.Log(message);
    }
  }

  public class Transform : Component {
    Transform parentTransform;
    internal List<Transform> children = new List<Transform>();
    float angle;
    public Vector3 localPosition;

    public Transform parent {
      get { return parentTransform; }
      set {
        if (parentTransform != null)
          parentTransform.children.Remove(this);
        parentTransform = value;
        if (value != null)
          value.children.Add(this);
      }
    }

    public Vector3 position {
      // Only the parent's position is added, where Unity also applies the parent's rotation and
      // scale to the local position.
      get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
      set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
    }

    // Only the turn about z, kept in 0..360 as Unity reports it.
    public Vector3 eulerAngles {
      get { return new Vector3(0, 0, angle); }
      set { angle = (value.z % 360 + 360) % 360; }
    }

    public Quaternion rotation {
      set { eulerAngles = new Vector3(0, 0, value.z); }
    }

    public Transform FindChild(string name) {
      // Only a direct child's exact name matches, while Unity also accepts a path of names
      // separated by slashes.
      return children.FirstOrDefault(c => c.gameObject.name == name);
    }
  }

  public class HideInInspector : Attribute {
  }

  public class WaitForSeconds {
    internal float seconds;

    public WaitForSeconds(float seconds) {
      this.seconds = seconds;
    }
  }
}

// Stand-in for Unity 4's UnityEngine (not Unity itself): the phone around the game, that is its
// platform, input, saved settings, sound, art and camera. What a phone would show or play is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
  public enum RuntimePlatform { OSXEditor, WindowsEditor, Android, IPhonePlayer }

  public static class Application {
    public static RuntimePlatform platform = RuntimePlatform.Android;

    public static void OpenURL(string url) {
      Console.WriteLine("url: " + url);
    }

    // As in Unity, the level changes and the player quits at the end of the frame.
    public static void LoadLevel(string name) {
      PlayerLoop.nextLevel = name;
    }

    public static void Quit() {
      PlayerLoop.quitting = true;
    }
  }

  public static class Debug {
    public static void Log(object message) {
      Console.WriteLine("log: " + message);
    }
  }

  // Kept in PlayerPrefs.txt in the data folder, written on Save and at quit.
  public static class PlayerPrefs {
    static Dictionary<string, object> prefs;

    static string file { get { return Path.Combine(PlayerLoop.dataFolder, "PlayerPrefs.txt"); } }

    static Dictionary<string, object> all {
      get {
        if (prefs == null) {
          prefs = new Dictionary<string, object>();
          if (File.Exists(file))
            foreach (string[] p in File.ReadAllLines(file).Select(l => l.Split('\t')))
              prefs[p[0]] = p[1] == "int" ? int.Parse(p[2]) : (object)float.Parse(p[2]);
        }
        return prefs;
      }
    }

    public static bool HasKey(string key) {
      return all.ContainsKey(key);
    }

    public static int GetInt(string key) {
      object value;
      return all.TryGetValue(key, out value) && value is int ? (int)value : 0;
    }

    public static float GetFloat(string key) {
      object value;
      return all.TryGetValue(key, out value) && value is float ? (float)value : 0;
    }

    public static void SetInt(string key, int value) {
      all[key] = value;
    }

    public static void SetFloat(string key, float value) {
      all[key] = value;
    }

    public static void Save() {
      Directory.CreateDirectory(PlayerLoop.dataFolder);
      File.WriteAllLines(file, all.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "float") + "\t" + p.Value));
    }
  }

  public enum TouchPhase { Began }

  public struct Touch {
    public TouchPhase phase;
    public Vector2 position;
  }

  public enum KeyCode { Escape }

  // A tap is one touch for one frame; its position has Unity's bottom-left origin.
  public static class Input {
    public static Touch[] touches {
      get {
        if (PlayerLoop.tap == null)
          return new Touch[0];
        Vector2 tap = PlayerLoop.tap.Value;
        return new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(tap.x, Screen.height - tap.y) } };
      }
    }

    public static bool GetButtonDown(string buttonName) {
      return PlayerLoop.button == buttonName;
    }

    public static bool GetKeyUp(KeyCode key) {
      return PlayerLoop.key == key;
    }
  }

  public class AudioClip : Object {
  }

  public class AudioSource : Behaviour {
    public AudioClip clip;

    public void Play() {
      PlayOneShot(clip);
    }

    public void PlayOneShot(AudioClip clip) {
      Console.WriteLine("sound: " + (clip == null ? "none" : clip.name) + " from " + gameObject.name);
    }
  }

  public class Animator : Behaviour {
    public SortedDictionary<string, bool> flags = new SortedDictionary<string, bool>();

    public void SetBool(string name, bool value) {
      flags[name] = value;
    }
  }

  public class Texture2D : Object {
  }

  public class Sprite : Object {
  }

  public class SpriteRenderer : Component {
    public Sprite sprite;
    public string sortingLayerName;
  }

  public class GUITexture : Behaviour {
    public Color color;
    public Rect pixelInset;
  }

  public class Camera : Behaviour {
    public float orthographicSize = 5;
    public float nearClipPlane = 0.3f;

    public static Camera main {
      // Ignores whether the camera is enabled, unlike Unity, which returns only an enabled camera
      // with this tag.
      get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera"); }
    }

    public Vector3 ScreenToWorldPoint(Vector3 position) {
      // Every camera is mapped as orthographic here, while Unity uses the perspective projection
      // for a camera that is not orthographic.
      float h = orthographicSize, w = h * Screen.width / Screen.height;
      Vector3 p = transform.position;
      return new Vector3(p.x - w + 2 * w * position.x / Screen.width, p.y - h + 2 * h * position.y / Screen.height, p.z + position.z);
    }
  }
}

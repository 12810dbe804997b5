// Stand-in for Unity 4's UnityEngine (not Unity itself): vectors, rects, colours, random numbers, the
// simulated clock and the screen, with only the members the game's scripts call.
namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 zero { get { return new Vector2(0, 0); } }

    public static implicit operator Vector3(Vector2 v) {
      return new Vector3(v.x, v.y, 0);
    }

    public static implicit operator Vector2(Vector3 v) {
      return new Vector2(v.x, v.y);
    }
  }

  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) {
      return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public static Vector3 operator -(Vector3 a, Vector3 b) {
      return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }
  }

  // A turn about z only, which is all a 2D game sets.
  public struct Quaternion {
    internal float z;

    public static Quaternion identity { get { return new Quaternion(); } }
  }

  public struct Rect {
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) {
      this.x = x;
      this.y = y;
      this.width = width;
      this.height = height;
    }

    public bool Contains(Vector2 point) {
      return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
    }

    public override string ToString() {
      return string.Format("{0:0},{1:0},{2:0},{3:0}", x, y, width, height);
    }
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public static class Random {
    static System.Random generator = new System.Random(0);

    public static int seed {
      set { generator = new System.Random(value); }
    }

    public static float Range(float min, float max) {
      return min + (float)generator.NextDouble() * (max - min);
    }
  }

  // One frame is one fixed step, so every clock here is the simulated one.
  public static class Time {
    public static float fixedDeltaTime = 0.02f;
    public static float time { get { return PlayerLoop.frame * fixedDeltaTime; } }
    public static float realtimeSinceStartup { get { return time; } }
    public static float timeSinceLevelLoad { get { return time - PlayerLoop.levelTime; } }
  }

  public static class Screen {
    public static int width = 1136;
    public static int height = 640;
    public static float dpi = 326;
    public static int sleepTimeout;
  }

  public static class SleepTimeout {
    public const int NeverSleep = -1;
  }
}

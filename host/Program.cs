// The start: does the Unity player's part for the game's scripts and no more. It builds the two scenes
// with the objects and inspector values the scripts leave to them (blank placeholder art named after its
// field), takes input lines and prints the screen on `show`.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program {
  public static void Main(string[] args) {
    // Invariant culture makes float.Parse read input such as "tap 1.5 2" with a dot, and makes At
    // print a dot, whatever the machine's locale.
    CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    // An option that takes a value reads the next argument through ++i, so "--data" as the last
    // argument throws IndexOutOfRangeException. A bad platform name makes Enum.Parse throw.
    // Unknown arguments are skipped.
    for (int i = 0; i < args.Length; i++) {
      if (args[i] == "--platform")
        Application.platform = Enum.Parse<RuntimePlatform>(args[++i]);
      else if (args[i] == "--data")
        PlayerLoop.dataFolder = args[++i];
      else if (args[i] == "--offline")
        PlayerLoop.offline = true;
    }
    // Both scene builders must be registered under their names before the first LoadLevel asks for
    // "Splash".
    Register();
    PlayerLoop.LoadLevel("Splash");
    string line;
    // Reading stops at end of input, where ReadLine gives null, or once a script has set quitting;
    // Quit below runs in both cases.
    while (!PlayerLoop.quitting && (line = Console.ReadLine()) != null) {
      // Splitting into at most two parts keeps spaces in the argument: "press Sign in" gives the
      // word "press" and the rest "Sign in". An empty line gives the word "", which falls to the
      // unknown-input case.
      string[] words = line.Trim().Split(' ', 2);
      string rest = words.Length > 1 ? words[1] : "";
      switch (words[0]) {
      case "tap":
        // "tap 120 300" sets the tap to (120, 300) in the input's own coordinates. A missing
        // second number throws on xy[1].
        string[] xy = rest.Split(' ');
        PlayerLoop.tap = new Vector2(float.Parse(xy[0]), float.Parse(xy[1]));
        PlayerLoop.Frame();
        break;
      case "press":
        PlayerLoop.press = rest;
        PlayerLoop.Frame();
        break;
      case "key":
        // Only the exact text "Escape" becomes a key. Any other text, such as "Fire1", is taken as
        // a button name.
        if (rest == "Escape")
          PlayerLoop.key = KeyCode.Escape;
        else
          PlayerLoop.button = rest;
        PlayerLoop.Frame();
        break;
      case "signout":
        GooglePlayConnection.instance.disconnect();
        PlayerLoop.Frame();
        break;
      case "wait":
        // Converts seconds to frames by dividing by the fixed step and rounding: with a step of
        // 0.02, "wait 1" runs 50 frames. Zero, negative or very short waits run none, and the loop
        // stops early once quitting is set.
        for (int n = (int)Math.Round(float.Parse(rest) / Time.fixedDeltaTime); n > 0 && !PlayerLoop.quitting; n--)
          PlayerLoop.Frame();
        break;
      case "show":
        Show();
        break;
      default:
        Console.WriteLine("unknown input: " + line);
        break;
      }
    }
    PlayerLoop.Quit();
  }

  public static void Register() {
    // The splash scene holds just one camera. The tag is needed because Camera.main looks cameras
    // up by the "MainCamera" tag.
    PlayerLoop.scenes["Splash"] = () => Make("Main Camera", 0, 0, typeof(Camera), typeof(SplashScreenCamera)).tag = "MainCamera";
    PlayerLoop.scenes["Scene1"] = Scene1;
  }

  static void Scene1() {
    GameObject camera = Make("Main Camera", 0, 0, typeof(Camera), typeof(MainCamera));
    camera.tag = "MainCamera";
    camera.transform.position = new Vector3(0, 0, -10);
    // Half the visible height is 5.75 world units, so the view spans y -5.75 to 5.75 around the
    // camera.
    camera.GetComponent<Camera>().orthographicSize = 5.75f;
    Make("flash", 0, 0, typeof(GUITexture));
    // Marks the view's top-left corner. On an 800-high, 480-wide screen, x is -5.75 * 480 / 800 =
    // -3.45.
    Make("top_left_boundary", -5.75f * Screen.width / Screen.height, 5.75f);
    // A 34 by 2 box centred at y -5 gives the birds a floor whose top is at y -4, from x -17 to
    // 17.
    Make("ground", 0, -5, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(AudioSource), typeof(movingGround)).GetComponent<BoxCollider2D>().size = new Vector2(34, 2);
    foreach (string name in new[] { "tap thumbs prompt", "tapping left hand", "tapping right hand", "dotted left line", "game over", "training window", "try training mode", "achievement" })
      Make(name, 0, 0, typeof(SpriteRenderer));
    // Make gave every sprite renderer a placeholder, so this clears it again: `show` prints the
    // achievement as "(none)" until a script sets a sprite.
    GameObject.Find("achievement").GetComponent<SpriteRenderer>().sprite = null;

    // Columns tall enough to close the screen above and below the gap that SetGap opens around y 0.
    GameObject pair = Make("column pair", 0, 0, typeof(AudioSource), typeof(ColumnPair));
    // Naming the clip makes its sound line read "sound: point from column pair".
    pair.GetComponent<AudioSource>().clip = new AudioClip { name = "point" };
    pair.GetComponent<ColumnPair>().top_column_min_height = 1;
    pair.GetComponent<ColumnPair>().bottom_column_min_height = 1;
    foreach (string name in new[] { "column_top", "column_bottom" }) {
      GameObject column = Make(name, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Column));
      column.transform.parent = pair.transform;
      // Each column is 16 high and centred 8 from the pair, so the top one covers local y 0..16
      // and the bottom one -16..0. They meet at the pair's centre.
      column.transform.localPosition = new Vector3(0, name == "column_top" ? 8 : -8, 0);
      column.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 16);
    }
    // Runs after both columns are parented, so the object handed to PlayerLoop.Prefab already
    // holds them.
    Make("pad", 0, 0, typeof(Pad)).GetComponent<Pad>().cpair = PlayerLoop.Prefab(pair).GetComponent<ColumnPair>();

    foreach (bool main in new[] { true, false }) {
      // The main player is "bird left"; the other is "bird right".
      GameObject bird = Make(main ? "bird left" : "bird right", main ? PlayerScript.left_player_pos_x : PlayerScript.right_player_pos_x, 0.5f,
        typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Animator), typeof(AudioSource), typeof(PlayerScript));
      bird.GetComponent<PlayerScript>().isMainPlayer = main;
      // The physics step divides forces by this mass, so a flap force gives a third of its value
      // as acceleration.
      bird.GetComponent<Rigidbody2D>().mass = 3;
      // Touching uses this radius against the ground and the columns.
      bird.GetComponent<CircleCollider2D>().radius = 0.3f;
      bird.GetComponent<AudioSource>().clip = new AudioClip { name = "flap" };
    }
  }

  /// <summary>
  /// Builds an object at (x, y, 0) and adds the components in the order given. For each public
  /// instance field still null after construction, a GUIStyle field gets a new style, and a
  /// UnityEngine.Object field that is not a Component gets a blank named after the field. Fields
  /// that already hold a value, value types and component references are left as they are.
  /// </summary>
  static GameObject Make(string name, float x, float y, params Type[] types) {
    GameObject g = new GameObject(name);
    g.transform.position = new Vector3(x, y, 0);
    foreach (Type type in types) {
      Component c = g.AddComponent(type);
      foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.GetValue(c) == null))
        if (f.FieldType == typeof(GUIStyle))
          f.SetValue(c, new GUIStyle());
        else if (typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Component).IsAssignableFrom(f.FieldType))
          f.SetValue(c, Placeholder(f.FieldType, f.Name));
    }
    // The sprite is named after the object instead, replacing any placeholder named after the
    // field.
    if (g.GetComponent<SpriteRenderer>() != null)
      g.GetComponent<SpriteRenderer>().sprite = (Sprite)Placeholder(typeof(Sprite), name);
    return g;
  }

  static Object Placeholder(Type type, string name) {
    // The type needs a parameterless constructor, or CreateInstance throws.
    Object blank = (Object)Activator.CreateInstance(type);
    blank.name = name;
    return blank;
  }

  static string At(Vector3 p) {
    // Two decimals for each axis: (1.234, -5) prints "1.23 -5.00".
    return p.x.ToString("0.00") + " " + p.y.ToString("0.00");
  }

  public static void Show() {
    foreach (string control in PlayerLoop.shownGUI)
      Console.WriteLine("gui " + control);
    foreach (SpriteRenderer s in Object.FindObjectsOfType<SpriteRenderer>())
      Console.WriteLine("sprite " + s.gameObject.name + " " + At(s.transform.position) + " (" + (s.sprite == null ? "none" : s.sprite.name) + ")");
    foreach (ColumnPair p in Object.FindObjectsOfType<ColumnPair>())
      Console.WriteLine("pair " + At(p.transform.position) + " top " + At(p.transform.FindChild("column_top").position) + " bottom " + At(p.transform.FindChild("column_bottom").position));
    foreach (PlayerScript b in Object.FindObjectsOfType<PlayerScript>()) {
      float angle = b.transform.eulerAngles.z;
      // eulerAngles gives 0..360, which is printed as -180..180: 350 prints "-10". Flags print in
      // name order because the animator keeps them sorted.
      Console.WriteLine(b.gameObject.name + " " + At(b.transform.position) + " angle " + (angle > 180 ? angle - 360 : angle).ToString("0")
        + string.Concat(b.GetComponent<Animator>().flags.Select(f => " " + f.Key + "=" + f.Value)));
    }
    // Prints "off" when no GUITexture is on an active object, as well as when the flash is
    // disabled.
    GUITexture flash = Object.FindObjectOfType<GUITexture>();
    Console.WriteLine("camera " + At(Camera.main.transform.position) + " flash " + (flash != null && flash.enabled ? "on" : "off")
      + " banner " + (AndroidAdMobController.instance.banners.Any(b => b.visible) ? "on" : "off"));
  }
}

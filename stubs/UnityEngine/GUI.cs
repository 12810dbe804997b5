// Stand-in for Unity 4's immediate-mode GUI (not Unity itself): each control drawn is recorded for the
// host's `show`, and the frame's click goes to the first control drawn whose rect holds it.
using System.Collections.Generic;

namespace UnityEngine {
  public class GUIStyle {
    public int fontSize;
  }

  public class GUISkin : Object {
    public GUIStyle button = new GUIStyle();
    public GUIStyle label = new GUIStyle();
    Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

    public GUIStyle GetStyle(string styleName) {
      if (!styles.ContainsKey(styleName))
        styles[styleName] = new GUIStyle();
      return styles[styleName];
    }
  }

  public enum TextAnchor { UpperLeft }

  public static class GUI {
    public delegate void WindowFunction(int id);

    public static GUISkin skin;
    internal static List<string> drawn = new List<string>();
    internal static bool clickUsed, modal;

    internal static void Draw(string control, string content) {
      drawn.Add(control + " " + content);
    }

    // While a modal window is up only its layout buttons take presses.
    static bool Hit(Rect position) {
      if (PlayerLoop.tap == null || clickUsed || modal || !position.Contains(PlayerLoop.tap.Value))
        return false;
      return clickUsed = true;
    }

    public static void Label(Rect position, string text, GUIStyle style) {
      Draw("label " + position, "\"" + text + "\"");
    }

    public static bool Button(Rect position, Texture2D image) {
      Draw("button " + position, image == null ? "none" : image.name);
      return Hit(position);
    }

    public static bool Button(Rect position, string text) {
      Draw("button " + position, "\"" + text + "\"");
      return Hit(position);
    }

    // A click sets the value at its x between the two ends.
    public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
      if (Hit(position))
        value = leftValue + (rightValue - leftValue) * System.Math.Clamp((PlayerLoop.tap.Value.x - position.x) / position.width, 0, 1);
      Draw("slider " + position, value.ToString("0.###"));
      return value;
    }

    public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) {
      modal = true;
      Draw("window " + clientRect, "\"" + text + "\"");
      func(id);
      return clientRect;
    }
  }

  // Layout controls have no rect here: a layout button is pressed by its text.
  public static class GUILayout {
    public static void BeginVertical() {
    }

    public static void EndVertical() {
    }

    public static void BeginHorizontal() {
    }

    public static void EndHorizontal() {
    }

    public static void Space(float pixels) {
    }

    public static void FlexibleSpace() {
    }

    public static void Label(string text) {
      GUI.Draw("layout label", "\"" + text + "\"");
    }

    public static bool Button(string text) {
      GUI.Draw("layout button", "\"" + text + "\"");
      if (PlayerLoop.press != text)
        return false;
      PlayerLoop.press = null;
      return true;
    }
  }
}

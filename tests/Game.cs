using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

// Runs the host as a user does: a fresh process for each launch, typed lines in, printed lines out.
public class Game {
  public const string Play = "tap 250 529", Train = "tap 409 529", Board = "tap 568 529", Share = "tap 727 529", Twitter = "tap 886 529";
  public const string Left = "tap 100 400", Right = "tap 1000 400";
  public readonly string data;
  readonly Process process;

  public Game(string data = null, params string[] options) {
    this.data = data ?? Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
    ProcessStartInfo info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
    foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "host.dll"), "--data", this.data }.Concat(options))
      info.ArgumentList.Add(a);
    process = Process.Start(info);
  }

  public static string Run(string input, string data = null, params string[] options) {
    return new Game(data, options).End(input);
  }

  // Types the lines, then `show`; returns all that they printed.
  public List<string> Do(params string[] lines) {
    foreach (string line in lines.Append("show"))
      process.StandardInput.WriteLine(line);
    List<string> output = new List<string>();
    string l;
    while ((l = process.StandardOutput.ReadLine()) != null) {
      output.Add(l);
      if (l.StartsWith("camera "))
        break;
    }
    return output;
  }

  public string End(string input = "") {
    process.StandardInput.Write(input);
    process.StandardInput.Close();
    string rest = process.StandardOutput.ReadToEnd();
    process.WaitForExit();
    return rest;
  }

  // The numbers of the first line that starts so: a bird's x, y and angle; a pair's x, y, top y, bottom y.
  public static float[] Numbers(List<string> show, string start) {
    string line = show.LastOrDefault(l => l.StartsWith(start + " "));
    if (line == null)
      return null;
    return line.Split(' ').Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).Where(f => !float.IsNaN(f)).ToArray();
  }

  public static float[][] Pairs(List<string> show) {
    return show.Where(l => l.StartsWith("pair ")).Select(l => Numbers(new List<string> { l }, "pair")).OrderBy(p => p[0]).ToArray();
  }

  public static int Count(IEnumerable<string> output, string text) {
    return output.Count(l => l.Contains(text));
  }

  // Flies the birds toward the gap ahead of each, plus offset, until the score, a crash or the time;
  // it flaps when the bird, at its speed, would be below the gap three readings on.
  public List<string> Fly(float seconds, int score = 1000, float offset = 0) {
    List<string> last = Do("wait 0.02"), all = new List<string>(last);
    Dictionary<string, float> before = new Dictionary<string, float>();
    for (int step = 0; step < seconds / 0.06f && Count(all, "sound: point") < score && Count(all, "sound: crash") == 0; step++) {
      foreach (string side in new[] { "left", "right" }) {
        float[] bird = Numbers(last, "bird " + side);
        if (bird == null)
          continue;
        float[] pair = Pairs(last).First(p => p[0] + 1.1f > bird[0]);
        float ahead = bird[1] + 3 * (bird[1] - before.GetValueOrDefault(side, bird[1]));
        before[side] = bird[1];
        if (ahead < pair[1] + offset - 0.3f)
          all.AddRange(last = Do(side == "left" ? Left : Right));
      }
      all.AddRange(last = Do("wait 0.04"));
    }
    return all;
  }
}

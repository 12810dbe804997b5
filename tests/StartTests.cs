/*
 * Drives the game with scripted waits, taps, keys and show commands, and checks its text output.
 * The tests cover the splash ad, settings kept across launches, the hover-then-tap start, the back
 * key and a platform-specific loader. Game.Run plays one launch from a script and returns
 * everything it printed. A Game instance instead runs in steps through Do, which returns the lines
 * of each step, and End, which returns the rest of the output. Its data can be passed to a later
 * Run so that launch sees what the first one stored.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class StartTests {
  [Fact]
  public void SplashShowsTheLoadedAdAndLoadsTheGameWhenItClosesOrFails() {
    Assert.Contains("ad: interstitial loaded\nad: interstitial shown\nad: interstitial closed\nlevel: Scene1\n", Game.Run("wait 0.1\n"));
    // With "--offline" the ad fails to load, yet the level still loads straight after.
    Assert.Contains("ad: interstitial failed loading\nlevel: Scene1\n", Game.Run("wait 0.1\n", null, "--offline"));
  }

  [Fact]
  public void FirstLaunchWritesDefaultSettingsAndALaterLaunchReadsThemBack() {
    Game game = new Game();
    string first = game.End("wait 0.2\ntap 300 400\nwait 2\n");
    foreach (string setting in new[] { "ask_for_rating: True", "num_games_played_since_install: 0", "best_score: 0", "using_leaderboard: True", "inform_about_training_mode: True" })
      Assert.Contains("log: " + setting + "\n", first);
    // Handed the first launch's data, the second launch reads the games-played count as 1 where
    // the first wrote 0.
    string later = Game.Run("wait 0.1\n", game.data);
    Assert.Contains("log: num_games_played_since_install: 1\n", later);
    Assert.Contains("log: ask_for_rating: True\n", later);
  }

  [Fact]
  public void BirdsHoverWithPromptsUntilATapBelowTheTopQuarter() {
    Game game = new Game();
    // The tap at y=100 falls in the top quarter, so the birds keep hovering with prompts and every
    // column stays at 0.00.
    List<string> waiting = game.Do("wait 0.5", "tap 300 100", "wait 0.5");
    Assert.Contains("bird left -5.00 0.50 angle 0 other_died=False wait_to_start=True", waiting);
    Assert.Contains("bird right 1.74 0.50 angle 0 other_died=False wait_to_start=True", waiting);
    foreach (string prompt in new[] { "tap thumbs prompt", "tapping left hand", "tapping right hand", "dotted left line" })
      Assert.Contains(waiting, l => l.StartsWith("sprite " + prompt + " "));
    Assert.All(waiting.Where(l => l.StartsWith("pair ")), l => Assert.Contains(" 0.00 top", l));
    Assert.EndsWith("banner on", waiting.Last());

    List<string> started = game.Do("tap 300 400", "wait 0.6");
    Assert.DoesNotContain(started, l => l.StartsWith("sprite tap") || l.StartsWith("sprite dotted"));
    Assert.EndsWith("banner off", started.Last());
    // The second number of the bird line drops below its hover value of 0.50 once play starts.
    Assert.True(Game.Numbers(started, "bird left")[1] < 0.5f);
    float[][] pairs = started.Where(l => l.StartsWith("pair ")).Select(l => Game.Numbers(new List<string> { l }, "pair")).ToArray();
    // Column heights must vary, and the first column must start at an x below 12.
    Assert.True(pairs.Select(p => p[1]).Distinct().Count() > 1);
    Assert.True(pairs[0][0] < 12);
    game.End();
    // A later launch lays the columns out anew.
    string again = Game.Run("wait 0.5\ntap 300 100\nwait 0.5\ntap 300 400\nwait 0.6\nshow\n");
    // Column lines from two separate launches must not match.
    Assert.NotEqual(string.Join("\n", started.Where(l => l.StartsWith("pair "))), string.Join("\n", again.Split('\n').Where(l => l.StartsWith("pair "))));
  }

  [Fact]
  public void BackKeyQuitsOnAndroidOnly() {
    string android = Game.Run("wait 0.2\nkey Escape\nshow\n");
    // The default platform quits on Escape and prints no camera line, while WindowsEditor keeps
    // printing camera lines.
    Assert.EndsWith("quit\n", android);
    Assert.DoesNotContain("camera ", android);
    Assert.Contains("camera ", Game.Run("wait 0.2\nkey Escape\nshow\n", null, "--platform", "WindowsEditor"));
  }

  [Fact]
  public void OnIOSTheFacebookLoaderHandsOnTheIOSImplementation() {
    Assert.Contains("facebook sdk: using IOSFacebook\n", Game.Run("wait 0.1\n", null, "--platform", "IPhonePlayer"));
    // Without a platform argument no sdk line is printed at all.
    Assert.DoesNotContain("facebook sdk", Game.Run("wait 0.1\n"));
  }
}

using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests {
  [Fact]
  public void TapsFlapTheBirdOfTheirHalfAtMostSevenTimesASecondAndNotAboveTheTop() {
    Game game = new Game();
    game.Do("wait 0.2", "tap 300 400", "wait 0.3");
    // Three quick left taps give one flap, because seven a second means about 0.14 s between
    // flaps.
    List<string> left = game.Do(Game.Left, Game.Left, Game.Left);
    Assert.Equal(1, Game.Count(left, "flap from bird left"));
    Assert.Equal(0, Game.Count(left, "flap from bird right"));
    List<string> right = game.Do(Game.Right);
    Assert.Equal(0, Game.Count(right, "flap from bird left"));
    Assert.Equal(1, Game.Count(right, "flap from bird right"));
    // Taps both birds at most 30 times, until the left bird nears the top at 5.9.
    for (int i = 0; i < 30 && Game.Numbers(right, "bird left")[1] < 5.9f; i++)
      right = game.Do(Game.Left, Game.Right, "wait 0.12");
    Assert.Equal(0, Game.Count(game.Do("wait 0.12", Game.Left), "flap from bird left"));
    game.End();

    // On the editor platform keys flap the birds, and three presses give two flaps to each.
    string editor = Game.Run("wait 0.2\nkey Fire1\nwait 0.3\nkey Fire1\nwait 0.3\nkey Jump\n", null, "--platform", "WindowsEditor");
    Assert.Equal(2, Game.Count(editor.Split('\n'), "flap from bird left"));
    Assert.Equal(2, Game.Count(editor.Split('\n'), "flap from bird right"));
  }

  [Fact]
  public void RisingBirdTiltsUpFallingBirdDivesAndRiseIsCapped() {
    Game game = new Game();
    float[] rising = Game.Numbers(game.Do("wait 0.2", "tap 300 400", "wait 0.2"), "bird left");
    // A rising bird tilts to 22.
    Assert.Equal(22, rising[2]);
    Assert.InRange(rising[1] - 0.5f, 0.6f, 1.0f);
    List<string> falling = game.Do("wait 0.68");
    // After 0.68 s more the bird falls, dives, and points between -98 and -90.
    Assert.InRange(Game.Numbers(falling, "bird left")[2], -98, -90);
    Assert.Contains(falling, l => l.StartsWith("bird left") && l.Contains(" dive=True"));
    game.End();
  }

  [Fact]
  public void GroundScrollsLeftAtBirdSpeedAndWraps() {
    Game game = new Game();
    // 130 frames of 0.02 s; the ground moves 0.08 a frame, which is 4 units a second.
    List<float> xs = Enumerable.Range(0, 130).Select(i => Game.Numbers(game.Do("wait 0.02"), "sprite ground")[0]).ToList();
    game.End();
    int wraps = 0;
    for (int i = 1; i < xs.Count; i++)
      if (xs[i] > xs[i - 1]) {
        wraps++;
        // A wrap happens only once the next step would pass -3.53, and it puts the ground back at
        // 6.36.
        Assert.True(xs[i - 1] - 0.08f < -3.53f);
        Assert.Equal(6.36f, xs[i], 2);
      } else
        Assert.Equal(-0.08f, xs[i] - xs[i - 1], 2);
    Assert.True(wraps > 0);
  }

  [Fact]
  public void PassedPairsScoreOnceAndComeBackAheadWithNarrowerGaps() {
    Game game = new Game();
    game.Do("wait 0.2", "tap 300 400");
    List<string> flight = game.Fly(30, score: 6);
    float[][] pairs = Game.Pairs(game.Do());
    game.End();
    Assert.Equal(0, Game.Count(flight, "crash"));
    int points = Game.Count(flight, "sound: point from column pair");
    Assert.Equal(6, points);
    Assert.EndsWith("\"" + points + "\"", flight.Last(l => l.StartsWith("gui label")));
    Assert.DoesNotContain(flight, l => l.Contains("Training Mode"));
    for (int i = 1; i < pairs.Length; i++)
      Assert.Equal(7, pairs[i][0] - pairs[i - 1][0], 2);
    // p[3] - p[5] - 16 is the opening, as in the training test where it is 5.
    float[] gaps = pairs.Select(p => (float)System.Math.Round(p[3] - p[5] - 16, 1)).ToArray();
    Assert.Contains(4.4f, gaps);
    Assert.Contains(3.8f, gaps);
  }

  [Fact]
  public void ColumnHitDivesOneBirdFreezesTheOtherShakesAndStopsTheWorld() {
    Game game = new Game();
    game.Do("wait 0.2", "tap 300 400");
    // With offset 3.5 the right bird hits a column.
    List<string> flight = game.Fly(6, offset: 3.5f);
    Assert.Contains("sound: crash_sound from bird right", flight);
    Assert.Contains("flash on", flight.Last());
    Assert.DoesNotContain("camera 0.00 0.00", flight.Last());
    float[] frozen = Game.Numbers(flight, "bird left");
    List<string> later = game.Do("wait 1");
    List<string> still = game.Do("wait 0.5");
    game.End();
    // The left bird stays where it froze, even 1.5 s after the crash.
    Assert.Equal(frozen, Game.Numbers(still, "bird left"));
    Assert.Contains(still, l => l.StartsWith("bird left") && l.Contains("other_died=True"));
    Assert.Contains(later, l => l.StartsWith("bird right") && l.Contains(" dive=True"));
    Assert.True(Game.Numbers(later, "bird right")[1] < -3.6f);
    Assert.Equal(0, Game.Count(later.Concat(still), "crash_sound"));
    Assert.StartsWith("camera 0.00 0.00 flash off", later.Last());
    // Between 1 s and 1.5 s nothing of the world moves.
    Assert.Equal(later.Where(l => l.StartsWith("pair") || l.StartsWith("sprite ground")), still.Where(l => l.StartsWith("pair") || l.StartsWith("sprite ground")));
  }

  [Fact]
  public void GroundContactEndsTheRoundAndSavesGamesAndBest() {
    Game game = new Game();
    game.Do("wait 0.2", "tap 300 400");
    game.Fly(20, score: 1);
    Assert.Contains("ad: banner shown", game.Do("wait 3"));
    game.End();
    string next = Game.Run("wait 0.1\n", game.data);
    Assert.Contains("log: num_games_played_since_install: 1\n", next);
    Assert.Contains("log: best_score: 1\n", next);
  }

  [Fact]
  public void PlayAgainResetsBirdsColumnsAndScoreAndWaitsForTheFirstTap() {
    Game game = new Game();
    game.Do("wait 0.2", "tap 300 400");
    game.Fly(20, score: 1);
    Assert.Contains("gui button 182,461,136,136 play_button_texture", game.Do("wait 4"));
    List<string> again = game.Do(Game.Play, "wait 0.5");
    Assert.Contains(again, l => l.StartsWith("bird left -5.00 0.50 angle 0 ") && l.EndsWith("other_died=False wait_to_start=True"));
    Assert.Contains(again, l => l.StartsWith("bird right 1.74 0.50 angle 0 ") && l.EndsWith("other_died=False wait_to_start=True"));
    // Play again lays the pairs out anew at 12 and then every 7.
    Assert.Equal(new[] { 12f, 19, 26, 33, 40, 47 }, Game.Pairs(again).Select(p => p[0]));
    Assert.DoesNotContain(again, l => l.StartsWith("gui "));
    Assert.Contains(again, l => l.StartsWith("sprite tap thumbs prompt"));
    Assert.Contains("gui label 493,96,150,100 \"0\"", game.Do("tap 300 400"));
    game.End();
  }

  [Fact]
  public void ChooseRandomY2AlternatesTheLowestAndHighestHeights() {
    PlayerLoop.dataFolder = Path.Combine(Path.GetTempPath(), "game-" + System.Guid.NewGuid());
    Program.Register();
    PlayerLoop.LoadLevel("Scene1");
    PlayerLoop.Frame();
    ColumnPair[] pairs = Object.FindObjectsOfType<ColumnPair>();
    Assert.Equal(6, pairs.Length);
    // Ground top -4, top boundary 5.75, minimum column heights 1 and the first gap 5.
    float[] ys = pairs.SelectMany(p => new[] { p.ChooseRandomY2(), p.ChooseRandomY2() }).ToArray();
    for (int i = 0; i < ys.Length; i++)
      Assert.Equal(i % 2 == 0 ? -0.5f : 2.25f, ys[i], 3);
  }
}

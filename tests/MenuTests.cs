using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

public class MenuTests {
  /// <summary>
  /// Taps and waits at screen points; Over waits past the crash and the three-second delay so the
  /// game-over menu is up.
  /// </summary>
  const string Round = "tap 300 400", Over = "wait 4.5", TrainPlay = "tap 261 400", GoBack = "tap 875 400", Birds = "tap 568 394", Reset = "tap 908 553";

  /// <summary>
  /// Uses the last slider line, so when one output holds several, the latest value wins.
  /// </summary>
  static string Slider(List<string> show) {
    return show.Last(l => l.StartsWith("gui slider")).Split(' ').Last();
  }

  // The left edges of the training menu's slider buttons, with their sliders' labels and defaults.
  static readonly (int x, string label, string value)[] sliders = {
    (170, "Opening Size", "4.8"), (307, "Speed", "-1"), (443, "Bird Separation", "6.74"),
    (579, "Flap Force", "1300"), (716, "Gravity", "2.4"), (852, "Pipe Distance", "7") };

  [Fact]
  public void GameOverMenuShowsAfterThreeSecondsWithScoresBadgeAndTheTrainingHintOnce() {
    Game game = new Game();
    // Within 3.5 s of the round starting, no GUI draws, yet the menu is up 0.6 s later.
    Assert.DoesNotContain(game.Do("wait 0.2", Round, "wait 3.5"), l => l.StartsWith("gui "));
    List<string> menu = game.Do("wait 0.6");
    Assert.Equal(new[] { "label 250,275,170,141 \"0\"", "label 704,275,170,141 \"0\"", "button 182,461,136,136 play_button_texture",
      "button 341,461,136,136 train_menu_texture", "button 500,461,136,136 leaderboard_button_texture",
      "button 659,461,136,136 fb_button_texture", "button 818,461,136,136 twitterButtonTexture" },
      menu.Where(l => l.StartsWith("gui ")).Select(l => l.Substring(4)));
    Assert.Contains("sprite achievement 0.00 0.00 (none)", menu);
    Assert.Contains(menu, l => l.StartsWith("sprite game over "));
    // The hint is hidden at the second game over, shown at the third, and hidden again at the
    // fourth.
    Assert.DoesNotContain(game.Do(Game.Play, Round, Over), l => l.StartsWith("sprite try training mode"));
    Assert.Contains(game.Do(Game.Play, Round, Over), l => l.StartsWith("sprite try training mode"));
    Assert.DoesNotContain(game.Do(Game.Play, Round, Over), l => l.StartsWith("sprite try training mode"));
    game.Do(Game.Play, "wait 0.2", Round);
    game.Fly(40, score: 10);
    Assert.Contains("sprite achievement 0.00 0.00 (cook_achievement_sprite)", game.Do(Over));
    // After a round scored 10 the opening slider starts at 3.8, not its default 4.8.
    Assert.Equal("3.8", Slider(game.Do(Game.Train, "wait 0.02")));
    game.End();
  }

  [Fact]
  public void TrainingMenuPicksSetsAndResetsSlidersAndSavesOnlyOnPlay() {
    Game game = new Game();
    List<string> menu = game.Do("wait 0.2", Round, Over, Game.Train, "wait 0.02");
    Assert.Contains(menu, l => l.StartsWith("sprite training window"));
    Assert.DoesNotContain(menu, l => l.StartsWith("sprite game over"));
    Assert.Contains("gui button 511,346,114,96 train_num_birds_2", menu);
    foreach ((int x, string label, string value) in sliders) {
      // x + 57 is the middle of a 114-wide button, and 259 is the middle of its 211 to 307 height.
      List<string> picked = game.Do("tap " + (x + 57) + " 259");
      Assert.Contains("gui button " + x + ",211,114,96 \"\"", picked);
      Assert.Contains(picked, l => l.StartsWith("gui label") && l.EndsWith("\"" + label + "\""));
      Assert.Equal(value, Slider(picked));
      // Tapping the track moves the slider off its default, and Reset brings the default back.
      Assert.NotEqual(value, Slider(game.Do("tap 700 557")));
      Assert.Equal(value, Slider(game.Do(Reset, "wait 0.02")));
    }
    // Picks the opening slider (170 + 57), then sets it to 3.5 by a tap on the track.
    Assert.Equal("3.5", Slider(game.Do("tap 227 259", "tap 516.88 557")));
    // Birds switches the bird count from 2 to 1.
    Assert.Contains("gui button 511,346,114,96 train_num_birds_1", game.Do(Birds, "wait 0.02"));
    List<string> back = game.Do(GoBack, "wait 0.02");
    Assert.Contains("gui button 182,461,136,136 play_button_texture", back);
    Assert.DoesNotContain(back, l => l.StartsWith("sprite training window"));
    game.End();

    // Going back did not save the 3.5, so a new game on the same data reads the default 4.8.
    game = new Game(game.data);
    Assert.Equal("4.8", Slider(game.Do("wait 0.2", Round, Over, Game.Train, "wait 0.02")));
    // Play from the training menu saves the settings, so the next game reads back 3.5.
    game.Do("tap 516.88 557", TrainPlay);
    game.End();
    Assert.Equal("3.5", Slider(new Game(game.data).Do("wait 0.2", Round, Over, Game.Train, "wait 0.02")));
  }

  [Fact]
  public void TrainingRoundAppliesTheSettingsAndLeavesTheBestAlone() {
    Game game = new Game();
    // Opening 5, speed -2, separation 3, flap force 500, gravity 1 (times 9.81), pipe distance 3.94.
    game.Do("wait 0.2", Round, Over, Game.Train, "wait 0.02", "tap 851.9 557", "tap 363 259", "tap 277.51 557", "tap 500 259", "tap 359.14 557",
      "tap 636 259", "tap 181.76 557", "tap 772 259", "tap 322.85 557", "tap 909 259", "tap 181.76 557", TrainPlay);
    List<string> waiting = game.Do("wait 0.2");
    Assert.Contains(waiting, l => l.StartsWith("bird left -1.26 0.50 "));
    Assert.DoesNotContain(waiting, l => l.StartsWith("sprite dotted left line"));
    List<string> start = game.Do(Round);
    List<string> flying = game.Do("wait 0.5");
    float[] before = Game.Numbers(start, "pair"), after = Game.Numbers(flying, "pair");
    Assert.Equal(5, before[3] - before[5] - 16, 1);
    Assert.Equal(-1, after[0] - before[0], 2);
    Assert.Equal(3.94f, Game.Pairs(flying)[1][0] - Game.Pairs(flying)[0][0], 2);
    // A flap of 500 at mass 3 starts at 3.33 up and gravity 1 takes 0.196 a step: 0.89 after 0.5 s
    // (the defaults give 0.72, and flap 1300 with gravity 1 gives 2.37).
    Assert.InRange(Game.Numbers(flying, "bird left")[1], 0.85f, 0.95f);
    Assert.Contains("gui label 152,0,150,100 \"Training Mode\"", flying);
    game.Fly(20, score: 1);
    game.End();
    Assert.Contains("log: best_score: 0\n", Game.Run("wait 0.1\n", game.data));
  }

  [Fact]
  public void OneBirdTrainingHidesTheSecondBirdAndAnyTapFlapsTheOne() {
    Game game = new Game();
    List<string> waiting = game.Do("wait 0.2", Round, Over, Game.Train, "wait 0.02", Birds, TrainPlay, "wait 0.2");
    Assert.DoesNotContain(waiting, l => l.StartsWith("bird right"));
    Assert.DoesNotContain(waiting, l => l.StartsWith("sprite tapping"));
    Assert.Equal(1, Game.Count(game.Do(Game.Right), "flap from bird left"));
    Assert.Equal(1, Game.Count(game.Do("wait 0.2", Game.Right), "flap from bird left"));
    game.End();
  }

  /// <summary>
  /// Built once for all tests, and callers copy the folder so their writes never meet.
  /// </summary>
  static readonly Lazy<string> nineGames = new Lazy<string>(() => {
    Game game = new Game();
    game.Do("wait 0.2");
    for (int i = 0; i < 9; i++)
      game.Do(Round, Over, Game.Play, "wait 0.2");
    game.End();
    return game.data;
  });

  // The tenth game of a copy of nine games played, flown to the score.
  static Game TenthGame(int score, out List<string> over) {
    // Each call gets its own folder, so every tenth game starts from the same nine-game state.
    string data = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid());
    Directory.CreateDirectory(data);
    foreach (string file in Directory.GetFiles(nineGames.Value))
      File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
    Game game = new Game(data);
    game.Do("wait 0.2", Round);
    game.Fly(60, score);
    over = game.Do(Over);
    return game;
  }

  static bool Asked(List<string> show) {
    return show.Contains("gui window 227,192,682,320 \"Rate the game\"");
  }

  [Fact]
  public void RatingIsAskedAfterTenGamesForANewBestOverTen() {
    List<string> over;
    // A score of 0 is no new best over ten, so nothing is asked.
    TenthGame(0, out over).End();
    Assert.DoesNotContain(over, l => l.StartsWith("gui window"));
    Game game = TenthGame(11, out over);
    Assert.True(Asked(over));
    Assert.Contains("gui layout button \"Later\"", over);
    // The request stays open across Play until it is answered.
    Assert.True(Asked(game.Do(Game.Play)));
    // No closes it for good: the next best of 12 asks nothing, and ask_for_rating is saved as
    // False.
    Assert.False(Asked(game.Do("press No", "wait 0.02")));
    game.Do(Game.Play, "wait 0.2", Round);
    game.Fly(60, 12);
    Assert.False(Asked(game.Do(Over)));
    Assert.Contains("log: ask_for_rating: False\n", game.End() + Game.Run("wait 0.1\n", game.data));
  }

  [Fact]
  public void RatingLaterWaitsADayAndOkOpensTheStore() {
    List<string> over;
    Game game = TenthGame(11, out over);
    game.Do("press Later", Game.Play, "wait 0.2", Round);
    game.Fly(60, 12);
    Assert.False(Asked(game.Do(Over)));
    game.End();
    string later = Game.Run("wait 0.1\n", game.data).Split('\n').First(l => l.StartsWith("log: do_not_ask_for_rating_before: "));
    // The saved time is an OLE Automation date one day ahead, and 0.01 of a day allows about 14
    // minutes.
    Assert.Equal(DateTime.Now.ToOADate() + 1, double.Parse(later.Split(' ').Last()), 0.01);

    game = TenthGame(11, out over);
    // OK opens the store and stops all later asks.
    Assert.Contains("url: market://details?id=com.pribeno.twinflight", game.Do("press OK"));
    game.End();
    Assert.Contains("log: ask_for_rating: False\n", Game.Run("wait 0.1\n", game.data));
  }

  [Fact]
  public void TwitterButtonOpensTheAppLinkThenTheWebPage() {
    Game game = new Game();
    List<string> output = game.Do("wait 0.2", Round, Over, Game.Twitter);
    game.End();
    int app = output.IndexOf("url: twitter://user?screen_name=pribeno");
    Assert.True(app >= 0);
    // The web page is opened right after the app link.
    Assert.Equal("url: http://twitter.com/pribeno", output[app + 1]);
  }
}

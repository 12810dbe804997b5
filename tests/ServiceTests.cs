using System.Collections.Generic;
using System.IO;
using Xunit;

public class ServiceTests {
  const string Round = "tap 300 400", Over = "wait 4.5";

  [Fact]
  public void LeaderboardSignsInSubmitsShowsAndAfterSignOutSignsInOnlyWhenAsked() {
    Game game = new Game();
    List<string> start = game.Do("wait 0.2", Round);
    Assert.Contains("google play: connected", start);
    game.Fly(20, score: 1);
    Assert.Contains("google play: submit 1 to leaderboard_main", game.Do(Over));
    Assert.Contains("google play: leaderboard leaderboard_main best 1", game.Do(Game.Board));
    Assert.Contains("log: OnPlayerDisconnected", game.Do("signout"));
    game.End();

    game = new Game(game.data);
    start = game.Do("wait 0.2", Round, Over);
    // After sign-out the next launch neither connects nor submits.
    Assert.Contains("log: using_leaderboard: False", start);
    Assert.Contains("log: best_score_since_last_update: 0", start);
    Assert.DoesNotContain("google play: connected", start);
    // The board tap starts sign-in, but the connection comes more than 0.5 s later.
    List<string> asked = game.Do(Game.Board, "wait 0.5");
    Assert.DoesNotContain(asked, l => l.StartsWith("google play"));
    List<string> second = game.Do("wait 0.6");
    Assert.Contains("google play: connected", second);
    Assert.Contains("google play: leaderboard leaderboard_main best 1", second);
    game.End();

    // A new install meets the score that the earlier one sent.
    File.Delete(Path.Combine(game.data, "PlayerPrefs.txt"));
    Game.Run("wait 0.2\n" + Round + "\n" + Over + "\n", game.data);
    // With the preferences gone, the best of 1 comes back from the leaderboard.
    Assert.Contains("log: best_score: 1\n", Game.Run("wait 0.1\n", game.data));
  }

  [Fact]
  public void OfflineSignInFailureIsLoggedAndThePendingBestStaysSaved() {
    Game game = new Game(null, "--offline");
    Assert.Contains("log: OnPlayerConnectionFailed", game.Do("wait 0.2", Round));
    game.Fly(20, score: 1);
    Assert.Contains("google play: submit 1 to leaderboard_main failed", game.Do(Over));
    game.End();
    // A failed submit keeps the best pending for a later update.
    Assert.Contains("log: best_score_since_last_update: 1\n", Game.Run("wait 0.1\n", game.data, "--offline"));
  }

  [Fact]
  public void FacebookButtonLogsInThenPostsAndLaterPostsAtOnce() {
    Game game = new Game();
    List<string> first = game.Do("wait 0.2", Round, Over, Game.Share);
    Assert.Contains("facebook: login email,publish_actions", first);
    Assert.Contains(first, l => l.StartsWith("facebook: post Twin Flight"));
    List<string> second = game.Do(Game.Share);
    // Once logged in, a share posts at once, in this launch and in later ones.
    Assert.DoesNotContain(second, l => l.StartsWith("facebook: login"));
    Assert.Contains(second, l => l.StartsWith("facebook: post"));
    game.End();

    string later = Game.Run("wait 0.2\n" + Round + "\n" + Over + "\n" + Game.Share + "\n", game.data);
    Assert.DoesNotContain("facebook: login", later);
    Assert.Contains("facebook: post", later);
    string offline = Game.Run("wait 0.2\n" + Round + "\n" + Over + "\n" + Game.Share + "\n", game.data, "--offline");
    // Offline, a failed post shows a message box.
    Assert.Contains("message box: Facebook Posting:  Could not post to Facebook. Try again later.", offline);
  }

  [Fact]
  public void BannerIsMadeAtLaunchHiddenAtTheFirstTapAndShownAtGameOver() {
    Game game = new Game();
    List<string> waiting = game.Do("wait 0.2");
    Assert.Contains("ad: banner created UpperLeft SMART_BANNER", waiting);
    // The last line of each output ends with the banner's state.
    Assert.EndsWith("banner on", waiting[waiting.Count - 1]);
    List<string> playing = game.Do(Round);
    Assert.Contains("ad: banner hidden", playing);
    Assert.EndsWith("banner off", playing[playing.Count - 1]);
    List<string> over = game.Do("wait 2");
    Assert.Contains("ad: banner shown", over);
    Assert.EndsWith("banner on", over[over.Count - 1]);
    game.End();
  }
}

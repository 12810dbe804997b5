// Stand-in for the Android Native plugin's services (not the plugin, and no network): ads, Google Play
// games, the Facebook wrapper and message boxes. Each call is printed; under --offline every service
// fails as on a phone without one. Boards and the Facebook login are kept in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

public enum GoogleGenger { Unknown }

public enum GADBannerSize { SMART_BANNER }

public class GoogleMobileAdBanner {
  public bool visible = true;

  public void Show() {
    visible = true;
    Console.WriteLine("ad: banner shown");
  }

  public void Hide() {
    visible = false;
    Console.WriteLine("ad: banner hidden");
  }

  public void Refresh() {
    Console.WriteLine("ad: banner refreshed");
  }
}

public class AndroidAdMobController : Singletone<AndroidAdMobController> {
  public List<GoogleMobileAdBanner> banners = new List<GoogleMobileAdBanner>();

  public void Init(string adUnitId) {
    Console.WriteLine("ad: init " + adUnitId);
  }

  public void SetGender(GoogleGenger gender) {
  }

  public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) {
    Console.WriteLine("ad: banner created " + anchor + " " + size);
    banners.Add(new GoogleMobileAdBanner());
    return banners.Last();
  }

  public void LoadInterstitialAd() {
    Console.WriteLine("ad: interstitial " + (PlayerLoop.offline ? "failed loading" : "loaded"));
    dispatch(PlayerLoop.offline ? "on_interstitial_ad_failed_loading" : "on_interstitial_ad_loaded");
  }

  public void ShowInterstitialAd() {
    Console.WriteLine("ad: interstitial shown");
    Console.WriteLine("ad: interstitial closed");
    dispatch("on_interstitial_ad_closed");
  }
}

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTED }

public enum GPCollectionType { COLLECTION_PUBLIC }

public enum GPBoardTimeSpan { TIME_SPAN_ALL_TIME }

public class GooglePlayResult {
  public bool isSuccess;
}

public class GooglePlayConnection : Singletone<GooglePlayConnection> {
  public const string PLAYER_CONNECTED = "player_connected";
  public const string PLAYER_DISCONNECTED = "player_disconnected";
  public const string CONNECTION_FAILED = "connection_failed";
  public static GPConnectionState state = GPConnectionState.STATE_UNCONFIGURED;

  public void start() {
    state = GPConnectionState.STATE_DISCONNECTED;
  }

  public void connect() {
    Console.WriteLine("google play: connect" + (PlayerLoop.offline ? " failed" : "ed"));
    if (PlayerLoop.offline) {
      dispatch(CONNECTION_FAILED);
      return;
    }
    state = GPConnectionState.STATE_CONNECTED;
    dispatch(PLAYER_CONNECTED);
    GooglePlayManager.instance.dispatch(GooglePlayManager.PLAYER_LOADED, new GooglePlayResult { isSuccess = true });
  }

  // The player signs out in Google Play's own screens.
  public void disconnect() {
    Console.WriteLine("google play: signed out");
    state = GPConnectionState.STATE_DISCONNECTED;
    dispatch(PLAYER_DISCONNECTED);
  }
}

public class GPLeaderBoard {
  public int best;

  public int GetScore(GPCollectionType collection, GPBoardTimeSpan timeSpan) {
    return best;
  }
}

public class GooglePlayManager : Singletone<GooglePlayManager> {
  public const string PLAYER_LOADED = "player_loaded";
  public const string SCORE_SUBMITED = "score_submited";
  public const string LEADERBOARDS_LOADED = "leaderboards_loaded";
  Dictionary<string, GPLeaderBoard> loaded = new Dictionary<string, GPLeaderBoard>();

  static string file { get { return Path.Combine(PlayerLoop.dataFolder, "leaderboards.txt"); } }

  static bool connected { get { return GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED; } }

  // The app's resource names the boards' ids.
  static string Id(string name) {
    XDocument ids = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "ids.xml"));
    return ids.Root.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
  }

  static Dictionary<string, GPLeaderBoard> Boards() {
    if (!File.Exists(file))
      return new Dictionary<string, GPLeaderBoard>();
    return File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => new GPLeaderBoard { best = int.Parse(p[1]) });
  }

  public void submitScore(string leaderboardName, int score) {
    Console.WriteLine("google play: submit " + score + " to " + leaderboardName + (connected ? "" : " failed"));
    if (connected) {
      Dictionary<string, GPLeaderBoard> boards = Boards();
      string id = Id(leaderboardName);
      if (!boards.ContainsKey(id) || boards[id].best < score)
        boards[id] = new GPLeaderBoard { best = score };
      Directory.CreateDirectory(PlayerLoop.dataFolder);
      File.WriteAllLines(file, boards.Select(b => b.Key + "\t" + b.Value.best));
    }
    dispatch(SCORE_SUBMITED, new GooglePlayResult { isSuccess = connected });
  }

  public void loadLeaderBoards() {
    if (connected)
      loaded = Boards();
    dispatch(LEADERBOARDS_LOADED, new GooglePlayResult { isSuccess = connected });
  }

  public GPLeaderBoard GetLeaderBoard(string leaderboardId) {
    return loaded.ContainsKey(leaderboardId) ? loaded[leaderboardId] : null;
  }

  public void showLeaderBoard(string leaderboardName) {
    Dictionary<string, GPLeaderBoard> boards = Boards();
    string id = Id(leaderboardName);
    Console.WriteLine("google play: leaderboard " + leaderboardName + " best " + (boards.ContainsKey(id) ? boards[id].best : 0));
  }
}

public class SPFacebook : Singletone<SPFacebook> {
  public const string FACEBOOK_INITED = "facebook_inited";
  public const string AUTHENTICATION_SUCCEEDED = "authentication_succeeded";
  public const string POST_FAILED = "post_failed";
  public const string POST_SUCCEEDED = "post_succeeded";

  static string file { get { return Path.Combine(PlayerLoop.dataFolder, "facebook_login.txt"); } }

  public bool IsLoggedIn { get { return File.Exists(file); } }

  public void Init() {
    FB.FacebookSdk.Init();
    Console.WriteLine("facebook: inited");
    dispatch(FACEBOOK_INITED);
  }

  public void Login(string scopes) {
    Console.WriteLine("facebook: login " + scopes + (PlayerLoop.offline ? " failed" : ""));
    if (PlayerLoop.offline)
      return;
    Directory.CreateDirectory(PlayerLoop.dataFolder);
    File.WriteAllText(file, scopes);
    dispatch(AUTHENTICATION_SUCCEEDED);
  }

  public void Post(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string actionName, string actionLink, string reference) {
    Console.WriteLine("facebook: post " + linkName + " " + link + (PlayerLoop.offline ? " failed" : ""));
    dispatch(PlayerLoop.offline ? POST_FAILED : POST_SUCCEEDED);
  }
}

public class AndroidMessage : EventDispatcher {
  public const string COMPLETE = "complete";
}

public class AndroidNative {
  public static void showMessage(string title, string message) {
    Console.WriteLine("message box: " + title + " " + message);
  }
}

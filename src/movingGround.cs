/*
 * Runs the game session from a MonoBehaviour on the scrolling ground: FixedUpdate slides the
 * ground left at the current speed and wraps it, and a 2D collision with the ground ends the
 * round. On game over it freezes the birds, saves the best score and games-played count in
 * PlayerPrefs, may queue a rating prompt, and sends the score to a Google Play leaderboard. OnGUI
 * waits three seconds after game over, then draws either the game-over menu or the training menu,
 * whose sliders edit static tuning values that other classes read through the static getters.
 * Start must run first: it loads saved counters, finds and hides the scene windows, and starts the
 * leaderboard, ad banner and Facebook services, whose callbacks set connection and login flags.
 */
using UnityEngine;
using System.Timers;
using System;

public class movingGround : MonoBehaviour {

  public GUIStyle gameOverTextStyle;
  public GUIStyle trainingLabelTextStyle;
  public GUIStyle scoreValueTextStyle;

  public Texture2D play_button_texture;
  public Texture2D leaderboard_button_texture;
  public Texture2D fb_button_texture;
  public Texture2D train_menu_texture;
  public Texture2D twitterButtonTexture;
  public Texture2D train_gap_texture;
  public Texture2D train_speed_texture;
  public Texture2D train_bird_separation_texture;
  public Texture2D train_num_birds_1;
  public Texture2D train_num_birds_2;
  public Texture2D train_go_back;
  public Texture2D train_reset_default_texture;
  public Texture2D train_flap_force_texture;
  public Texture2D train_gravity_texture;
  public Texture2D train_column_separation_texture;

  public AudioClip button_click_sound;

  public Sprite cook_achievement_sprite;
  public Sprite knight_achievement_sprite;
  public Sprite noble_achievement_sprite;
  public Sprite king_achievement_sprite;
  public Sprite wizard_achievement_sprite;
  public Sprite eternity_achievement_sprite;
  

  /// <summary>
  /// Default bird spacing in training, taken from the gap between PlayerScript's right and left
  /// start positions when the class is first used.
  /// </summary>
  public static float train_def_bird_separation = (PlayerScript.right_player_pos_x - PlayerScript.left_player_pos_x);
  private static bool train_def_dual_birds = true;
  private static float train_def_gravity = 2.4f;
  private static float train_def_flap_force = 1300f;
  private static float train_def_pipe_distance = 7.0f;

  
  /// <summary>
  /// Ground and column speed in normal play; negative means leftward. getBirdSpeed returns it
  /// whenever training mode is off.
  /// </summary>
  private static float columnVelocity = -4.0f;

  /// <summary>
  /// The training values below are static so that other scripts can read them through the static
  /// getters without holding a reference to this component.
  /// </summary>
  private static bool in_train_mode = false;
  private static float train_pipe_separation = 0;
  private static float train_speed = 0;
  private static float train_bird_separation = 0;
  private static bool train_dual_birds = true;
  private static float train_gravity = 0;
  private static float train_flap_force = 0;
  private static float train_pipe_distance = 0;
  /// <summary>
  /// The default opening size and speed depend on best_score, so they are set in
  /// setTrainingParameters rather than here.
  /// </summary>
  private static float train_def_pipe_separation;
  private static float train_def_speed;

  /// <summary>
  /// True until the "try training mode" hint has been shown once; it is saved so the hint is not
  /// repeated after a restart.
  /// </summary>
  private static bool inform_about_training_mode = false;

  

  

  public GUISkin mySkin;

  public GUISkin rateSkin;

  int best_score = 0;
  bool using_leaderboard = false;
  bool player_connected = false;
  /// <summary>
  /// Highest score not yet confirmed as submitted to the leaderboard; OnScoreSubmited resets it to
  /// 0 after a successful submit.
  /// </summary>
  int best_score_since_last_update = 0;
  /// <summary>
  /// Set when the leaderboard button is pressed while disconnected, so OnPlayerConnected opens the
  /// leaderboard once the connection comes up.
  /// </summary>
  bool show_leaderboard = false;

  /// <summary>
  /// Filled in Start; OnCollisionEnter2D indexes elements 0 and 1, so the scene needs at least two
  /// PlayerScript objects.
  /// </summary>
  PlayerScript[] players;

  bool gameover = false;
  /// <summary>
  /// Time.time of the collision; OnGUI hides the menus until next_play_display_time seconds after
  /// it.
  /// </summary>
  float gameover_ts = 0;

  const float next_play_display_time = 3.0f;

  bool isFBAuthorized = false;
  GoogleMobileAdBanner banner1;

  string score_str;
  string best_score_str;

  GameObject gameover_window;
  GameObject try_training_mode_window;
  GameObject training_window;

  
  SpriteRenderer achievement_renderer;

  AudioSource audio_src;

  /// <summary>
  /// Stops the ground scrolling in FixedUpdate; a collision clears it and PlayNextGame sets it
  /// again.
  /// </summary>
  [HideInInspector]
  public bool run = true;

  bool show_add = false;

  
  bool ask_for_rating = false;
  /// <summary>
  /// A date in OLE Automation days, compared with DateTime.Now.ToOADate(); the "Later" button moves
  /// it forward.
  /// </summary>
  float do_not_ask_for_rating_before = 0.0f;
  int num_games_played_since_install = 0;

  const string LEADERBOARD_NAME = "leaderboard_main";
  const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

  // Training Mode stuff:
  Rect training_menu_rect;
  Vector2 training_window_scroll_position = Vector2.zero;
  int train_slider_active_idx = 0;

  string rateText = "If you love Twin Flight, please take a moment to rate it. Thanks for your support!";
  string rateUrl = "market://details?id=com.pribeno.twinflight";

  /// <summary>
  /// Used by the rating logic: the prompt needs at least min games played, and a new best score
  /// unless max games have already been played.
  /// </summary>
  float num_days_to_wait_to_ask_ratings = 1.0f;
  int min_games_played_to_ask_ratings = 10;
  int max_games_played_to_ask_ratings = 20;

  Rect rateWindow;

  bool show_rating_gui = false;

  const string MY_AD_UNIT_ID = "YOUR_ADMOB_AD_UNIT_ID";


  // Awake is called when the script instance is being loaded.
  void Awake() {
    // Fractions of the screen size; on a 1000x500 screen this gives a window at (200,150) of size
    // 600x250.
    rateWindow = CalcRect(0.2f, 0.3f, 0.6f, 0.5f);
  }
  
  // Start is called just before any of the Update methods is called the first time.
  void Start() {

    // Keeps the screen awake during play.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;


    // This key is written only in the first-run branch below, so its presence shows that the other
    // saved values exist too.
    if (PlayerPrefs.HasKey("v1_ask_for_rating")) {
      ask_for_rating = (PlayerPrefs.GetInt("v1_ask_for_rating") != 0);
      do_not_ask_for_rating_before = PlayerPrefs.GetFloat("do_not_ask_for_rating_before");
      num_games_played_since_install = PlayerPrefs.GetInt("num_games_played_since_install");
      best_score = PlayerPrefs.GetInt("Player_v1 Best Score");
      using_leaderboard = (PlayerPrefs.GetInt("using_leaderboard") != 0);
      best_score_since_last_update = PlayerPrefs.GetInt("best_score_since_last_update");

      // Handles saved data that has no hint flag yet: the hint defaults to on.
      if (PlayerPrefs.HasKey("inform_about_training_mode"))
        inform_about_training_mode = (PlayerPrefs.GetInt("inform_about_training_mode") != 0);
      else
        SetInformAboutTrainingMode(true);
    
    } else {
      // First run: starting values, with the leaderboard switched on so LeaderboardStart tries to
      // connect, all written back at once.
      ask_for_rating = true;
      do_not_ask_for_rating_before = 0.0f;
      num_games_played_since_install = 0;
      best_score = 0;
      using_leaderboard = true;
      best_score_since_last_update = 0;

      PlayerPrefs.SetInt("v1_ask_for_rating", (ask_for_rating ? 1 : 0));
      PlayerPrefs.SetFloat("do_not_ask_for_rating_before", do_not_ask_for_rating_before);
      PlayerPrefs.SetInt("num_games_played_since_install", num_games_played_since_install);
      PlayerPrefs.SetInt("Player_v1 Best Score", best_score);
      PlayerPrefs.SetInt("using_leaderboard", (using_leaderboard ? 1 : 0));
      PlayerPrefs.SetInt("best_score_since_last_update", best_score_since_last_update);

      SetInformAboutTrainingMode(true);
    }



    print("ask_for_rating: " + ask_for_rating);
    print("do_not_ask_for_rating_before: " + do_not_ask_for_rating_before);
    print("num_games_played_since_install: " + num_games_played_since_install);
    print("best_score: " + best_score);
    print("best_score_since_last_update: " + best_score_since_last_update);
    print("using_leaderboard: " + using_leaderboard);
    print("inform_about_training_mode: " + inform_about_training_mode);
    

    
    // GameObject.Find only finds active objects, so the windows are looked up here before they are
    // hidden below; a missing name causes a null reference on the next lines.
    gameover_window = GameObject.Find("game over");
    training_window = GameObject.Find("training window");
    try_training_mode_window = GameObject.Find("try training mode");
    
    // The foreground_props sorting layer makes the windows and the achievement sprite draw above
    // the game scene.
    gameover_window.GetComponent<SpriteRenderer>().sortingLayerName = "foreground_props";
    training_window.GetComponent<SpriteRenderer>().sortingLayerName = "foreground_props";
    try_training_mode_window.GetComponent<SpriteRenderer>().sortingLayerName = "foreground_props";
    
    GameObject achievement_obj = GameObject.Find("achievement");
    achievement_renderer = achievement_obj.GetComponent<SpriteRenderer>();
    achievement_renderer.sortingLayerName = "foreground_props";



    


    gameover_window.SetActive(false);
    training_window.SetActive(false);
    try_training_mode_window.SetActive(false);
    
    
    
    players = FindObjectsOfType<PlayerScript>();
    // Font sizes grow with screen width through CalcFont.
    scoreValueTextStyle.fontSize = CalcFont(40);
    trainingLabelTextStyle.fontSize = CalcFont(25);
    rateSkin.button.fontSize = CalcFont(15);
    rateSkin.label.fontSize = CalcFont(15);
    
    audio_src = GetComponent<AudioSource>();

    // Registers the service callbacks and starts the connections; results arrive later through the
    // event handlers.
    LeaderboardStart();
    StartAds();
    startFacebook();
  }


  // Update is called once per frame
  void Update() {
    // On Android the Escape key is the back button, and it quits the app.
    if (Application.platform == RuntimePlatform.Android) {
      
      if (Input.GetKeyUp(KeyCode.Escape)) {
        Application.Quit();
      }
    }
  }


  void FixedUpdate() {

    if (!run)
      return;

    // Distance per physics step; for example, -4 units per second with a 0.02 s fixed step moves
    // the ground 0.08 units left.
    float vel = movingGround.getBirdSpeed() * Time.fixedDeltaTime;
    transform.position = new Vector2(transform.position.x + vel, transform.position.y);

    // Once the ground has moved past -3.53 it jumps back to 6.36, giving an endless strip.
    if (transform.position.x < -3.53f) {
      transform.position = new Vector2(6.36f, transform.position.y);
    }
  }

  /// <summary>
  /// Writes all seven training values to PlayerPrefs; setTrainingParameters reads them back when
  /// the "train_speed" key exists.
  /// </summary>
  private void saveTrainingModeParameters() {
    PlayerPrefs.SetFloat("train_pipe_separation", train_pipe_separation);
    PlayerPrefs.SetFloat("train_speed", train_speed);
    PlayerPrefs.SetFloat("train_bird_separation", train_bird_separation);
    PlayerPrefs.SetInt("train_dual_birds", train_dual_birds ? 1 : 0);
    PlayerPrefs.SetFloat("train_gravity", train_gravity);
    PlayerPrefs.SetFloat("train_flap_force", train_flap_force);
    PlayerPrefs.SetFloat("train_pipe_distance", train_pipe_distance);
  }


  /// <summary>
  /// Chooses the defaults and then loads the saved training values, or seeds them with the defaults
  /// and saves them on first use.
  /// </summary>
  private void setTrainingParameters() {
    // Players with a best score of 9 or less get easier defaults: a 4.8 opening and a slow -1
    // speed instead of the normal column gap and speed.
    if (best_score <= 9) {
      train_def_pipe_separation = 4.8f;
      train_def_speed = -1.0f;
    }
    else {
      train_def_pipe_separation = ColumnPair.columnGap;
      train_def_speed = columnVelocity;
    }
              
    // "train_speed" is saved together with the other values, so its presence shows that all seven
    // are stored.
    if (PlayerPrefs.HasKey("train_speed")) {
      train_pipe_separation = PlayerPrefs.GetFloat("train_pipe_separation");
      train_speed = PlayerPrefs.GetFloat("train_speed");
      train_bird_separation = PlayerPrefs.GetFloat("train_bird_separation");
      train_dual_birds = (PlayerPrefs.GetInt("train_dual_birds") != 0);
      train_gravity = PlayerPrefs.GetFloat("train_gravity");
      train_flap_force = PlayerPrefs.GetFloat("train_flap_force");
      train_pipe_distance = PlayerPrefs.GetFloat("train_pipe_distance");
    }
    else {
      train_pipe_separation = train_def_pipe_separation;
      train_speed = train_def_speed;
      train_bird_separation = train_def_bird_separation;
      train_dual_birds = train_def_dual_birds;
      train_gravity = train_def_gravity;
      train_flap_force = train_def_flap_force;
      train_pipe_distance = train_def_pipe_distance;

      saveTrainingModeParameters();
    }
  }


  private void onBannerClicked()
  {
  }
  
  private void onBannerLoaded()
  {
  }


  /// <summary>
  /// Called on every game over; banner1 is created in StartAds, which Start runs first.
  /// </summary>
  private void showAds() {
    banner1.Show();
  }

  public bool okToAskForRatings() {
    // Compares against max_games_played_to_ask_ratings, which is stricter than the min threshold
    // used when a round ends.
    return (ask_for_rating && DateTime.Now.ToOADate() >= do_not_ask_for_rating_before && num_games_played_since_install >= max_games_played_to_ask_ratings);
  }

  /// <summary>
  /// Any 2D collision with the ground ends the round; the other object tells which bird hit it.
  /// </summary>
  void OnCollisionEnter2D(Collision2D other) {
    
    // Scrolling stops even when the round is already over, and the early return keeps a second
    // contact from repeating the game-over work.
    run = false;
    if (gameover) {
      return;
    }

    
    // The bird that touched the ground runs its hit reaction and the other one is frozen in place.
    if (other.gameObject == players[0].gameObject) {
      players[0].HitColumnCallback();
      players[1].FreezeBirdCallback();
    }
    else {
      players[1].HitColumnCallback();
      players[0].FreezeBirdCallback();
    }

    
    gameover = true;
    gameover_ts = Time.time;

    showAds();
    
    // The count is saved at once because the rating and training-hint checks depend on it across
    // sessions.
    num_games_played_since_install++;

    PlayerPrefs.SetInt("num_games_played_since_install", num_games_played_since_install);
    PlayerPrefs.Save();
    
    int score = PlayerScript.GetScore();
    score_str = score.ToString();

    bool score_is_better = false;
    // Training rounds never change the best score or the leaderboard; best_score_str is also
    // refreshed only here.
    if (!in_train_mode) {
      show_leaderboard = false;

      if (score > best_score) {
        best_score = score;
        PlayerPrefs.SetInt("Player_v1 Best Score", score);
        score_is_better = true;
      }

      best_score_str = best_score.ToString();
    }
    

    // Rating prompt rule: the date has passed, at least 10 games played, and either a new best or
    // at least 20 games, with a score above 10. For example, game 12 with a new best of 15 shows
    // the prompt; game 12 with 15 but no new best does not.
    if (ask_for_rating) {
      if (DateTime.Now.ToOADate() >= do_not_ask_for_rating_before && num_games_played_since_install >= min_games_played_to_ask_ratings) {
        if (score_is_better || num_games_played_since_install >= max_games_played_to_ask_ratings) {
          if (score > 10) {
            show_rating_gui = true;
          }
        }
      }
    }
    

    if (!in_train_mode) {
      UpdateLeaderboardScore(score);  
    }
    
  }
  

  /// <summary>
  /// Opens the store page and turns the prompt off for good, saving the choice.
  /// </summary>
  public void askToRate() {

    Application.OpenURL(rateUrl);
    
    ask_for_rating = false;
    PlayerPrefs.SetInt("v1_ask_for_rating", (ask_for_rating ? 1 : 0));
  }

  

  /// <summary>
  /// Turns fractions of the screen into a pixel Rect, so every GUI element scales with the
  /// resolution.
  /// </summary>
  public Rect CalcRect(float x, float y, float width, float height) {
    float window_width = Screen.width;
    float window_height = Screen.height;
    return new Rect(x * window_width, y * window_height, width * window_width, height * window_height);
  }

  public Rect CalcPropRect(float x, float y, float width, float height, int window_width, int window_height) {
    return new Rect(x * window_width, y * window_height, width * window_width, height * window_height);
  }

  /// <summary>
  /// Converts a fraction of the screen width into a font size in points (pixels / dpi * 72), giving
  /// 0 when the dpi is unknown.
  /// </summary>
  private int CalcFont2(float w) {
    int width = (int)(w * Screen.width);
    int font_size = 0;
    if (Screen.dpi > 0)
      font_size = (int)(width / Screen.dpi * 72);

    return font_size;
  }

  private int CalcFont(int points) {
    // Scales a point size to the screen width with 568 px as the base width; for example, 40
    // points on a 1136 px screen gives 80.
    return (int)(points * Screen.width / 568f);
  }

  /// <summary>
  /// Listener for a closed Android message; it unregisters itself from the message that sent the
  /// event.
  /// </summary>
  private void OnMessageClose(CEvent e)
  {
    AndroidMessage message = e.dispatcher as AndroidMessage;
    message.removeEventListener(AndroidMessage.COMPLETE, OnMessageClose);
  }
  
  

  private void PlayNextGame() {

    

    audio_src.PlayOneShot(button_click_sound);

    // The secondary bird is hidden only in single-bird training; active birds are then reset, so
    // the check must follow the SetActive call.
    foreach (PlayerScript player in players) {

      if (!player.isMainPlayer) {
        player.gameObject.SetActive(!(in_train_mode && !train_dual_birds));
      }

      if (player.gameObject.activeInHierarchy) {
        player.Reset();
      }
    }

    // Clearing gameover ends the menus in OnGUI, and setting run restarts scrolling in
    // FixedUpdate.
    run = true;
    gameover = false;
    gameover_window.SetActive(false);
    training_window.SetActive(false);
    try_training_mode_window.SetActive(false);


    GC.Collect();
  }

  private void SetInformAboutTrainingMode(bool doit) {
    inform_about_training_mode = doit;
    PlayerPrefs.SetInt("inform_about_training_mode", (inform_about_training_mode ? 1 : 0));
  }

  
  /// <summary>
  /// Runs on every OnGUI pass after the game-over delay, so the window activation and the sprite
  /// choice repeat each frame.
  /// </summary>
  void GUI_Gameover() {


    gameover_window.SetActive(true);

    // The training hint appears once after more than two games; clearing the flag here saves it,
    // so it is not shown again.
    if (inform_about_training_mode && num_games_played_since_install > 2) {
      try_training_mode_window.SetActive(true);
      SetInformAboutTrainingMode(false);
    }
    
    int score = PlayerScript.GetScore();

    
    GUI.Label(CalcRect(0.22f, 0.43f, 0.15f, 0.22f), score_str, scoreValueTextStyle);  
    GUI.Label(CalcRect(0.62f, 0.43f, 0.15f, 0.22f), best_score_str, scoreValueTextStyle);  
    

    // Achievement tiers by score: 10 to 19, 20 to 29, 30 to 39, 40 to 49, 50 to 99, and 100 and
    // up; below 10 no sprite is shown.
    if (score >= 100)
      achievement_renderer.sprite = eternity_achievement_sprite;
    else if (score >= 50)
      achievement_renderer.sprite = wizard_achievement_sprite;
    else if (score >= 40)
      achievement_renderer.sprite = king_achievement_sprite;
    else if (score >= 30)
      achievement_renderer.sprite = noble_achievement_sprite;
    else if (score >= 20)
      achievement_renderer.sprite = knight_achievement_sprite;
    else if (score >= 10)
      achievement_renderer.sprite = cook_achievement_sprite;
    else
      achievement_renderer.sprite = null;

    

    // The buttons sit in one row at 0.14 screen-width steps; setting height to width makes each
    // one square.
    Rect btn_rect = CalcRect(0.16f, 0.72f, 0.12f, 0.2f);
    btn_rect.height = btn_rect.width;
    if (GUI.Button(btn_rect, play_button_texture)) {
      in_train_mode = false;
      PlayNextGame();
    }

    btn_rect = CalcRect(0.30f, 0.72f, 0.12f, 0.2f);
    btn_rect.height = btn_rect.width;
    // Sets training mode while gameover stays true, so on the next OnGUI pass the training menu is
    // drawn instead of this screen.
    if (GUI.Button(btn_rect, train_menu_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      setTrainingParameters();
      gameover_window.SetActive(false);
      try_training_mode_window.SetActive(false);
      in_train_mode = true;
      SetInformAboutTrainingMode(false);
    }

    btn_rect = CalcRect(0.44f, 0.72f, 0.12f, 0.2f);
    btn_rect.height = btn_rect.width;

    

    if (GUI.Button(btn_rect, leaderboard_button_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      // When not connected, it asks for a connection after a one-second delay, and
      // OnPlayerConnected opens the leaderboard because show_leaderboard is set.
      if (player_connected) {
        GooglePlayManager.instance.showLeaderBoard(LEADERBOARD_NAME);
      } 
      else {
        show_leaderboard = true;
        Invoke("OnConnect", 1f);
      }
    }

    btn_rect = CalcRect(0.58f, 0.72f, 0.12f, 0.2f);
    btn_rect.height = btn_rect.width;

    if (GUI.Button(btn_rect, fb_button_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      // After login, the AUTHENTICATION_SUCCEEDED listener calls OnAuth, which makes the post.
      if (isFBAuthorized) {
        OnAuth();
      } else {
        SPFacebook.instance.Login("email,publish_actions");
      }
    }

    

    

    btn_rect = CalcRect(0.72f, 0.72f, 0.12f, 0.2f);
    btn_rect.height = btn_rect.width;
    
    if (GUI.Button(btn_rect, twitterButtonTexture)) {
      audio_src.PlayOneShot(button_click_sound);
      
      // Opens the Twitter app link; if no more than a second of level time has passed by the next
      // line, it also opens the web page.
      float previous_ts = Time.timeSinceLevelLoad;
      Application.OpenURL("twitter://user?screen_name=pribeno");
      if ((Time.timeSinceLevelLoad - previous_ts) <= 1.0)
        Application.OpenURL("http://twitter.com/pribeno");
      
    }
    
  }


  /// <summary>
  /// Read by FixedUpdate here and by other scripts, so ground and columns use the same speed in
  /// both modes.
  /// </summary>
  public static float getBirdSpeed() {
    if (in_train_mode)
      return train_speed;
    else
      return columnVelocity;
  }
  public static bool getInTrainingMode() {
    return in_train_mode;
  }
  public static float getTrainPipeSeparation() {
    return train_pipe_separation;
  }
  public static float getTrainSpeed() {
    return train_speed;
  }
  /// <summary>
  /// Returns 0 when only one bird is used, whatever the slider holds.
  /// </summary>
  public static float getTrainBirdSeparation() {
    return train_dual_birds ? train_bird_separation : 0f;
  }
  public static bool getTrainDualBirds() {
    return train_dual_birds;
  }
  public static float getTrainGravity() {
    return train_gravity;
  }
  public static float getTrainFlapForce() {
    return train_flap_force;
  }
  public static float getTrainPipeDistance() {
    return train_pipe_distance;
  }


  /// <summary>
  /// Drawn each OnGUI pass while gameover and in_train_mode are both true; edits apply to the
  /// static fields at once.
  /// </summary>
  void GUI_TrainingMenu() {
    
    training_window.SetActive(true);

    // Play saves the slider values first; Back keeps them only until the next load, since nothing
    // is saved on that path.
    if (GUI.Button(CalcRect(0.18f, 0.54f, 0.1f, 0.17f), play_button_texture)) {
      saveTrainingModeParameters();
      PlayNextGame();
    }

    if (GUI.Button(CalcRect(0.72f, 0.54f, 0.1f, 0.17f), train_go_back)) {
      audio_src.PlayOneShot(button_click_sound);
      in_train_mode = false;
      training_window.SetActive(false);
    }


    // Each tab selects a slider by index; the indices used are 0, 1, 2, 4, 5 and 6.
    if (GUI.Button(CalcRect(0.15f, 0.33f, 0.1f, 0.15f), train_gap_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      train_slider_active_idx = 0;
    }

    if (GUI.Button(CalcRect(0.27f, 0.33f, 0.1f, 0.15f), train_speed_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      train_slider_active_idx = 1;
    }

    if (GUI.Button(CalcRect(0.39f, 0.33f, 0.1f, 0.15f), train_bird_separation_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      train_slider_active_idx = 2;
    }

    if (GUI.Button(CalcRect(0.51f, 0.33f, 0.1f, 0.15f), train_flap_force_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      train_slider_active_idx = 5;
    }

    if (GUI.Button(CalcRect(0.63f, 0.33f, 0.1f, 0.15f), train_gravity_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      train_slider_active_idx = 4;
    }

    if (GUI.Button(CalcRect(0.75f, 0.33f, 0.1f, 0.15f), train_column_separation_texture)) {
      audio_src.PlayOneShot(button_click_sound);
      train_slider_active_idx = 6;
    }

    if (GUI.Button(CalcRect(0.45f, 0.54f, 0.1f, 0.15f), train_dual_birds ? train_num_birds_2 : train_num_birds_1)) {
      audio_src.PlayOneShot(button_click_sound);
      train_dual_birds = !train_dual_birds;
    }

    
    // Draws an empty button over the selected tab so it looks marked.
    switch (train_slider_active_idx) {
    case 0:
      GUI.Button(CalcRect(0.15f, 0.33f, 0.1f, 0.15f), string.Empty);
      break;
    case 1:
      GUI.Button(CalcRect(0.27f, 0.33f, 0.1f, 0.15f), string.Empty);
      break;
    case 2:
      GUI.Button(CalcRect(0.39f, 0.33f, 0.1f, 0.15f), string.Empty);
      break;
    case 5:
      GUI.Button(CalcRect(0.51f, 0.33f, 0.1f, 0.15f), string.Empty);
      break;
    case 4:
      GUI.Button(CalcRect(0.63f, 0.33f, 0.1f, 0.15f), string.Empty);
      break;
    case 6:
      GUI.Button(CalcRect(0.75f, 0.33f, 0.1f, 0.15f), string.Empty);
      break;
    }
    
    switch (train_slider_active_idx) {
      
    case 0: // Opening Size      
      GUI.Label(CalcRect(0.155f, 0.68f, 0.685f, 0.145f), "Opening Size", trainingLabelTextStyle);
      train_pipe_separation = GUI.HorizontalSlider(CalcRect(0.16f, 0.82f, 0.59f, 0.10f), train_pipe_separation, 2f, 5f);
      if (GUI.Button(CalcRect(0.76f, 0.8f, 0.08f, 0.13f), train_reset_default_texture)) {
        train_pipe_separation = train_def_pipe_separation;
      }
      break;
    case 1:
      GUI.Label(CalcRect(0.155f, 0.68f, 0.685f, 0.145f), "Speed", trainingLabelTextStyle);
      // The range runs from -1 to -8, so moving the slider right makes the speed more negative,
      // which is faster leftward.
      train_speed = GUI.HorizontalSlider(CalcRect(0.16f, 0.82f, 0.59f, 0.10f), train_speed, -1.0f, -8.0f);
      if (GUI.Button(CalcRect(0.76f, 0.8f, 0.08f, 0.13f), train_reset_default_texture)) {
        train_speed = train_def_speed;
      }
      break;
    case 2:
      GUI.Label(CalcRect(0.155f, 0.68f, 0.685f, 0.145f), "Bird Separation", trainingLabelTextStyle);
      // The world x of the screen's left edge caps the spacing so the left bird stays on screen,
      // with a 0.61 margin.
      Vector3 coords = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane));
      float max_bird_sep = PlayerScript.right_player_pos_x - coords.x - 0.61f;
      train_bird_separation = GUI.HorizontalSlider(CalcRect(0.16f, 0.82f, 0.59f, 0.10f), train_bird_separation, 0f, max_bird_sep);
      if (GUI.Button(CalcRect(0.76f, 0.8f, 0.08f, 0.13f), train_reset_default_texture)) {
        train_bird_separation = train_def_bird_separation;
      }
      break;
    case 4:
      GUI.Label(CalcRect(0.155f, 0.68f, 0.685f, 0.145f), "Gravity", trainingLabelTextStyle);
      train_gravity = GUI.HorizontalSlider(CalcRect(0.16f, 0.82f, 0.59f, 0.10f), train_gravity, 0.2f, 4f);
      if (GUI.Button(CalcRect(0.76f, 0.8f, 0.08f, 0.13f), train_reset_default_texture)) {
        train_gravity = train_def_gravity;
      }
      break;
    case 5:
      GUI.Label(CalcRect(0.155f, 0.68f, 0.685f, 0.145f), "Flap Force", trainingLabelTextStyle);
      train_flap_force = GUI.HorizontalSlider(CalcRect(0.16f, 0.82f, 0.59f, 0.10f), train_flap_force, 500f, 5000f);
      if (GUI.Button(CalcRect(0.76f, 0.8f, 0.08f, 0.13f), train_reset_default_texture)) {
        train_flap_force = train_def_flap_force;
      }
      break;
    case 6:
      GUI.Label(CalcRect(0.155f, 0.68f, 0.685f, 0.145f), "Pipe Distance", trainingLabelTextStyle);
      train_pipe_distance = GUI.HorizontalSlider(CalcRect(0.16f, 0.82f, 0.59f, 0.10f), train_pipe_distance, 3.94f, 12.0f);
      if (GUI.Button(CalcRect(0.76f, 0.8f, 0.08f, 0.13f), train_reset_default_texture)) {
        train_pipe_distance = train_def_pipe_distance;
      }
      break;
    }
    
  }

  /// <summary>
  /// Window body for GUI.ModalWindow; each button closes the prompt by clearing show_rating_gui.
  /// </summary>
  private void DoRateWindow(int windowID) {
    
    GUILayout.BeginVertical();
    GUILayout.Label("Rate Twin Flight:");

    GUILayout.Space(20);

    
    GUILayout.Label("If you love Twin Flight, please take a moment to rate it.");
    GUILayout.Label("Thanks for your support!");
    
    GUILayout.FlexibleSpace();
    
    GUILayout.BeginHorizontal();

    // "No" turns the prompt off for good.
    if (GUILayout.Button("No")) {
      ask_for_rating = false;
      PlayerPrefs.SetInt("v1_ask_for_rating", (ask_for_rating ? 1 : 0));
      show_rating_gui = false;
    }
    if (GUILayout.Button("Later")) {
      // "Later" pushes the earliest prompt date forward by num_days_to_wait_to_ask_ratings days
      // (OLE Automation dates count in days).
      float now = (float)DateTime.Now.ToOADate();
      do_not_ask_for_rating_before = now + num_days_to_wait_to_ask_ratings;
      PlayerPrefs.SetFloat("do_not_ask_for_rating_before", do_not_ask_for_rating_before);
      show_rating_gui = false;
    }
    if (GUILayout.Button("OK")) {
      askToRate();
      show_rating_gui = false;
    }

    GUILayout.EndHorizontal();
    GUILayout.EndVertical();
  }

  void OnGUI() {
    GUI.skin = mySkin;

    // Menus appear only next_play_display_time (3) seconds after the collision.
    if (gameover && Time.time > gameover_ts + next_play_display_time) {

      
      // The rating window is drawn with its own skin, and mySkin is restored so the menu drawn
      // next keeps the normal look.
      if (show_rating_gui) {
        GUI.skin = rateSkin;
        rateWindow = GUI.ModalWindow(0, rateWindow, DoRateWindow, Rate.rate, GUI.skin.GetStyle("window"));
        GUI.skin = mySkin;
      }

      if (in_train_mode)
        GUI_TrainingMenu();
      else
        GUI_Gameover();
    }


  }


  /// <summary>
  /// Listeners are added before the connection starts so no event is missed.
  /// </summary>
  private void LeaderboardStart() {
    GooglePlayConnection.instance.addEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);
    GooglePlayConnection.instance.addEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);
    GooglePlayConnection.instance.addEventListener(GooglePlayConnection.CONNECTION_FAILED, OnPlayerConnectionFailed);

    GooglePlayManager.instance.addEventListener(GooglePlayManager.PLAYER_LOADED, OnPlayerInfoLoaded);
    GooglePlayManager.instance.addEventListener(GooglePlayManager.SCORE_SUBMITED, OnScoreSubmitedGooglePlay);

    // An already-open connection sends no connect event, so the handler is called directly.
    if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
      OnPlayerConnected();

    GooglePlayConnection.instance.start();


    Debug.Log("using_leaderboard: " + using_leaderboard);
    
    // using_leaderboard is cleared on disconnect, so a player who signed out is not connected
    // again on start.
    if (using_leaderboard)
      GooglePlayConnection.instance.connect();

    
    
  }

  /// <summary>
  /// Keeps the highest score not yet submitted: for example, with 0 pending, a 25 becomes pending
  /// and is submitted; a later success resets it to 0.
  /// </summary>
  private void UpdateLeaderboardScore(int score) {
    if (score > best_score_since_last_update) {
      best_score_since_last_update = score;
      PlayerPrefs.SetInt("best_score_since_last_update", best_score_since_last_update);
      PlayerPrefs.Save();
    }

    if (using_leaderboard) {
      Debug.Log("submit " + best_score_since_last_update + "score to leaderboard");
      if (best_score_since_last_update > 0) { 
        GooglePlayManager.instance.submitScore(LEADERBOARD_NAME, best_score_since_last_update);
      }
      // Added on each call and removed inside the handler, so it handles one load per submit.
      GooglePlayManager.instance.addEventListener(GooglePlayManager.LEADERBOARDS_LOADED, OnLeaderBoardsLoaded);
      GooglePlayManager.instance.loadLeaderBoards();
    }
  }

  void OnConnect() {
    GooglePlayConnection.instance.connect();
  }

  /// <summary>
  /// Reconciles the local best score with the leaderboard's public all-time score.
  /// </summary>
  void OnLeaderBoardsLoaded(CEvent e) {

    int google_play_score = 0;

    GooglePlayManager.instance.removeEventListener(GooglePlayManager.LEADERBOARDS_LOADED, OnLeaderBoardsLoaded);
    GooglePlayResult result = e.data as GooglePlayResult;
    // On a failed load the remote score stays 0, so only the second branch below can apply.
    if (result.isSuccess) {
      if (GooglePlayManager.instance.GetLeaderBoard(LEADERBOARD_ID) == null)
        return;
      google_play_score = GooglePlayManager.instance.GetLeaderBoard(LEADERBOARD_ID).GetScore(GPCollectionType.COLLECTION_PUBLIC, GPBoardTimeSpan.TIME_SPAN_ALL_TIME);
    }

    // A higher remote score becomes the local best; otherwise a local best above both the remote
    // and pending scores is made pending for the next submit. For example, best 30, remote 20,
    // pending 0 gives pending 30.
    if (google_play_score > best_score) {
      best_score = google_play_score;
      PlayerPrefs.SetInt("Player_v1 Best Score", google_play_score);
    }
    else if (best_score > google_play_score && best_score > best_score_since_last_update) {
      best_score_since_last_update = best_score;
    }
  }

  void OnScoreSubmited() {
    best_score_since_last_update = 0;
    PlayerPrefs.SetInt("best_score_since_last_update", best_score_since_last_update);
    PlayerPrefs.Save();
  }

  /// <summary>
  /// Only a successful submit clears the pending score; on failure it stays and is sent again after
  /// the next round.
  /// </summary>
  void OnScoreSubmitedGooglePlay(CEvent e) {

    GooglePlayResult result = e.data as GooglePlayResult;

    if (result.isSuccess) {
      OnScoreSubmited();
    }
  }

  private void OnPlayerInfoLoaded(CEvent e) {
    GooglePlayResult result = e.data as GooglePlayResult;

    if (result.isSuccess) {
    }

    
  }

  /// <summary>
  /// Turns off the saved leaderboard preference and drops any pending request to show the
  /// leaderboard.
  /// </summary>
  private void OnPlayerDisconnected() {
    Debug.Log("OnPlayerDisconnected");
    
    using_leaderboard = false;
    PlayerPrefs.SetInt("using_leaderboard", using_leaderboard ? 1 : 0);
    show_leaderboard = false;
    player_connected = false;
  }

  /// <summary>
  /// Opens the leaderboard if a button press was waiting for this connection.
  /// </summary>
  private void OnPlayerConnected() {
    Debug.Log("OnPlayerConnected");
    player_connected = true;
    using_leaderboard = true;
    PlayerPrefs.SetInt("using_leaderboard", using_leaderboard ? 1 : 0);
    if (show_leaderboard) {
      GooglePlayManager.instance.showLeaderBoard(LEADERBOARD_NAME);
      show_leaderboard = false;
    }
  }

  private void OnPlayerConnectionFailed() {
    
    Debug.Log("OnPlayerConnectionFailed");
  }

  void OnDestroy() {  
    if(!GooglePlayConnection.IsDestroyed) {
      GooglePlayConnection.instance.removeEventListener(GooglePlayConnection.PLAYER_CONNECTED, OnPlayerConnected);    
      GooglePlayConnection.instance.removeEventListener(GooglePlayConnection.PLAYER_DISCONNECTED, OnPlayerDisconnected);    
    }
    
    if(!GooglePlayManager.IsDestroyed) {
      GooglePlayManager.instance.removeEventListener(GooglePlayManager.PLAYER_LOADED, OnPlayerInfoLoaded);
      GooglePlayManager.instance.removeEventListener(GooglePlayManager.SCORE_SUBMITED, OnScoreSubmitedGooglePlay);
    }
  }



  /// <summary>
  /// The banner is created here but only shown by showAds at game over.
  /// </summary>
  private void StartAds() {
    AndroidAdMobController.instance.Init(MY_AD_UNIT_ID);
    AndroidAdMobController.instance.SetGender(GoogleGenger.Unknown);
    banner1 = AndroidAdMobController.instance.CreateAdBanner(TextAnchor.UpperLeft, GADBannerSize.SMART_BANNER);
  }


  /// <summary>
  /// Hides the banner and requests a new ad for the next time it is shown.
  /// </summary>
  public void HideAds() {
    banner1.Hide();
    banner1.Refresh();
  }
  
  /// <summary>
  /// Listeners are added before Init so the init and login events reach OnInit and OnAuth.
  /// </summary>
  private void startFacebook() {
    
    SPFacebook.instance.addEventListener (SPFacebook.FACEBOOK_INITED, OnInit);
    SPFacebook.instance.addEventListener (SPFacebook.AUTHENTICATION_SUCCEEDED, OnAuth);
    
    SPFacebook.instance.addEventListener (SPFacebook.POST_FAILED, OnPostFailed);
    SPFacebook.instance.addEventListener (SPFacebook.POST_SUCCEEDED, OnPost);
    SPFacebook.instance.Init ();    
  }
  
  /// <summary>
  /// Marks the player as authorized when a session already exists, so the share button posts
  /// without logging in.
  /// </summary>
  void OnInit() {
    if(SPFacebook.instance.IsLoggedIn) {       
      isFBAuthorized = true;
    }
    
  }

  /// <summary>
  /// Called from the share button and from the login success event; each call makes a new post.
  /// </summary>
  private void OnAuth() {
    
    isFBAuthorized = true;
    
    SPFacebook.instance.Post(string.Empty, "http://www.pribeno.com", "Twin Flight", "Games", "Click to install.", "http://www.pribeno.com/icon_162.png", string.Empty, string.Empty, string.Empty);
  }
  
  private void OnPost() {
        
  }
  
  /// <summary>
  /// Tells the player through a native Android dialog that the post failed.
  /// </summary>
  private void OnPostFailed() {
    AndroidNative.showMessage("Facebook Posting: ", "Could not post to Facebook. Try again later.");
  }

}

/*
 * Controls one of two birds. Update turns mouse, key or touch input into a rate-limited flap
 * request; FixedUpdate applies the flap force, caps rising speed and tilts the bird; OnGUI draws
 * the score for the main bird. Reset returns the bird to its waiting state and resets columns and
 * score, and the first accepted flap hides the prompts and ads, turns on gravity and starts the
 * columns. Score and the flapping flag are static, so both birds share them, and Start must find
 * the prompt objects before it calls Reset.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour {
  
  // Some constants
  public static float right_player_pos_x = 1.74f;
  public static float left_player_pos_x = -5f;

  public float gravity = 2.4f;
  public float jumpForce = 1300;
  public float max_speed = 6;
	public float maxFlapFrequency = 7;
  public float max_up_angle = 22;
  public float score_y_pos = .15f;
  
  public bool isMainPlayer;
  
  public GUIStyle textStyle;
  public GUIStyle running_score;
  public AudioClip crash_sound;
  public GUISkin rateSkin;
  
  [HideInInspector]
  public bool run;
  
  // Calc the font size based on a reference resolution
  int CalcFont (int points) {
    const float ref_width = 568;
    // Scales with screen width against 568, so 25 points on an 1136-wide screen gives 50,
    // truncated to an int.
    return (int)(points*Screen.width/ref_width);
  }
  
  // Use this for initialization
  void Start () {
    tap_inst = GameObject.Find("tap thumbs prompt");
    tap_left_hand = GameObject.Find("tapping left hand");
    tap_right_hand = GameObject.Find("tapping right hand");
    dotted_left_line = GameObject.Find("dotted left line");
    running_score.fontSize = CalcFont(25);
    textStyle.fontSize = CalcFont(20);
    startPosition = transform.position;
    anim = GetComponent<Animator>();
    top_left = GameObject.Find("top_left_boundary");
    player_colliders = GetComponents<CircleCollider2D>();
    
    pad = FindObjectOfType<Pad>();
    
    mg = FindObjectOfType<movingGround>();
    
    Reset ();

    audio_src = GetComponent<AudioSource>();
    
    unity_editor_control = Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
  }
  
  bool unity_editor_control; // enable grace control with the mouse in the Unity editor
  
  // Update is called once per frame
  void Update () {
    if (allow_flapping) {
      float maxFlapPeriod = 1.0f/maxFlapFrequency; //Maximum flapping frequency
      bool did_flap = false;
      
      if (unity_editor_control) {
        // In the editor, before the first tap or with a single training bird, either button flaps;
        // otherwise Fire1 drives the main bird and Jump drives the other.
        if (waiting_for_first_tap || (movingGround.getInTrainingMode() && !movingGround.getTrainDualBirds())) {
          did_flap = (Input.GetButtonDown("Fire1") || Input.GetButtonDown("Jump"));
        } else if (isMainPlayer) {
          did_flap = Input.GetButtonDown("Fire1");
        } else {
          did_flap = Input.GetButtonDown("Jump");
        }
      }
      
      foreach (Touch t in Input.touches) {
        if (t.phase == TouchPhase.Began) {
          
          // Filter tap if we are placed in the upper part of the screen, since it is for settings
          if (waiting_for_first_tap) {
            if (t.position.y > Screen.height*3/4) {
              continue;
            }
          }
          // end filter
          
          Vector2 wp = new Vector2 (t.position.x, Screen.height-t.position.y);

          // Look if a side was tapped
          if (isMainPlayer || (movingGround.getInTrainingMode() && !movingGround.getTrainDualBirds())) {
            // The main bird answers the left half and the other bird the right half; before the
            // first tap, or with one training bird, a tap anywhere flaps either bird.
            if (t.position.x < Screen.width/2 || waiting_for_first_tap) {
              did_flap = true;
            }
          }
          if (!isMainPlayer || (movingGround.getInTrainingMode() && !movingGround.getTrainDualBirds())) {
            if (t.position.x >= Screen.width/2 || waiting_for_first_tap) {
              did_flap = true;
            }
          }
        }
      }
      
      float currentTime = Time.time;
      
      // With maxFlapFrequency 7, a flap is accepted at most every 1/7 ≈ 0.143 s.
      if (currentTime-lastJumpTime >= maxFlapPeriod  && did_flap) {
        //Flap only if the chicken is below the cieling
        if (transform.position.y < top_left.transform.position.y) {
          
          lastJumpTime = currentTime;  
          jump = true;
          audio_src.Play();
          // The first accepted flap ends the waiting state: prompts are hidden, gravity is
          // switched on from the zero that Reset left, and the columns start.
          if (waiting_for_first_tap) {
            mg.HideAds();
          
            tap_inst.SetActive(false);
            tap_left_hand.SetActive(false);
            tap_right_hand.SetActive(false);
            dotted_left_line.SetActive(false);
            waiting_for_first_tap = false;
            anim.SetBool("wait_to_start", false);
            if (movingGround.getInTrainingMode()) {
              rigidbody2D.gravityScale = movingGround.getTrainGravity();
            } else {
              rigidbody2D.gravityScale = gravity;
            }
            pad.RunColumns();
          }
        }
      }
    }
  }
  
  void FixedUpdate () {
    // The flag set in Update is consumed here so the force is applied in the physics step, and the
    // height is kept to judge rising or falling.
    if (jump) {
      jump = false;
      height_at_last_jump = transform.position.y;
      if (movingGround.getInTrainingMode()) {
        rigidbody2D.AddForce(new Vector2(0,movingGround.getTrainFlapForce()));  
      } else {
        rigidbody2D.AddForce(new Vector2(0,jumpForce));
      }
    }
    
    // Caps only upward speed; falling speed is left to gravity.
    if (rigidbody2D.velocity.y > max_speed) {
      rigidbody2D.velocity = new Vector2(rigidbody2D.velocity.x, max_speed);
    }
    
    float z = transform.eulerAngles.z;
    // Maps 0–360 Euler angles to −180–180, e.g. 300 becomes −60, so the nose-down limit below can
    // be tested.
    if (z > 180)
      z -= 360;
    
    
    if (!waiting_for_first_tap && run) {
      // Below the last flap height the bird spins nose-down at 400 degrees per second; above it,
      // the bird is held at the fixed upward angle.
      if (transform.position.y < height_at_last_jump) {
        rigidbody2D.angularVelocity = -400;
        anim.SetBool("dive", true);
      }
      else if (transform.position.y > height_at_last_jump) {
        transform.eulerAngles = new Vector3(0,0,max_up_angle);
        anim.SetBool("dive", false);
      }
      else {
        rigidbody2D.angularVelocity = 0;
        anim.SetBool("dive", false);
      }
      
      if (z < -90) {
        if (rigidbody2D.angularVelocity < 0)
          rigidbody2D.angularVelocity = 0;
        transform.eulerAngles = new Vector3(0,0,-90);
      }
    }

    if (allow_flapping) {
      // Pins x to the start position each step while flapping is allowed, keeping the bird in
      // place however physics moves it sideways.
      transform.position = new Vector2(getPlayerStartPosX (), transform.position.y);
    }
  }
  
  void OnGUI () {
    GUI.skin = rateSkin;
    
    if (isMainPlayer) {
      if (!waiting_for_first_tap && run) {
        //Count the score
        GUI.Label(new Rect(Screen.width/2-75, (int)(score_y_pos*Screen.height), 150, 100),score_str,running_score);
        
        // Show we are in training mode
        if (movingGround.getInTrainingMode()) {
          GUI.Label(new Rect((int)(.2*Screen.width-75),0,150,100), "Training Mode",running_score);
        }
      }
    }
  }
  
  void ResetScore () {
    score = 0;
    score_str = score.ToString();
  }
  
  float getPlayerSeparation () {
    if (movingGround.getInTrainingMode())
      return movingGround.getTrainBirdSeparation();
    
    // Default separation is 1.74 − (−5) = 6.74.
    return right_player_pos_x-left_player_pos_x;
  }
  
  float getPlayerStartPosX () {
    float separation = getPlayerSeparation();
    // The main bird sits one separation left of the right position, −5 by default, while the other
    // sits at 1.74.
    return right_player_pos_x - (isMainPlayer ? separation : 0);
  }
  
  public void Reset () {
    transform.position = new Vector2(getPlayerStartPosX (), startPosition.y);
    transform.rotation = Quaternion.identity;
    jump = false;
    // Zero gravity scale keeps the bird hovering until the first tap restores it.
    rigidbody2D.gravityScale = 0;
    rigidbody2D.velocity = Vector2.zero;
    rigidbody2D.angularVelocity = 0;
    rigidbody2D.isKinematic = false;
    waiting_for_first_tap = true;
    
    tap_inst.SetActive (true);
    if (!movingGround.getInTrainingMode() || movingGround.getTrainDualBirds()) {
      tap_left_hand.SetActive (true);
      tap_right_hand.SetActive (true);
    }
    
    // Dotted lines tell about the distance between the two birds. So they can 
    // not be shown when the bird separation is variable (there would be no meaning)
    if (!movingGround.getInTrainingMode() || movingGround.getTrainBirdSeparation() == movingGround.train_def_bird_separation) {
      dotted_left_line.SetActive (true);
    }
      
    anim.SetBool("other_died", false);
    anim.SetBool("wait_to_start", true);
    run = true;
    allow_flapping = true;
    // Each bird's Reset calls this, but the pad instantiates columns only on the first call.
    pad.ResetColumns ();
    ResetScore ();
  }

  /// <summary>
  /// Hitting a column sends the bird straight down nose-first, then runs the ground crash routine.
  /// </summary>
  public void HitColumnCallback () {
    rigidbody2D.velocity = new Vector2(0f, -10);
    transform.eulerAngles = new Vector3(0,0,-90);
    anim.SetBool("dive", true);
    CrashGroundCallback();
  }
  
  public void FreezeBirdCallback () {
    // Only an active bird is frozen; making it kinematic stops physics from moving it further.
    if (gameObject.activeInHierarchy) {
      rigidbody2D.velocity = new Vector2(0f, 0);
      transform.eulerAngles = new Vector3(0,0,max_up_angle);
      run = false;
      anim.SetBool("other_died", true);
      rigidbody2D.isKinematic = true;
    }
  }
  
  public void CrashGroundCallback () {
    
    // Shake and crash sound happen only while run is set, so a column hit followed by hitting the
    // ground plays them once; flapping, columns and ground are stopped on every call.
    if (run) {
      MainCamera cam = FindObjectOfType<MainCamera>();
      cam.Shake();
      run = false;
      audio_src.PlayOneShot(crash_sound);
    }
    allow_flapping = false;
    pad.StopColumns ();
    movingGround gnd = FindObjectOfType<movingGround>();
    gnd.run = false;
  }
  
  public void AddToScore (int add_score) {
    
    score += add_score;
    score_str = score.ToString();
  }
  public static int GetScore () {
    return score;
  }
  
  public float GetLeftmostPosX () {
    // Left edge of the first circle collider, e.g. x −5, offset 0.1 and radius 0.3 give −5.2.
    return transform.position.x + player_colliders[0].center.x - player_colliders[0].radius;
  }
  
  bool jump;
  bool waiting_for_first_tap;
  /// <summary>
  /// Static, so both birds and ColumnPair share one score.
  /// </summary>
  static int score;
  /// <summary>
  /// Static, so one bird's crash stops flapping for both.
  /// </summary>
  static bool allow_flapping;
  float lastJumpTime;
  float height_at_last_jump;
  Vector2 startPosition;
  GameObject top_left;
  Animator anim;
  float leftmost_pos_x;
  CircleCollider2D [] player_colliders;
  Pad pad;
  string score_str;
  AudioSource audio_src;
  movingGround mg;

  GameObject tap_inst;
  GameObject tap_left_hand;
  GameObject tap_right_hand;
  GameObject dotted_left_line;
}

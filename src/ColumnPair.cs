/*
 * Moves one pair of columns by the ground's bird speed each physics step while run is set. It
 * scores a point for the main player as the pair passes the bird. Once the pair is past the
 * top-left boundary, it is sent six spacings ahead with a new gap and height. Awake caches the
 * child columns, their resting heights and the ground top, which SetGap and ChooseRandomY rely on.
 */
using UnityEngine;

public class ColumnPair : MonoBehaviour {
  
  public float top_column_min_height;
  public float bottom_column_min_height;
  
  public float columnGapAdvanced = 3f;
  public static float columnGapFirst5 = 5f;
  public static float columnGapSecond5 = 4.4f;
  public static float columnGap = 3.8f;
  
  static float pipe_distance = 7f;
    
  [HideInInspector]
  public bool run;
  
  PlayerScript player;
  BoxCollider2D [] boxColliders;
  GameObject top_left;
  float gap;
  movingGround gnd;
  float gnd_y;
  
  void Awake () {
    PlayerScript [] players = FindObjectsOfType<PlayerScript>();
    if (players[0].isMainPlayer) {
      player = players[0];
    }
    else {
      player = players[1];
    }
    
    // Reseeds from the clock, so column layouts differ from launch to launch.
    Random.seed = (int)System.DateTime.Now.Ticks;
    
    gnd = FindObjectOfType<movingGround>();
    BoxCollider2D gnd_bc2d = gnd.GetComponent<BoxCollider2D>();
    gnd_y = gnd.transform.position.y + gnd_bc2d.size.y/2;
    
    boxColliders = GetComponentsInChildren<BoxCollider2D>();
    
    top_left = GameObject.Find("top_left_boundary");
    ct = transform.FindChild("column_top");
    cb = transform.FindChild("column_bottom");
    ct_y0 = ct.localPosition.y;
    cb_y0 = cb.localPosition.y;
  }
  
  void FixedUpdate () {
    if (run) {
      
      float d = movingGround.getBirdSpeed() * Time.fixedDeltaTime;
      
      float p = player.GetLeftmostPosX();
      float mx1 = transform.position.x + boxColliders[0].size.x/2;
      // Scores once per pass: this is true only in the step where the pair's right edge goes from
      // right of the bird's left edge to at or left of it, e.g. edge 2.0, step -0.1, bird 1.95.
      if (p < mx1 && p >= mx1+d) {
        player.AddToScore(1);
        GetComponent<AudioSource>().Play();
      }

      transform.position = new Vector2(transform.position.x+d,transform.position.y); 
      float mx = transform.position.x + ct.GetComponent<BoxCollider2D>().size.x/2;
      float lim = top_left.transform.position.x;
      if (mx < lim) {
        
        int score = PlayerScript.GetScore() + 6;

        float prob;
        // Chance of the narrow advanced gap is zero below 20, one from 110 and linear between,
        // e.g. 60 gives (60-10)/100 = 0.5.
        if (score < 20)
          prob = 0f;
        else if (score >= 110)
          prob = 1.0f;
        else
          prob = (score-10)/100f;
        
        if (Random.Range(0,1.0f) <= prob)
          SetGap(columnGapAdvanced);
        else if (score > 10)
          SetGap(columnGap);
        else if (score > 5)
          SetGap(columnGapSecond5);
        else
          SetGap(columnGapFirst5);
        
        transform.position = new Vector2(transform.position.x+6*getColumnDistance(), ChooseRandomY());
      }
    }
  }
  
  public static float getColumnDistance() {
    if (movingGround.getInTrainingMode())
      return movingGround.getTrainPipeDistance();
    else
      return pipe_distance;
  }
  
  public void SetGap(float the_gap) {
    if (movingGround.getInTrainingMode())
      gap = movingGround.getTrainPipeSeparation();
    else
      gap = the_gap;
    
    // Opens the gap symmetrically from the resting heights, so gap 4 puts the bottom column 2
    // below and the top column 2 above them, and repeated calls never drift.
    cb.localPosition = new Vector2 (cb.localPosition.x, cb_y0 - gap/2);
    ct.localPosition = new Vector2 (ct.localPosition.x, ct_y0 + gap/2);
  }
  
  public void Go () {
    foreach (BoxCollider2D c in boxColliders) {
      c.isTrigger = false;
      run = true;
    }
  }
  public void Stop () {
    foreach (BoxCollider2D c in boxColliders) {
      c.isTrigger = true;
      run = false;
    }
  }

  public float ChooseRandomY () {
    float top_left_y = top_left.transform.position.y - gnd_y;
    // Keeps each column's minimum height on both sides of the gap; with ground top 0, boundary 10,
    // minimums 1 and gap 4, the gap center lies between 3 and 7 above the ground.
    float y = Random.Range (bottom_column_min_height + gap/2, top_left_y - (top_column_min_height + gap/2));
    return gnd_y + y;
  }
  
  static int num_columns_created = 0;
  
  public float ChooseRandomY2 () {
    float top_left_y = top_left.transform.position.y - gnd_y;
    float y = Random.Range (bottom_column_min_height + gap/2, top_left_y - (top_column_min_height + gap/2));
    // Create special state
    int state = num_columns_created & 1;
    if (state == 0) // 0 -> bottom
      y = bottom_column_min_height + gap/2;
    else if (state == 1) // 1 -> top
      y = top_left_y - (top_column_min_height + gap/2);

    num_columns_created++;
    
    return gnd_y + y;
  }
  
  Transform ct, cb;
  float ct_y0, cb_y0;
}

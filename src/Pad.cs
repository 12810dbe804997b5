/*
 * Keeps six column pairs: ResetColumns instantiates them from the prefab on its first call only,
 * then on every call lines them up from x = 12 at the column spacing (12, 19, …, 47 with spacing
 * 7) with the widest starting gap. RunColumns gives each a random height and starts it;
 * StopColumns stops them all.
 */
using UnityEngine;

public class Pad : MonoBehaviour {
  public ColumnPair cpair;
  
  bool must_create_columns = true;
  
  ColumnPair [] pairs = new ColumnPair[6];
  
  public void ResetColumns () {
    
    float start_x = 12;
    
    if (must_create_columns) {
      
      must_create_columns = false;
      
      for (int i = 0; i < pairs.Length; ++i) {
        Vector2 the_position = new Vector2(start_x+ColumnPair.getColumnDistance()*i,0);
        pairs[i] = (ColumnPair)Instantiate (cpair, the_position, Quaternion.identity);
      }
    }

    for (int i = 0; i < pairs.Length; ++i) {
      // Reset their positions
      Vector2 the_position = new Vector2(start_x+ColumnPair.getColumnDistance()*i,0);
      pairs[i].transform.position = the_position;
      // Set the initial gap
      pairs[i].SetGap (ColumnPair.columnGapFirst5);
    }
  }
  
  public void RunColumns () {
    foreach (ColumnPair c in pairs) {
      c.transform.position = new Vector2(c.transform.position.x, c.ChooseRandomY ());
      c.Go();
    }
  }
  
  public void StopColumns () {
    foreach (ColumnPair c in pairs) {
      c.Stop();
    }
  }
}

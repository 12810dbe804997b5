/*
 * When a bird touches this column, that bird crashes and the other freezes; any collider that
 * isn't the first found player counts as the second.
 */
using UnityEngine;

public class Column : MonoBehaviour {

  PlayerScript [] players;
  
  // Use this for initialization
  void Start () {
    players = FindObjectsOfType<PlayerScript>();
  }
  
  void OnCollisionEnter2D (Collision2D other) {
    if (other.gameObject == players[0].gameObject) {
      players[0].HitColumnCallback();
      players[1].FreezeBirdCallback();
    }
    else {
      players[1].HitColumnCallback();
      players[0].FreezeBirdCallback();
    }
  }
}

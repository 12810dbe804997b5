/*
 * Shake starts a coroutine that jolts the camera and briefly shows a translucent white full-screen
 * texture, which Start finds, stretches over the screen and hides.
 */
using UnityEngine;
using System.Collections;

public class MainCamera : MonoBehaviour {

  const float main_height = 640;
  const float main_width = 1136;
  const float main_size = 5.75f;
  const float main_aspect_ratio = 1.775f;
  
  public float crash_shake_max_displacement = .02f;
  public float crash_shake_rate = 40;
  public float crash_duration = .4f;
  public float crash_flash_duration = .1f;
  
  GUITexture flash_texture;
  
  
  // Use this for initialization
  void Start () {
    flash_texture = FindObjectOfType<GUITexture>();
    
    flash_texture.transform.position = new Vector2(0,0);
    flash_texture.pixelInset = new Rect (0,0,Screen.width,Screen.height);
    flash_texture.enabled = false;
  }
  
  IEnumerator ShakeCoroutine () {
    flash_texture.color = new Color (1,1,1,.3f);
    flash_texture.enabled = true;
    
    float crash_update_time = 1.0f/crash_shake_rate;
    
    Vector3 old_camera_pos = transform.position;
    
    float t = 0;
    float disp = crash_shake_max_displacement;
    while (t < crash_duration) {

      // Flipping the sign alternates the x offset between plus and minus the maximum while y gets
      // a random offset; at rate 40 and duration 0.4, that is about 16 steps of 0.025 s.
      disp *= -1;
      transform.position = new Vector3 (old_camera_pos.x + disp, old_camera_pos.y + Random.Range (-disp, disp), old_camera_pos.z);
      
      // The flash ends on the first tick after its duration, well before the shake stops with the
      // default values.
      if (t > crash_flash_duration) {
        flash_texture.enabled = false;
      }
      
      yield return new WaitForSeconds (crash_update_time);
    
      t += crash_update_time;
    }
    transform.position = old_camera_pos;
  }
  
  public void Shake () {
    StartCoroutine ("ShakeCoroutine");
  }
}

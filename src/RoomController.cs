/*
 * Exposes a mask camera, a character animation and a window object as inspector fields; Start and
 * Update do nothing.
 */
using UnityEngine;
using ZalviZo;

public class RoomController : MonoBehaviour
{
  public Camera maskCam;
  public Animation characterAnim;
  public GameObject window;
  
  void Start()
  {
    
  }
  

  void Update()
  {
    
  }

  
}

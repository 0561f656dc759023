using UnityEngine;

/// <summary>
/// Puts the mask camera one unit behind the window, on the side Vector3.forward points away from,
/// once at start.
/// </summary>
public class PositionCameraToWindow : MonoBehaviour
{
  public Camera maskCam;
  public RectTransform window;

  // Use this for initialization
  void Start ()
  {
    maskCam.transform.position = window.transform.position - Vector3.forward;
  }
  
  // Update is called once per frame
  void Update ()
  {
    
  }

}

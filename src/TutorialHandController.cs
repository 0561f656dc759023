/*
 * Shows the tutorial hand only while no window has ever been completed. It hides the hand as soon
 * as the mouse button or a touch is held.
 */
using UnityEngine;

public class TutorialHandController : MonoBehaviour
{
    public GameObject TutorialHand;
    private float timer;
    private float alarm = 1200f;

    private void Start()
    {
        if (StatTracker.GetStat<int>(trackedStat.totalWindowsCompleted, 0) > 0)
        {
            TutorialHand.SetActive(false);
        }
        else
        {
            TutorialHand.SetActive(true);
        }
    }

    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            TutorialHand.SetActive(false);
        }
    }
}

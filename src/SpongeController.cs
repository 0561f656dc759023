/*
 * Moves the sponge to the pointer while a window is in progress and draws a trail as wide as the
 * sponge. Its size is loaded from StatTracker in Start, saved again on every change, and grown by
 * IncreaseSpongeSize. Enabling it parks it far off screen with the trail off. Start also caps the
 * frame rate at 60 and turns off multitouch.
 */
using System;
using UnityEngine;

public class SpongeController : MonoBehaviour
{
    private Transform trans;
    public TrailRenderer tr;
    private Camera cam;
    private float spongeSize = 0.3f;

    private void Start()
    {
        Application.targetFrameRate = 60;
        trans = transform;
        // The subscribed handler takes no action in any state.
        GameManager.StateChanged += GameManager_StateChanged;
        cam = Camera.main;
        // A saved size replaces the 0.3 default, and SetSpongeSize writes it back and applies it.
        spongeSize = StatTracker.GetStat<float>(trackedStat.spongeSize, 0.3f);
        SetSpongeSize();
        Input.multiTouchEnabled = false;
    }

    private void GameManager_StateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.WindowReset:
                break;
            case GameState.WindowInProgress:
                break;
            case GameState.WindowFinished:
                break;
        }
    }

    private void OnDisable()
    {
        tr.emitting = false;
    }

    private void OnEnable()
    {
        trans = transform;
        tr.emitting = false;
        // The sponge is parked at (10000, 10000, 0), far outside the view, keeping z at 0 like the
        // drawing plane.
        Vector3 offscreen = Vector3.one * 10000f;
        offscreen.z = 0f;
        trans.position = offscreen;
    }

    private void Update()
    {
        if (GameManager.GetCurrentState() != GameState.WindowInProgress)
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // The trail is turned off before the jump so no streak joins the old and new
            // positions. It turns back on next frame while the button is held.
            tr.emitting = false;
            Vector3 downPosition = GetWorldPositionOnPlane(Input.mousePosition, 0f);
            downPosition.z = 0f;
            trans.position = downPosition;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 dragPosition = GetWorldPositionOnPlane(Input.mousePosition, 0f);
            dragPosition.z = 0f;
            trans.position = dragPosition;
            tr.emitting = true;
        }

        // The button can go up in the same frame as a press branch, so release is tested
        // separately to stop the trail.
        if (Input.GetMouseButtonUp(0))
        {
            tr.emitting = false;
        }
    }

    /// <summary>
    /// Casts a ray from the main camera through the screen point onto the plane at the given z. If
    /// the ray runs parallel to the plane, Raycast leaves distance at 0 and the ray origin is
    /// returned.
    /// </summary>
    public Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
    {
        Ray ray = cam.ScreenPointToRay(screenPosition);
        Plane plane = new Plane(Vector3.forward, new Vector3(0f, 0f, z));
        float distance;
        plane.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    public float IncreaseSpongeSize()
    {
        // Each upgrade adds 0.02, so 0.3 becomes 0.32, which is then saved and applied.
        spongeSize += 0.02f;
        SetSpongeSize();
        return spongeSize;
    }

    private void SetSpongeSize()
    {
        StatTracker.trackStat(trackedStat.spongeSize, spongeSize);
        trans.localScale = Vector3.one * spongeSize;
        // A curve with a single key gives a constant trail width equal to the sponge size.
        AnimationCurve widthCurve = new AnimationCurve();
        widthCurve.AddKey(0f, spongeSize);
        tr.widthCurve = widthCurve;
    }
}

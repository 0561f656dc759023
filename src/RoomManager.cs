/*
 * Cycles through the room prefabs each time a window is cleaned. On the GameManager's
 * WindowFinished state it hides the sponge and squeegee and starts a coroutine. The coroutine
 * plays the old room's dance, spawns the next prefab one room height below, and slides both rooms
 * up along roomTransitionCurve. It then destroys the old room and sets WindowReset, which turns
 * the tools back on. Before the slide it points TexturePercentageChecker at the new room's mask
 * camera, so later dirt checks read that room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomManager : ZalviZo.Singleton<RoomManager>
{
    public List<Transform> roomPrefabs;
    public AnimationCurve roomTransitionCurve;
    public float transitionSpeed;
    public RoomController currentRoom;
    public GameObject SpongeObject;
    public GameObject SqueegeeObject;
    private RoomController prevRoom;
    private int currentRoomNum;
    private float roomHeight = 11f;

    private void Start()
    {
        GameManager.StateChanged += GameManager_StateChanged;
    }

    private void GameManager_StateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.WindowReset:
                SpongeObject.SetActive(true);
                SqueegeeObject.SetActive(true);
                break;
            case GameState.WindowInProgress:
                break;
            case GameState.WindowFinished:
                SpongeObject.SetActive(false);
                SqueegeeObject.SetActive(false);
                StartCoroutine(NextRoom());
                break;
        }
    }

    private IEnumerator NextRoom()
    {
        currentRoomNum++;
        // The index wraps around. With three prefabs, index 2 becomes 3 and then 0, so the rooms
        // repeat in order. roomPrefabs must not be empty, because an integer remainder by zero
        // throws.
        currentRoomNum = currentRoomNum % roomPrefabs.Count;
        prevRoom = currentRoom;
        prevRoom.characterAnim.Play("GenericDance");
        prevRoom.window.SetActive(false);
        // The two-second pause lets the dance play before the rooms start to move.
        yield return new WaitForSeconds(2f);

        Transform prevTrans = prevRoom.transform;
        Transform curTrans = Instantiate(roomPrefabs[currentRoomNum]);
        Vector3 prevStart = prevTrans.position;
        // The new room starts roomHeight (11) units below the old one, so that sliding it up by
        // one height puts it exactly where the old room stood.
        Vector3 currentStart = prevStart - Vector3.up * roomHeight;
        curTrans.position = currentStart;
        currentRoom = curTrans.GetComponent<RoomController>();

        TexturePercentageChecker.Instance.TextureClearer.SetActive(true);
        TexturePercentageChecker.Instance.maskCam = currentRoom.maskCam;

        float t = 0f;
        while (t < 1f)
        {
            // t grows by transitionSpeed per second, so the slide takes about 1/transitionSpeed
            // seconds. LerpUnclamped lets curve values outside 0..1 overshoot the end points.
            t += Time.deltaTime * transitionSpeed;
            prevTrans.position = Vector3.LerpUnclamped(prevStart, prevStart + Vector3.up * roomHeight, roomTransitionCurve.Evaluate(t));
            curTrans.position = Vector3.LerpUnclamped(currentStart, prevStart, roomTransitionCurve.Evaluate(t));
            yield return null;
        }

        Destroy(prevTrans.gameObject);
        // The last frame's t may pass 1, so the position is snapped to the exact end point.
        curTrans.position = prevStart;
        // This WindowReset is what turns the sponge and squeegee back on in the handler above.
        GameManager.ChangeState(GameState.WindowReset);
        yield return null;
    }
}

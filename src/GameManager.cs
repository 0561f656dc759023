/*
 * Runs a static state machine for window rounds: ChangeState stores the state and broadcasts it
 * through the static StateChanged action, which this class and other managers subscribe to. On
 * WindowReset this class counts a room and moves on to WindowInProgress.
 */
using ZalviZo;
using System;
using UnityEngine;

public class GameManager : MonoBehaviour
{
  public static Action<GameState> StateChanged;

  int roomsThisGame = 0;

  private static GameState currentState;

  private void Awake()
  {
    Debug.unityLogger.logEnabled = false;
    Singleton<Ads_Manager>.Instance.Initialise();

    // Subscribing in Awake, before Start sends the first WindowReset, lets this handler see that
    // first state.
    StateChanged += GameManager_StateChanged;
    Application.targetFrameRate = 60;
  }


  void Start()
  {
    ChangeState(GameState.WindowReset);
    IronSource.Agent.validateIntegration();
  }

  private void GameManager_StateChanged(GameState state)
  {
    switch(state)
    {
      case GameState.WindowReset:
        // ChangeState runs inside the WindowReset broadcast, so subscribers added after this one
        // receive WindowInProgress before WindowReset.
        roomsThisGame += 1;
        ChangeState(GameState.WindowInProgress);
        break;

      case GameState.WindowInProgress:
        break;

      case GameState.WindowFinished:
        Singleton<AchievementManager>.Instance.UpdateNotificationIcon();
        break;
    }
  }

  public static void ChangeState(GameState newState)
  {
    currentState = newState;

    if(StateChanged != null)
    {
      StateChanged(currentState);
    }
  }

  public static GameState GetCurrentState()
  {
    return currentState;
  }

  private void NextWindow()
  {
    ChangeState(GameState.WindowReset);
  }


  [ContextMenu("Clear Player Prefs")]
  public void ClearPlayerPrefs()
  {
    PlayerPrefs.DeleteAll();
  }

  
}

public enum GameState
{
  WindowReset,
  WindowInProgress,
  WindowFinished
}

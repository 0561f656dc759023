using UnityEngine;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour
{
    /// <summary>
    /// Survives scene loads; if the SDK is already up, only the activation event is sent so it
    /// isn't initialised twice.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(this);
        
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// Init can finish without initialising, so the state is checked again before sending the
    /// activation event.
    /// </summary>
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }
}

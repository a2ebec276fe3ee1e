/*
 * Starts the Facebook SDK when this object awakes, or activates the app if the SDK is already up,
 * and pauses game time while the SDK hides the game.
 */
using UnityEngine;

public class FacebookInitializer : MonoBehaviour
{
    private void Awake()
    {
        if (!Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.Init(InitCallback, OnHideUnity, null);
        }
        else
        {
            Facebook.Unity.FB.ActivateApp();
        }
    }

    void InitCallback()
    {
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.ActivateApp();
            Debug.Log("Facebook SDK Initialized");
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
        
    }

    void OnHideUnity(bool isGameShown)
    {
        // Resuming sets timeScale to 1, not to any earlier value.
        if (!isGameShown)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
}

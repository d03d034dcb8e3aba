/*
 * Wraps the Facebook SDK: it initializes the SDK, reports app activation, logs the player in with
 * read permission, and exposes the resulting access token and an error code. Initialization is
 * shared. StartFBInit collects callers' callbacks in FBInitDoneHandler and starts FB.Init only
 * when no init is running, and OnInitFBDone then runs the collected callbacks. Login is a
 * coroutine, so callers run it to completion and then read ErrorCode and AuthToken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Facebook.Unity;

/// <summary>
/// Manage state and behaviour of facebook.
/// </summary>
public class FacebookManager : MonoBehaviour {

    private const string FacebookLoginScopeString = "user_about_me";

    public string AuthToken { get; private set; }

    public Connection.ErrorCode ErrorCode { get; private set; }

    private bool InitInProgress = false;
    private delegate void OnDoneDelegate();
    private OnDoneDelegate FBInitDoneHandler;

    /// <summary>
    /// Runs onDone at once if the SDK is already initialized. Otherwise it adds onDone to the
    /// pending handler, and InitInProgress makes sure that overlapping calls issue FB.Init only
    /// once.
    /// </summary>
    private void StartFBInit(OnDoneDelegate onDone)
    {
        if (!FB.IsInitialized)
        {
            if (onDone != null)
            {
                FBInitDoneHandler += onDone;
            }
            if (!InitInProgress)
            {
                InitInProgress = true;
                Debug.Log("FB: Start init");
                FB.Init(OnInitFBDone, null, null);
            }
        }
        else
        {
            if (onDone != null)
            {
                onDone();
            }
        }
    }

    private void OnInitFBDone()
    {
        Debug.Log("FB: Initialized!");
        InitInProgress = false;
        if (FBInitDoneHandler != null)
        {
            FBInitDoneHandler();            
        }
    }
    
    public void ActivateApp()
    {
        StartFBInit(() =>
        {
            Debug.Log("FB: ActivateApp");
            FB.ActivateApp();
        });
    }

	public IEnumerator Login () {
        Debug.Log("FB: Login");
		// Reset first so that an error left from an earlier attempt is not reported. Each yield
		// return 0 resumes on the next frame.
		ErrorCode = Connection.ErrorCode.NoError;
        StartFBInit(null);

        while (!FB.IsInitialized || InitInProgress)
        {
            yield return 0;
        }

        if (!FB.IsInitialized)
        {
            Debug.LogError("FB: Failed to initialize Facebook SDK!");
            ErrorCode = Connection.ErrorCode.ConnectionError;
            yield break;
        }

		if (!FB.IsLoggedIn) {
            bool isReady = false;
            // The login result can arrive on a later frame, so isReady lets the loop below poll
            // for it.
            FB.LogInWithReadPermissions(new List<string>() { FacebookLoginScopeString }, (response) =>
            {
                isReady = true;
                if (response == null || !string.IsNullOrEmpty(response.Error))
                {
                    Debug.LogError("FB: Failed to login facebook: " + (response != null ? response.Error : "unknown error."));
                    ErrorCode = Connection.ErrorCode.FacebookLoginFailed;
                }
            });
		    while (!isReady) {
			    yield return 0;
		    }

            // Covers a login that ends without being logged in but with no error text in the
            // response; ErrorCode is set unless the callback already set it.
            if (!FB.IsLoggedIn)
            {
                if (ErrorCode == Connection.ErrorCode.NoError)
                {
                    ErrorCode = Connection.ErrorCode.FacebookLoginFailed;
                }
                yield break;
            }
		}

        // Reached both after a fresh login and when the player was already logged in.
        AuthToken = AccessToken.CurrentAccessToken.TokenString;
	}

    public void Logout() {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                FB.LogOut();
            }
            
        }
        // Cleared even when the SDK was never initialized, so callers see no token afterwards.
        AuthToken = null;
    }
}

/*
 * Persistent app-lifecycle object. When notifications are enabled, it cancels scheduled
 * notifications whenever the app starts, regains focus or resumes, and schedules them when it
 * quits, loses focus or pauses, saving the close time as UTC ticks under LastGameCloseDate each
 * time. Pause and resume are also passed to Supersonic.Agent and the Facebook SDK unless a
 * GlobalSettings flag is set. Each frame it routes the Escape key, which Unity also reports for
 * the Android back button, to the active scene's handler, and quits the app when no handler
 * applies.
 */
using Assets;
using Assets.Config;
using Assets.Services;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameState : MonoBehaviour {
    /// <summary>
    /// Reset to null and searched again on every back press; no value is relied on between presses.
    /// </summary>
    private MainMenu _mainMenu;
    private MachinePicker _machinePicker;
    private GuiManager _machineScene;

    private void Start() 
	{
        DontDestroyOnLoad(gameObject);

        if (GameDirector.Notifications != null && GlobalSettings.Instance.NotificationsOn)
        {
            GameDirector.Notifications.CancelNotifications();
        }
    }

    void OnApplicationQuit()
    {
        Settings.Save("LastGameCloseDate", System.DateTime.UtcNow.Ticks);
        if (GameDirector.Notifications != null && GlobalSettings.Instance.NotificationsOn)
        {
            GameDirector.Notifications.SetNotifications();
        }
    }

    /// <summary>
    /// For receiving Android window unfocus signal
    /// </summary>
    /// <param name="focusStatus"></param>
    void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            // Losing focus and pausing can both fire for one backgrounding; each simply overwrites
            // LastGameCloseDate and schedules notifications again.
            Settings.Save("LastGameCloseDate", System.DateTime.UtcNow.Ticks);
            if (GameDirector.Notifications != null && GlobalSettings.Instance.NotificationsOn)
            {
                GameDirector.Notifications.SetNotifications();
            }
        }
        else
        {
            if (GameDirector.Notifications != null && GlobalSettings.Instance.NotificationsOn)
            {
                GameDirector.Notifications.CancelNotifications();
            }
        }
    }

    /// <summary>
    /// For receiving Android OS pause/resume signal
    /// </summary>
    /// <param name="pauseStatus"></param>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            Settings.Save("LastGameCloseDate", System.DateTime.UtcNow.Ticks);
            if (GameDirector.Notifications != null && GlobalSettings.Instance.NotificationsOn)
            {
                GameDirector.Notifications.SetNotifications();
            }
            if (!GlobalSettings.Instance.IsAmazonUnderground)
                Supersonic.Agent.onPause();
        }
        else
        {
            if (GameDirector.Notifications != null && GlobalSettings.Instance.NotificationsOn)
            {
                GameDirector.Notifications.CancelNotifications();
            }
            // resumed
            if (!GlobalSettings.Instance.IsAmazonUnderground)
            {
                Supersonic.Agent.onResume();
                // FB.ActivateApp needs an initialized SDK, so when it is not ready, Init runs
                // first and activation happens in its callback.
                if (FB.IsInitialized)
                {
                    // Signal an app activation App Event
                    FB.ActivateApp();
                }
                else
                {
                    //Handle FB.Init    
                    FB.Init(() =>
                    {
                        FB.ActivateApp();
                    });
                }
            }
        }
    }

	private void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// HandleBackButton returns false for any scene but the three it knows, and only then
			// does Escape quit the game.
			if(!HandleBackButton())
			    CloseGame();
		}
	}

    public bool HandleBackButton()
    {
        var handled = false;

        var scene = SceneManager.GetActiveScene();
        var root = scene.GetRootGameObjects();

        // Scenes match by exact name; for "MachinePicker", the first root object with a
        // MachinePicker component gets HandleBackButton and true is returned. Only root objects
        // are searched, not their children.
        if (scene.name == "MainMenu")
        {
            _mainMenu = null;
            foreach (var go in root)
            {
                // find main menu
                _mainMenu = go.GetComponent<MainMenu>();
                if (_mainMenu != null)
                    break;
            }

            _mainMenu.HandleBackButton();
            handled = true;
        }
        else if (scene.name == "MachinePicker")
        {
            _machinePicker = null;
            foreach (var go in root)
            {
                // find machine picker
                _machinePicker = go.GetComponent<MachinePicker>();
                if (_machinePicker != null)
                    break;
            }

            _machinePicker.HandleBackButton();
            handled = true;
        }
        else if (scene.name == "MachineScene")
        {
            _machineScene = null;
            foreach (var go in root)
            {
                // find machine scene
                _machineScene = go.GetComponent<GuiManager>();
                if (_machineScene != null)
                    break;
            }

            _machineScene.HandleBackButton();
            handled = true;
        }

        return handled;
    }

	public static void CloseGame()
	{
        Application.Quit();
	}
}

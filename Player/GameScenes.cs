using System;
using SELTAVEL;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's scenes, as the program registers them: each a short list of root objects with the start classes. The
/// managers that the code reaches through Singleton&lt;T&gt;.Instance come by themselves.
/// </summary>
public static class GameScenes
{
    public const string bugReportViewerScene = "BugReportViewer";

    public static void Do_Register()
    {
        SceneManager.Do_RegisterScene(SceneLoader.menuScene, () =>
        {
            new GameObject("LogoScreen").AddComponent<LogoScreen>();
            new GameObject("InputManager").AddComponent<InputManager>();
            // The menu's own buttons (options, news) lie over the windows, which stay open from the login on.
            GameObject menu = new GameObject("MainMenuManager", typeof(Canvas));
            menu.GetComponent<Canvas>().sortingOrder = 1;
            menu.AddComponent<MainMenuManager>();
        });
        SceneManager.Do_RegisterScene(SceneLoader.gameScene, () =>
        {
            new GameObject("InputManager").AddComponent<InputManager>();
            new GameObject("MoneyUI").AddComponent<MoneyUI>();
            new GameObject("MainMenuButton").AddComponent<MainMenuButton>();
            FastForwardButtons fastForward = new GameObject("FastForwardButtons").AddComponent<FastForwardButtons>();
            // The HUD button that shows the fast-forward buttons again once a pause has hidden them.
            new GameObject("fastForwardButton", typeof(UnityEngine.UI.Image)).AddComponent<MHUtils.MH_Button>().onButtonPressed.AddListener(fastForward.Do_ShowButtons);
            new GameObject("MuteButton").AddComponent<MuteButton>();
            new GameObject("CameraFocusListener") { transform = { position = new Vector3(-7f, 0f, -18f) } }.AddComponent<CameraFocusListener>();
            new GameObject("Env_CheatTree", typeof(BoxCollider), typeof(TouchableEvents)) { transform = { position = new Vector3(15.5f, 0f, 15.5f) } }.AddComponent<Env_CheatTree>();
            new GameObject("HorseFocus").AddComponent<HorseFocus>();
            new GameObject("GameManager").AddComponent<GameManager>();
            MHUtils.Singleton<TimeManager>.Instance.GetComponentInChildren<Light>().gameObject.AddComponent<SetShadowDirection>();
            // The end-of-day screen (TimeManager's) lies over the HUD and the windows while it shows.
            MHUtils.Singleton<TimeManager>.Instance.gameObject.AddComponent<Canvas>().sortingOrder = 1;
        });
        // The staff's viewer of the reports sent from the game: it browses every user's reports, so it starts once a
        // global admin has logged in, through the menu's login windows, after the localization loads as at the menu's start.
        // Its own buttons lie under the windows, as the game's HUD does.
        SceneManager.Do_RegisterScene(bugReportViewerScene, async () =>
        {
            new GameObject("InputManager").AddComponent<InputManager>();
            await LocalizationManager.Do_LoadLocalization(true);
            MHUtils.Singleton<LoginStarter>.Instance.Do_LogIn(() =>
            {
                GameObject viewer = new GameObject("GameManager_BugReportViewer", typeof(Canvas));
                viewer.GetComponent<Canvas>().sortingOrder = -1;
                viewer.AddComponent<GameManager_BugReportViewer>();
            });
        });
        // The computer's clock sits in its task bar, where no field of the window names it.
        SerializedFields.Do_RegisterBuilder(typeof(Window_Computer), window =>
        {
            GameObject clock = new GameObject("clock");
            clock.transform.SetParent(window.transform.Find("start"), false);
            clock.AddComponent<Computer_Clock>();
        });
    }

    /// <summary>
    /// Points the code's servers at the stand-ins on this machine, unless a setting already does: the web stand-in in
    /// this process on a free 127.0.0.1 port (the DataCraft stand-in seeds its data folder from its own seed).
    /// </summary>
    public static IDisposable Do_StartStandIns()
    {
        if (Environment.GetEnvironmentVariable("ENGINE_WEB_SERVER") != null) return null;
        WebStandIn.WebServer server = WebStandIn.WebServer.Start(port: 0);
        Environment.SetEnvironmentVariable("ENGINE_WEB_SERVER", server.url);
        return server;
    }
}

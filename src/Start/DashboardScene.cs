using UnityEngine;
using UnityEngine.SceneManagement;
using static SceneBuilder;

/// <summary>
/// The dashboard (desktop and mobile) : its client, the lobby and user log buttons and the update check; the dashboard's
/// other views are not part of this program
/// </summary>
public static class DashboardScene
{
    public static void Build()
    {
        EventSystem();
        Add<WS_Dashboard>("WS_Dashboard", null);

        // The brainstorms' lobby of the platform, as LobbyManager.LeaveLobby picks the dashboard; the user log
        Transform canvas = Canvas("Canvas").transform;
        Button("LobbyButton", canvas, 0, 0).onClick.AddListener(() => SceneManager.LoadScene(AppStart.settings.plateforme == "Desktop" ? "BrainstormLobby" : "BrainstormLobby - Mobile"));
        Button("UserLogButton", canvas, 0, -60).onClick.AddListener(() => UserLogManager.Instance.GetUserLogs());

        // The update check : the version file and the installer at the addresses of the settings
        AutoUpdater updater = Add<AutoUpdater>("AutoUpdater", canvas);
        updater.currentActionText = Text("UpdateText", canvas, "", 0, -500);
        Set(updater, "versionUrl", AppStart.settings.versionUrl);
        Set(updater, "installerUrl", AppStart.settings.installerUrl);
    }
}

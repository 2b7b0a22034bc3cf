using UnityEngine;
using static SceneBuilder;

/// <summary>
/// The dashboard (desktop and mobile) : its client and the update check; the dashboard's own views are not part of this program
/// </summary>
public static class DashboardScene
{
    public static void Build()
    {
        EventSystem();
        Add<WS_Dashboard>("WS_Dashboard", null);

        // The update check : the version file and the installer at the addresses of the settings
        Transform canvas = Canvas("Canvas").transform;
        AutoUpdater updater = Add<AutoUpdater>("AutoUpdater", canvas);
        updater.currentActionText = Text("UpdateText", canvas, "", 0, -500);
        Set(updater, "versionUrl", AppStart.settings.versionUrl);
        Set(updater, "installerUrl", AppStart.settings.installerUrl);
    }
}

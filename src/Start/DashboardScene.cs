using static SceneBuilder;

/// <summary>
/// The dashboard (desktop and mobile) : its client; the dashboard's own views are not part of this program
/// </summary>
public static class DashboardScene
{
    public static void Build()
    {
        EventSystem();
        Add<WS_Dashboard>("WS_Dashboard", null);
    }
}

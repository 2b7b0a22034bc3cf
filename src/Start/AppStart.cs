using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnsplashExplorerForUnity;

/// <summary>
/// The start : the settings are read and the scenes of the build are registered, scene 0 first
/// </summary>
public static class AppStart
{
    public static Settings settings;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void RegisterScenes()
    {
        settings ??= Settings.Load(Path.Combine(AppContext.BaseDirectory, "settings.json"));
        if (!string.IsNullOrEmpty(settings.dataFolder)) Application.persistentDataPath = Path.GetFullPath(settings.dataFolder);
        UnsplashExplorer.apiUrl = settings.photosUrl;

        Engine.AddScene("Start", StartScene.Build);
        Engine.AddScene("Dashboard", DashboardScene.Build);
        Engine.AddScene("Dashboard - Mobile", DashboardScene.Build);
        Engine.AddScene("BrainstormLobby", LobbyScene.Build);
        Engine.AddScene("BrainstormLobby - Mobile", LobbyScene.Build);
        Engine.AddScene("Brainstorm-View", BoardScene.Build);
        Engine.AddScene("Brainstorm-View - Mobile", BoardScene.Build);
    }

    /// <summary>
    /// The roles, in the order of the server's role numbers (1 organisator, 2 manager, 3 participant)
    /// </summary>
    public static List<BrainstormActions> Roles()
    {
        List<BrainstormActions> roles = new List<BrainstormActions>();
        foreach (string name in new[] { "Organisator", "Manager", "Participant" })
        {
            BrainstormActions role = ScriptableObject.CreateInstance<BrainstormActions>();
            role.name = name;
            role.createSection = true;
            role.vote = role.selections = role.move = role.modification = role.delete = role.sectionInteraction = name != "Participant";
            roles.Add(role);
        }
        return roles;
    }

    /// <summary>
    /// Blank placeholder sprites (the art is not shipped)
    /// </summary>
    public static List<Sprite> Sprites(params string[] names)
    {
        List<Sprite> sprites = new List<Sprite>();
        foreach (string name in names) sprites.Add(Sprite.Blank(name));
        return sprites;
    }

    /// <summary>
    /// A data file shipped beside the program
    /// </summary>
    public static TextAsset DataFile(string name)
    {
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, name))) { name = name };
    }
}

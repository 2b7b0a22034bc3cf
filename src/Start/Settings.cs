using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The app's settings (settings.json beside the program) : server addresses, the signed in member, platform, data folder, the
/// encryption key
/// </summary>
[Serializable]
public class Settings
{
    public string websocketUrl;
    public string apiUrl;
    public string photosUrl;
    public string versionUrl;
    public string installerUrl;
    public string accessToken;
    public string entityID;
    public string userName;
    public string plateforme;
    public string dataFolder;
    public string cryptKey;

    public static Settings Load(string path)
    {
        // Keys missing from the file leave their fields null.
        return JsonUtility.FromJson<Settings>(File.ReadAllText(path));
    }

    /// <summary>
    /// Change one setting by its name ("accessToken=token-2")
    /// </summary>
    public void Override(string nameAndValue)
    {
        // Only the first '=' splits, so a value may itself hold '=': "cryptKey=a=b" sets cryptKey
        // to "a=b".
        string[] parts = nameAndValue.Split('=', 2);
        // The name must match a public field exactly, case included. Every field is a string, so
        // the value is stored as given.
        typeof(Settings).GetField(parts[0]).SetValue(this, parts[1]);
    }
}

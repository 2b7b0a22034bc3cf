/*
 * Checks for an update once at startup. Start records Application.version and starts
 * CheckForUpdate, which downloads a version string and compares it with the running version. On a
 * mismatch, DownloadAndInstall saves an installer into the temporary cache folder, launches it
 * with a silent argument and quits the application. Every outcome is reported by replacing the
 * text of currentActionText, which must be assigned.
 */
using System.Collections;
using System.IO;
using System.Diagnostics;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class AutoUpdater : MonoBehaviour
{
    [SerializeField] private string versionUrl;
    [SerializeField] private string installerUrl;
    private string currentVersion;

    public TextMeshProUGUI currentActionText;

    void Start()
    {
        currentVersion = Application.version;
        StartCoroutine(CheckForUpdate());
    }

    IEnumerator CheckForUpdate()
    {
        using UnityWebRequest request = UnityWebRequest.Get(versionUrl);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            string latestVersion = request.downloadHandler.text.Trim();

            // Any difference triggers the download, not only a higher number. The comparison is
            // exact text after Trim, so a server value of 1.1.0 against a local 1.2.0 still starts
            // it.
            if (latestVersion != currentVersion)
            {
                currentActionText.text = "Mise à jour disponible : " + latestVersion + " (actuelle : " + currentVersion + ")";
                StartCoroutine(DownloadAndInstall());
            }
            else
            {
                currentActionText.text = "Application à jour.";
            }
        }
        else
        {
            currentActionText.text = "Échec de la vérification de mise à jour.";
        }
    }

    IEnumerator DownloadAndInstall()
    {
        string tempPath = Path.Combine(Application.temporaryCachePath, "OrbProject_Setup.exe");
        using UnityWebRequest download = UnityWebRequest.Get(installerUrl);
        // DownloadHandlerFile writes the response body straight to tempPath instead of keeping it
        // in memory.
        download.downloadHandler = new DownloadHandlerFile(tempPath);
        yield return download.SendWebRequest();

        if (download.result == UnityWebRequest.Result.Success)
        {
            currentActionText.text = "Installateur téléchargé. Lancement de la mise à jour...";
            Process.Start(new ProcessStartInfo { FileName = tempPath, Arguments = "/SILENT", UseShellExecute = true });
            Application.Quit();
        }
        else
        {
            currentActionText.text = "Échec du téléchargement de la mise à jour.";
        }
    }
}

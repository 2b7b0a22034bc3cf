/*
 * Writes a persistent text log under the app's data folder. It takes explicit entries through
 * AddLog along with every Unity error, exception and unhandled .NET exception. Instance finds or
 * creates one object that survives scene loads. GetUserLogs appends an end marker and prints the
 * whole file to the console.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UnityEngine;

public class UserLogManager : MonoBehaviour
{
    private static UserLogManager _instance;

    private string logFilePath;

    private void Awake()
    {
        logFilePath = System.IO.Path.Combine(Application.persistentDataPath, "LogFile.txt");
        if (!System.IO.File.Exists(logFilePath))
        {
            // Dispose closes the handle from Create, so later AppendAllText calls can open the
            // file.
            System.IO.File.Create(logFilePath).Dispose();
        }
        DontDestroyOnLoad(this);
        Application.logMessageReceived += HandleLog;
        AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
    }

    public static UserLogManager Instance
    {
        get
        {
            // Lazily finds an existing manager and only creates a new GameObject when none is in
            // the scene.
            if (_instance == null)
            {
                _instance = FindFirstObjectByType<UserLogManager>();
                if (_instance == null)
                {
                    GameObject go = new GameObject("UserLogsManager");
                    _instance = go.AddComponent<UserLogManager>();
                    DontDestroyOnLoad(go);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The caller attributes fill in the calling member, source path and line. For example, a call
    /// from UndoRedo in Undo_Redo.cs is written as "Undo_Redo.UndoRedo (Line N)".
    /// </summary>
    public void AddLog(string log,
    [CallerMemberName] string memberName = "",
    [CallerFilePath] string filePath = "",
    [CallerLineNumber] int lineNumber = 0)
    {
        string fileName = System.IO.Path.GetFileNameWithoutExtension(filePath);
        var logMessage = $"{DateTime.Now:F} | {fileName}.{memberName} (Line {lineNumber}) | {log}";
        System.IO.File.AppendAllText(logFilePath, logMessage + "\n \n");
    }

    /// <summary>
    /// For example, "&lt;Start&gt;b__0" returns "Start". A name without a '&lt;', or without a
    /// '&gt;' after it, is returned unchanged.
    /// </summary>
    string CleanMethodName(string methodName)
    {
        // Keeps only the text between the "<" and ">" symbols like Unity uses for internal methods
        int start = methodName.IndexOf('<');
        if (start >= 0)
        {
            int end = methodName.IndexOf('>', start);
            if (end > start)
            {
                return methodName.Substring(start + 1, end - start - 1);
            }
        }
        return methodName;
    }
    public void GetUserLogs()
    {
        // Each call appends another end marker, so the file can hold several markers.
        System.IO.File.AppendAllText(logFilePath, "\n \n" + "----------------- END LOGS FILE -----------------");
        // This message has LogType.Log, so HandleLog does not copy the file back into itself.
        UnityEngine.Debug.Log(System.IO.File.ReadAllText(logFilePath));
    }

    void OnDestroy()
    {
        // Unsubscribing stops a destroyed instance from receiving log and exception events.
        Application.logMessageReceived -= HandleLog;
        AppDomain.CurrentDomain.UnhandledException -= HandleUnhandledException;
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // Only write errors and exceptions
        if (type == LogType.Error || type == LogType.Exception)
        {
            var logMessage = $"{DateTime.Now:F} | [{type}] {logString}\n{stackTrace}";
            System.IO.File.AppendAllText(logFilePath, logMessage + "\n");
        }
    }
    void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed as object, so values that are not Exceptions are skipped.
        if (e.ExceptionObject is Exception ex)
        {
            var logMessage = $"{DateTime.Now:F} | [UnhandledException] {ex.Message}\n{ex.StackTrace}";
            System.IO.File.AppendAllText(logFilePath, logMessage + "\n");
        }
    }
}

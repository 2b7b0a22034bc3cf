/*
 * Sends POST requests to apiUrl plus a path, with form arguments and the GameManager's access
 * token as a bearer header, in a coroutine. On success the response body goes to the callback. On
 * failure the error is logged and added to the user log, and the callback is not called.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class ApiManager : MonoBehaviour
{
    private static ApiManager _instance;
    public static ApiManager Instance
    {
        get
        {
            // Found lazily on first access and cached; Unity's null check also finds it again
            // after the cached object is destroyed.
            if (_instance == null) _instance = FindFirstObjectByType<ApiManager>();
            return _instance;
        }
    }

    [Header("Server")]
    public string apiUrl;

    #region REQUESTS
    /// <summary>
    /// Call the REST server, the body of the answer is handed to the callback
    /// </summary>
    public void SendRequest(string path, Action<string> callback, SerializableDictionary<string, string> args = null)
    {
        StartCoroutine(Post(path, args, callback));
    }

    /// <summary>
    /// Call the REST server, the callback also gets the arguments of the request
    /// </summary>
    public void SendRequest2(string path, Action<string, SerializableDictionary<string, string>> callback, SerializableDictionary<string, string> args)
    {
        // The copy gives the callback the arguments as sent, unaffected by later changes to the
        // caller's dictionary; args must not be null here, unlike SendRequest.
        SerializableDictionary<string, string> sent = new SerializableDictionary<string, string>();
        foreach (var arg in args) sent.Add(arg.Key, arg.Value);
        StartCoroutine(Post(path, sent, body => callback(body, sent)));
    }

    private IEnumerator Post(string path, SerializableDictionary<string, string> args, Action<string> callback)
    {
        using UnityWebRequest request = UnityWebRequest.Post(apiUrl + path, args ?? new SerializableDictionary<string, string>());
        request.SetRequestHeader("Authorization", "Bearer " + FindFirstObjectByType<GameManager>().accessToken);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            callback(request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Request " + path + " failed : " + request.error + " " + request.downloadHandler.text);
            UserLogManager.Instance.AddLog("Request " + path + " failed : " + request.error);
        }
    }
    #endregion
}

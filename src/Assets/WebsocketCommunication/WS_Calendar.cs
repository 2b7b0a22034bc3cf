/*
 * Holds an access and refresh token pair, and a success flag with message text.
 */
using UnityEngine;
using NativeWebSocket;
using TMPro;
using UnityEngine.Networking;


public class Token
{
    public string access_token;
    public string refresh_token;
}

public class Message
{
    public bool success;
    public string message;
}

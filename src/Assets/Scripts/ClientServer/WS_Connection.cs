/*
 * Handles server messages during the connection stage by decoding the bytes to text, reading them
 * as a DataEmit and dispatching on action. "ServerReady" makes the GameManager check its token,
 * and "new id" stores properties as the member id. Any other action is only logged.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WS_Connection : WS_Client
{
    #region UNITY_FUNCTS
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion

    #region RECEIVE
    public override void ReceiveServerMessage(byte[] bytes)
    {
        // Empty frames are ignored before decoding.
        if (bytes.Length == 0) return;
        string message = System.Text.Encoding.Default.GetString(bytes);
        
        //deserialise
        DataEmit data = JsonUtility.FromJson<DataEmit>(message);
        
        Debug.Log("Receive message : " + data.action);
        
        switch (data.action)
        {
            case "ServerReady":
                gameManager.CheckToken();
                break;
            
            case "new id":
                gameManager.idMember = data.properties;
                break;
            
            default:
                UserLogManager.Instance.AddLog("Action not recognized : " + data.action);
                break;
        }
    }
    #endregion
}

using UnityEngine;

public class WS_Dashboard : WS_Client
{
    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Receive Server Messages and execute functions depending of the server actions
    /// </summary>
    /// <param name="bytes">the message data</param>
    public override void ReceiveServerMessage(byte[] bytes)
    {
        // Empty messages are ignored.
        if (bytes.Length > 0)
        {
            var json = System.Text.Encoding.Default.GetString(bytes);
            DataEmit data = JsonUtility.FromJson<DataEmit>(json);
            Debug.Log("data received : " + data.action + " : " + data.properties);

            switch (data.action)
            {
                // Common action scripted on client side
                case "ServerReady":
                    // The server signals readiness and the client answers by checking its token.
                    gameManager.CheckToken();
                    break;

                // Action unrecognized
                default:
                    // Unknown actions go both to the console and to the in-app user log.
                    Debug.LogWarning(data.action + " ACTION NOT RECOGNIZED on WS_Connection");
                    UserLogManager.Instance.AddLog("Action not recognized : " + data.action);
                    break;
            }
        }
    }
}

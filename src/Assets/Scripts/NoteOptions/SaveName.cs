/*
 * Reads the name shown in a TMP text and either stores it in GameManager.userName or sends it to
 * the server as a "user name" message.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class SaveName : MonoBehaviour
{
    [SerializeField] private WS_Client wsClient;
    [SerializeField] private GameManager gameManager;
    [FormerlySerializedAs("name")] [SerializeField] private TextMeshProUGUI TMP_Name;
    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        wsClient = FindObjectOfType<WS_Client>();
    }

    public void SaveNameLocally()
    {
        // The last character is always dropped, so an empty text makes Remove(-1) throw.
        gameManager.userName = TMP_Name.text.Remove(TMP_Name.text.Length-1);
    }

    public void SaveNameOnServer()
    {
        DataEmit dataEmit = new DataEmit();
        dataEmit.action = "user name";
        dataEmit.properties = TMP_Name.text.Remove(TMP_Name.text.Length-1);
        wsClient.SendData(JsonUtility.ToJson(dataEmit));
    }
}

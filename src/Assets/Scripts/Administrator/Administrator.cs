/*
 * Shows the save button for administrators, asks the server for the full brainstorm JSON when
 * gameManager.userRole is true, stores a brainstorm string in PlayerPrefs, and parses a JSON array
 * of notes.
 */
using System;
using UnityEngine;

public class Administrator : MonoBehaviour
{
    GameManager gameManager;
    WS_Client ws;

    public GameObject saveBtn;
    void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        ws = FindObjectOfType<WS_Client>();
    }

    public void BeAdministrator()
    {
        if (!saveBtn.activeSelf)
        {
            saveBtn.SetActive(true);
        }
    }

    public void GetFullBrainstormInfo()
    {
        if (gameManager.userRole) // Si l'utilisateur est administrateur
        {
            DataEmit dataEmit = new DataEmit();
            dataEmit.action = "get full json"; // Type d'action
            ws.SendData(JsonUtility.ToJson(dataEmit)); // On envoi le type d'action en json
        }
    }

    public void SaveBrainstormInfo(string brainsormInfo)
    {
        // Stored under one fixed key, so each save overwrites the previous one; PlayerPrefs.Save
        // writes it out at once.
        PlayerPrefs.SetString("brainstorm QUADARIA", brainsormInfo);
        PlayerPrefs.Save();
    }

    [Serializable]
    private class DataObjectWrapper
    {
        public NewNoteProperties[] dataObjects;
    }
    public static NewNoteProperties[] FromJson<T>(string json)
    {
        // JsonUtility cannot read a top-level array, so the array is wrapped in an object whose
        // field name matches DataObjectWrapper: "[a,b]" becomes {"dataObjects": [a,b]}.
        string wrappedJson = "{\"dataObjects\": " + json + "}";

        DataObjectWrapper wrapper = JsonUtility.FromJson<DataObjectWrapper>(wrappedJson);
        return wrapper.dataObjects;
    }
}

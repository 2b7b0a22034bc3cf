/*
 * Provides a single NotificationManager and shows notifications about anonymous notes. Instance
 * returns the cached manager, finds one in the scene, or creates one on a new GameObject that is
 * kept across scene loads. NewAnonymeNoteNotification reuses one notification object, creates it
 * under the Canvas on first use, counts each call and passes the text on.
 */
using UnityEngine;
using NativeWebSocket;
using System.Collections.Generic;
using TMPro;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GlobalNotificationProperties
{
    public string notificationSubject;
    public string notificationText;
}

public class NotificationManager : MonoBehaviour
{
    private static NotificationManager _instance;
    public static NotificationManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindFirstObjectByType<NotificationManager>();
                if (_instance == null)
                {
                    GameObject singletonObject = new GameObject("NotificationManager");
                    _instance = singletonObject.AddComponent<NotificationManager>();
                    // Only a manager created here is kept across loads; one found in the scene is
                    // not marked.
                    DontDestroyOnLoad(singletonObject);
                }
            }
            return _instance;
        }
    }

    public GameObject anonymeNoteNotifPrefab;
    public GameObject globalNotifPrefab;
    private GameObject notification;
    public int notificationNumber;
    List<GlobalNotificationProperties> notifications;
    public void NewAnonymeNoteNotification(string notificationReceived)
    {
        if (!notification)
        {
            GameObject obj = Instantiate(anonymeNoteNotifPrefab, GameObject.Find("Canvas").transform);
            var scene = SceneManager.GetActiveScene();
            // The position depends on the active scene's name; in any other scene the prefab keeps
            // its own local position.
            if (scene.name == "Brainstorm-View") obj.transform.localPosition = new Vector3(760, 340, 0);
            else if (scene.name == "Brainstorm-View - Mobile") obj.transform.localPosition = new Vector3(450, 650, 0);
            notification = obj;
        }
        else
        {
            notification.SetActive(true);
        }

        // Grows by one on every call, whether the object was new or reused.
        notificationNumber++;
        notification.GetComponent<NotificationObject>().SetNotification(notificationReceived);
    }

    public void NewGlobalNotification(GlobalNotificationProperties notificationProperties)
    {
    }
}

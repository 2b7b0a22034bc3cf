/*
 * Fills the emoji keyboard from a JSON TextAsset. It parses the asset into Emoji entries with
 * JsonHelper, sorts them by sort_order and creates one button per emoji under the container for
 * its category. The container list comes from GameManager.plateforme: mobile for "Mobile", desktop
 * otherwise. Each list needs at least nine containers, one per category in the order of the
 * switch.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class EmojiKeyboardLoader : MonoBehaviour
{
    public GameObject buttonPrefab;
    public List<Transform> containerListMobile;
    public List<Transform> containerListDesktop;
    public Transform buttonContainer;
    public TextAsset jsonData;

    public void LoadEmoji(){
        // A GameManager must be present in the scene, since its plateforme is read directly.
        GameManager gameManager = FindObjectOfType<GameManager>();
        List<Transform> containerList = containerListDesktop;
        if(gameManager.plateforme == "Mobile"){
            containerList = containerListMobile;
        }
        List<Emoji> emojisList = JsonHelper.FromJson<Emoji>(jsonData.text).ToList();
        // Buttons are appended in loop order, so this sort fixes the order of emojis inside each
        // container.
        emojisList.Sort((e1, e2) => e1.sort_order.CompareTo(e2.sort_order));
        foreach(Emoji emoji in emojisList){
            // A category not listed here keeps the previous emoji's container, or the serialized
            // buttonContainer for the first emoji, so such emojis land beside the one before them.
            switch(emoji.category){
                case "Smileys & Emotion":
                    buttonContainer = containerList[0];
                    break;
                case "People & Body":
                    buttonContainer = containerList[1];
                    break;
                case "Animals & Nature":
                    buttonContainer = containerList[2];
                    break;
                case "Food & Drink":
                    buttonContainer = containerList[3];
                    break;
                case "Travel & Places":
                    buttonContainer = containerList[4];
                    break;
                case "Activities":
                    buttonContainer = containerList[5];
                    break;
                case "Objects":
                    buttonContainer = containerList[6];
                    break;
                case "Symbols":
                    buttonContainer = containerList[7];
                    break;
                case "Flags":
                    buttonContainer = containerList[8];
                    break;
            }
            GameObject buttonObject = Instantiate(buttonPrefab, buttonContainer);
            TextMeshProUGUI buttonText = buttonObject.GetComponent<TextMeshProUGUI>();
            // The label is a TextMesh Pro sprite tag named after the lower-cased unified field.
            // For example, "AB-CD" gives <sprite name="ab-cd">, so the sprite asset must use
            // lower-case names.
            buttonText.text = "<sprite name=\"" + emoji.unified.ToLower() + "\">";
        }
    }

    /// <summary>
    /// Serializable wrapper holding one emojis list, matching a JSON object that wraps the emoji
    /// array.
    /// </summary>
    [System.Serializable]
    public class EmojiList{
        public List<Emoji> emojis;
    }
}

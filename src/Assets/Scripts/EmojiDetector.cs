/*
 * Keeps a TMP input field's stored text in step with its caret. The stored text may hold
 * multi-character rich-text sprite tags for emojis, while the caret counts each emoji as one
 * position. listOfEmojiDataInNoteString is the shared map between the two: CheckAllString builds
 * it from existing text, CheckInputField and CutNewText insert into it, and DeleteCharInString
 * removes from it. CheckNewTextWithEmojiAllreadyInString turns a caret position into an index in
 * the stored text. Emoji data is read from a JSON array at Start into a dictionary keyed by the
 * unified field.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class EmojiDetector : MonoBehaviour
{
    public TextAsset emojiData;
    /// <summary>
    /// Each entry is (caret-space position, character length of the emoji's text in validText);
    /// CheckAllString fills it only while it is empty.
    /// </summary>
    public List<(int, int)> listOfEmojiDataInNoteString = new List<(int, int)>();
    public Dictionary<string, Emoji> emojiDictionary = new Dictionary<string, Emoji>();

    private TMP_InputField inputField;
    string[] needToAddTwoZeroInFront = new string[] { "23", "2A", "30", "31", "32", "33", "34", "35", "36", "37", "38", "39", "A9", "AE" };

    /// <summary>
    /// Working copy of the field text; after each edit it is written back to the input field.
    /// </summary>
    public string validText = "";
    /// <summary>
    /// Caret in visible positions, where one emoji counts as one step.
    /// </summary>
    public int caretPosition;

    public bool isChanged = false;

    private void Start()
    {
        caretPosition = 0;

        LoadEmojiData();
    }

    /// <summary>
    /// When two entries share a unified code, only the first one read is kept.
    /// </summary>
    void LoadEmojiData()
    {
        Emoji[] emojiList = JsonHelper.FromJson<Emoji>(emojiData.text);

        foreach (Emoji emoji in emojiList)
        {
            string key = emoji.unified;

            if (!emojiDictionary.ContainsKey(key))
            {
                emojiDictionary.Add(key, emoji);
            }
        }
    }

    /// <summary>
    /// Reads the field's text and caret, strips invisible characters from the typed letter and
    /// inserts it at the caret. It then writes the text back and puts the caret one step further
    /// on. The stored field reference is replaced whenever a different field is passed in.
    /// </summary>
    public void CheckInputField(TMP_InputField newInputField, string letter)
    {
        if (!inputField)
        {
            inputField = newInputField;
        }
        else
        {
            inputField = inputField != newInputField ? newInputField: inputField;
        }
        validText = inputField.text;

        caretPosition = inputField.caretPosition;

        validText = CutNewText(CleanInput(letter));
        inputField.text = validText;

        replaceCaret(caretPosition);

        isChanged = false;
    }

    /// <summary>
    /// Anchor and focus are set to the same index so that no text stays selected.
    /// </summary>
    void replaceCaret(int position) // -> doit etre qu'apres la mise dans l'input
    {
        inputField.caretPosition = position;
        inputField.selectionAnchorPosition = position;
        inputField.selectionFocusPosition = position;
    }

    /// <summary>
    /// Rebuilds the emoji map from the field's text, and only when the map is empty. A tag counts
    /// as an emoji when it closes with '&gt;', is at least 21 characters long and contains "sprite
    /// name=". Its visible position is its index minus Item2 - 1 for each tag already recorded.
    /// Example: two 25-character tags back to back are stored as (0, 25) and (25 - 24 = 1, 25).
    /// </summary>
    public void CheckAllString(TMP_InputField textToCheck)
    {
        if (listOfEmojiDataInNoteString.Count == 0)
        {
            string checkText = textToCheck.text;

            for (int i = 0; i < checkText.Length; i++)
            {
                if (checkText[i] == '<')
                {
                    string checkRichTextString = checkText.Substring(i, checkText.Length - (i));
                    string completeRichTextString = "";

                    for (int j = 0; j < checkRichTextString.Length; j++)
                    {
                        completeRichTextString += checkRichTextString[j].ToString();
                        if (checkRichTextString[j] == '>')
                        {
                            if (completeRichTextString.Length >= 21)
                            {
                                if (completeRichTextString.Contains("sprite name="))
                                {
                                    if (listOfEmojiDataInNoteString.Count == 0)
                                    {
                                        listOfEmojiDataInNoteString.Add((i, completeRichTextString.Length));
                                    }
                                    else
                                    {
                                        int totalRemoved = 0;

                                        for (int k = 0; k < listOfEmojiDataInNoteString.Count; k++)
                                        {
                                            totalRemoved += listOfEmojiDataInNoteString[k].Item2 - 1;
                                        }

                                        listOfEmojiDataInNoteString.Add((i - totalRemoved, completeRichTextString.Length));
                                    }
                                }
                            }

                            // Moves the outer index onto the closing '>' and ends the inner loop,
                            // so scanning resumes right after the tag.
                            i += j;
                            j = checkRichTextString.Length;
                        }
                        else if (checkRichTextString[j] == '<')
                        {
                            // A second '<' before any '>' means the first one did not open a tag;
                            // the outer index is set so its next increment lands on that new '<'.
                            if (completeRichTextString.Length > 1)
                            {
                                i += j - 1;
                                j = checkRichTextString.Length;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deletes the visible character before the caret: a whole emoji tag if one sits there,
    /// otherwise one character. It then shifts later map entries back by one and moves the caret
    /// back one. Nothing happens when the caret is at 0.
    /// </summary>
    public void DeleteCharInString(TMP_InputField newInputField)
    {
        if (!inputField)
        {

            inputField = newInputField;
        }
        else
        {
            inputField = inputField != newInputField ? newInputField : inputField;
        }
        validText = inputField.text;
        caretPosition = inputField.caretPosition;
        if (caretPosition == 0) return;

        int newValidPos = CheckNewTextWithEmojiAllreadyInString();
        bool isEmoji = false;

        for (int i = 0; i < listOfEmojiDataInNoteString.Count; i++)
        {
            // An emoji at caret - 1 is the one to delete. newValidPos already includes its extra
            // Item2 - 1 characters, so subtracting Item2 gives the tag's start. Example: one
            // 25-character emoji at 0 with caret 1 gives newValidPos 1 + 24 = 25, then 25 - 25 =
            // 0, and Remove(0, 25) drops the tag.
            if (listOfEmojiDataInNoteString[i].Item1 == newInputField.caretPosition - 1)
            {
                newValidPos -= listOfEmojiDataInNoteString[i].Item2;

                isEmoji = true;

                validText = validText.Remove(newValidPos, listOfEmojiDataInNoteString[i].Item2);
                listOfEmojiDataInNoteString.Remove(listOfEmojiDataInNoteString[i]);

                UpdateListOfEmojiData(caretPosition, -1);

                // Ends the loop after the first match.
                i = listOfEmojiDataInNoteString.Count;
            }
        }

        if (!isEmoji)
        {
            validText = validText.Remove(newValidPos - 1, 1);
            UpdateListOfEmojiData(caretPosition, -1);
        }

        caretPosition -= 1;
        inputField.text = validText;

        replaceCaret(caretPosition);
    }

    string CleanInput(string input)
    {
        // Supprimer les caractères non visibles communs
        string[] invisibleChars = { "\u200B", "\u200C", "\u200E", "\u200F", "\u2028", "\u2029", "\uFEFF" };

        foreach (var invisibleChar in invisibleChars)
        {
            input = input.Replace(invisibleChar, "");
        }

        return input;
    }

    /// <summary>
    /// Inserts text at the stored index for the current caret. That index is computed before the
    /// map is shifted. Any text longer than one character is recorded as an emoji at the caret, and
    /// the caret always advances by one visible position.
    /// </summary>
    public string CutNewText(string modifiedText)
    {
        int tempPos = CheckNewTextWithEmojiAllreadyInString();

        // Entries at or after the caret move one step right to make room for the new character.
        UpdateListOfEmojiData(caretPosition, 1);

        if (modifiedText.Length > 1)
        {
            listOfEmojiDataInNoteString.Add((caretPosition, modifiedText.Length));
        }
        
        validText = validText.Insert(tempPos, modifiedText);

        caretPosition += 1;

        return validText;
    }

    /// <summary>
    /// Adds pas to every entry whose position is at or after newPos; callers pass 1 on insert and
    /// -1 on delete.
    /// </summary>
    void UpdateListOfEmojiData(int newPos, int pas)
    {
        for (int i = 0; i < listOfEmojiDataInNoteString.Count; i++) // other ajustment
        {
            if (newPos <= listOfEmojiDataInNoteString[i].Item1)
            {
                listOfEmojiDataInNoteString[i] = (listOfEmojiDataInNoteString[i].Item1 + pas, listOfEmojiDataInNoteString[i].Item2);
            }
        }
    }

    /// <summary>
    /// Maps the visible caret to an index in validText by adding Item2 - 1 for each emoji before
    /// the caret. Example: a 25-character emoji at position 2 with the caret at 5 gives 5 + 24 =
    /// 29.
    /// </summary>
    public int CheckNewTextWithEmojiAllreadyInString()
    {

        int tempPos = caretPosition;

        if (listOfEmojiDataInNoteString.Count > 0)
        {
            for (int i = 0; i < listOfEmojiDataInNoteString.Count; i++) // ajustment pour la bonne postion
            {
                if (listOfEmojiDataInNoteString[i].Item1 < caretPosition)
                {
                    tempPos += listOfEmojiDataInNoteString[i].Item2 - 1;
                }
            }
        }

        return tempPos;
    }
}

/// <summary>
/// Field names match the JSON keys, because JsonUtility fills public fields by name.
/// </summary>
[System.Serializable]
public class Emoji
{
    public string name;
    public string unified;
    public string non_qualified;
    public string docomo;
    public string au;
    public string softbank;
    public string google;
    public string image;
    public int sheet_x;
    public int sheet_y;
    public string short_name;
    public List<string> short_names;
    public string text;
    public string texts;
    public string category;
    public string subcategory;
    public int sort_order;
    public string added_in;
    public bool has_img_apple;
    public bool has_img_google;
    public bool has_img_twitter;
    public bool has_img_facebook;
}

/// <summary>
/// JsonUtility cannot read a top-level array, so the JSON is wrapped as the value of an "array"
/// field and read through Wrapper.
/// </summary>
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        string newJson = "{\"array\":" + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
        return wrapper.array;
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
}

/*
 * Applies one of the shared note shapes from NewNoteSystemManager.noteShapes to the note's front
 * image, back and back mask. It also resizes and moves the text input field so the text fits
 * inside that shape. Enabling the object resets the note to shape 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeShape : MonoBehaviour
{
    public Image noteImage;
    public Image noteBack;
    public Image noteBackMask;
    public GameObject noteInputField;

    private NewNoteSystemManager newNoteSystemManager;

    private void Start()
    {
        newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
    }

    private void OnEnable()
    {
        ChangeShapeOfNote(0);
    }

    public void ChangeShapeOfNote(int shapeIndex)
    {
        // OnEnable runs before Start when the object first becomes active, so the manager can
        // still be unset here and is looked up on demand.
        if (!newNoteSystemManager) {
            newNoteSystemManager = FindObjectOfType<NewNoteSystemManager>();
        }
        // shapeIndex indexes noteShapes directly, so it must be within that array. Only indices 0
        // to 4 have a layout case; any other valid index swaps the sprites but leaves the input
        // field's size and position unchanged.
        noteImage.sprite = newNoteSystemManager.noteShapes[shapeIndex];
        noteBack.sprite = newNoteSystemManager.noteShapes[shapeIndex];
        noteBackMask.sprite = newNoteSystemManager.noteShapes[shapeIndex];
        switch(shapeIndex){
            case 0:
                noteInputField.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 147.54f);
                noteInputField.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, 0, 0);
                break;
            case 1:
                noteInputField.GetComponent<RectTransform>().sizeDelta = new Vector2(118.0386f, 44.75907f);
                noteInputField.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, 10, 0);
                break;
            case 2:
                noteInputField.GetComponent<RectTransform>().sizeDelta = new Vector2(150, 59.1415f);
                noteInputField.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, -11.23551f, 0);
                break;
            case 3:
                noteInputField.GetComponent<RectTransform>().sizeDelta = new Vector2(105.0195f, 86.09705f);
                noteInputField.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, -17, 0);
                break;
            case 4:
                noteInputField.GetComponent<RectTransform>().sizeDelta = new Vector2(125.1694f, 90.427f);
                noteInputField.GetComponent<RectTransform>().transform.localPosition = new Vector3(0, 15, 0);
                break;
        }
    }
}

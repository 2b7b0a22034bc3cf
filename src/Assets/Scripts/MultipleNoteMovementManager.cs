/*
 * Drags the selected notes as a group by moving a shared parent object with the pointer and keeps
 * other clients in step over the websocket. ClickOnSelection stores the pointer offset and stops
 * camera movement. MooveSelection moves the parent and broadcasts its position with the note ids.
 * UpOnSelection shifts each note by the parent's displacement, returns the parent to the origin,
 * sends each note's new position as a release and resizes the area. The calls share the offset and
 * parent properties, so they are expected in that order.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Move the notes selected by MultipleNoteSelectionManager all together
/// </summary>
public class MultipleNoteMovementManager : MonoBehaviour
{
    public BoxCollider2D selectionManagerCollider;

    [SerializeField] private MultipleNoteSelectionManager multipleNoteSelectionManager;
    [SerializeField] private GameObject selectedNoteParent;
    [SerializeField] private CameraController cameraController;
    private WS_Client ws;
    private Camera cam;
    private Vector3 difference;

    private void Start()
    {
        ws = FindFirstObjectByType<WS_Client>();
        cam = Camera.main;
    }

    public void ClickOnSelection()
    {
        if (!cameraController.GetCanInteract()) return;

        cameraController.SetCanMove(false);
        // The offset keeps the grabbed point under the pointer instead of snapping the parent's
        // origin to it.
        difference = cam.ScreenToWorldPoint(Input.mousePosition) - selectedNoteParent.transform.position;
    }

    public void MooveSelection()
    {
        if (!cameraController.GetCanInteract()) return;

        Vector3 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition) - difference;
        // Only x and y follow the pointer; z keeps the parent's depth.
        selectedNoteParent.transform.position = new Vector3(mousePosition.x, mousePosition.y, selectedNoteParent.transform.position.z);

        // Within 100 pixels of any screen edge the camera scrolls along with the dragged group.
        if (Input.mousePosition.x > Screen.width - 100 || Input.mousePosition.x < 100 || Input.mousePosition.y > Screen.height - 100 || Input.mousePosition.y < 100)
        {
            cameraController.MoveCamWithObject();
        }

        // The others move the same notes with the selection
        MultipleNoteParentProperties parentProperties = multipleNoteSelectionManager.multipleNoteGestion.parentProperties;
        parentProperties.parentPos = selectedNoteParent.transform.position;
        // Rebuilt on every move, so the broadcast lists exactly the currently selected notes.
        parentProperties.notesId.Clear();
        foreach (GameObject note in multipleNoteSelectionManager.listOfSelectedNotes)
        {
            parentProperties.notesId.Add(note.GetComponent<NoteGestion>().note.id);
        }

        DataEmit dataEmit = new DataEmit { action = "update parent pos", properties = JsonUtility.ToJson(parentProperties) };
        ws.SendData(JsonUtility.ToJson(dataEmit));
    }

    public void UpOnSelection()
    {
        cameraController.SetCanMove(true);

        // The selection goes back to the origin, its notes staying where they are let go (for the others too, below)
        MultipleNoteParentProperties parentProperties = multipleNoteSelectionManager.multipleNoteGestion.parentProperties;
        Vector3 moved = selectedNoteParent.transform.position;
        // If the parent was dropped at (3, -2), it returns to (0, 0) and each note is moved by (3,
        // -2). Notes carried by the parent therefore stay where they were let go.
        selectedNoteParent.transform.position = parentProperties.parentPos = new Vector3(0, 0, moved.z);
        parentProperties.notesId.Clear();

        // Commit the position of each note on the board, stored and sent to the others as a single note's release
        foreach (GameObject note in multipleNoteSelectionManager.listOfSelectedNotes)
        {
            note.transform.position += new Vector3(moved.x, moved.y, 0);
            NewNoteProperties noteProperties = note.GetComponent<NoteGestion>().note;
            // The stored position is relative to the default note parent, the frame notes use
            // outside a selection.
            noteProperties.position = multipleNoteSelectionManager.defaultNoteParent.transform.InverseTransformPoint(note.transform.position);
            parentProperties.notesId.Add(noteProperties.id);
            // Only x and y are rounded to two decimals, for example 1.23456 becomes 1.23; z is
            // sent as is.
            JObject position = new JObject { ["x"] = (float)System.Math.Round(noteProperties.position.x, 2), ["y"] = (float)System.Math.Round(noteProperties.position.y, 2), ["z"] = noteProperties.position.z };
            ws.SendData(JsonUtility.ToJson(new DataEmit { action = "release note", properties = new JObject { ["id"] = noteProperties.id, ["position"] = position, ["isPicked"] = false }.ToString() }));
        }
        ws.SendData(JsonUtility.ToJson(new DataEmit { action = "update parent pos", properties = JsonUtility.ToJson(parentProperties) }));
        multipleNoteSelectionManager.ResizeArea();
    }
}

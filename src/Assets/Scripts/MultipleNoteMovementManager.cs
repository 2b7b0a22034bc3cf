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
        difference = cam.ScreenToWorldPoint(Input.mousePosition) - selectedNoteParent.transform.position;
    }

    public void MooveSelection()
    {
        if (!cameraController.GetCanInteract()) return;

        Vector3 mousePosition = cam.ScreenToWorldPoint(Input.mousePosition) - difference;
        selectedNoteParent.transform.position = new Vector3(mousePosition.x, mousePosition.y, selectedNoteParent.transform.position.z);

        if (Input.mousePosition.x > Screen.width - 100 || Input.mousePosition.x < 100 || Input.mousePosition.y > Screen.height - 100 || Input.mousePosition.y < 100)
        {
            cameraController.MoveCamWithObject();
        }

        // The others move the same notes with the selection
        MultipleNoteParentProperties parentProperties = multipleNoteSelectionManager.multipleNoteGestion.parentProperties;
        parentProperties.parentPos = selectedNoteParent.transform.position;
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

        // Commit the position of each note on the board
        foreach (GameObject note in multipleNoteSelectionManager.listOfSelectedNotes)
        {
            NewNoteProperties noteProperties = note.GetComponent<NoteGestion>().note;
            noteProperties.position = multipleNoteSelectionManager.defaultNoteParent.transform.InverseTransformPoint(note.transform.position);
        }
        multipleNoteSelectionManager.ResizeArea();
    }
}

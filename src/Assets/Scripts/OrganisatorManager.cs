/*
 * Fills and opens the anonymous-note confirmation canvas taken from ViewManager. Start finds the
 * canvas, then its Image and text, which SetAnonymousCanvas uses to show a note's color and text
 * before storing the note on AnonymousManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OrganisatorManager : MonoBehaviour
{
    ViewManager viewBrainstormManager;
    ColorConverter colorConverter;
    public GameObject confirmAnonymousCanvas;

    [SerializeField] Image canvasImage;
    [SerializeField] TextMeshProUGUI canvasText;
    void Start()
    {
        viewBrainstormManager = FindObjectOfType<ViewManager>();
        colorConverter = FindObjectOfType<ColorConverter>();
        confirmAnonymousCanvas = viewBrainstormManager.anonymousCanvas;

        GetCanvasObject();
    }

    void GetCanvasObject()
    {
        // Takes the first Image under the first VerticalLayoutGroup, inactive objects included,
        // and then the first text under that Image.
        canvasImage = confirmAnonymousCanvas.GetComponentInChildren<VerticalLayoutGroup>(true).GetComponentInChildren<Image>(true);
        canvasText = canvasImage.GetComponentInChildren<TextMeshProUGUI>(true);
    }

    public void SetAnonymousCanvas(NewNoteProperties noteProperties)
    {
        canvasImage.color = colorConverter.StringToColor(noteProperties.color);
        canvasText.text = noteProperties.text;

        confirmAnonymousCanvas.SetActive(true);
        confirmAnonymousCanvas.GetComponent<AnonymousManager>().actualNoteInPanel = noteProperties; // Stocker la note reçu dans une variable temporaire
    }
}

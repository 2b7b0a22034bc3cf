/*
 * On mobile, hooks the input field's select event to open the custom keyboard and to run the emoji
 * check on its text. It also sets the preview text colour from the create or update note image
 * through ColorConverter.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class InputFieldPreviewTextColor : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textPreview;
    [SerializeField] private ColorConverter colorConverter;
    [SerializeField] private UnityEngine.UI.Image CreateImage;
    [SerializeField] private UnityEngine.UI.Image UpdateImage;
    private WS_Client client;
    private TMP_InputField inputField;

    // Start is called before the first frame update
    void Start()
    {
        client = FindObjectOfType<WS_Client>();
        // A WS_Client must be in the scene. On other platforms no listeners are added and
        // inputField stays unset.
        if(client.plateforme == "Mobile") {
            inputField = GetComponent<TMP_InputField>();
            inputField.onSelect.AddListener(OpenKeyboard);
            inputField.onSelect.AddListener(delegate {client.gameManager.emojiDetector.CheckAllString(inputField);});
        }
    }

    void OpenKeyboard(string input) => client.gameManager.keyboardManager.OpenKeyboard(inputField);

    /// <summary>
    /// value 0 takes CreateImage's colour and any other value takes UpdateImage's.
    /// ColorConverter.ChangeTextColor turns that colour into the preview text colour.
    /// </summary>
    public void UpdatePreviewTextColor(int value)
    {
        textPreview.color = colorConverter.ChangeTextColor(value == 0 ? CreateImage.color : UpdateImage.color);
    }
}

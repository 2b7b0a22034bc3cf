/*
 * Wraps Unity's GUIUtility copy buffer to write and read the system clipboard text.
 */
using UnityEngine;

public class ClipboardManager : MonoBehaviour
{
    public void CopyToClipboard(string text)
    {
        GUIUtility.systemCopyBuffer = text;
    }

    public string PasteFromClipboard()
    {
        return GUIUtility.systemCopyBuffer;
    }
}

/*
 * Holds references to a touch-screen keyboard, three input fields and WS_Client. Its Update is
 * empty, so it does nothing at run time.
 */
using UnityEngine;
using TMPro;

public class DetectKeyboard : MonoBehaviour
{
    TouchScreenKeyboard keyboard;
    [SerializeField] private TMP_InputField inputFieldCreate;
    [SerializeField] private TMP_InputField inputFieldModify;
    [SerializeField] private TMP_InputField inputFieldName;
    [SerializeField] private WS_Client ws;
    string currentTarget;
    // Update is called once per frame
    void Update()
    {
    }
}

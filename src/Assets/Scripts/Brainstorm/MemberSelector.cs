using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MemberSelector : MonoBehaviour
{
    public Toggle toggle;
    public TMP_Dropdown dropdown;
    public int idMember;
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start() { }

    // Update is called once per frame
    void Update() { }

    /// <summary>
    /// Sets the first TextMeshProUGUI found under the toggle; throws if the toggle has none.
    /// </summary>
    public void SetText(string text)
    {
        toggle.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }
}

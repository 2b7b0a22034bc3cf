using UnityEngine;

/// <summary>
/// The settings panel of a section : modify or delete the section it was opened on
/// </summary>
public class SectionSettings : MonoBehaviour
{
    public GameObject section;
    [SerializeField] private SectionManager sectionManager;

    public void SectionSettingsInteraction(GameObject obj)
    {
        switch (obj.name)
        {
            case "Modify":
                sectionManager.SetModifyPanel(section);
                break;

            case "Delete":
                sectionManager.DestroyLocalSection(section);
                break;
        }
    }
}

using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneBuilder;

/// <summary>
/// The sections of the board : the section prefab that SectionManager draws and receives
/// </summary>
public static partial class BoardScene
{
    static partial void BuildSections()
    {
        Set(sectionManager, "sectionPrefab", SectionPrefab());

        // The modify panel : its name field, colour buttons and confirm call the section manager (the inspector's listeners)
        Transform modifyPanel = canvas.Find("ModifySectionPanel");
        TMP_InputField nameField = modifyPanel.Find("SectionName").GetComponent<TMP_InputField>();
        nameField.onValueChanged.AddListener(_ => sectionManager.newName((TextMeshProUGUI)nameField.textComponent));
        Image preview = modifyPanel.Find("SectionColor").GetComponent<Image>();
        Color[] colors = { new Color(0.8f, 0.3f, 0.3f), new Color(0.8f, 0.7f, 0.2f), new Color(0.3f, 0.7f, 0.3f), new Color(0.3f, 0.5f, 0.8f) };
        for (int i = 0; i < colors.Length; i++)
        {
            Button colorButton = Button("Color" + i, modifyPanel, -150 + i * 100, -100, 60, 60);
            colorButton.image.color = colors[i];
            colorButton.onClick.AddListener(() => { sectionManager.NewColor(colorButton.image); preview.color = colorButton.image.color; });
        }
        Button confirm = Button("ConfirmButton", modifyPanel, 0, -170);
        confirm.onClick.AddListener(sectionManager.SetNewValue);
        confirm.onClick.AddListener(() => modifyPanel.gameObject.SetActive(false));
    }

    #region PREFABS
    /// <summary>
    /// A section : its area (sliced sprite) first, so that it is the first sprite found, then its name over a background,
    /// the mask, the parent of the notes and sections put into it, its settings anchor. Its collider stays off until drawn
    /// </summary>
    static GameObject SectionPrefab()
    {
        GameObject section = Prefab("Section", typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(SectionObject));
        section.layer = LayerMask.NameToLayer("Section");
        section.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        BoxCollider2D collider = section.GetComponent<BoxCollider2D>();
        collider.isTrigger = true;
        collider.enabled = false;
        Transform s = section.transform;

        SpriteRenderer area = Add<SpriteRenderer>("AreaCenter", s);
        area.drawMode = SpriteDrawMode.Sliced;
        area.sprite = Sprite.Blank("Section");
        area.color = new Color(0.8f, 0.8f, 0.8f);

        TextMeshPro name = Obj("Name", s, typeof(RectTransform), typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        name.fontSize = 0.5f;
        name.GetComponent<RectTransform>().sizeDelta = new Vector2(2, 0.5f);
        GameObject nameBackground = Obj("Background", name.transform, typeof(RectTransform), typeof(SpriteRenderer));
        nameBackground.transform.localScale = new Vector3(0.1f, 0.1f, 1);
        nameBackground.GetComponent<SpriteRenderer>().drawMode = SpriteDrawMode.Sliced;
        nameBackground.GetComponent<SpriteRenderer>().sprite = Sprite.Blank("SectionName");
        nameBackground.GetComponent<RectTransform>().sizeDelta = new Vector2(1.5f, 5);

        SectionObject sectionObject = section.GetComponent<SectionObject>();
        sectionObject.sectionCollider = collider;
        sectionObject.sectionMask = Obj("Mask", s).transform;
        sectionObject.notesParentInSection = Obj("Notes", s).transform;
        Set(sectionObject, "areaCenterRenderer", area);
        Set(sectionObject, "sectionName", name.GetComponent<RectTransform>());
        Set(sectionObject, "settingsAnchor", Obj("SettingsAnchor", s).transform);
        return section;
    }
    #endregion
}

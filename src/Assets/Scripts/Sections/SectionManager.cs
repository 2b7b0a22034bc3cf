/*
 * Lets a user draw rectangular sections by click-and-drag, and syncs every created, edited or
 * destroyed section with other clients as JSON over the websocket client. StartSectionCreation
 * locks the camera and stretches managerCollider over the current view so the OnMouse handlers
 * receive the gesture. OnMouseDown spawns a prefab, OnMouseDrag resizes it, and OnMouseUp clamps
 * it, stores its properties and sends "new section". Messages from others arrive in
 * SectionReceived, which dispatches on the same action strings and reconciles child membership by
 * comparing id lists. The cached component fields always describe the last section passed through
 * ActiveSectionVariable, so each method that edits a section first sets instance and calls it.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The OnMouseDown, OnMouseDrag and OnMouseUp methods are Unity callbacks raised for clicks on this
/// GameObject's collider.
/// </summary>
public class SectionManager : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] Camera cam;
    [SerializeField] CameraController cameraController;

    [Header("Section Mode")]
    [SerializeField] GameObject sectionImageBorder;
    [SerializeField] Button sectionModeBtn;

    [Header("Server")]
    [SerializeField] WS_Client ws;
    public GameManager gameManager;

    [Header("Section")]
    [SerializeField] GameObject instance;
    /// <summary>
    /// These serialized references are overwritten by ActiveSectionVariable with the matching
    /// components of instance. The inspector values only hold until the first section is handled.
    /// </summary>
    [SerializeField] TextMeshPro sectionText;
    [SerializeField] RectTransform sectionTextRect;
    [SerializeField] RectTransform textBackgroundRect;
    [SerializeField] SpriteRenderer textBackgroundRenderer;

    [SerializeField] GameObject sectionPrefab;
    [SerializeField] SpriteRenderer sectionSpriteRenderer;

    /// <summary>
    /// Holds the SectionProperties that are sent and received, and the temporary add/remove child
    /// lists that SectionReceived fills.
    /// </summary>
    SectionObject sectionObject;
    /// <summary>
    /// Scaled to the sprite size, so the mask follows the drawn rectangle. While dragging it can
    /// get a negative scale.
    /// </summary>
    Transform sectionMask;
    
    /// <summary>
    /// Number shown in the default name "Section N". It counts up on every local draw and is raised
    /// to the highest number found in any received id.
    /// </summary>
    int globalSectionsNumber;
    /// <summary>
    /// Suffix of the ids this member creates. It is only raised by received ids whose member prefix
    /// equals gameManager.idMember. Example: receiving "m1#Section5" as member "m2" lifts the
    /// global counter to 5 but leaves this one unchanged.
    /// </summary>
    int localSectionsNumber;

    public GameObject sectionParent;

    [Header("Panel")]
    public SectionPanel sectionPanel;
    [SerializeField] GameObject modifySectionPanel;
    [SerializeField] TMP_InputField sectionTextPanel;
    [SerializeField] Image sectionImagePanel;

    // Instanciate
    Vector3 areaStartPosition;

    // Drag
    Vector3 ActualMousePosition;

    // Color Converter
    float ratioX;
    /// <summary>
    /// Proportions between the collider size set in the editor and the starting orthographic size.
    /// Computed once in Start.
    /// </summary>
    float ratioY;
    /// <summary>
    /// Converts between Color and the string form stored in SectionProperties.color and sent over
    /// the network.
    /// </summary>
    ColorConverter colorConverter;

    // Mouse or Touchscreen
    bool ClickWithMouse;

    /// <summary>
    /// managerCollider catches the creation gesture. sectionCollider is replaced with the current
    /// section's own collider.
    /// </summary>
    [Header("Collider")]
    [SerializeField] BoxCollider2D managerCollider;
    [SerializeField] BoxCollider2D sectionCollider;

    public NewNoteSystemManager newNoteSystemManager;

    private void Start()
    {
        gameManager = FindFirstObjectByType<GameManager>();
        ws = FindFirstObjectByType<WS_Client>();
        colorConverter = FindFirstObjectByType<ColorConverter>();
        newNoteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();

        // StartSectionCreation multiplies these ratios by the current orthographic size, so the
        // collider covers the same share of the view after zooming. Example: size 20 at
        // orthographicSize 5 gives ratio 4; zoomed out to 10, the collider becomes 40 wide.
        ratioX = managerCollider.size.x / cam.orthographicSize;
        ratioY = managerCollider.size.y / cam.orthographicSize;

        // The role check runs only once here. A role change after Start does not update the
        // button.
        sectionModeBtn.interactable = gameManager.userRole.createSection;
    }

    public void StartSectionCreation()
    {
        // The camera is locked so the drag draws a section instead of panning the view.
        cameraController.SetCanMove(false);
        // Centres the collider on the camera. The camera's z is dropped by the conversion to
        // Vector2.
        managerCollider.offset = cam.transform.position;
        managerCollider.size = new Vector2(cam.orthographicSize * ratioX, cam.orthographicSize * ratioY);
        managerCollider.enabled = true;
    }

    /// <summary>
    /// Called from OnMouseUp, so each StartSectionCreation allows exactly one drawn section.
    /// </summary>
    public void EndSectionCreation()
    {
        cameraController.SetCanMove(true);
        managerCollider.enabled = false;
    }

    #region Events

    private void OnMouseDown()
    {
        // A fresh prefab per gesture, placed at z = 1. The drag handler keeps every later position
        // at that depth too.
        instance = Instantiate(sectionPrefab, new Vector3(0, 0, 1), Quaternion.identity);
        // The root object is created lazily and shared with sections received from the network.
        if (!sectionParent)
        {
            sectionParent = new GameObject("--- SECTIONS ---");
        }
        instance.transform.SetParent(sectionParent.transform);

        globalSectionsNumber++;
        localSectionsNumber++;

        // Must run before any of the fields below are used; otherwise they would still point at
        // the previously handled section.
        ActiveSectionVariable();

        // Touch is checked before the mouse. ClickWithMouse records the source so OnMouseDrag
        // reads the same input.
        if (Input.touchCount > 0)
        {
            ClickWithMouse = false;
            ActualMousePosition = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
        else if (Input.GetMouseButtonDown(0))
        {
            ClickWithMouse = true;
            ActualMousePosition = cam.ScreenToWorldPoint(UnityEngine.InputSystem.Mouse.current.position.ReadValue());
        }

        // The press point becomes the fixed corner of the rectangle. The current pointer is the
        // opposite corner.
        areaStartPosition = ActualMousePosition;
        sectionText.transform.position = new Vector2(0, ActualMousePosition.y - 0.3f);
        sectionText.text = "Section " + globalSectionsNumber;

        // The initial colour is taken from the prefab's sprite and copied to the label background.
        sectionObject.sectionProperties.color = colorConverter.ColorToString(sectionSpriteRenderer.color);
        textBackgroundRenderer.color = sectionSpriteRenderer.color;
    }

    private void OnMouseDrag()
    {
        // Reads the pointer from the source chosen in OnMouseDown. With touch this uses the first
        // touch only.
        if (!ClickWithMouse)
            ActualMousePosition = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
        else
            ActualMousePosition = cam.ScreenToWorldPoint(UnityEngine.InputSystem.Mouse.current.position.ReadValue());

        // The section is centred midway between the two corners. Example: start (0,0) and pointer
        // (4,-2) give centre (2,-1).
        instance.transform.position = areaStartPosition + (ActualMousePosition - areaStartPosition)/ 2;
        instance.transform.position = new Vector3(instance.transform.position.x, instance.transform.position.y, 1);

        // The size is signed, so dragging left or down gives negative components. In the example
        // above it is (4,-2).
        sectionSpriteRenderer.size = ActualMousePosition - areaStartPosition;
        sectionMask.localScale = sectionSpriteRenderer.size;

        // The collider needs positive extents, so each component is made absolute: (4,-2) becomes
        // (4,2).
        sectionCollider.size = new Vector2(Mathf.Abs(sectionSpriteRenderer.size.x), Mathf.Abs(sectionSpriteRenderer.size.y));

        // The label sits 0.1 above the top edge. For a height of 2 that is y = 1.1 in local space.
        sectionText.transform.localPosition = new Vector2(0, sectionCollider.size.y / 2 + 0.1f);

        sectionTextRect.sizeDelta = new Vector2(sectionCollider.size.x, sectionTextRect.sizeDelta.y);

        // The background width is ten times the smaller of the rect width and the text's preferred
        // width, plus 1.5. Example: width 4 and preferred width 2.5 give 2.5 * 10 + 1.5 = 26.5.
        textBackgroundRect.sizeDelta = sectionTextRect.sizeDelta.x < sectionText.preferredWidth ? 
                                        new Vector2(sectionTextRect.sizeDelta.x * 10 + 1.5f, textBackgroundRect.sizeDelta.y) : 
                                        new Vector2(sectionText.preferredWidth * 10 + 1.5f, textBackgroundRect.sizeDelta.y);

        textBackgroundRenderer.size = textBackgroundRect.sizeDelta;

        // (26.5 - 1.5) / 20 equals half the text width (1.25). Subtracting half the rect width (2)
        // gives -0.75, which puts the background against the label's left side.
        textBackgroundRect.localPosition = new Vector3(((textBackgroundRect.sizeDelta.x - 1.5f) / 20) - (sectionTextRect.sizeDelta.x / 2), 0, 0);

        // The collider switches on at the first drag frame. A click with no drag leaves it as the
        // prefab set it.
        if (!sectionCollider.enabled)
        {
            sectionCollider.enabled = true;
        }
    }

    private void OnMouseUp()
    {
        // A side shorter than 2 units is raised to 2 by ResetSectionSize; the other side is kept.
        // Example: 5 x 1 becomes 5 x 2.
        if (sectionCollider.size.x < 2 || sectionCollider.size.y < 2)
        {
            ResetSectionSize();
        }

        EndSectionCreation();

        // The properties are rebuilt from the final geometry. The id joins the member id and the
        // local counter, so "m1" drawing its third section gives "m1#Section3". SectionReceived
        // splits ids on this same separator. The position is local to sectionParent.
        sectionObject.sectionProperties = new SectionProperties 
        { 
            name = sectionText.text, 
            id = gameManager.idMember + "#Section" + localSectionsNumber, 
            color = colorConverter.ColorToString(sectionSpriteRenderer.color), 
            position = instance.transform.localPosition, 
            size = sectionCollider.size ,
            childrenInformation = new()
        };
        // Called with false for a freshly drawn section. SectionReceived calls it with true after
        // applying remote child changes.
        sectionObject.CheckAddOrRemoveObject(false);

        sectionImageBorder.SetActive(false);

		SendNewSection();
	}

    private void SendNewSection()
    {
        // The payload mirrors the local properties. childrenInformation is embedded as a JSON
        // string produced by JsonUtility, not as a nested object.
        JObject data = new JObject
        {
            ["id"] = sectionObject.sectionProperties.id,
            ["name"] = sectionObject.sectionProperties.name,
            ["color"] = sectionObject.sectionProperties.color,
            ["position"] = new JObject
            {
                ["x"] = sectionObject.sectionProperties.position.x,
                ["y"] = sectionObject.sectionProperties.position.y,
                ["z"] = sectionObject.sectionProperties.position.z,
            },
            ["size"] = new JObject
            {
                ["x"] = sectionObject.sectionProperties.size.x,
                ["y"] = sectionObject.sectionProperties.size.y,
            },
            ["childrenInformation"] = JsonUtility.ToJson(sectionObject.sectionProperties.childrenInformation)
        };

		// The JObject is stored as a string in properties, and the whole DataEmit is then
		// serialized again. Receivers must parse properties as a second step.
		DataEmit dataEmit = new DataEmit
		{
			action = "new section",
			properties = data.ToString(),
		};

        UserLogManager.Instance.AddLog("Section created !");
		ws.SendData(JsonUtility.ToJson(dataEmit));
	}

    /// <summary>
    /// Only the id is always sent. Each flag adds its field, so a receiver treats absent fields as
    /// unchanged.
    /// </summary>
    public void SendUpdatedSection(SectionProperties actualProperties, 
        bool nameUpdated, bool colorUpdated, bool sizeUpdated, bool positionUpdated, bool childrenUpdated, 
        bool pickedUpdated, bool parentIDUpdated)
    {
        JObject data = new();

        data["id"] = actualProperties.id;
        // A pick-state change takes priority: only isPicked and position are sent under their own
        // action, and every other flag is ignored.
        if (pickedUpdated)
        {
            data["isPicked"] = actualProperties.isPicked;
            data["position"] = new JObject
            {
                ["x"] = actualProperties.position.x,
                ["y"] = actualProperties.position.y,
                ["z"] = actualProperties.position.z,
            };

            DataEmit dataEmitPicked = new()
            {
                action = "section pickState update",
                properties = data.ToString(),
            };

            ws.SendData(JsonUtility.ToJson(dataEmitPicked));
        }
        else
        {

            // Name and colour changes also add a user log entry. Position, size, children and
            // parent changes are sent silently.
            if (nameUpdated)
            {
                UserLogManager.Instance.AddLog("Section name updated !");
                data["name"] = actualProperties.name;
            }
            if (colorUpdated)
            {
                UserLogManager.Instance.AddLog("Section color updated !");
                data["color"] = actualProperties.color;
            }
            if (positionUpdated)
            {
                data["position"] = new JObject
                {
                    ["x"] = actualProperties.position.x,
                    ["y"] = actualProperties.position.y,
                    ["z"] = actualProperties.position.z,
                };
            }
            if (sizeUpdated)
            {
                data["size"] = new JObject
                {
                    ["x"] = actualProperties.size.x,
                    ["y"] = actualProperties.size.y,
                };
            }
            if (childrenUpdated)
            {
                // Serialized to a JSON string, the same way as in SendNewSection.
                data["childrenInformation"] = JsonUtility.ToJson(actualProperties.childrenInformation);
            }
            if (parentIDUpdated)
            {
                data["parentId"] = actualProperties.parentId;
            }

            // If every flag is false, the message carries only the id.
            DataEmit dataEmit = new()
            {
                action = "update section",
                properties = data.ToString(),
            };

            ws.SendData(JsonUtility.ToJson(dataEmit));
        }

        

    }

    private void SendDestroySection(SectionProperties actualProperties)
    {
        // Destruction is identified by id alone. Receivers look the section up in SectionReceived.
        JObject data = new JObject
        {
            ["id"] = actualProperties.id,
        };

		DataEmit dataEmit = new DataEmit
		{
			action = "destroy section",
			properties = data.ToString(),
		};
		UserLogManager.Instance.AddLog("Section Destroyed !");
		ws.SendData(JsonUtility.ToJson(dataEmit));
    }

    #endregion

    #region LocalGestion

    void ResetSectionSize()
    {
        // Raises only the sides that are below 2. Example: 1.2 x 3 becomes 2 x 3.
        sectionCollider.size = new Vector2(sectionCollider.size.x < 2 ? 2 : sectionCollider.size.x, sectionCollider.size.y < 2 ? 2 : sectionCollider.size.y); 
        // The sprite and mask take the clamped, always positive collider size.
        sectionSpriteRenderer.size = sectionCollider.size;
        sectionMask.localScale = sectionSpriteRenderer.size;

        sectionText.transform.localPosition = new Vector2(0, sectionCollider.size.y / 2 + 0.1f);

        sectionTextRect.sizeDelta = new Vector2(sectionCollider.size.x, sectionTextRect.sizeDelta.y);

        // Unlike OnMouseDrag, the background width here uses the text's preferred width alone,
        // without the minimum against the rect width.
        textBackgroundRect.sizeDelta = new Vector2(sectionText.preferredWidth * 10 + 1.5f, textBackgroundRect.sizeDelta.y);

        textBackgroundRenderer.size = textBackgroundRect.sizeDelta;

        // preferredWidth / 2 - rectWidth / 2 is the same left-aligned placement that OnMouseDrag
        // computes from the background size.
        textBackgroundRect.localPosition = new Vector3(sectionText.preferredWidth / 2 - (sectionTextRect.sizeDelta.x / 2), 0, 0);
    }

    void ActiveSectionVariable()
    {
        // Refreshes every cached reference from instance. All later section edits go through these
        // fields.
        sectionCollider = instance.GetComponent<SectionObject>().sectionCollider;
        sectionMask = instance.GetComponent<SectionObject>().sectionMask;
        sectionText = instance.GetComponentInChildren<TextMeshPro>();

        sectionTextRect = sectionText.GetComponent<RectTransform>();
        // The text background is expected to be the first child of the TextMeshPro object.
        textBackgroundRect = sectionText.transform.GetChild(0).GetComponent<RectTransform>();
        textBackgroundRenderer = textBackgroundRect.GetComponent<SpriteRenderer>();
        sectionObject = instance.GetComponent<SectionObject>();
        // Takes the first SpriteRenderer in the hierarchy. The section sprite must come before the
        // text background's renderer in the prefab for this to pick the right one.
        sectionSpriteRenderer = instance.GetComponentInChildren<SpriteRenderer>();

    }

    #endregion


    #region NetWorkGestion

    public void SectionReceived(SectionProperties properties, string action)
    {
        // Only notes that also carry a NoteMovement are considered as possible children.
        NoteGestion[] notes = FindObjectsByType<NoteGestion>(FindObjectsSortMode.None).Where(note => note.GetComponent<NoteMovement>()).ToArray();
        SectionObject[] sections = FindObjectsByType<SectionObject>(FindObjectsSortMode.None);
        // Null when the id is unknown, which is expected for "new section".
        SectionObject sectionTarget = sections.FirstOrDefault(item => item.sectionProperties.id == properties.id);

        switch (action)
        {
            case "new section":

                instance = Instantiate(sectionPrefab, new Vector3(0, 0, 1), Quaternion.identity);

                if (!sectionParent)
                {
                    sectionParent = new GameObject("--- SECTIONS ---");
                }
                // Splitting "m1#Section7" gives ["m1", "7"]. int.Parse throws if the suffix is not
                // an integer.
                string[] statementSectionLocal = properties.id.Split("#Section");
                int sectionNumber = int.Parse(statementSectionLocal[1]);
                // The local counter only moves for this member's own ids, so the next locally
                // drawn id does not reuse a number already seen.
                if(gameManager.idMember == statementSectionLocal[0])
                {
                    if (localSectionsNumber < sectionNumber)
                    {
                        localSectionsNumber = sectionNumber;
                    }
                }
                // The global counter follows every member's numbers, so default names continue
                // after the highest number seen.
                if( globalSectionsNumber < sectionNumber)
                {
                    globalSectionsNumber = sectionNumber;
                }
                instance.transform.SetParent(sectionParent.transform);
                // The received x and y are applied in sectionParent's space; z is forced to 1 as
                // for drawn sections.
                instance.transform.localPosition = new Vector3(properties.position.x, properties.position.y, 1);

                ActiveSectionVariable();

                sectionObject.sectionProperties = properties;
                sectionCollider.enabled = true;
                sectionCollider.size = sectionObject.sectionProperties.size;
                sectionSpriteRenderer.size = sectionObject.sectionProperties.size;
                sectionMask.localScale = sectionObject.sectionProperties.size;

                sectionText.text = sectionObject.sectionProperties.name;

                // Same label layout as ResetSectionSize, based on the received size.
                sectionText.transform.localPosition = new Vector2(0, sectionCollider.size.y / 2 + 0.1f);
                sectionTextRect.sizeDelta = new Vector2(sectionCollider.size.x, sectionTextRect.sizeDelta.y);
                textBackgroundRect.sizeDelta = new Vector2(sectionText.preferredWidth * 10 + 1.5f, textBackgroundRect.sizeDelta.y);
                textBackgroundRenderer.size = textBackgroundRect.sizeDelta;
                textBackgroundRect.localPosition = new Vector3(sectionText.preferredWidth / 2 - (sectionTextRect.sizeDelta.x / 2), 0, 0);

                sectionSpriteRenderer.color = colorConverter.StringToColor(properties.color);
                textBackgroundRenderer.color = sectionSpriteRenderer.color;

                // A non-empty parent id makes newNoteSystemManager attach the new section to that
                // parent.
                if (properties.parentId != string.Empty)
                {
                    newNoteSystemManager.CheckIfParentExists(instance, properties.parentId, false);
                }

                properties.childrenInformation = new();

                break;

            // Both update actions share one handler. Each field below is applied only when it
            // looks present.
            case "section pickState update":
            case "update section":
                // Updates for sections not present locally are dropped.
                if (!sectionTarget)
                {
                    break;
                }

                instance = sectionTarget.gameObject;
                ActiveSectionVariable();

                // A null name means the sender did not include it.
                if (properties.name != null)
                {
                    sectionText.text = properties.name;
                    sectionObject.sectionProperties.name = properties.name;
                }

                // Vector3.zero is taken as "not sent", so a section moved exactly to the origin
                // keeps its old position.
                if (properties.position != Vector3.zero)
                {
                    instance.transform.localPosition = properties.position;
                    sectionObject.sectionProperties.position = properties.position;
                }

                // Vector2.zero is likewise taken as "no size".
                if (properties.size != Vector2.zero)
                {
                    sectionCollider.size = properties.size;
                    sectionSpriteRenderer.size = properties.size;
                    sectionObject.sectionProperties.size = properties.size;
                }

                if(properties.color != null)
                {
                    sectionSpriteRenderer.color = colorConverter.StringToColor(properties.color);
                    sectionObject.sectionProperties.color = properties.color;
                    textBackgroundRenderer.color = sectionSpriteRenderer.color;
                }

                // The label is laid out again whenever position or size changed.
                if(properties.position != Vector3.zero || properties.size != Vector2.zero)
                {
                    sectionText.transform.localPosition = new Vector2(0, sectionCollider.size.y / 2 + 0.1f);
                    sectionTextRect.sizeDelta = new Vector2(sectionCollider.size.x, sectionTextRect.sizeDelta.y);
                    textBackgroundRect.sizeDelta = new Vector2(sectionText.preferredWidth * 10 + 1.5f, textBackgroundRect.sizeDelta.y);
                    textBackgroundRenderer.size = textBackgroundRect.sizeDelta;
                    textBackgroundRect.localPosition = new Vector3(sectionText.preferredWidth / 2 - (sectionTextRect.sizeDelta.x / 2), 0, 0);
                    
                }

                if(properties.isPicked != sectionObject.sectionProperties.isPicked)
                {
                    sectionObject.sectionProperties.isPicked = properties.isPicked;
                }

                // Without child information the update stops here, and CheckAddOrRemoveObject is
                // not called.
                if (properties.childrenInformation == null)
                {
                    break;
                }
                Debug.Log(properties.childrenInformation.iDList.Count + " > " + sectionObject.sectionProperties.childrenInformation.iDList.Count);
                // Comparing counts chooses the mode. A longer received list adds the missing ids,
                // a shorter one removes the extra ids, and equal counts only move children.
                // Example: local [n1] and received [n1, s2] adds s2.
                if (properties.childrenInformation.iDList.Count > sectionObject.sectionProperties.childrenInformation.iDList.Count)
                {
                    for (int i = 0; i < properties.childrenInformation.iDList.Count; i++)
                    {
                        if (!sectionObject.sectionProperties.childrenInformation.iDList.Contains(properties.childrenInformation.iDList[i]))
                        {
                            // Ids containing "Section" are treated as sections; all others are
                            // looked up as notes.
                            if (!properties.childrenInformation.iDList[i].Contains("Section"))
                            {
                                NoteGestion newNoteTarget = notes.FirstOrDefault(item => item.note.id == properties.childrenInformation.iDList[i]);
                                if (newNoteTarget)
                                {
                                    // Queued rather than reparented here; the queue is processed
                                    // by CheckAddOrRemoveObject(true) at the end of this case.
                                    sectionObject.tempChildrensToAdd.Add(newNoteTarget.gameObject);

                                    sectionObject.sectionProperties.childrenInformation.iDList.Add(newNoteTarget.note.id);
                                    // positionList is kept parallel to iDList, so both are
                                    // appended at the same index.
                                    sectionObject.sectionProperties.childrenInformation.positionList.Add(properties.childrenInformation.positionList[i]);
                                    newNoteTarget.transform.localPosition = properties.childrenInformation.positionList[i];
                                }
                            }
                            else
                            {
                                SectionObject newSectionTarget = sections.FirstOrDefault(item => item.sectionProperties.id == properties.childrenInformation.iDList[i]);
                                Debug.Log("children found : " + newSectionTarget);

                                if (newSectionTarget)
                                {
                                    sectionObject.tempChildrensToAdd.Add(newSectionTarget.gameObject);

                                    sectionObject.sectionProperties.childrenInformation.iDList.Add(newSectionTarget.sectionProperties.id);
                                    sectionObject.sectionProperties.childrenInformation.positionList.Add(properties.childrenInformation.positionList[i]);
                                    newSectionTarget.transform.localPosition = properties.childrenInformation.positionList[i];
                                }
                            }


                        }

                    }
                }
                else if (properties.childrenInformation.iDList.Count < sectionObject.sectionProperties.childrenInformation.iDList.Count)
                {
                    // Iterates backwards because entries may be removed from the list being
                    // walked.
                    for (int i = sectionObject.sectionProperties.childrenInformation.iDList.Count - 1; i >= 0; i--)
                    {
                        if (!properties.childrenInformation.iDList.Contains(sectionObject.sectionProperties.childrenInformation.iDList[i]))
                        {
                            if (!sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section"))
                            {
                                NoteGestion oldNoteTarget = notes.FirstOrDefault(item => item.note.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                if (oldNoteTarget)
                                {
                                    // A child still under notesParentInSection is queued for
                                    // removal. Otherwise only its entries in the record are
                                    // dropped.
                                    if (oldNoteTarget.gameObject.transform.parent == instance.GetComponent<SectionObject>().notesParentInSection)
                                    {
                                        sectionObject.tempChildrensToRemove.Add(oldNoteTarget.gameObject);
                                    }
                                    else
                                    {
                                        // The position is removed first because its index is
                                        // looked up in iDList, which still holds the id at that
                                        // point.
                                        sectionObject.sectionProperties.childrenInformation.positionList.RemoveAt(sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(oldNoteTarget.note.id));
                                        sectionObject.sectionProperties.childrenInformation.iDList.Remove(oldNoteTarget.note.id);
                                    }
                                    
                                }
                            }
                            else
                            {
                                SectionObject oldSectionTarget = sections.FirstOrDefault(item => item.sectionProperties.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                
                                if (oldSectionTarget)
                                {
                                    if(oldSectionTarget.gameObject.transform.parent == instance.GetComponent<SectionObject>().notesParentInSection)
                                    {
                                        sectionObject.tempChildrensToRemove.Add(oldSectionTarget.gameObject);
                                    }
                                    else
                                    {
                                        sectionObject.sectionProperties.childrenInformation.positionList.RemoveAt(sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(oldSectionTarget.sectionProperties.id));
                                        sectionObject.sectionProperties.childrenInformation.iDList.Remove(oldSectionTarget.sectionProperties.id);
                                    }    
                                }
                            }
                                
                        }
                    }
                }
                else
                {
                    // Equal counts assume both lists list the same children in the same order, so
                    // positions are compared index by index.
                    for (int i = 0; i < sectionObject.sectionProperties.childrenInformation.positionList.Count; i++)
                    {
                        if (sectionObject.sectionProperties.childrenInformation.positionList[i] != properties.childrenInformation.positionList[i])
                        {
                            // The type is judged from the received id, while the lookup uses the
                            // local id at the same index.
                            if (!properties.childrenInformation.iDList[i].Contains("Section"))
                            {
                                NoteGestion updatedNote = notes.FirstOrDefault(item => item.note.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                if (updatedNote)
                                {
                                    // The index is found again with IndexOf, so the position is
                                    // written to the entry of the child that was actually found.
                                    sectionObject.sectionProperties.childrenInformation.positionList[sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(updatedNote.note.id)] = properties.childrenInformation.positionList[i];
                                    updatedNote.transform.localPosition = properties.childrenInformation.positionList[i];
                                }
                            }
                            else
                            {
                                SectionObject updatedSection = sections.FirstOrDefault(item => item.sectionProperties.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                if (updatedSection)
                                {
                                    sectionObject.sectionProperties.childrenInformation.positionList[sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(updatedSection.sectionProperties.id)] = properties.childrenInformation.positionList[i];
                                    updatedSection.transform.localPosition = properties.childrenInformation.positionList[i];
                                }
                            }
                            
                        }
                    }
                }
                // Applies the queued additions and removals for this section.
                sectionObject.CheckAddOrRemoveObject(true);
                break;

                
            case "destroy section":
                if (!sectionTarget)
                {
                    break;
                }

                instance = sectionTarget.gameObject;
                ActiveSectionVariable();
                // true releases the children without sending anything, because the sender already
                // announced the destruction.
                UpdateChildrenWhenSectionDestroy(true);

                // Children are reparented by the call above before the section object is
                // destroyed.
                Destroy(instance);
                break;

            default:
                // Any other action string is only logged.
                Debug.Log("Unknown action: " + action);
                UserLogManager.Instance.AddLog("Action not recognized :  " + action);
                break;

        }
        
    }

    public void SetModifyPanel(GameObject actualSection)
    {
        // Selects the section that NewColor, newName and SetNewValue will act on afterwards.
        instance = actualSection;
        ActiveSectionVariable();

        modifySectionPanel.SetActive(true);

        sectionTextPanel.text = sectionObject.sectionProperties.name;
        // The panel preview shows the stored colour string converted back to a Color.
        sectionImagePanel.color = colorConverter.StringToColor(sectionObject.sectionProperties.color);
    }

    public void DestroyLocalSection(GameObject actualSection)
    {
		instance = actualSection;
		ActiveSectionVariable();

        // Children are released and announced before the destroy message is sent.
        UpdateChildrenWhenSectionDestroy();

		SendDestroySection(sectionObject.sectionProperties);
		Destroy(instance);

		// Closes the settings panel of the section that has just been destroyed.
		sectionPanel.sectionSettings.gameObject.SetActive(false);
	}



    #endregion

    #region Modify Gestion

    public void NewColor(Image newColor)
    {
        // Lightens the picked colour by adding 0.2 to each channel, with alpha defaulting to 1.
        // Example: (0.5, 0.3, 0.1) becomes (0.7, 0.5, 0.3). Channels above 0.8 end up beyond 1.
        // Only the stored string changes here; SetNewValue applies it.
        Color newColorWhitened = new Color(newColor.color.r + 0.2f, newColor.color.g + 0.2f, newColor.color.b + 0.2f);
        sectionObject.sectionProperties.color = colorConverter.ColorToString(newColorWhitened);
    }

    public void newName(TextMeshProUGUI text)
    {
        // Drops the last character of the text. An empty text makes Remove throw.
        sectionObject.sectionProperties.name = text.text.Remove(text.text.Length - 1);
    }

    /// <summary>
    /// Applies the pending name and colour to the visuals of the selected section, then sends both
    /// fields.
    /// </summary>
    public void SetNewValue()
    {
        sectionSpriteRenderer.color = colorConverter.StringToColor(sectionObject.sectionProperties.color);
        textBackgroundRenderer.color = sectionSpriteRenderer.color;

        sectionText.text = sectionObject.sectionProperties.name;
        // The background is resized from the new text's preferred width. Here 0.5 is added instead
        // of the 1.5 used elsewhere.
        textBackgroundRect.sizeDelta = new Vector2(sectionText.preferredWidth * 10 + 0.5f, textBackgroundRect.sizeDelta.y);
        textBackgroundRenderer.size = textBackgroundRect.sizeDelta;
        textBackgroundRect.localPosition = new Vector3(sectionText.preferredWidth / 2 - (sectionTextRect.sizeDelta.x / 2), 0, 0);

        SendUpdatedSection(sectionObject.sectionProperties, true, true, false, false, false, false, false);
    }

    #endregion

    //Children Gestion
    public void GetSectionByID(string sectionID, string childrenID)
    {
        // Removes one child from the named section's record and sends the updated children list.
        // An unknown section id does nothing.
        SectionObject[] sections = FindObjectsByType<SectionObject>(FindObjectsSortMode.None);
        SectionObject sectionTarget = sections.FirstOrDefault(item => item.sectionProperties.id == sectionID);

        if (sectionTarget)
        {
            // The child id must be in the list; IndexOf returns -1 otherwise and RemoveAt then
            // throws.
            int oldChildrenIndex = sectionTarget.sectionProperties.childrenInformation.iDList.IndexOf(childrenID);
            sectionTarget.sectionProperties.childrenInformation.iDList.RemoveAt(oldChildrenIndex);
            sectionTarget.sectionProperties.childrenInformation.positionList.RemoveAt(oldChildrenIndex);
            SendUpdatedSection(sectionTarget.sectionProperties, false, false, false, false, true, false, false);
        }
    }

    void UpdateChildrenWhenSectionDestroy(bool receiveSection = false)
    {
        // Walks the transform children backwards because each one is reparented away in the loop.
        // Child index i is also used in iDList, so the children order must match the list order.
        for (int i = sectionObject.notesParentInSection.childCount - 1; i >= 0; i--)
        {
            if (sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section"))
            {
                // Freed child sections become top-level: no parent id, parented to the sections
                // root, and no longer flagged as in a section.
                sectionObject.notesParentInSection.GetChild(i).GetComponent<SectionObject>().sectionProperties.parentId = string.Empty;
                sectionObject.notesParentInSection.GetChild(i).GetComponent<SectionObject>().actualSectionParent = sectionParent.transform;
                sectionObject.notesParentInSection.GetChild(i).GetComponent<SectionObject>().inSection = false;
            }
            else
            {
                // Freed notes lose their parent id and their link to this section.
                sectionObject.notesParentInSection.GetChild(i).GetComponent<NoteGestion>().note.parentId = string.Empty;
                sectionObject.notesParentInSection.GetChild(i).GetComponent<NoteMovement>().noteInSection = false;
                sectionObject.notesParentInSection.GetChild(i).GetComponent<NoteMovement>().actualSectionObject = null;
            }


            // Message that clears the child's parent on other clients.
            JObject data = new()
            {
                ["id"] = sectionObject.sectionProperties.childrenInformation.iDList[i],
                ["parentId"] = string.Empty,
            };

            // Sent only for local destruction. The action string depends on whether the child id
            // names a section or a note.
            if (!receiveSection) newNoteSystemManager.SendNote(sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section") ? "update section" : "update note", data.ToString());

            // Reparents the child to the sections root or the notes root, which removes it from
            // this loop's remaining count.
            sectionObject.notesParentInSection.GetChild(i).SetParent(sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section") ? sectionParent.transform : newNoteSystemManager.notesParent.transform);
        }
    }
}

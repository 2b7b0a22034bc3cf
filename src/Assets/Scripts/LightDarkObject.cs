/*
 * Recolors one component on its GameObject to follow a light or dark theme stored in PlayerPrefs
 * under "Mode". A value of 0 means light, and the change handlers treat every other value as dark.
 * objectType chooses the handler: OnEnable runs it at once and subscribes it to
 * LightDarkModeManager.OnChangeColorMode, and OnDisable removes that subscription, so an object
 * hidden during a theme change catches up when enabled again. Every handler reads the preference
 * again instead of trusting currentMode. All handlers are virtual, so subclasses can change the
 * colors while keeping this wiring.
 */
using LeTai.TrueShadow;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LightDarkObject : MonoBehaviour
{     
     [Header("Color")]
     [SerializeField] protected Color darkColor;
     [SerializeField] protected Color LightColor;
     /// <summary>
     /// Selects which component must be present, since each handler fetches it with GetComponent.
     /// For example, Text needs a TextMeshProUGUI and Camera needs a Camera.
     /// </summary>
     [SerializeField] protected Type objectType;
     
     /// <summary>
     /// Last color computed by a handler; the shadow and complex-image handlers leave it untouched.
     /// </summary>
     protected Color nextColor;

     /// <summary>
     /// Cached copy of the preference, refreshed by every handler call and exposed through
     /// GetCurrentMode.
     /// </summary>
     [SerializeField] protected int currentMode;

     [Header("Icon")]
     [SerializeField] protected Sprite lightIcon;
     [SerializeField] protected Sprite darkIcon;

     [Header("Complex Image")]
     [SerializeField] protected Sprite complexImageDark;
     [SerializeField] protected Sprite complexImageLight;
     
     protected Sprite nextImage;
     protected Sprite nextIcon;
     
     protected virtual void Start()
     {
          // PlayerPrefs.GetInt returns 0 when the key has never been set, so a fresh install
          // starts in light mode.
          currentMode = PlayerPrefs.GetInt("Mode");
          // Values other than 0 and 1 leave nextColor unset here, but OnEnable, which runs before
          // Start, has already applied a color using the dark branch.
          if (currentMode != 0 && currentMode != 1)
               return;
          nextColor = (currentMode == 0) ? LightColor : darkColor;
     }
     public Color GetLightColor()
     {
          return LightColor;
     }
     public Color GetDarkColor()
     {
          return darkColor;
     }
     public int GetCurrentMode()
     {
          return currentMode;
     }
     public Type GetObjectType()
     {
          return objectType;
     }
     
     protected virtual void OnEnable()
     {
          // Each case applies the handler first and then subscribes it, so the object is right
          // immediately and on every later change. objectType must not change while enabled,
          // because OnDisable unsubscribes the handler for the current value and the earlier one
          // would stay registered.
          switch (objectType)
          {
               case LightDarkObject.Type.Text:
                    ChangeTextMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeTextMode;
                    break;
               case LightDarkObject.Type.Image:
                    ChangeImageMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeImageMode;
                    break;
               case LightDarkObject.Type.Camera:
                    ChangeCameraMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeCameraMode;
                    break;
               case LightDarkObject.Type.RawImage:
                    ChangeRawImageMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeRawImageMode;
                    break;
               case LightDarkObject.Type.Icon:
                    ChangeIconMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeIconMode;
                    break;
               case LightDarkObject.Type.Sprite:
                    ChangeSpriteMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeSpriteMode;
                    break;
               case LightDarkObject.Type.Shadow:
                    ChangeShadowMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeShadowMode;
                    break;
               case LightDarkObject.Type.Text3D:
                    ChangeText3DMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeText3DMode;
                    break;
               case LightDarkObject.Type.Outline:
                    ChangeOutlineMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeOutlineMode;
                    break;
               case LightDarkObject.Type.ComplexImage:
                    ChangeComplexImageMode();
                    LightDarkModeManager.OnChangeColorMode += ChangeComplexImageMode;
                    break;
          }
     }
     
     protected virtual void OnDisable()
     { 
          switch (objectType)
          {
               case LightDarkObject.Type.Text:
                    LightDarkModeManager.OnChangeColorMode -= ChangeTextMode;
                    break;
               case LightDarkObject.Type.Image:
                    LightDarkModeManager.OnChangeColorMode -= ChangeImageMode;
                    break;
               case LightDarkObject.Type.Camera:
                    LightDarkModeManager.OnChangeColorMode -= ChangeCameraMode;
                    break;
               case LightDarkObject.Type.RawImage:
                    LightDarkModeManager.OnChangeColorMode -= ChangeRawImageMode;
                    break;
               case LightDarkObject.Type.Icon:
                    LightDarkModeManager.OnChangeColorMode -= ChangeIconMode;
                    break;
               case LightDarkObject.Type.Sprite:
                    LightDarkModeManager.OnChangeColorMode -= ChangeSpriteMode;
                    break;
               case LightDarkObject.Type.Shadow:
                    LightDarkModeManager.OnChangeColorMode -= ChangeShadowMode;
                    break;
               case LightDarkObject.Type.Text3D:
                    LightDarkModeManager.OnChangeColorMode -= ChangeText3DMode;
                    break;
               case LightDarkObject.Type.Outline:
                    // The Outline case also applies the current color once more before
                    // unsubscribing.
                    ChangeOutlineMode();
                    LightDarkModeManager.OnChangeColorMode -= ChangeOutlineMode;
                    break;
               case LightDarkObject.Type.ComplexImage:
                    LightDarkModeManager.OnChangeColorMode -= ChangeComplexImageMode;
                    break;
          }
     }
     
     #region Functions to Change Object Color
     protected virtual void ChangeTextMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          // Needs a TextMeshProUGUI; the Text3D handler below targets the 3D TextMeshPro instead.
          GetComponent<TextMeshProUGUI>().color = nextColor;
     }
     protected virtual void ChangeText3DMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<TextMeshPro>().color = nextColor;
     }

     protected virtual void ChangeImageMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<Image>().color = nextColor;
     }
     
     protected virtual void ChangeRawImageMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<RawImage>().color = nextColor;
     }
     
     protected virtual void ChangeCameraMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          // Camera mode colors the camera background rather than a UI element.
          GetComponent<Camera>().backgroundColor = nextColor;
     }

     protected virtual void ChangeIconMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // Icon swaps the sprite and also tints the same Image.
          nextIcon = (currentMode == 0) ? lightIcon : darkIcon;
          GetComponent<Image>().sprite = nextIcon;
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<Image>().color = nextColor;
     }
     
     protected virtual void ChangeSpriteMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<SpriteRenderer>().color = nextColor;
     }
     
     protected virtual void ChangeShadowMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // Every TrueShadow on the object is visited, but only inset shadows get the theme color;
          // outer shadows keep theirs.
          TrueShadow[] trueShadowList = GetComponents<TrueShadow>();
          foreach (TrueShadow shadow in trueShadowList)
          {
               if (shadow.Inset)
               {
                    shadow.Color = (currentMode == 0) ? LightColor : darkColor;
               }
          }
     }

     protected virtual void ChangeOutlineMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<UnityEngine.UI.Outline>().effectColor = nextColor;
     }

     protected virtual void ChangeComplexImageMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // Only the sprite is swapped here, and the Image color stays as it was.
          nextImage = (currentMode == 0) ? complexImageLight : complexImageDark;
          GetComponent<Image>().sprite = nextImage;
     }
     #endregion
     
     #region Enum
     /// <summary>
     /// Unity stores enum fields by numeric value, so inserting or reordering members would shift
     /// the type of every object already configured in scenes and prefabs.
     /// </summary>
     public enum Type
     {
          Text,
          Image,
          RawImage,
          Camera,
          Icon,
          Sprite,
          Shadow,
          Text3D,
          Outline,
          ComplexImage
     }
     #endregion
}

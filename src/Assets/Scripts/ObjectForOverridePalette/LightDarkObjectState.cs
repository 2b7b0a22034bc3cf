/*
 * Extends LightDarkObject with a second light and dark color pair, selected by a boolean state.
 * Only the Text and Image handlers consult that state; every other type computes exactly as the
 * base class does. SetState only stores the flag, so the new pair shows up the next time a handler
 * runs, either on the next OnChangeColorMode event or when the object is enabled again. OnEnable
 * and OnDisable repeat the base wiring and subscribe the overridden handlers.
 */
using UnityEngine;

public class LightDarkObjectState : LightDarkObject
{
     /// <summary>
     /// False by default, so an object that never receives SetState uses the first pair.
     /// </summary>
     bool secondState = false;

     [Header("Second Color")]
     [SerializeField] protected Color secondDarkColor;
     [SerializeField] protected Color secondLightColor;

     protected override void Start()
     {
          base.Start();
     }

     /// <summary>
     /// Nothing is recolored here; the flag takes effect on the next theme event or re-enable.
     /// </summary>
     public void SetState(bool state)
     {
          secondState = state;
     }

     public Color GetSecondLightColor()
     {
          return secondLightColor;
     }
     
     public Color GetSecondDarkColor()
     {
          return secondDarkColor;
     }
     
     /// <summary>
     /// Each case applies the handler immediately and then subscribes it. Because the handlers are
     /// virtual, the base OnEnable would register these same overrides.
     /// </summary>
     protected override void OnEnable()
     {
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
     /// <summary>
     /// Unsubscribes according to the current objectType, mirroring OnEnable.
     /// </summary>
     protected override void OnDisable()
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
                    // As in the base class, Outline reapplies its color once before unsubscribing.
                    ChangeOutlineMode();
                    LightDarkModeManager.OnChangeColorMode -= ChangeOutlineMode;
                    break;
               case LightDarkObject.Type.ComplexImage:
                    LightDarkModeManager.OnChangeColorMode -= ChangeComplexImageMode;
                    break;
          }
     }

     #region Functions to Change Object Color
     protected override void ChangeTextMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // The conditional is nested, testing state first and mode second. State true with mode 0
          // gives secondLightColor, and state true with any other mode gives secondDarkColor.
          // State false falls back to LightColor or darkColor by the same mode test.
          nextColor = secondState ? currentMode == 0 ? secondLightColor : secondDarkColor : currentMode == 0 ? LightColor : darkColor;
          GetComponent<TMPro.TextMeshProUGUI>().color = nextColor;
     }
     protected override void ChangeText3DMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // Text3D ignores secondState and uses the first pair.
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<TMPro.TextMeshPro>().color = nextColor;
     }

     protected override void ChangeImageMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // Uses the same state-then-mode choice as the 2D text handler, applied to the Image
          // tint.
          nextColor = secondState ? currentMode == 0 ? secondLightColor : secondDarkColor : currentMode == 0 ? LightColor : darkColor;
          GetComponent<UnityEngine.UI.Image>().color = nextColor;
     }
     
     protected override void ChangeRawImageMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // RawImage, like the Camera, Sprite and Outline handlers below, ignores secondState.
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<UnityEngine.UI.RawImage>().color = nextColor;
     }
     
     protected override void ChangeCameraMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<Camera>().backgroundColor = nextColor;
     }

     protected override void ChangeIconMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // Icons swap sprite and tint by mode only.
          nextIcon = (currentMode == 0) ? lightIcon : darkIcon;
          GetComponent<UnityEngine.UI.Image>().sprite = nextIcon;
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<UnityEngine.UI.Image>().color = nextColor;
     }
     
     protected override void ChangeSpriteMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<SpriteRenderer>().color = nextColor;
     }
     
     protected override void ChangeShadowMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          LeTai.TrueShadow.TrueShadow[] trueShadowList = GetComponents<LeTai.TrueShadow.TrueShadow>();
          foreach (LeTai.TrueShadow.TrueShadow shadow in trueShadowList)
          {
               // Only inset shadows change, and they take the first pair.
               if (shadow.Inset)
               {
                    shadow.Color = (currentMode == 0) ? LightColor : darkColor;
               }
          }
     }

     protected override void ChangeOutlineMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          nextColor = (currentMode == 0) ? LightColor : darkColor;
          GetComponent<UnityEngine.UI.Outline>().effectColor = nextColor;
     }

     protected override void ChangeComplexImageMode()
     {
          currentMode = PlayerPrefs.GetInt("Mode");
          // This is a sprite-only swap; secondState has no effect on complex images.
          nextImage = (currentMode == 0) ? complexImageLight : complexImageDark;
          GetComponent<UnityEngine.UI.Image>().sprite = nextImage;
     }
     #endregion
}

/*
 * Flips the animation state and enables the close collider exactly when the panel's new state is
 * true.
 */
using UnityEngine;

public class SettingBtn : MonoBehaviour
{
     public FlexibleAnimationController animationController;
     public BoxCollider2D closeUiView;
     public void TogglePanel()
     {
          bool actualState = animationController.GetAnimationState();
          animationController.SetAnimationState(!actualState);
          closeUiView.enabled = !actualState;
     }
}

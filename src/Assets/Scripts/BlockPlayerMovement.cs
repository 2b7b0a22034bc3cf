/*
 * While active, it enables the close-UI collider and stops all camera movement; disabling it
 * restores movement.
 */
using UnityEngine;

public class BlockPlayerMovement : MonoBehaviour
{
    public CameraController cameraController;
    public BoxCollider2D closeUICollider;

    void OnEnable()
    {
        if (!closeUICollider.enabled) closeUICollider.enabled = true;
        cameraController.SetAllMovement(false);
    }

    private void OnDisable()
    {
        cameraController.SetAllMovement(true);
    }
}

/*
 * Builds two input action maps by hand. The right mouse button is a "MoveMouse" button and the
 * scroll's y axis is a "ZoomMouse" value. Enable and Disable switch both maps together. Move and
 * Zoom return small wrappers that find each action by name.
 */
using UnityEngine.InputSystem;

/// <summary>
/// The camera's input actions (the shape of the Input System's generated class)
/// </summary>
public class CameraControls
{
    private readonly InputActionMap m_Move;
    private readonly InputActionMap m_Zoom;

    public CameraControls()
    {
        m_Move = new InputActionMap("Move");
        m_Move.AddAction("MoveMouse", InputActionType.Button, "<Mouse>/rightButton");
        m_Zoom = new InputActionMap("Zoom");
        m_Zoom.AddAction("ZoomMouse", InputActionType.Value, "<Mouse>/scroll/y");
    }

    public void Enable()
    {
        m_Move.Enable();
        m_Zoom.Enable();
    }

    public void Disable()
    {
        m_Move.Disable();
        m_Zoom.Disable();
    }

    public MoveActions Move => new MoveActions(this);
    public ZoomActions Zoom => new ZoomActions(this);

    public struct MoveActions
    {
        private readonly CameraControls m_Wrapper;
        public MoveActions(CameraControls wrapper) { m_Wrapper = wrapper; }
        /// <summary>
        /// Each access creates a new wrapper and looks the action up by name; it fires only after
        /// Enable.
        /// </summary>
        public InputAction MoveMouse => m_Wrapper.m_Move.FindAction("MoveMouse");
    }

    public struct ZoomActions
    {
        private readonly CameraControls m_Wrapper;
        public ZoomActions(CameraControls wrapper) { m_Wrapper = wrapper; }
        public InputAction ZoomMouse => m_Wrapper.m_Zoom.FindAction("ZoomMouse");
    }
}

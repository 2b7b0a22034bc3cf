/// <summary>
/// Index of the cursor in CursorManager's lists
/// </summary>
public enum CursorType
{
    Default,
    Pointer,
    Text,
    Resize,
    Grab,
    Forbidden,
    ScrollUpLeft,
    ScrollUp,
    ScrollUpRight,
    ScrollLeft,
    ScrollRight,
    ScrollDownLeft,
    ScrollDown,
    ScrollDownRight
}

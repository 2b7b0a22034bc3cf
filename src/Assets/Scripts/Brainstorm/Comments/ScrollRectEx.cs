using UnityEngine.UI;

/// <summary>
/// The comments list's ScrollRect, the comments hand it their scroll (HoverPassTrough)
/// </summary>
public class ScrollRectEx : ScrollRect
{
}

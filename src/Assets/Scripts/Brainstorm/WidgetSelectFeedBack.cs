using UnityEngine;

public class WidgetSelectFeedBack : MonoBehaviour
{
    // No widget selected anymore
    public void Reset()
    {
        gameObject.SetActive(false);
    }
}

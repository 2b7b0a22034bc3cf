/*
 * Runs the GoogleCalendarUnity Calendar's Main once when this component starts.
 */
using UnityEngine;
using GoogleCalendarUnity;

public class CallCalendar : MonoBehaviour
{
    Calendar calendar = new Calendar();

    void Start()
    {
        calendar.Main();
    }
}

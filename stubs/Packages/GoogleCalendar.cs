// Stand-in for GoogleCalendarUnity (not the package): the calendar needs a Google sign-in, a service that is not
// rebuilt here, so Main() only says so in the log.
using UnityEngine;

namespace GoogleCalendarUnity
{
    public class Calendar
    {
        public void Main() => Debug.Log("Calendar: Google sign-in is not available (stand-in), no events read.");
    }
}

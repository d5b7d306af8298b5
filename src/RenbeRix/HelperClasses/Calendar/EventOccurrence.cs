using EvbeDex.Standards.Calendaring;
using System.Web;
using System.Globalization;
using System;

namespace RenbeRix.HelperClasses.Calendar
{
  /// <summary>
  /// One calendar occurrence as shown in the web views.
  /// </summary>
  [Serializable]
  public class EventOccurrence
  {
    /// <summary>
    /// event occurs all day
    /// </summary>
    public bool IsAllDay { get; set; }
    /// <summary>
    /// event is a recurring event
    /// </summary>
    public bool IsRecurring { get; set; }
    /// <summary>
    /// UTC start date and time
    /// </summary>
    public DateTime Start { get; set; }
    /// <summary>
    /// UTC end date and time
    /// </summary>
    public DateTime End { get; set; }
    /// <summary>
    /// Event UID
    /// </summary>
    public String Uid { get; set; }
    /// <summary>
    /// text to display next to calandar icon
    /// </summary>
    public String Text { get; set; }
    /// <summary>
    /// hover text for calendar icon
    /// </summary>
    public String HoverText { get; set; }
    /// <summary>
    /// url to edit page
    /// </summary>
    public String Url { get; set; }
    /// <summary>
    /// Is something planned for event time
    /// </summary>
    public Transparencies Transparent { get; set; }
    /// <summary>
    /// background colour of the event (its calendar's colour)
    /// </summary>
    public String Color { get; set; }
    /// <summary>
    /// text colour readable on Color
    /// </summary>
    public String TextColor { get; set; }
    /// <summary>
    /// key of the event's context menu entry
    /// </summary>
    public String MenuKey { get; set; }
  }

  /// <summary>
  /// Event occurrence with layout details for the daily and weekly calendar views
  /// </summary>
  [Serializable]
  public class DailyEventOccurrence : EventOccurrence
  {
    /// <summary>
    /// CSS class for event
    /// </summary>
    public String CssClass { get; set; }
    /// <summary>
    /// start hour of the event
    /// </summary>
    public int HourStart { get; set; }
    /// <summary>
    /// start minutes, used for calendar display
    /// </summary>
    public int MinuteStart { get; set; }
    /// <summary>
    /// Duration of event, used for calendar display
    /// </summary>
    public float Duration { get; set; }
    /// <summary>
    /// number of events scheduled at same time (includes yourself)
    /// </summary>
    public int MaxConcurringEvents { get; set; }
    /// <summary>
    /// At what position does your event fall, used for width and horizontal placement when multiple events fall in the same time frame
    /// </summary>
    public int Column { get; set; }
    /// <summary>
    /// used for event width when multiple events fall in the same time period
    /// </summary>
    public int ColumnsWide { get; set; }
  }
}

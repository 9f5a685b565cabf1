/*
 * Holds the event box's state. The end date is a tick count stored as a string, and isWoodenBox is
 * true whenever GameManager.isEventOne is false.
 */
using System;

public class EventData
{
    public string lastOpenEventBoxTime = "0";
    public int openCount;
    public string EventEndDate = new DateTime(2099, 1, 1).Ticks.ToString();

    public bool isWoodenBox
    {
        get { return !GameManager.Get().isEventOne; }
    }
}

// Stand-in for Unbiased Time (the real plug-in is not available): the clock at start-up plus the simulated time since.
using System;
using UnityEngine;

public class UnbiasedTime
{
    static UnbiasedTime instance;
    readonly DateTime start = DateTime.Now.AddSeconds(-Time.time);

    public static UnbiasedTime Instance
    {
        get { return instance ??= new UnbiasedTime(); }
    }

    public DateTime Now()
    {
        return start.AddSeconds(Time.time);
    }
}

using UnityEngine;
using System;

/** A simple call to determine if it's your first time today and how long since your last visit/launch*/
public class DayCounter : Saveable
{
    /** The date of your last visit */
    DateTime lastVisit;
    /** The date of your visit now - or whether you got around to shutting the app down*/
    DateTime thisVisit;

    /** the time between thisVisit and lastVisit - whether you last visited 30 seconds or 30 days ago*/
    public TimeSpan timeSinceLastVisit;

    /** whether or not this is your first time today !*/
    public bool firstTimeToday;
    /** whether or not this is your first time ever !*/
    public bool firstTime;

    /** ever turn these days grow*/
    public int consecutiveDays;

    /** debug version, set this somewhere in the init */
    public string debugOverrideLastVisit;
    /** debug version, set this somewhere in the init - only for testing must be set*/
    public string debugOverrideNow;

    /** prevents it from being initialized more than once*/
    private bool initialized = false;

    static public DayCounter instance
    {
        get
        {
            return Singleton<DayCounter>.instance;
        }
    }

    /**wrapper for time right now - debug overrides maintained here*/
    public DateTime GetCurrentTime()
    {
        // Any non-empty debugOverrideNow replaces the clock, so it must hold text that
        // DateTime.Parse accepts.
        if (debugOverrideNow != string.Empty)
        {
            return DateTime.Parse(debugOverrideNow);
        }
        else
        {
            return System.DateTime.Now;
        }
    }

    /** initialize self into it's initial values*/
    public override void Init()
    {
        // Only the first call does anything. Later calls return before touching any state.
        if (initialized)
        {
            return;
        }
        else
        {
            initialized = true;
        }
        firstTime = true;
        firstTimeToday = false;

        if (!string.IsNullOrEmpty(debugOverrideLastVisit))
        {
            lastVisit = System.DateTime.Parse(debugOverrideLastVisit);
        }
        else
        {
            // lastVisit starts at the current time, so the elapsed time is zero until Load
            // replaces it from save data.
            lastVisit = System.DateTime.Now;
        }

        thisVisit = GetCurrentTime();
        timeSinceLastVisit = new System.TimeSpan(0);
    }

    /**add the hash values*/
    public override void AddDefaults()
    {
        base.AddDefaults();

        // "X" marks that no visit has been saved yet. Load compares against this exact string to
        // detect a first launch.
        string dt = "X";
        AddDictionaryValue("lastVisit", dt);
        AddDictionaryValue("consecutiveDays", this.consecutiveDays);
    }

    /**save the hash values*/
    public override void Save()
    {
        base.Save();
        // Written with DateTime.ToString and read back in Load with TryParse, so both must use the
        // same culture format.
        SetDictionaryValue("lastVisit", lastVisit.ToString());
        SetDictionaryValue("consecutiveDays", this.consecutiveDays);
    }

    /** load the hash values and initialize current values - also manage the core counting logic*/
    public override void Load()
    {
        base.Load();
        consecutiveDays = (int)GetDictionaryValue("consecutiveDays");
        string dt = (string)GetDictionaryValue("lastVisit");
        if (!string.IsNullOrEmpty(debugOverrideLastVisit))
        {
            dt = debugOverrideLastVisit;
        }
        if (dt == "X")
        {
            // On a first launch the last visit equals this visit. The elapsed time is then zero,
            // the dates match, and the streak and firstTimeToday stay unchanged.
            lastVisit = thisVisit;
            firstTime = true;
            AnalyticsManager.GlobalEvent("Launch_1");
            firstTimeToday = false;
        }
        else
        {
            if (!DateTime.TryParse(dt, out lastVisit))
            {
                // A saved date that can't be parsed is treated as a visit at this same moment.
                lastVisit = thisVisit;
            }
            firstTime = false;
        }

        timeSinceLastVisit = thisVisit - lastVisit;

        // Calendar dates are compared, not elapsed hours. A visit at 23:50 followed by one at
        // 00:10 counts as a new day with d == 1.
        if (lastVisit.Date != thisVisit.Date)
        {
            firstTimeToday = true;
            int d = (thisVisit.Date - lastVisit.Date).Days;
            // Exactly one day apart extends the streak. A gap of two or more days, or a negative
            // gap from a clock set back, resets it to 0.
            if (d == 1)
            {
                consecutiveDays += 1;
            }
            else
            {
                consecutiveDays = 0;
            }
        }
        // Moved forward so that the next Save records this visit.
        lastVisit = thisVisit;
    }

    /// <summary>
    /// Uses DateTime.Now directly, so debugOverrideNow has no effect here. Saves immediately.
    /// </summary>
    public void MarkVisit()
    {
        firstTime = false;
        firstTimeToday = false;
        lastVisit = DateTime.Now;
        thisVisit = DateTime.Now;
        timeSinceLastVisit = new TimeSpan();
        SaveDataInterface.Save();
        GeneratedPlugin.DebugLog("Marking visit, " + lastVisit.Date.ToString());
    }
}

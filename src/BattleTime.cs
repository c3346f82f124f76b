

/// <summary>
/// Tracks game time as whole days, a count of day-time periods passed in the current day and a
/// Phase running through the current period. Update advances that phase by the frame delta unless
/// time is frozen. Each time the phase wraps, CurrentDayTime steps forward cyclically and the
/// period count rises, rolling over into a new day after DayTimesPerDay periods. Each wrap also
/// raises OnTimeOfDayChange through this delegate type. The query methods derive fractional days,
/// seconds and proximity values from the same state, so they change only as Update or the setters
/// change it.
/// </summary>
public delegate void TimeOfDayHandler(EDayTime eDayTime);

/// <summary> Class for change time of time </summary>
public class BattleTime
{
    protected int    m_nDaysInGame;
    protected bool   m_bFreezeTime;
    protected int    m_nDayTimesPassed;
    protected Phase  m_dayTimePhase = new Phase();
    /// <summary>
    /// Starting period before any Update; DayTimePhase starts from a default Phase.
    /// </summary>
    protected EDayTime m_eCurrentDayTime = Global.Consts.Battle.Time.DefaultDayTime;
    public event TimeOfDayHandler OnTimeOfDayChange;

    public int DaysInGame
    {
        get { return m_nDaysInGame; }
        set { m_nDaysInGame = value; }
    }

    public bool FreezeTime
    {
        get { return m_bFreezeTime; }
        set { m_bFreezeTime = value; }
    }

    public Phase DayTimePhase
    {
        get { return m_dayTimePhase; }
        set { m_dayTimePhase = value; }
    }

    public FixedPoint GetTimeAsDayFloat()
    {
        // Whole days plus the fraction of a day already elapsed; e.g. with 4 periods per day, 2
        // days, 1 period passed and phase 0.5 gives 2 + 1.5/4 = 2.375.
        return m_nDaysInGame + (m_nDayTimesPassed + m_dayTimePhase.Value) / Global.Consts.Battle.Time.DayTimesPerDay;
    }

    public FixedPoint GetTimeAsSecondsFloat()
    {
        // Converts that day value back to seconds by multiplying by periods per day and seconds
        // per period; e.g. 2.375 days with 4 periods of 60 gives 570.
        return GetTimeAsDayFloat() * Global.Consts.Battle.Time.DayTimesPerDay * Global.Consts.Battle.Time.DayTimeDuration;
    }

    public EDayTime CurrentDayTime
    {
        get { return m_eCurrentDayTime; }
        set { m_eCurrentDayTime = value; }
    }

    public int DayTimesPassed
    {
        get { return m_nDayTimesPassed; }
    }


    /// <summary> Previous </summary>
    public EDayTime DayTimeBefore(EDayTime eDayTime)
    {
        // Unknown maps to itself, Morning wraps to Night, and every other value relies on the enum
        // members being consecutive so that subtracting 1 yields the previous period.
        if (eDayTime == EDayTime.Unknown)   return EDayTime.Unknown;
          if (eDayTime == EDayTime.Morning)  return EDayTime.Night;
          else
        {
            EDayTime eDayTimeBefore = eDayTime - 1;
            return eDayTimeBefore;
        }
    }


    /// <summary> Next </summary>
    public EDayTime NextDayTime()
    {
        // Works from the current period, not a parameter; reaching the MAX sentinel wraps back to
        // Morning.
        EDayTime eDayTimeNext = m_eCurrentDayTime + 1;
        if (eDayTimeNext == EDayTime.MAX)
            eDayTimeNext = EDayTime.Morning;

        return eDayTimeNext;
    }


    /// <summary> How close we to given day time. From 0.0 to 1.0 </summary>
    public Phase GetDayTimeProximity(EDayTime eDayTimeTarget)
    {
        // Inside the target period the inverted phase is returned, and in the period just before
        // it the raw phase, so the value grows as the target approaches; any other period gives
        // MIN.
        EDayTime eDayTimeBefore = DayTimeBefore(eDayTimeTarget);

        // We exactly in this DayTime! Hurrah!
        if (m_eCurrentDayTime == eDayTimeTarget)
            return m_dayTimePhase.GetInvertedPhase();

        // Get some proximity!
        if (m_eCurrentDayTime == eDayTimeBefore)
            return m_dayTimePhase;

        // We far from this DayTime.. =(
        return new Phase(Phase.MIN);
    }


    /// <summary> How close we to given day time. From 0.0 to 1.0 </summary>
    public FixedPoint GetMiddleOfDayTimeProximity(EDayTime eMiddleOfDayTime)
    {
        // Normalized centre of the target period on the same 0..1 scale as GetDayPhase; e.g. enum
        // value 2 with 4 periods per day spans 0.25..0.5, and (2 - 0.5)/4 = 0.375.
        FixedPoint eDayTimeNormalized = ((int)eMiddleOfDayTime - 0.5f) / Global.Consts.Battle.Time.DayTimesPerDay;

        // Wrapped signed distance from that centre, kept in the range -0.5..0.5 so periods near
        // midnight measure across the day boundary.
        FixedPoint fDiffLerp = MathFixed.Repeat(GetDayPhase().Value - eDayTimeNormalized + 0.5f, 1.0f) - 0.5f;
        // Equals 1 at the centre and 0 a quarter day away; it is not clamped, so it goes negative
        // beyond that. For example, a distance of 0.125 gives 1 - 0.5 = 0.5.
        FixedPoint fDayTimeLerp = 1.0f - MathFixed.Abs(fDiffLerp) * 4;
        return fDayTimeLerp;
    }


    /// <summary> Get DayPhase from 0 to 1 </summary>
    public Phase GetDayPhase()
    {
        // Subtracting 1 makes enum value 1 start at phase 0; e.g. value 3 at phase 0.5 with 4
        // periods per day gives 2.5/4 = 0.625.
        return new Phase(((int)m_eCurrentDayTime - 1 + m_dayTimePhase.Value) / Global.Consts.Battle.Time.DayTimesPerDay);
    }


    /// <summary> Update time due to frame pass </summary>
    public void Update(FixedPoint fDeltaTime)
    {
        // While frozen, neither the phase, the counters nor the event advance.
        if (FreezeTime) return;

        // Increment day time
        bool bNewDayTimeBegun = m_dayTimePhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Time.DayTimeDuration);

        // True only when IncrementCycled wraps the phase, so a single call moves forward by one
        // period at most.
        if (bNewDayTimeBegun)
        {
            m_eCurrentDayTime = NextDayTime();
            // Pre-increment compare: after the last period of a day the counter resets to 0 and
            // the day count rises.
            if (++m_nDayTimesPassed == Global.Consts.Battle.Time.DayTimesPerDay)
            {
                m_nDayTimesPassed = 0;
                m_nDaysInGame++;
            }

            // Raised after all counters are updated, so handlers see the new state; the null check
            // skips the call when no handler is attached.
            if (OnTimeOfDayChange != null)
                OnTimeOfDayChange(m_eCurrentDayTime);
        }
    } // end Update()
} // end BattleTime

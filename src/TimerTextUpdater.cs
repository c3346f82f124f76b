/*
 * Writes a countdown into a Text every frame through a TimeFormat. Once the time runs out, it
 * shows zero and blinks the text.
 */
using System;

public class TimerTextUpdater
{
    private readonly Text m_textTimer;
    private readonly TimeFormat m_timeFormat;
    private readonly Phase m_flashPhase;

    public TimerTextUpdater(Text textTimer, TimeFormat timeFormat)
    {
        m_textTimer = textTimer;
        m_timeFormat = timeFormat;
        m_flashPhase = new Phase();
    }

    public void Update(TimeSpan timeLeft, FixedPoint fDeltaTime)
    {
        // Zero or negative time counts as expired. Positive time resets the alpha to 1, which
        // stops any blinking.
        if (timeLeft.TotalMilliseconds > 0)
        {
            m_textTimer.Value = m_timeFormat.TimeSpanToString(timeLeft);
            m_textTimer.Alpha = 1;
        }
        else
        {
            m_textTimer.Value = m_timeFormat.TimeSpanToString(TimeSpan.Zero);
            BlinkTimer(fDeltaTime);
        }
    }

    private void BlinkTimer(FixedPoint fDeltaTime)
    {
        // The alpha follows sin(phase × π) over FlashDuration, swinging between FlashMinAlpha and
        // 1.
        m_flashPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Resources.MaxLimit.FlashDuration);
        FixedPoint fFlashValue = MathFixed.Sin(m_flashPhase.Value * MathFixed.PI);
        m_textTimer.Alpha = MathFixed.Lerp(Global.Consts.Battle.Resources.MaxLimit.FlashMinAlpha, 1, fFlashValue);
    }

    public sealed class TimeFormat
    {
        public static readonly TimeFormat DaysMinutesHours = new TimeFormat("{0:00}:{1:00}:{2:00}");
        public static readonly TimeFormat MinutesHours = new TimeFormat("{1:00}:{2:00}");

        private readonly string m_format;

        private TimeFormat(String format)
        {
            m_format = format;
        }

        public string TimeSpanToString(TimeSpan timeSpan)
        {
            // Days are folded into hours: 1 day, 2 hours, 3 minutes and 4 seconds gives "26:03:04"
            // with DaysMinutesHours. MinutesHours skips index 0 and gives "03:04".
            return String.Format(m_format, timeSpan.Hours + timeSpan.Days * 24, timeSpan.Minutes, timeSpan.Seconds);
        }
    }
}

/*
 * Runs a screen fade, using a coloured full-screen rectangle or optionally a loading image,
 * together with a music volume fade, each timed by its own Phase. StartFading sets colour,
 * direction and both durations and rewinds the phases. Update, wired as an event handler, then
 * advances them each tick and refreshes alpha and volume. The slower fade starts first while the
 * faster one waits out the time difference, so both finish together. A rectangle must be set
 * before StartFading or Reset, which write to it.
 */
using System;
using UnityEngine;

public class Fade
{
    public enum Type
    {
        Unknown = 0,
        FadeIn,
        FadeOut,
    }

    /// <summary>
    /// A duration of zero makes IsVisualFadeEnabled and IsMusicFadeEnabled return false.
    /// </summary>
    private FixedPoint m_fVisualFadeTime = 0;
    private FixedPoint m_fMusicFadeTime = 0;
    /// <summary>
    /// Time still to wait before the faster fade starts; Update counts it down to zero.
    /// </summary>
    private FixedPoint m_fFadeTimeDifference = 0;

    private Phase m_musicPhase = new Phase();
    private Phase m_visualPhase = new Phase();

    private Type m_eType = Type.Unknown;
    private ESide m_eSide = ESide.Unknown;

    protected Rectangle2D m_rectangle = null;
    private MusicSource m_music = null;

    /// <summary>
    /// Decides which phase runs alone while the time difference is counting down.
    /// </summary>
    private bool m_bFadeMusicSlower = false;

    protected Sprite2D m_spriteLoading = null;
    /// <summary>
    /// Set only by SetFadeTexture, which creates the sprite first, so the sprite exists whenever
    /// either flag is true.
    /// </summary>
    protected bool m_bShowOnFadeIn = false;
    protected bool m_bShowOnFadeOut = false;

    /// <summary>
    /// Armed by StartFading and cleared once the event fires or Reset runs, so the event fires at
    /// most once per fade.
    /// </summary>
    protected bool m_bRaiseFadeFinishedEvent = false;

    private EventHandler m_finishedEvent;
    public event EventHandler FinishedEvent
    {
        add { m_finishedEvent += value; }
        remove { m_finishedEvent -= value; }
    }

    public Rectangle2D Rectangle
    {
        get { return m_rectangle; }
    }

    public Phase MusicPhase
    {
        get { return m_musicPhase; }
        // Copies only the value into the existing phase, so the getter keeps returning the same
        // instance.
        set { m_musicPhase.Value = value.Value; }
    }

    public Phase VisualPhase
    {
        get { return m_visualPhase; }
        set { m_visualPhase.Value = value.Value; }
    }

    public Fade()
    {
    }

    public Fade(Rectangle2D rectangle)
    {
        m_rectangle = rectangle;
    }

    public Fade(Rectangle2D rectangle, MusicSource music)
    {
        m_rectangle = rectangle;
        m_music = music;
    }

    public bool IsDone()
    {
        return m_visualPhase.IsAtMax() && m_musicPhase.IsAtMax();
    }

    private void RaiseOnFinishedEvent()
    {
        EventHandler fade = m_finishedEvent;
        if (fade != null)
        {
            fade(this, null);
        }
    }

    /// <summary>
    /// Side and type stay Unknown until StartFading, and Reset does not clear them.
    /// </summary>
    private bool IsValidFade()
    {
        return m_eSide != ESide.Unknown && m_eType != Type.Unknown;
    }

    public bool IsVisualFadeEnabled()
    {
        return IsValidFade() && m_fVisualFadeTime > 0;
    }

    public bool IsMusicFadeEnabled()
    {
        return IsValidFade() && m_fMusicFadeTime > 0;
    }

    public void SetRectangle(Rectangle2D rectangle)
    {
        m_rectangle = rectangle;
    }

    public void SetMusic(MusicSource music)
    {
        m_music = music;
    }

    /// <summary>
    /// Creates the loading sprite on first use and keeps it. A null texture leaves the sprite as it
    /// was but still updates the show flags. A new image fills the screen keeping its aspect ratio
    /// and starts invisible.
    /// </summary>
    public void SetFadeTexture(World world, FastTexture texFadeInLoading, bool bShowOnFadeIn, bool bShowOnFadeOut, int nDepth)
    {
        // create if not available
        if (m_spriteLoading == null)
        {
            m_spriteLoading = world.Sprites.Create();
        }

        if (texFadeInLoading != null)
        {
            // set texture, size and depth
            m_spriteLoading.Texture = texFadeInLoading;
            m_spriteLoading.ResizeToFullScreenKeepAspectRatio();
            m_spriteLoading.Depth = nDepth;

            // invisible by default
            m_spriteLoading.Alpha = 0;
        }

        // when to use
        m_bShowOnFadeIn = bShowOnFadeIn;
        m_bShowOnFadeOut = bShowOnFadeOut;
    }

    public void StartFading(ESide eSide, Type eType)
    {
        FixedPoint fFadeTime = eType == Type.FadeIn ? Global.Consts.Fade.FadeInTime.Default : Global.Consts.Fade.FadeOutTime.Default;
        FixedPoint fMusicFadeTime = eType == Type.FadeIn ? Global.Consts.Fade.MusicFadeInTime.Default : Global.Consts.Fade.MusicFadeOutTime.Default;

        StartFading(eSide, eType, fFadeTime, fMusicFadeTime);
    }

    // For cases when the fading visual time and the music fading time are same
    public void StartFading(ESide eSide, Type eType, FixedPoint fFadeTime)
    {
        StartFading(eSide, eType, fFadeTime, fFadeTime);
    }

    public void StartFading(ESide eSide, Type eType, FixedPoint fFadeTime, FixedPoint fMusicFadeTime)
    {
        // An Unknown side is stored as Neutral, so the fade still counts as valid. The colour
        // switch uses the given side, and anything but Chaos or Order gets the neutral colour.
        m_eSide = eSide == ESide.Unknown ? ESide.Neutral : eSide;
        m_eType = eType;

        m_fVisualFadeTime = fFadeTime;
        m_fMusicFadeTime = fMusicFadeTime;

        // Example: visual 1 and music 3 give a difference of 2 with music slower, so music fades
        // alone for 2, then both run and end together at 3.
        m_visualPhase.Value = Phase.MIN;
        m_musicPhase.Value = Phase.MIN;

        // calculate the time difference of the two fadings (visual and music)
        m_fFadeTimeDifference = MathFixed.Abs(m_fMusicFadeTime - m_fVisualFadeTime);

        // check which fading is the slower one and set the correct flag
        m_bFadeMusicSlower = fMusicFadeTime > fFadeTime;

        switch (eSide)
        {
            default:
                m_rectangle.Colour = Global.Consts.Fade.Colours.Neutral;
                break;
            case ESide.Chaos:
                m_rectangle.Colour = Global.Consts.Fade.Colours.Chaos;
                break;
            case ESide.Order:
                m_rectangle.Colour = Global.Consts.Fade.Colours.Order;
                break;
        }
        // A fade-in starts fully covered and a fade-out fully clear.
        m_rectangle.Alpha = m_eType == Type.FadeIn ? 1f : 0f;

        m_bRaiseFadeFinishedEvent = true;
    }

    public void SetVisualFadeTime(FixedPoint fadeTime)
    {
        m_fVisualFadeTime = fadeTime;
    }

    public void Reset()
    {
        m_rectangle.Alpha = 0;
        m_visualPhase.Value = Phase.MIN;
        m_musicPhase.Value = Phase.MIN;
        m_fVisualFadeTime = 0;
        m_fMusicFadeTime = 0;
        m_fFadeTimeDifference = 0;
        m_bRaiseFadeFinishedEvent = false;
    }

    protected void UpdateVisuals()
    {
        // A fade-in uses the inverse phase and a fade-out the phase itself as cover alpha.
        FixedPoint alpha = m_eType == Type.FadeIn ? m_visualPhase.InvValue : m_visualPhase.Value;

        // when should image be shown?
        bool bShowImage = (m_bShowOnFadeIn && m_eType == Type.FadeIn || m_bShowOnFadeOut && m_eType == Type.FadeOut);
        if (bShowImage)
        {
            // The image appears only over the last ImageFadePercentage of the cover alpha, and the
            // rectangle stays clear meanwhile. Example: 0.25 gives a threshold of 0.75, so alpha
            // 0.875 shows the image at 0.5 and alpha 1 at full.
            FixedPoint fTexturePercentage = Global.Consts.Fade.LoadingScreen.ImageFadePercentage;
            FixedPoint fInvTexturePercentage = 1 - fTexturePercentage;
            if (alpha > fInvTexturePercentage)
            {
                m_spriteLoading.Alpha = (alpha - fInvTexturePercentage) / fTexturePercentage;
            }
            else
            {
                m_spriteLoading.Alpha = 0;
            }

            m_rectangle.Alpha = 0;
        }
        else
        {
            m_rectangle.Alpha = alpha;
        }
    }

    public void Update(object sender, EventArgs e)
    {
        if (!IsValidFade())
        {
            return;
        }

        // Expects Stage.UpdateEventArgs to supply the frame time.
        Stage.UpdateEventArgs updateEventArgs = e as Stage.UpdateEventArgs;
        FixedPoint fDeltaTime = updateEventArgs.GetDeltaTime();

        // Checked before advancing, so the event fires on the tick after both phases reach their
        // maximum.
        if (m_bRaiseFadeFinishedEvent && IsDone())
        {
            m_bRaiseFadeFinishedEvent = false;
            RaiseOnFinishedEvent();
        }

        if (!IsDone())
        {
            m_fFadeTimeDifference -= fDeltaTime;
            // Once the difference is used up, both fades advance. Without music the music phase
            // jumps to its maximum, so IsDone waits only for the visual fade.
            if (m_fFadeTimeDifference <= 0)
            {
                m_fFadeTimeDifference = 0;
                if (m_music != null)
                {
                    m_musicPhase.Increment(fDeltaTime, m_fMusicFadeTime);
                    // update volume depending on direction
                    if (m_eType == Type.FadeIn)
                    {
                        // Fade-in volume rises with the phase, and fade-out volume falls from the
                        // default. Example: a default of 0.8 at phase 0.25 gives 0.2 in and 0.6
                        // out.
                        m_music.Volume = (Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value).ToFloat();
                    }
                    else
                    {
                        m_music.Volume = (Global.Consts.Audio.Volume.DefaultMusic - Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value).ToFloat();
                    }
                }
                else
                {
                    m_musicPhase.Value = Phase.MAX;
                }

                m_visualPhase.Increment(fDeltaTime, m_fVisualFadeTime);
            }
            else if (m_bFadeMusicSlower)
            {
                // Music is the slower fade and runs alone; its phase advances even with no music
                // source.
                m_musicPhase.Increment(fDeltaTime, m_fMusicFadeTime);
                // update volume depending on direction
                if (m_music != null)
                {
                    if (m_eType == Type.FadeIn)
                    {
                        m_music.Volume = (Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value).ToFloat();
                    }
                    else
                    {
                        m_music.Volume = (Global.Consts.Audio.Volume.DefaultMusic - Global.Consts.Audio.Volume.DefaultMusic * m_musicPhase.Value).ToFloat();
                    }
                }
            }
            else
            {
                // The visual fade is the slower one and runs alone.
                m_visualPhase.Increment(fDeltaTime, m_fVisualFadeTime);
            }

            UpdateVisuals();
        }
    }
}

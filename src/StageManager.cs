/*
 * Runs the active stage and switches stages at frame boundaries. SwitchToStage only queues a
 * stage, unless none is active yet. Update accumulates frame time, steps the current stage in
 * clamped chunks, and then performs any queued switch. A switch cleans up the old stage, resets
 * the world, sets up the new stage and zeroes the delta of the following frame.
 */
using UnityEngine;

public class StageManager
{
    #region Fields

    protected Game m_game;

    protected Stage m_stageCurrent = null;

    protected Stage m_stageNext = null;

    protected float m_fDeltaTime = 0.0f;

    /// <summary>
    /// Set after each switch so the first Update discards the frame delta that includes setup time.
    /// </summary>
    protected bool m_bSetDeltaTimeToZero = true;

    #endregion Fields

    #region Methods

    public StageManager(Game game)
    {
        m_game = game;
    }

    public Game Game
    {
        get { return m_game; }
        set { m_game = value; }
    }

    public Stage StageCurrent
    {
        get { return m_stageCurrent; }
    }

    /// <summary>
    /// The pending side, if any, becomes the current side before the new stage is set up.
    /// </summary>
    public void SwitchToStage(Stage stage)
    {
        m_stageNext = stage;

        //Hack
        if(m_game.SharedState.NextSide != ESide.Unknown)
        {
            m_game.SharedState.Side = m_game.SharedState.NextSide;
            m_game.SharedState.NextSide = ESide.Unknown;
        }

        //Start in new stage if none is active yet
        if(m_stageCurrent == null)
            SwitchToNextStage();
    }

    public void CleanupCurrentStage()
    {
        if(m_stageCurrent != null)
        {
            m_stageCurrent.CleanupWorld(m_game.World);
        }
    }

    protected void SwitchToNextStage()
    {
        CleanupCurrentStage();

        m_stageCurrent = m_stageNext;
        m_stageNext = null;

        // Game must be assigned before SetupWorld, since stage setup reads Game.
        m_stageCurrent.Game = m_game;
        m_game.ResetWorld();

        m_stageCurrent.SetupWorld(m_game.World);

        // Runs the new stage's update handlers twice with a tiny delta before the first real
        // frame.
        m_stageCurrent.UpdateWorld(m_game.World, 0.001f);
        m_stageCurrent.UpdateWorld(m_game.World, 0.001f);

        m_bSetDeltaTimeToZero = true;
    }

    public void Update()
    {
        // Steps are at least 1/120 s and at most 1 s.
        FixedPoint timePerFrame = 0.008333334f;
        FixedPoint timeMax = 1.0f;

        float nonFixedDeltaTime = Time.deltaTime;
        if(m_bSetDeltaTimeToZero)
        {
            nonFixedDeltaTime = 0.0f;
            m_bSetDeltaTimeToZero = false;
        }
        m_fDeltaTime += nonFixedDeltaTime;

        // At 60 fps each frame's 0.0167 s exceeds the minimum, so every frame steps; at 200 fps
        // 0.005 s does not, so a 0.01 s step runs every second frame.
        FixedPoint fDeltaTimeClamped = MathFixed.Min(m_fDeltaTime, timeMax);
        if(m_stageCurrent != null && fDeltaTimeClamped >= timePerFrame)
        {
            // Only the clamped amount is consumed; after a 2.5 s stall, a 1 s step runs and 1.5 s
            // carries over to later frames.
            m_fDeltaTime -= fDeltaTimeClamped.ToFloat();
            m_stageCurrent.UpdateWorld(m_game.World, fDeltaTimeClamped);
        }

        // Queued switches happen after the current stage's update, so a stage may request a switch
        // from inside UpdateWorld.
        if(m_stageNext != null && m_stageNext != m_stageCurrent)
        {
            SwitchToNextStage();
        }
    }
    #endregion Methods
}

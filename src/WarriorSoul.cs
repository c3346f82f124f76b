/*
 * Runs one warrior's battle behaviour on fixed-point math: walking along queued waypoints,
 * resolving collisions with other warriors and buildings, picking and hitting targets, taking
 * damage, levelling up, dying and releasing a ghost. Update splits elapsed time into steps of a
 * variable delay; each step runs FullUpdate, which drives the state machine (Home, Moving,
 * Attacking, Dying, Dead), and the shown model position is interpolated between the last two step
 * results. QuickUpdate handles cosmetic shading, facing during attacks and periodic stat
 * refreshes. SetWaypoint clears both waypoint queues, so callers set the new destination first and
 * queue the trip home afterwards with ReturnHomeLater. Target assignments go through the Target
 * property, which keeps each target's attacker count in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarriorSoul : ModelSoul
{
    /// <summary>
    /// Current destination, or null when idle; OnWaypointReached sets it to null once both queues
    /// are empty.
    /// </summary>
    private Waypoint m_Waypoint;
    /// <summary>
    /// Start point of the current leg; OnWaypointReached uses the previous waypoint, while
    /// SetWaypoint uses the warrior's own position.
    /// </summary>
    private Waypoint m_OldWaypoint;

    /// <summary>
    /// Fraction of the current leg covered, with 0 at the start; once it reaches one, the next
    /// Moving step calls OnWaypointReached.
    /// </summary>
    private FixedPoint m_WaypointProgress = FixedPoint.Zero;
    /// <summary>
    /// Leg length minus the waypoint's reach distance, so progress reaches one as soon as the
    /// warrior enters reach range rather than the exact point.
    /// </summary>
    private FixedPoint m_PathLength = FixedPoint.Zero;
    /// <summary>
    /// Overwritten by UpdateRunSpeed from item data and modifiers; the initial value only lasts
    /// until the constructor's first stat update.
    /// </summary>
    private FixedPoint m_MovementSpeed = 4f;

    /// <summary>
    /// Write through the Target property instead of this field, so the WarriorsAttackingCount on
    /// both the old and new target models stays balanced.
    /// </summary>
    private Model m_Target;
    /// <summary>
    /// True while the current waypoint came from the via queue; SetViaWaypoint and AddViaWaypoint
    /// check it so they do not requeue a via waypoint into the main queue.
    /// </summary>
    private bool m_ViaWaypoint = false;

    /// <summary>
    /// Waypoints that follow the current one, such as the return home queued by ReturnHomeLater.
    /// </summary>
    private System.Collections.Generic.Queue<Waypoint> m_WaypointQueue = new System.Collections.Generic.Queue<Waypoint>();
    /// <summary>
    /// Detour waypoints; OnWaypointReached drains this queue before it touches the main queue.
    /// </summary>
    private System.Collections.Generic.Queue<Waypoint> m_ViaWaypointQueue = new System.Collections.Generic.Queue<Waypoint>();

    protected WarriorGUI m_warriorGUI;

    /// <summary>
    /// Progress through one swing: at MIN a swing is prepared, and at MAX the follow-up decision is
    /// made.
    /// </summary>
    protected Phase m_attackPhase = new Phase();

    /// <summary>
    /// Progress from death to disposal; several places push or cap it to shorten or pause the
    /// remaining dying time.
    /// </summary>
    protected Phase m_dyingPhase = new Phase();
    protected Phase m_gettingColderPhase = new Phase();

    protected Phase m_lookForEnemyWarriorsPhase = new Phase();
    protected Phase m_lookAtTargetUpdatePhase = new Phase();

    /// <summary>
    /// Accumulated knockback; each full update moves the warrior by a fraction of it and subtracts
    /// that same fraction, so the push fades out over several steps.
    /// </summary>
    protected FixedVector2 m_vPushForce = FixedVector2.zero;

    /// <summary>
    /// Swing length in seconds, already divided by the effective attack speed multiplier in
    /// PrepareForHitting.
    /// </summary>
    protected FixedPoint m_attackDuration;
    /// <summary>
    /// Attack phase value at which the first hit lands, scaled by the effective attack speed as the
    /// duration is.
    /// </summary>
    protected FixedPoint m_actualFirstHitAtPhase;
    /// <summary>
    /// Attack phase value for the second hit, which only fires if the first already did.
    /// </summary>
    protected FixedPoint m_actualSecondHitAtPhase;

    protected FixedPoint m_attackSpeedMult = 1f;
    protected FixedPoint m_attackSpeedMultEffective = 1f;

    /// <summary>
    /// Hits made in the current swing; 0 and 1 select which hit threshold FullUpdate tests next.
    /// </summary>
    protected int m_nHitCount;
    protected EAttackType m_eAttackType;
    /// <summary>
    /// Number of hits per swing for this weapon and attack type; each hit's damage is divided by
    /// it.
    /// </summary>
    protected int m_nAttackCount = 1;
    /// <summary>
    /// While set, IsTimeToRetreat returns false, and GainExperience gives nothing unless Berserker
    /// is active.
    /// </summary>
    protected bool m_bForceAttack;
    /// <summary>
    /// Chosen in PrepareForHitting; a rare swing multiplies damage and enables mutant splash
    /// damage.
    /// </summary>
    protected bool m_bRareAttack;

    protected FixedPoint m_fCustomScaleMult = 1f;
    protected FixedPoint m_fCustomHealthMult = 1f;
    protected FixedPoint m_fCustomDamagMult = 1f;

    /// <summary>
    /// Default health restored at home; only stored and exposed here.
    /// </summary>
    protected FixedPoint m_fHealAtHome = Global.Consts.Battle.Warriors.AllWarriorsHealHP;

    /// <summary>
    /// Counts kills made through direct hits and splash damage.
    /// </summary>
    protected int m_nKillCount;
    /// <summary>
    /// Consecutive stuck checks in which the warrior moved less than expected; one or two of them,
    /// depending on retreat, make it give up its target.
    /// </summary>
    protected int m_nNoChangeInPositionCount;

    /// <summary>
    /// Building that the warrior got stuck on; it is excluded from the random target search and
    /// ends an attack on it after a swing.
    /// </summary>
    protected LevelObjModel m_badBuilding;
    /// <summary>
    /// Last warrior that hit this one; after each swing it takes priority over the current target.
    /// </summary>
    protected WarriorModel m_vengenceModel;

    /// <summary>
    /// Selects the numbered Death and DeathRelease animations, so only the values 1 and 2 match
    /// clip names.
    /// </summary>
    protected int m_nDeathType = 1;

    protected EWarriorState m_eState;

    /// <summary>
    /// Poison strength as a fraction of HealthMax dealt per poison tick, reduced by
    /// PoisonDamageLost after each tick until it reaches zero.
    /// </summary>
    protected FixedPoint m_fPoisonDamage = 0;
    protected Phase m_poisonBlinkingPhase = new Phase();
    /// <summary>
    /// Time gathered toward the next poison tick; the tick delay is subtracted rather than the
    /// value reset, so leftover time carries over.
    /// </summary>
    protected FixedPoint m_fPoisonAccumulationTime = FixedPoint.Zero;

    /// <summary>
    /// Cleared once a ghost has spawned, which limits each warrior to a single ghost.
    /// </summary>
    protected bool m_bStartReleasingSoul = true;

    /// <summary>
    /// Once set, the corpse may sink into the ground and can no longer be reanimated.
    /// </summary>
    protected bool m_bCanDescendToGrave;

    /// <summary>
    /// Position recorded at the last stuck check that showed real movement.
    /// </summary>
    protected FixedVector3 m_vLastPosition = Vector3.zero;
    protected Phase m_checkLastPositionPhase = new Phase();

    protected Phase m_updateStatsPhase = new Phase();

    /// <summary>
    /// Starts true and is cleared by any damage that is not a Mercenary or Goblin hit, including
    /// poison, spikes, splash and summon decay; on death it decides two achievements.
    /// </summary>
    protected bool m_bHitOnlyByWeaklings = true;

    /// <summary>
    /// Rotation endpoints of the last full update; Update interpolates between them unless the
    /// warrior is attacking.
    /// </summary>
    protected FixedPoint m_fAngleOld;
    protected FixedPoint m_fAngleNew;

    /// <summary>
    /// Makes the first Update copy the current position and angle into the interpolation endpoints
    /// before stepping.
    /// </summary>
    protected bool m_bFirstUpdate = true;

    /// <summary>
    /// Position endpoints before and after the last full update; the shown position is interpolated
    /// between them.
    /// </summary>
    protected FixedVector3 m_vPositionOld = Vector3.zero;
    protected FixedVector3 m_vPositionNew = Vector3.zero;

    /// <summary>
    /// Time step used by the full update currently running.
    /// </summary>
    protected FixedPoint m_fRealUpdateDelay = Global.Consts.Battle.Warriors.Souls.UpdateDelay.Default;
    /// <summary>
    /// Delay for the next full update; it is lowered for combat and attacks and restored to the
    /// default after a while.
    /// </summary>
    protected FixedPoint m_fNextRealUpdateDelay = Global.Consts.Battle.Warriors.Souls.UpdateDelay.Default;
    /// <summary>
    /// Tracks how far the current full-update interval has elapsed; it starts at MAX so the first
    /// Update runs a full step at once.
    /// </summary>
    protected Phase m_phaseRealUpdate = new Phase(Phase.MAX);
    /// <summary>
    /// Times how long a shortened update delay stays in effect before it returns to the default.
    /// </summary>
    protected Phase m_phaseStopRapidUpdating = new Phase(Phase.MIN);

    protected LevelObjModel m_home;

    protected SpellsManager m_spellsManager;

    protected Color m_normalColour = Color.white;

    /// <summary>
    /// The spells manager is created first because UpdateLevelStats queries spell effects; game,
    /// battle, model and god must be set before ResetVariables and UpdateLevelStats, which read
    /// them.
    /// </summary>
    public WarriorSoul(Game game, Battle battle, WarriorModel model, God god)
    {
        m_spellsManager = new SpellsManager(this);

        m_game = game;
        Battle = battle;
        Model = model;
        God = god;

        ResetVariables();
        UpdateLevelStats();
    }

    public Phase DyingPhase
    {
        get { return m_dyingPhase; }
    }

    public Phase GettingColderPhase
    {
        get { return m_gettingColderPhase; }
    }

    public FixedVector2 PushForce
    {
        get { return m_vPushForce; }
        set { m_vPushForce = value; }
    }

    public Phase AttackPhase
    {
        get { return m_attackPhase; }
        set { m_attackPhase = value; }
    }

    public FixedPoint AttackSpeedMult
    {
        get { return m_attackSpeedMult; }
        set { m_attackSpeedMult = value; }
    }

    public FixedPoint AttackSpeedMultEffective
    {
        get { return m_attackSpeedMultEffective; }
    }

    public FixedPoint CustomScaleMult
    {
        get { return m_fCustomScaleMult; }
        set { m_fCustomScaleMult = value; }
    }

    public FixedPoint CustomHealthMult
    {
        get { return m_fCustomHealthMult; }
        set { m_fCustomHealthMult = value; }
    }

    public FixedPoint CustomDamagMult
    {
        get { return m_fCustomDamagMult; }
        set { m_fCustomDamagMult = value; }
    }

    public FixedPoint HealAtHome
    {
        get { return m_fHealAtHome; }
        set { m_fHealAtHome = value; }
    }

    public int HitCount
    {
        get { return m_nHitCount; }
        set { m_nHitCount = value; }
    }

    public bool ForceAttack
    {
        get { return m_bForceAttack; }
        set { m_bForceAttack = value; }
    }

    public FixedPoint PoisonDamage
    {
        get { return m_fPoisonDamage; }
        set { m_fPoisonDamage = value; }
    }

    public FixedPoint PoisonAccumulationTime
    {
        get { return m_fPoisonAccumulationTime; }
        set { m_fPoisonAccumulationTime = value; }
    }

    public int KillCount
    {
        get { return m_nKillCount; }
        set { m_nKillCount = value; }
    }

    public bool StartReleasingSoul
    {
        get { return m_bStartReleasingSoul; }
        set { m_bStartReleasingSoul = value; }
    }

    public LevelObjModel BadBuilding
    {
        get { return m_badBuilding; }
        set { m_badBuilding = value; }
    }

    /// <summary>
    /// Setting a new attacker while moving toward something else redirects the warrior at it right
    /// away; when not moving, the value is only stored and acted on after the next swing.
    /// </summary>
    public WarriorModel VengenceModel
    {
        get { return m_vengenceModel; }

        set
        {
            m_vengenceModel = value;

            if (m_vengenceModel != null &&
                m_eState == EWarriorState.Moving &&
                m_Target != m_vengenceModel)
            {
                SetAttackWarriorWaypoint(m_vengenceModel);
            }
        }
    }

    /// <summary>
    /// Hides the base Model with a typed view of the same m_model field; the getter returns null if
    /// the stored model is not a WarriorModel.
    /// </summary>
    public new WarriorModel Model
    {
        get { return m_model as WarriorModel; }
        set { m_model = value; }
    }

    public bool HitOnlyByWeaklings
    {
        get { return m_bHitOnlyByWeaklings; }
        set { m_bHitOnlyByWeaklings = value; }
    }

    public Waypoint Waypoint
    {
        get { return m_Waypoint; }
    }

    public EWarriorState State
    {
        get { return m_eState; }
        set { m_eState = value; }
    }

    /// <summary>
    /// Each assignment moves one unit of WarriorsAttackingCount from the old target to the new one;
    /// assigning the same model decrements and then increments it, so the net change is zero.
    /// </summary>
    public Model Target
    {
        get { return m_Target; }
        set
        {
            if (m_Target != null)
            {
                m_Target.WarriorsAttackingCount--;
            }

            m_Target = value;

            if (m_Target != null)
            {
                m_Target.WarriorsAttackingCount++;
            }
        }
    }

    public bool CanDescendToGrave
    {
        get { return m_bCanDescendToGrave; }
    }

    protected void IncreaseRealUpdateRequency(FixedPoint fNewNextRealUpdateDelay)
    {
        // Only ever shortens the pending delay, and it also sets the phase back to MIN.
        m_fNextRealUpdateDelay = MathFixed.Min(m_fNextRealUpdateDelay, fNewNextRealUpdateDelay);
        m_phaseRealUpdate.Value = Phase.MIN;
    }

    protected void ForceFullNextUpdateNow()
    {
        // Copies the current position and rotation into the "new" endpoints so the interpolation
        // does not pull the model back toward a stale result.
        m_vPositionNew = Model.Position;
        m_fAngleNew = Model.Rotation;

        m_phaseRealUpdate.Value = Phase.MAX;
    }

    protected void ResetWarriorStuckChecking()
    {
        // Restarts the stuck timer from the current position and clears the count, so a new route
        // gets its full grace period.
        m_checkLastPositionPhase.Value = Phase.MIN;
        m_vLastPosition = Model.Position;
        m_nNoChangeInPositionCount = 0;
    }

    public bool IsDescendingToGrave()
    {
        // A corpse counts as descending once it is below ground level or once descent has been
        // allowed.
        return Model.Position.z < 0 || m_bCanDescendToGrave;
    }

    public void DescendToGraveNow()
    {
        m_bCanDescendToGrave = true;
        // Skips the dying phase forward to the start of the descent, if it is not already past it;
        // for example, a descent of 2 in a dying duration of 10 gives at least 0.8.
        m_dyingPhase.Value = MathFixed.Max(m_dyingPhase.Value, 1f - Global.Consts.Battle.Warriors.DescentToGraveDuration / Global.Consts.Battle.Warriors.DyingDuration);

        // Refreshes the marketplace because a body that can descend can no longer be reanimated.
        m_battle.BattleGUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
    }

    public FixedPoint Speed
    {
        get { return m_MovementSpeed; }
        set { m_MovementSpeed = value; }
    }

    public LevelObjModel Home
    {
        get { return m_home; }
        set { m_home = value; }
    }

    public SpellsManager SpellsManager
    {
        get { return m_spellsManager; }
    }

    public void AddSpell(ESpell eSpell)
    {
        Spell spell = new Spell(m_game.World.SpellGlowManager, this, eSpell);
        m_spellsManager.Add(spell);
    }

    public void ResetVariables()
    {
        // Brings a reused warrior back to its idle-at-home state; kill count, experience, level,
        // Home, the custom health and damage multipliers and the waypoint queues are left
        // unchanged.
        PoisonDamage = 0;
        PoisonAccumulationTime = FixedPoint.Zero;

        State = EWarriorState.Home;

        AttackPhase.Value = Phase.MIN;

        DyingPhase.Value = Phase.MIN;
        GettingColderPhase.Value = Phase.MIN;

        PushForce = (FixedVector2)Vector2.zero;

        HitCount = 0;
        ForceAttack = false;
        StartReleasingSoul = true;

        m_bCanDescendToGrave = false;

        m_attackSpeedMult = 1f;

        // State is already Home at this point, so the VengenceModel setter's redirect branch
        // cannot fire.
        VengenceModel = null;

        m_bFirstUpdate = true;

        m_fCustomScaleMult = FixedPoint.One;
    }

    protected void SetViaWaypoint(Waypoint Waypoint)
    {
        // Earlier detours are dropped; a warrior with no current waypoint gets nothing, because
        // the method returns next.
        m_ViaWaypointQueue.Clear();

        if (m_Waypoint == null)
        {
            return;
        }

        if (!m_ViaWaypoint)
        {
            // Rebuilds the main queue with the current waypoint at its front so the original route
            // resumes after the detour; for example, current C with queue [A, B] becomes [C, A,
            // B].
            List<Waypoint> tempList = new List<Waypoint>(m_WaypointQueue.Count + 1);
            tempList.Add(m_Waypoint);

            while (m_WaypointQueue.Count > 0)
            {
                tempList.Add(m_WaypointQueue.Dequeue());
            }

            m_WaypointQueue.Clear();

            foreach (Waypoint tempWp in tempList)
            {
                m_WaypointQueue.Enqueue(tempWp);
            }

            m_ViaWaypointQueue.Enqueue(Waypoint);
            // Clearing the current waypoint makes OnWaypointReached skip its attack branch and
            // take the via queue, with the leg starting at the warrior's own position.
            m_Waypoint = null;

            OnWaypointReached();
        }
        else
        {
            // Already on a detour, so the new waypoint is only appended after the remaining
            // detours.
            m_ViaWaypointQueue.Enqueue(Waypoint);
        }
    }

    protected void AddViaWaypoint(Waypoint Waypoint)
    {
        // Same as SetViaWaypoint, except that existing detours are kept and the call does nothing
        // at all when there is no current waypoint.
        if (m_Waypoint != null && !m_ViaWaypoint)
        {
            List<Waypoint> tempList = new List<Waypoint>(m_WaypointQueue.Count + 1);
            tempList.Add(m_Waypoint);

            while (m_WaypointQueue.Count > 0)
            {
                tempList.Add(m_WaypointQueue.Dequeue());
            }

            m_WaypointQueue.Clear();

            foreach (Waypoint tempWp in tempList)
            {
                m_WaypointQueue.Enqueue(tempWp);
            }

            m_ViaWaypointQueue.Enqueue(Waypoint);
            m_Waypoint = null;

            OnWaypointReached();
        }
        else if (m_Waypoint != null)
        {
            m_ViaWaypointQueue.Enqueue(Waypoint);
        }
    }

    public void AddWaypoint(Waypoint Waypoint)
    {
        // With no current waypoint, the first one added starts at once through SetWaypoint, which
        // also clears both queues.
        if (m_Waypoint == null)
        {
            SetWaypoint(Waypoint);
            return;
        }

        m_WaypointQueue.Enqueue(Waypoint);
    }

    protected void SetAttackBuildingWaypoint(LevelObjModel targetBuilding)
    {
        // Reach distance is the target's radius plus a multiple of this warrior's own radius, so
        // larger warriors stop farther away.
        FixedPoint fReachDistance = (targetBuilding.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult);
        SetWaypoint(new AttackWaypoint(targetBuilding.Soul, (FixedVector2)targetBuilding.Position, fReachDistance));
    }

    protected void SetAttackWarriorWaypoint(WarriorModel targetWarrior)
    {
        FixedPoint fReachDistance = targetWarrior.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        SetWaypoint(new AttackWaypoint(targetWarrior.Soul, (FixedVector2)targetWarrior.Position, fReachDistance));
    }

    public void SetWaypoint(Waypoint waypoint)
    {
        // Clears queued and detour waypoints every time, so any return home must be queued again
        // after this call.
        m_WaypointQueue.Clear();
        m_ViaWaypointQueue.Clear();

        // Dying, Dead and Prisoner have no case: for them the destination and leg are left as they
        // were, but the queues are still cleared and Target is still updated below.
        switch (m_eState)
        {
            case EWarriorState.Home:
            {
                // In the Home state, a waypoint exactly on the warrior's position is marked
                // reached without a state change, so the warrior stays Home.
                if (waypoint.Position != (FixedVector2)Model.Position) //we need to walk a little to reach the waypoint
                {
                    m_eState = EWarriorState.Moving;

                    m_WaypointProgress = 0;

                    m_OldWaypoint = new Waypoint((FixedVector2)Model.Position, FixedPoint.Zero);
                    m_Waypoint = waypoint;

                    FixedVector2 vDisplacement = m_OldWaypoint.Position - m_Waypoint.Position;

                    // Leg length minus reach distance, clamped at zero; for example, 10 units to a
                    // waypoint with reach 1.5 gives 8.5.
                    m_PathLength = MathFixed.Max(FixedPoint.Zero, vDisplacement.Magnitude() - m_Waypoint.ReachDistance);
                }
                else //we alredy are at the requested waypoint
                {
                    m_WaypointProgress = FixedPoint.One;

                    m_Waypoint = waypoint;
                }
                break;
            }
            case EWarriorState.Moving:
            case EWarriorState.Attacking:
            {
                // Any new waypoint cancels a swing in progress and switches back to moving.
                m_eState = EWarriorState.Moving;

                m_WaypointProgress = 0;

                m_OldWaypoint = new Waypoint((FixedVector2)Model.Position, FixedPoint.Zero);

                m_Waypoint = waypoint;

                FixedVector2 vDisplacement = m_OldWaypoint.Position - m_Waypoint.Position;

                m_PathLength = MathFixed.Max(FixedPoint.Zero, vDisplacement.Magnitude() - m_Waypoint.ReachDistance);
                break;
            }
        }

        // An attack waypoint makes its target model the current Target; every other waypoint
        // clears the Target.
        if (waypoint != null && waypoint.Type == global::Waypoint.EType.Attack)
        {
            Target = (waypoint as AttackWaypoint).Target.Model;
        }
        else
        {
            Target = null;
        }

        // Dead warriors keep their death animation.
        if (m_model.HealthNow > FixedPoint.Zero)
        {
            m_model.GameObject.animation.CrossFade("Run");
        }
    }

    protected bool PushAway(ref FixedVector2 rvWarriorPosition, Model obstacle)
    {
        // Moves the proposed position out of an overlapping obstacle and returns true when it
        // changed it; the axis-wise checks first discard far obstacles without a square root.
        FixedPoint warriorRadius = m_model.Radius;
        FixedPoint collideDistance = warriorRadius + obstacle.Radius;

        FixedPoint dX = MathFixed.Abs(rvWarriorPosition.x - obstacle.Position.x);

        if (dX > collideDistance)
        {
            return false;
        }

        FixedPoint dY = MathFixed.Abs(rvWarriorPosition.y - obstacle.Position.y);

        if (dY > collideDistance)
        {
            return false;
        }

        FixedVector2 vObstaclePosition = new FixedVector2(obstacle.Position.x, obstacle.Position.y);

        // Disabled collision also covers this warrior itself, which CollideWithOtherModels turns
        // off while it searches the grid.
        if (!obstacle.CollisionEnabled)
        {
            return false;
        }

        FixedVector2 vToWarrior = rvWarriorPosition - vObstaclePosition;
        FixedPoint fDistanceToWarrior = vToWarrior.SqrMagnitude();

        // Exactly stacked centres give no direction to push along, so the warrior is placed
        // straight along +y at touching distance.
        if (fDistanceToWarrior == 0)
        {
            rvWarriorPosition = new FixedVector2(vObstaclePosition.x, vObstaclePosition.y + collideDistance);
            return true;
        }

        if (fDistanceToWarrior < collideDistance * collideDistance)
        {
            FixedPoint fDistance = MathFixed.Sqrt(fDistanceToWarrior);
            // Projects the warrior onto the contact circle along the line from the obstacle; for
            // example, a centre 0.5 away with a collision distance of 1 is moved out to distance
            // 1.
            FixedVector2 vNewWarriorPosition = vObstaclePosition + vToWarrior * (collideDistance / fDistance);

            if (obstacle is WarriorModel)
            {
                WarriorModel obstacleModel = obstacle as WarriorModel;

                WarriorSoul obstacleWarrior = obstacleModel.Soul;
                FixedPoint fObsMass = obstacleModel.Mass;
                FixedPoint fWarMass = Model.Mass;

                // The blend weight goes from 0.5 toward 0.05 as the obstacle's share of the total
                // mass grows. This warrior's mass is read from its own model and the obstacle's
                // mass from the obstacle model.
                FixedPoint fWeight = fObsMass / (fWarMass + fObsMass);
                FixedPoint fNormalCollisionWeight = MathFixed.Lerp((FixedPoint)0.5f, (FixedPoint)0.05f, fWeight);

                rvWarriorPosition = FixedVector2.Lerp(rvWarriorPosition, vNewWarriorPosition, fNormalCollisionWeight);

                if (obstacleWarrior.State == EWarriorState.Attacking ||
                    obstacleWarrior.State == EWarriorState.Moving ||
                    obstacleWarrior.State == EWarriorState.Dying)
                {
                    // With fDistance below collideDistance the factor is negative, so the obstacle
                    // is pushed away from this warrior, harder for a heavier share of mass and a
                    // deeper overlap; idle warriors at home or prisoners are not pushed.
                    obstacleWarrior.m_vPushForce += vToWarrior * (fWeight * (fDistance - collideDistance) / fDistance) * (FixedPoint)0.15f;
                }
            }
            else
            {
                // Buildings do not yield at all, so the warrior is placed fully outside them.
                rvWarriorPosition = vNewWarriorPosition;
            }

            return true;
        }

        return false;
    }

    protected void MoveAroundObstacle(ref FixedVector2 rvWarriorOriginalPosition,
                                      FixedVector2 vWarriorAfterPushPosition,
                                      FixedVector2 vMove,
                                      FixedVector2 vTarget,
                                      FixedPoint fWarriorRadius,
                                      FixedVector2 vObstaclePosition,
                                      FixedPoint fObstacleRadius)
    {
        // If the obstacle is no nearer the target than the pushed position, the push alone does
        // not block progress and it is kept.
        if ((vTarget - vObstaclePosition).SqrMagnitude() >= (vTarget - vWarriorAfterPushPosition).SqrMagnitude())
        {
            rvWarriorOriginalPosition = vWarriorAfterPushPosition;
            return;
        }

        FixedPoint fRadius = (fWarriorRadius + fObstacleRadius + (FixedPoint)0.01f);
        FixedPoint fMoveDistance = vMove.Magnitude();
        FixedPoint fPushDistance = (vWarriorAfterPushPosition - rvWarriorOriginalPosition).Magnitude();
        // The part of the intended move that the push used up is spent walking around the obstacle
        // instead.
        FixedPoint fDistance = fMoveDistance - fPushDistance;
        FixedVector2 vDisplacement = vObstaclePosition - rvWarriorOriginalPosition;
        FixedVector2 vDirectionPerpendicular = new FixedVector2(vDisplacement.y, -vDisplacement.x);

        FixedPoint fDotProduct = FixedVector2.Dot(vMove, vDirectionPerpendicular);
        // The sign of the move against the perpendicular of the direction to the obstacle picks
        // which way to go around it.
        bool bClockWise = fDotProduct >= 0;

        FixedPoint fCircleCircumference = fRadius * (FixedPoint)3.1415927f;
        // The angle in degrees turns an arc of length fDistance on a circle of radius fRadius,
        // since distance over radius times pi times 180 equals the radian angle in degrees; for
        // example, a distance of 0.5 at radius 1 gives about 28.6 degrees.
        FixedPoint fRotationAngle = (fDistance / fCircleCircumference) * 180 * ((bClockWise) ? 1 : -1);

        FixedVector2 vOld = vWarriorAfterPushPosition - vObstaclePosition;

        // The rotation goes through Unity's float Quaternion, so this step leaves fixed-point math
        // and converts back below.
        Quaternion qq = Quaternion.AngleAxis(fRotationAngle.ToFloat(), new Vector3(0, 0, 1));
        Vector3 v = qq * new Vector3(vOld.x.ToFloat(), vOld.y.ToFloat(), 0);

        FixedVector2 fv = vObstaclePosition + (FixedVector2)(FixedVector3)v;

        rvWarriorOriginalPosition = fv;
    }

    protected void CollideWithOtherModels<T>(SpaceGrid<T> grid, ref FixedVector2 rvNewWarriorPosition, ref int rnNumberOfCollisions, ref Model lastObstacle) where T : Model
    {
        // Turns off this warrior's own collision during the search so PushAway skips it, then
        // restores the cached value.
        bool bCachedCollisionEnabled = Model.CollisionEnabled;
        Model.CollisionEnabled = false;

        // Neighbours are looked up around the current position, not the proposed one, while each
        // push adjusts the proposed position in turn.
        foreach (Model obstacle in grid.FindAllModelsCloseToPos(Model.Position))
        {
            if (PushAway(ref rvNewWarriorPosition, obstacle))
            {
                rnNumberOfCollisions++;
                lastObstacle = obstacle;
            }
        }

        Model.CollisionEnabled = bCachedCollisionEnabled;
    }

    protected void Move(FixedVector2 vDistance, bool bCollideWithWarriors, bool bCollideWithBuildings)
    {
        int nNumberOfCollisions = 0;
        Model lastObstacle = null;

        // Both the warrior grid and the building grid add to the same collision count, so the
        // obstacle kind does not matter for the count below.
        FixedVector2 vWarriorOriginalPosition = (FixedVector2)Model.Position;
        FixedVector2 vWarriorNewPosition = vWarriorOriginalPosition + vDistance;

        if (bCollideWithWarriors)
        {
            CollideWithOtherModels<WarriorModel>(
                m_god.World.Warriors.Grid,
                ref vWarriorNewPosition,
                ref nNumberOfCollisions,
                ref lastObstacle
            );
        }
        if (bCollideWithBuildings)
        {
            CollideWithOtherModels<LevelObjModel>(
                m_god.World.LevelObjs.Grid,
                ref vWarriorNewPosition,
                ref nNumberOfCollisions,
                ref lastObstacle
            );
        }

        // Only a single contact steers around the obstacle; with several contacts the combined
        // push result is kept as is.
        if (nNumberOfCollisions == 1)
        {
            FixedVector2 vWarriorAfterPushPosition = vWarriorNewPosition;
            vWarriorNewPosition = vWarriorOriginalPosition;
            FixedVector2 vObstaclePosition = (FixedVector2)lastObstacle.Position;
            FixedPoint fObstacleRadius = lastObstacle.Radius;

            MoveAroundObstacle(ref vWarriorNewPosition,
                               vWarriorAfterPushPosition,
                               vDistance,
                               m_Waypoint.Position,
                               Model.Radius,
                               vObstaclePosition,
                               fObstacleRadius);
        }

        // Only x and y change; z is kept, so a sinking corpse keeps its depth.
        Model.Position = new FixedVector3(vWarriorNewPosition.x, vWarriorNewPosition.y, Model.Position.z);
    }

    protected void LookAtDirection(FixedVector2 vDirection, FixedPoint fTurnSpeed)
    {
        if (vDirection.x != 0 || vDirection.y != 0)
        {
            // Adds a quarter turn in radians to the heading and converts to degrees to match
            // Model.Rotation.
            FixedPoint fDesiredHeading = (Global.Math.CalcHeading(vDirection) + (FixedPoint)1.5707964f) * (FixedPoint)57.29578f;
            FixedPoint fZRotationDifference = fDesiredHeading - Model.Rotation;

            // Wraps the difference into -180..180 so the turn takes the short way; for example,
            // 350 desired from 10 gives 340, which becomes -20.
            if (fZRotationDifference < -180)
            {
                fZRotationDifference += 360;
            }
            else if (fZRotationDifference > 180)
            {
                fZRotationDifference -= 360;
            }

            // Turns by a fraction of the remaining angle; fTurnSpeed 0.1 turns 10 percent of it
            // per call.
            Model.Rotation += fZRotationDifference * fTurnSpeed;
        }
    }

    public void MakeSureToNotUse(LevelObjModel building)
    {
        // A building that is being swung at only loses its Target, so the next hit falls back to
        // the nearest enemy warrior; a warrior still heading to it picks a new target.
        if (Target == building)
        {
            switch (State)
            {
                case EWarriorState.Attacking:
                    Target = null;
                    break;
                default:
                    TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    break;
            }
        }
        if (Home == building)
        {
            Home = null;
            // Losing the home turns off retreat for good and sends the warrior on without a safe
            // place to return to.
            ForceAttack = true;

            // A warrior that will no longer release a ghost has already been registered, so
            // StartReleasingSoul prevents counting it twice.
            if (StartReleasingSoul)
            {
                God.RegisterWarriorKilled(Model.Warrior);
            }

            // Compares the current waypoint with the building's position to tell whether the
            // warrior was on its way home.
            if (m_Waypoint.Position.x == building.Position.x &&
                m_Waypoint.Position.y == building.Position.y)
            {
                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
            }
        }
    }

    public void MakeSureToNotTarget(WarriorModel noTargetModel)
    {
        // Only warrior targets are compared; a building target gives null and the method stops
        // after the vengeance check.
        WarriorSoul noTargetSoul = Target is WarriorModel ? (Target as WarriorModel).Soul : null;

        // Vengeance is dropped even when the model is not the current target.
        if (VengenceModel == noTargetModel)
        {
            VengenceModel = null;
        }

        if (noTargetSoul == null)
        {
            return;
        }

        if (noTargetSoul == noTargetModel.Soul)
        {
            switch (State)
            {
                case EWarriorState.Attacking:
                    Target = null;
                    break;
                default:
                    TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                    break;
            }
        }
    }

    public void LookAtPosition(FixedVector3 vPosition, FixedPoint fTurnSpeed)
    {
        FixedVector2 vDirection = new FixedVector2(vPosition.x - Model.Position.x, vPosition.y - Model.Position.y);
        LookAtDirection(vDirection, fTurnSpeed);
    }

    protected void PrepareForHitting()
    {
        m_nHitCount = 0;

        // Invisibility forces a rare attack, and because of short-circuiting it also skips the
        // first random draw, so the number of draws depends on this branch.
        if (SpellsManager.GetSpellsEffect(ESpell.Invisibility) > FixedPoint.Zero || Global.NetRandom.GetValue("WarriorSoul(762).PrepareForHitting()") <= Global.Consts.Battle.Warriors.Weapons.RareHitProbability)
        {
            m_bRareAttack = true;

            m_eAttackType = EAttackType.Rare;
        }
        else
        {
            m_bRareAttack = false;

            // Normal1 is used when the draw is at or below AttackType2Chance, Normal2 otherwise.
            m_eAttackType = (Global.NetRandom.GetValue("WarriorSoul(770).PrepareForHitting()") <= Global.Consts.Battle.Warriors.AttackType2Chance) ?
                EAttackType.Normal1 :
                EAttackType.Normal2;
        }

        // Health scales attack speed linearly between the worst and best values; for example, half
        // health gives the midpoint.
        FixedPoint fAttackSpeedMultHealthCondition = MathFixed.Lerp(
            Global.Consts.Battle.Warriors.Weapons.AttackSpeedMultHealthWorst,
            Global.Consts.Battle.Warriors.Weapons.AttackSpeedMultHealthBest,
            Model.HealthNow / Model.HealthMax
        );

        FixedPoint fWarriorEffectiveness = m_battle.GetCombatEffectiveness(Model.Side, Model.Summoned);

        FixedPoint fAttackSpeedMultTime = MathFixed.Lerp(
            Global.Consts.Battle.Warriors.AttackSpeedWorstTimeMult,
            Global.Consts.Battle.Warriors.AttackSpeedBestTimeMult,
            fWarriorEffectiveness
        );

        // The combined multiplier divides every duration below; for example, a duration of 1.2
        // with a multiplier of 1.5 lasts 0.8.
        m_attackSpeedMultEffective = fAttackSpeedMultHealthCondition * fAttackSpeedMultTime * m_attackSpeedMult;

        m_nAttackCount = m_battle.ItemManager.GetWarriorAttackCount(Model.Warrior, m_eAttackType);
        m_actualSecondHitAtPhase = m_battle.ItemManager.GetWarriorSecondHitAtPhase(Model.Warrior, m_eAttackType) / m_attackSpeedMultEffective;

        string sWeapon;

        if (m_bRareAttack)
        {
            m_attackDuration = m_battle.ItemManager.GetWarriorRareAttackDuration(Model.Warrior) / m_attackSpeedMultEffective;
            m_actualFirstHitAtPhase = m_battle.ItemManager.GetWarriorRareHitAtPhase(Model.Warrior) / m_attackSpeedMultEffective;

            sWeapon = "AttackRare";
        }
        else
        {
            m_attackDuration = m_battle.ItemManager.GetWarriorNormalAttackDuration(Model.Warrior, m_eAttackType) / m_attackSpeedMultEffective;
            m_actualFirstHitAtPhase = m_battle.ItemManager.GetWarriorNormalHitAtPhase(Model.Warrior, m_eAttackType) / m_attackSpeedMultEffective;

            sWeapon = m_eAttackType == EAttackType.Normal1 ? "AttackNormal1" : "AttackNormal2";
        }

        // Rewinds so a repeated clip of the same name starts from its first frame.
        m_model.GameObject.animation.Rewind();
        m_model.GameObject.animation.Play(sWeapon);

        // Lets the god recompute animation speeds after the attack multiplier has changed.
        God.ResetWarriorAnimationSpeeds(Model);
    }

    protected FixedPoint GetDistanceToTargetCenter(Model target)
    {
        FixedPoint fDistance = FixedPoint.MaxValue / 10;
        if (target != null)
        {
            fDistance = ((FixedVector2)target.Position - (FixedVector2)Model.Position).Magnitude();
        }
        return fDistance;
    }

    protected FixedPoint GetDistanceToTargetEdge()
    {
        FixedPoint fDistance = FixedPoint.MaxValue / 10;
        if (m_Target != null)
        {
           // Gap between the two circles minus a small margin of 0.1.
           fDistance = ((FixedVector2)m_Target.Position - (FixedVector2)Model.Position).Magnitude() - Model.Radius - m_Target.Radius - (FixedPoint)0.1f;
        }
        return fDistance;
    }

    protected bool IsTimeToRetreat()
    {
        if (m_bForceAttack)
        {
            return false;
        }

        // Retreat once the health fraction is at or below the side's threshold; for example, 30 of
        // 100 health with a threshold of 0.3 retreats.
        FixedPoint fHealthRatio = Model.HealthNow / Model.HealthMax;
        FixedPoint fWarriorRetreatHealth = m_battle.GetWarriorRetreatHealth(Model.Side);

        return fHealthRatio <= fWarriorRetreatHealth;
    }

    public
    void UpdateRunSpeed()
    {
        // Wounds slow running linearly, from WoundedRunSpeedSlowest at zero health to full speed
        // at full health.
        FixedPoint fHealthCondition = MathFixed.Lerp(
            Global.Consts.Battle.Warriors.WoundedRunSpeedSlowest,
            FixedPoint.One,
            Model.HealthNow / Model.HealthMax
        );

        FixedPoint fSprintEffect = m_spellsManager.GetSpellsEffect(ESpell.Sprint);

        FixedPoint fWarriorEffectiveness = m_battle.GetCombatEffectiveness(Model.Side, Model.Summoned);

        FixedPoint fRunSpeedMultTime = MathFixed.Lerp(
           Global.Consts.Battle.Warriors.RunSpeedWorstTimeMult,
           Global.Consts.Battle.Warriors.RunSpeedBestTimeMult,
            fWarriorEffectiveness
        );

        // Each level past the first multiplies speed again; for example, a multiplier of 1.1 at
        // level 3 gives 1.21.
        FixedPoint fRunSpeedMultLevel = MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.RunSpeedMult, Level - FixedPoint.One);

        // Poison strength is scaled against one dart's damage and clamped to 0..1 before the power
        // curve shapes how quickly it slows the warrior.
        FixedPoint fPoisonSlowDownStrength = MathFixed.Clamp01(PoisonDamage / Global.Consts.Battle.Warriors.PoisonPerDartDamage);
        fPoisonSlowDownStrength = MathFixed.Pow(fPoisonSlowDownStrength, Global.Consts.Battle.Warriors.PoisonSlowDownStrengthPow);
        FixedPoint fRunSpeedMultPoison = MathFixed.Lerp(FixedPoint.One, Global.Consts.Battle.Warriors.PoisonRunSpeedMult, fPoisonSlowDownStrength);

        FixedPoint fSpeedupEffect = FixedPoint.One;

        // Might takes precedence over Berserker, and an active StoneSkin replaces either of them
        // rather than stacking with them.
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > FixedPoint.Zero)
        {
            fSpeedupEffect = Global.Consts.Battle.Spells.Effect.MightRunSpeedMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.Berserker) > FixedPoint.Zero)
        {
            fSpeedupEffect = Global.Consts.Battle.Spells.Effect.BerserkerRunSpeedMult;
        }
        if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > FixedPoint.Zero)
        {
            fSpeedupEffect = Global.Consts.Battle.Spells.Effect.StoneSkinRunSpeedMult;
        }

        // Sprint is added after all multipliers, so it raises speed by a fixed amount.
        Speed = m_battle.ItemManager.GetWarriorSpeed(Model.Warrior) * fHealthCondition * fRunSpeedMultPoison * fRunSpeedMultLevel * fRunSpeedMultTime * fSpeedupEffect + fSprintEffect;
    }

    public
    void UpdateScaleAndMass()
    {
        // Scale uses the effective level from item data, while UpdateRunSpeed uses Level directly.
        int nEffectiveLevel = ItemDataManager.GetWarriorEffectiveLevel(Level);

        FixedPoint fSpellScaleMult = FixedPoint.One;
        FixedPoint fSpellMassMult = FixedPoint.One;

        FixedPoint fWarriorEffectiveness = m_battle.GetCombatEffectiveness(Model.Side, Model.Summoned);

        // Combat effectiveness goes through a power curve before blending the time-based scale,
        // and the custom scale multiplier is applied on top.
        FixedPoint fScaleMultTime = MathFixed.Lerp(
            Global.Consts.Battle.Warriors.ScaleWorstTimeMult,
            Global.Consts.Battle.Warriors.ScaleBestTimeMult,
            MathFixed.Pow(fWarriorEffectiveness, Global.Consts.Battle.Warriors.ScaleLeftPow)
        ) * m_fCustomScaleMult;

        // Might and StoneSkin exclude each other here; Might wins when both are active.
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > FixedPoint.Zero)
        {
            fSpellScaleMult = Global.Consts.Battle.Spells.Effect.MightScaleMult;
            fSpellMassMult = Global.Consts.Battle.Spells.Effect.MightMassMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > FixedPoint.Zero)
        {
            fSpellScaleMult = Global.Consts.Battle.Spells.Effect.StoneSkinScaleMult;
            fSpellMassMult = Global.Consts.Battle.Spells.Effect.StoneSkinMassMult;
        }

        Model.Scale = ItemDataManager.GetWarriorScale(Model.Warrior) * MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.ScaleMult, (nEffectiveLevel - FixedPoint.One)) * fSpellScaleMult * fScaleMultTime;
        // Mass and radius both grow linearly with scale, so a spell that doubles scale also
        // doubles collision size.
        Model.Mass = ItemDataManager.GetWarriorMass(Model.Warrior) * Model.Scale * fSpellMassMult;
        Model.Radius = ItemDataManager.GetWarriorDefaultRadius(Model.Warrior) * Model.Scale;

        // The reach distance of the current waypoint is recomputed because it depends on this
        // warrior's radius, which just changed.
        if (Waypoint != null)
        {
            if (Target != null)
            {
                Waypoint.ReachDistance = Target.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
            }
            else
            {
                if (Home != null)
                {
                    // The home waypoint is recognised only by position equal to Home; other
                    // non-attack waypoints keep their reach distance.
                    if (Waypoint.Position.x == Home.Position.x && Waypoint.Position.y == Home.Position.y)
                    {
                        Waypoint.ReachDistance = Home.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
                    }
                }
            }
        }
    }

    public void UpdateLevelStats()
    {
        int nEffectiveLevel = ItemDataManager.GetWarriorEffectiveLevel(Level);

        FixedPoint fSpellDamageMult = FixedPoint.One;
        FixedPoint fSpellAttackSpeedMult = FixedPoint.One;

        // Unlike run speed, StoneSkin here multiplies the Might or Berserker values instead of
        // replacing them.
        if (SpellsManager.GetSpellsEffect(ESpell.Might) > FixedPoint.Zero)
        {
            fSpellDamageMult = Global.Consts.Battle.Spells.Effect.MightDamageDealtMult;
            fSpellAttackSpeedMult = Global.Consts.Battle.Spells.Effect.MightAttackSpeedMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.Berserker) > FixedPoint.Zero)
        {
            fSpellDamageMult = Global.Consts.Battle.Spells.Effect.BerserkerDamageDealtMult;
            fSpellAttackSpeedMult = Global.Consts.Battle.Spells.Effect.BerserkerAttackSpeedMult;
        }

        if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > FixedPoint.Zero)
        {
            fSpellDamageMult *= Global.Consts.Battle.Spells.Effect.StoneSkinDamageDealtMult;
            fSpellAttackSpeedMult *= Global.Consts.Battle.Spells.Effect.StoneSkinAttackSpeedMult;
        }

        // Item data is indexed from zero, so effective level 1 reads entry 0.
        ExperienceMax = ItemDataManager.GetWarriorLevelUpExperience(Model.Warrior, nEffectiveLevel - 1);

        // Only HealthMax changes here; current health is adjusted by LevelUp, not by this method.
        Model.HealthMax = Game.SharedState.ItemManager.GetWarriorHealth(Model.Warrior, nEffectiveLevel - 1) * m_fCustomHealthMult;
        Model.DamageMult = MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.DamageMult, (nEffectiveLevel - 1)) * fSpellDamageMult * m_fCustomDamagMult;
        AttackSpeedMult = MathFixed.Pow(Global.Consts.Battle.Warriors.LevelUp.AttackSpeedMult, (nEffectiveLevel - 1)) * fSpellAttackSpeedMult;

        UpdateRunSpeed();
        UpdateScaleAndMass();

        God.ResetWarriorAnimationSpeeds(Model);

        // The texture uses Level, not the effective level.
        UpdateWarriorTexture(Model, Level);
    }

    public void UpdateWarriorTexture(WarriorModel warriorModel, int nLevel)
    {
        EWarriorTexture eNewTexture = EWarriorTexture.Unknown;

        // Levels 1 to 4 map to the four entries of each array below, so this is only valid for
        // that range on the listed kinds.
        int nTexture = nLevel - 1;

        switch (warriorModel.Warrior)
        {
            case EWarrior.Mercenary:
                {
                    EWarriorTexture[] aeTextures = new EWarriorTexture[]
			    {
				    EWarriorTexture.Mercenary_Level0,
				    EWarriorTexture.Mercenary_Level1,
				    EWarriorTexture.Mercenary_Level2,
				    EWarriorTexture.Mercenary_Level3
			    };

                    eNewTexture = aeTextures[nTexture];
                    break;
                }

            case EWarrior.Knight:
                {
                    EWarriorTexture[] aeTextures = new EWarriorTexture[] 
			{
				EWarriorTexture.Knight_Level0,
				EWarriorTexture.Knight_Level1,
				EWarriorTexture.Knight_Level2,
				EWarriorTexture.Knight_Level3
			};

                    eNewTexture = aeTextures[nTexture];
                    break;
                }

            case EWarrior.Paladin:
                {
                    EWarriorTexture[] aeTextures = new EWarriorTexture[]
			{
				EWarriorTexture.Paladin_Level0,
				EWarriorTexture.Paladin_Level1,
				EWarriorTexture.Paladin_Level2,
				EWarriorTexture.Paladin_Level3
			};

                    eNewTexture = aeTextures[nTexture];
                    break;
                }

            case EWarrior.Goblin:
                {
                    EWarriorTexture[] aeTextures = new EWarriorTexture[] 
			{
				EWarriorTexture.Goblin_Level0,
				EWarriorTexture.Goblin_Level1,
				EWarriorTexture.Goblin_Level2,
				EWarriorTexture.Goblin_Level3
			};

                    eNewTexture = aeTextures[nTexture];
                    break;
                }

            case EWarrior.Orc:
                {
                    EWarriorTexture[] aeTextures = new EWarriorTexture[] 
			{
				EWarriorTexture.Orc_Level0,
				EWarriorTexture.Orc_Level1,
				EWarriorTexture.Orc_Level2,
				EWarriorTexture.Orc_Level3
			};

                    eNewTexture = aeTextures[nTexture];
                    break;
                }

            case EWarrior.Mutant:
                {
                    EWarriorTexture[] aeTextures = new EWarriorTexture[] 
			{
				EWarriorTexture.Mutant_Level0,
				EWarriorTexture.Mutant_Level1,
				EWarriorTexture.Mutant_Level2,
				EWarriorTexture.Mutant_Level3
			};

                    eNewTexture = aeTextures[nTexture];
                    break;
                }

            default: break;
        }

        // Warrior kinds without a case here keep their current texture.
        if (eNewTexture != EWarriorTexture.Unknown)
        {
            Texture2D texNew = m_battle.m_texAllWarriorTextures[((int)eNewTexture)];
            warriorModel.SetTexture(texNew);
        }
    }

    protected void LevelUp()
    {
        ++Level;

        FixedPoint fBeforeHealth = Model.HealthNow;

        // UpdateLevelStats raises HealthMax first; the current health then rises by the same
        // difference between the two levels' health values.
        UpdateLevelStats();

        FixedPoint fHealthIncrease = Game.SharedState.ItemManager.GetWarriorHealth(Model.Warrior, Level - 1) - Game.SharedState.ItemManager.GetWarriorHealth(Model.Warrior, Level - 2);
        Model.HealthNow += fHealthIncrease;

        FixedPoint fDeltaHealth = Model.HealthNow - fBeforeHealth;

        // Records the extra health in the side's spawned-health statistics.
        m_god.HealthStatistics(Model.Side).m_fSpawnedHP += fDeltaHealth;

        if (Model.Side == Game.SharedState.Side)
        {
            m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Tutor).Progress++;
            m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Overseer).Progress++;

            if (Level == Global.Consts.Battle.Warriors.LevelCap)
            {
                m_battle.BattleStatistics.MaxLvlWarriors++;

                if (m_battle.IsTutorialEnabled())
                {
                    m_battle.LeveledWarriorsForTutorial++;

                    if (m_battle.LeveledWarriorsForTutorial >= 3)
                    {
                        m_battle.LeveledWarriorSoul = this;
                    }
                }
            }

            string sPositiveText = string.Empty;

            // Level 2 and 3 have their own texts; any other level, in practice the top level
            // reached through LevelUp, uses the top-level text.
            switch (Model.Soul.Level)
            {
                case 2:
                    {
                        sPositiveText = m_battle.Game.SharedState.Texts.GetText("WarriorLevel2");
                        break;
                    }

                case 3:
                    {
                        sPositiveText = m_battle.Game.SharedState.Texts.GetText("WarriorLevel3");
                        break;
                    }

                default:
                    {
                        sPositiveText = m_battle.Game.SharedState.Texts.GetText("WarriorTopLevel");

                        if (Model.Warrior == EWarrior.Orc)
                        {
                            m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Savage).Progress++;
                        }

                        break;
                    }
            }

            ShowPositiveTextAbove(sPositiveText);
        }
    }

    protected void ShowPositiveTextAbove(string strPositiveText)
    {
        FlyingResourcesText flyText = m_game.World.FlyingResourcesTexts.Create();
        // Places the text at the warrior's height above its position.
        FixedVector3 vPos = Model.Position + new FixedVector3(FixedPoint.Zero, Model.Height, FixedPoint.Zero);
        flyText.SetupPositveTextFlyUp(vPos, strPositiveText);
    }

    protected void GainExperience(int nExperience)
    {
        // No experience while forced to attack without Berserker, or once the level cap is
        // reached.
        if ((ForceAttack && m_spellsManager.GetSpellsEffect(ESpell.Berserker) == FixedPoint.Zero) ||
            Level == Global.Consts.Battle.Warriors.LevelCap)
        {
            return;
        }

        ExperienceNow += nExperience;

        // A single large gain can cross several levels; ExperienceMax is refreshed after each
        // LevelUp, so each loop pass compares against the new level's requirement.
        while (ExperienceNow >= ExperienceMax && Level < Global.Consts.Battle.Warriors.LevelCap)
        {
            ExperienceNow -= ExperienceMax;
            LevelUp();
        }

        // Leftover experience is thrown away at the cap, so the experience bar stays empty.
        if (Level == Global.Consts.Battle.Warriors.LevelCap)
        {
            ExperienceNow = 0;
        }
    }

    protected string DebugTargetInfo()
    {
        if (m_Target != null)
        {
            FixedVector3 vPos = m_Target.Position;
            return "Target pos:(" + vPos.x + ", " + vPos.y + ")";
        }

        return "null";
    }

    protected void MakeSureWeAreVisible()
    {
        // Any hit ends invisibility, so an invisible warrior is hidden only until it hits.
        if (SpellsManager.GetSpellsEffect(ESpell.Invisibility) > FixedPoint.Zero)
        {
            SpellsManager.EndSpell(ESpell.Invisibility);
        }
    }

    protected FixedPoint MutantSplashDamageToOrder(WarriorSoul ignoreWarrior, FixedPoint fDamage)
    {
        FixedPoint fTotalDamage = FixedPoint.Zero;

        // Hits living Order warriors whose edge lies within the splash distance of this warrior's
        // centre, skipping ignoreWarrior; the comparison uses squared 3D distances.
        FixedPoint fMaxSplashDistance = Model.Radius * Global.Consts.Battle.Warriors.MaxSlpashDamageDistanceMult;

        foreach (WarriorModel model in m_game.World.Warriors.List(ESide.Order))
        {
            if (model.HealthNow > FixedPoint.Zero && (model.Soul != ignoreWarrior))
            {
                if ((model.Position - Model.Position).SqrMagnitude() < (fMaxSplashDistance + model.Radius) * (fMaxSplashDistance + model.Radius))
                {
                    model.Soul.TakeDamage(Model.Position, fDamage);

                    // Each splashed warrior is told to target this one, which may redirect it if
                    // it is moving.
                    model.Soul.VengenceModel = Model;
                    model.Soul.HitOnlyByWeaklings = false;

                    if (model.HealthNow <= FixedPoint.Zero)
                    {
                        ++m_nKillCount;
                    }

                    // Adds the nominal splash damage, not the damage left after the victim's own
                    // multipliers.
                    fTotalDamage += fDamage;
                }
            }
        }

        return fTotalDamage;
    }

    public void SetAllPositions(Vector3 vPos)
    {
        Model.Position = (FixedVector3)vPos;
        // Setting both interpolation endpoints keeps the next Update from blending from the
        // previous spot.
        m_vPositionOld = vPos;
        m_vPositionNew = vPos;
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        if (m_bFirstUpdate)
        {
            m_vPositionOld = Model.Position;
            m_vPositionNew = Model.Position;

            m_fAngleOld = MathFixed.Repeat(Model.Rotation, 360);
            m_fAngleNew = m_fAngleOld;

            m_phaseRealUpdate.Value = Phase.MAX;

            m_bFirstUpdate = false;
        }

        // Time still owed before the next full update, taken from the remaining part of the update
        // phase.
        FixedPoint fRealTimeUpdateDuration = m_phaseRealUpdate.InvValue * m_fRealUpdateDelay;

        bool bLowQualityUpdateNeeded = true;

        FixedPoint fTimeLeft = fDeltaTime;

        // Catches up with as many full updates as fit in this frame's time, so a long frame still
        // advances the simulation in fixed steps.
        while (fRealTimeUpdateDuration <= fTimeLeft)
        {
            m_phaseRealUpdate.Value = Phase.MIN;

            m_vPositionOld = m_vPositionNew;
            m_fAngleOld = m_fAngleNew;

            m_fRealUpdateDelay = m_fNextRealUpdateDelay;

            // The delay chosen for this step is passed in, so movement, stats and poison advance
            // by exactly one step's time.
            FullUpdate(m_fRealUpdateDelay);

            m_vPositionNew = Model.Position;

            fTimeLeft -= fRealTimeUpdateDuration;

            m_fAngleNew = MathFixed.Repeat(Model.Rotation, 360);

            fRealTimeUpdateDuration = m_phaseRealUpdate.InvValue * m_fRealUpdateDelay;

            // Between steps, the model sits halfway between the old and new results so the grid
            // and any further steps see a midpoint instead of the not-yet-shown position.
            Model.Position = (m_vPositionNew + m_vPositionOld) * 0.5f;
            m_game.World.Warriors.Grid.UpdateModelPosition(Model);

            bLowQualityUpdateNeeded = false;
        }

        // Carries the remaining frame time into the phase, which then sets how far the
        // interpolation below has moved toward the new result.
        m_phaseRealUpdate.Increment(fTimeLeft, m_fRealUpdateDelay);

        // A shortened delay stays only for BackToDefault seconds of frames, then the default
        // returns.
        if (m_fNextRealUpdateDelay < Global.Consts.Battle.Warriors.Souls.UpdateDelay.Default
            && m_phaseStopRapidUpdating.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.Souls.UpdateDelay.BackToDefault))
        {
            m_fNextRealUpdateDelay = Global.Consts.Battle.Warriors.Souls.UpdateDelay.Default;
            m_phaseStopRapidUpdating.Value = Phase.MIN;
        }

        //lerp position in order to make sure objects will look like normal 60fps when there is lag spike
        Model.Position = FixedVector3.Lerp(m_vPositionOld, m_vPositionNew, m_phaseRealUpdate.Value);

        // While attacking, UpdateLookAtTarget sets the facing, so the interpolated angle is not
        // applied over it.
        if (m_eState != EWarriorState.Attacking)
        {
            Model.Rotation = MathFixed.LerpAngle(m_fAngleOld, m_fAngleNew, m_phaseRealUpdate.Value);
        }

        // Frames without a full step still get the cosmetic and periodic work; FullUpdate runs
        // QuickUpdate itself otherwise.
        if (bLowQualityUpdateNeeded)
        {
            QuickUpdate(fDeltaTime);
        }
    }

    //the stats that are not important to be updated as frequently
    protected void UpdateStats(FixedPoint fDeltaTime)
    {
        // Runs when the stats phase completes a cycle, instead of every step.
        if (m_updateStatsPhase.IncrementCycled(fDeltaTime))
        {
            UpdateRunSpeed();
            UpdateScaleAndMass();
            God.ResetWarriorAnimationSpeeds(Model);
        }
    }

    protected void HitTarget()
    {
        // The current target is hit only when in range; otherwise the nearest enemy warrior within
        // hit range is hit instead, so a swing started at a moving target can still connect.
        if (IsCloseEnoughToHitTarget(m_Target))
        {
            LevelObjModel b = m_Target as LevelObjModel;

            if (b != null)
            {
                LevelObjSoul targetBuilding = b.Soul;

                if (targetBuilding != null)
                {
                    HitEnemyBuilding(targetBuilding);
                }
            }

            WarriorModel w = m_Target as WarriorModel;

            if (w != null)
            {
                WarriorSoul targetWarrior = w.Soul;

                if (targetWarrior != null)
                {
                    HitEnemyWarrior(targetWarrior);
                }
            }
        }
        else //target changed or moved so extra check
        {
            ESide eEnemySide = ItemDataManager.GetEnemySide(Model.Side);
            WarriorModel maybeNearest = m_game.World.Warriors.FindNearestWarrior((FixedVector2)Model.Position, eEnemySide);

            if (maybeNearest != null && IsCloseEnoughToHitTarget(maybeNearest))
            {
                HitEnemyWarrior(maybeNearest.Soul);
            }
        }

        // The hit slot is used even on a miss, so each swing still has at most two hit attempts.
        m_nHitCount++;
    }

    protected void FullUpdate(FixedPoint fDeltaTime)
    {
        if (Model.Summoned)
        {
            // A summoned copy loses a fixed fraction of its maximum health per second and counts
            // as being hit by more than weaklings.
            FixedPoint fDeathDamage = Global.Consts.Battle.Spells.Effect.DuplicateHeathLoss * Model.HealthMax * fDeltaTime;

            m_bHitOnlyByWeaklings = false;
            TakeDamage(Model.Position, fDeathDamage);
        }

        switch (m_eState)
        {
            case EWarriorState.Home:
                {
                    break;
                }
            case EWarriorState.Moving:
                {
                    if (m_WaypointProgress >= FixedPoint.One)
                    {
                        // Progress was completed on an earlier step, so the waypoint is resolved
                        // here and stuck tracking restarts for the next leg.
                        OnWaypointReached();

                        m_checkLastPositionPhase.Value = Phase.MIN;
                        m_vLastPosition = Model.Position;
                        m_badBuilding = null;
                    }
                    else
                    {
                        // A leg that starts inside reach range is marked complete and resolved on
                        // the next step.
                        if (m_PathLength <= FixedPoint.Zero)
                        {
                            m_WaypointProgress = FixedPoint.One;
                            break;
                        }

                        // A retreating warrior drops an attack run and turns home; the stuck timer
                        // restarts so the new route is not judged on the old one's movement.
                        if (m_Waypoint.Type == global::Waypoint.EType.Attack && IsTimeToRetreat())
                        {
                            ReturnHomeNow();
                            ForceFullNextUpdateNow();
                            ResetWarriorStuckChecking();
                            break;
                        }
                        else
                        {
                            if (m_checkLastPositionPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.StuckCheckDelay))
                            {
                                FixedPoint fMoveDistance = (m_vLastPosition - Model.Position).Magnitude();
                                // Expected movement over one check interval, scaled down by a
                                // tolerance; for example, speed 4, a delay of 1 and a multiplier
                                // of 0.5 require at least 2 units.
                                FixedPoint fStuckResult = Speed * Global.Consts.Battle.Warriors.StuckCheckDelay * Global.Consts.Battle.Warriors.NoStuckDistanceMult;

                                if (fMoveDistance < fStuckResult)
                                {
                                    ++m_nNoChangeInPositionCount;

                                    // A retreating warrior gives up after one failed check, others
                                    // after two in a row; the reference position is kept while it
                                    // stays stuck.
                                    int nNoChangeToConsiderStuck = IsTimeToRetreat() ? 1 : 2;
                                    if (m_nNoChangeInPositionCount >= nNoChangeToConsiderStuck)
                                    {
                                        AttackWaypoint attackWaypoint = m_Waypoint as AttackWaypoint;

                                        if (attackWaypoint != null && attackWaypoint.Target != null)
                                        {
                                            // Remembers a building the warrior could not reach so
                                            // the random search will not pick it again.
                                            m_badBuilding = attackWaypoint.Target is LevelObjSoul ? (attackWaypoint.Target as LevelObjSoul).Model : null;
                                        }

                                        TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                                    }
                                }
                                else
                                {
                                    m_vLastPosition = Model.Position;
                                    m_nNoChangeInPositionCount = 0;
                                }
                            }

                            FixedVector2 vWaypointPosition = m_Waypoint.Position;

                            AttackWaypoint attackWp = m_Waypoint as AttackWaypoint;

                            if (attackWp != null)
                            {
                                // The search interval differs for building and warrior targets.
                                FixedPoint fTimeRandomSeed = attackWp.Target is LevelObjSoul ? Global.Consts.Battle.Warriors.LookForEnemyWarriors.WhenTargetingBuilding : Global.Consts.Battle.Warriors.LookForEnemyWarriors.WhenTargetingWarrior;

                                if (m_lookForEnemyWarriorsPhase.IncrementCycled(fDeltaTime, fTimeRandomSeed))
                                {
                                    LookForEnemyWarriorsToAttack();
                                }

                                if (attackWp.Target != null)
                                {
                                    WarriorSoul targetWarrior = attackWp.Target as WarriorSoul;

                                    if (targetWarrior != null)
                                    {
                                        // A target that is walking somewhere other than an attack
                                        // is dropped when the spot where it was chased from is
                                        // nearer its destination than this warrior is.
                                        if (targetWarrior.Waypoint != null && targetWarrior.Waypoint.Type != global::Waypoint.EType.Attack)
                                        {
                                            FixedPoint fDistanceTime = (attackWp.Position - targetWarrior.Waypoint.Position).SqrMagnitude();
                                            FixedPoint fDistanceSoul = (targetWarrior.Waypoint.Position - (FixedVector2)Model.Position).SqrMagnitude();

                                            if (fDistanceTime < fDistanceSoul)
                                            {
                                                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                                            }
                                        }
                                    }

                                    if (attackWp.Target.Model != null)
                                    {
                                        // Steers toward the target's live position rather than
                                        // where it stood when the waypoint was set.
                                        vWaypointPosition = (FixedVector2)attackWp.Target.Model.Position;
                                    }
                                }
                            }

                            FixedVector2 vDir = vWaypointPosition - (FixedVector2)Model.Position;
                            FixedPoint fLeft = vDir.Magnitude();

                            FixedPoint fSpeedMultCondition = 1; //liniar transition from 1 to Orders Dash multiplier

                            if (Model.Warrior == EWarrior.Orc && attackWp != null)
                            {
                                // Orcs speed up when close to reach range; the boost goes from 1
                                // at the edge of dash range to OrcDashSpeedMult at reach range
                                // along 1 - (d/max)^2; for example, half the range gives 75
                                // percent of the boost.
                                FixedPoint distanceToReachDist = MathFixed.Max(0, fLeft - attackWp.ReachDistance);
                                FixedPoint maxDistanceToReachDistToUseDash = Global.Consts.Battle.Warriors.Specials.OrcDashTime * Speed;

                                if (distanceToReachDist < maxDistanceToReachDistToUseDash)
                                {
                                    fSpeedMultCondition = MathFixed.Lerp(1, Global.Consts.Battle.Warriors.Specials.OrcDashSpeedMult, 1 - (distanceToReachDist * distanceToReachDist) / maxDistanceToReachDistToUseDash / maxDistanceToReachDistToUseDash);
                                }
                            }

                            FixedPoint fChange = fDeltaTime * m_MovementSpeed * fSpeedMultCondition;

                            // A step shorter than the remaining distance is scaled to the step
                            // length; otherwise the full remaining vector is used so the warrior
                            // does not overshoot.
                            if (fChange < fLeft)
                            {
                                vDir *= fChange / fLeft;
                            }

                            // Applies and removes a fraction of the push force, capped at all of
                            // it; for example, a rate of 5 over 0.1 seconds uses half.
                            FixedPoint fPushForceWeight = MathFixed.Min(FixedPoint.One, Global.Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                            FixedVector2 vPushForceMove = m_vPushForce * fPushForceWeight;
                            m_vPushForce -= vPushForceMove;

                            FixedVector3 vPosBefore = Model.Position;

                            FixedVector2 vTotalMove = vDir + vPushForceMove;

                            Move(vTotalMove, true, true);

                            FixedVector3 vPosAfter = Model.Position;
                            FixedVector3 vPosDelta = vPosAfter - vPosBefore;

                            FixedVector2 vDistance = vWaypointPosition - (FixedVector2)Model.Position;
                            // Progress measures only the distance outside reach range against the
                            // leg length; for example, 2.5 left on a leg of 10 gives 0.75.
                            FixedPoint fLeftNow = MathFixed.Max(FixedPoint.Zero, vDistance.Magnitude() - m_Waypoint.ReachDistance);
                            m_WaypointProgress = m_PathLength > FixedPoint.Zero ? (FixedPoint.One - fLeftNow / m_PathLength) : FixedPoint.One;

                            // Near the goal the update delay is shortened so contact happens on
                            // time.
                            if (fLeftNow <= Global.Consts.Battle.Warriors.Souls.CloseToTargetDist)
                            {
                                IncreaseRealUpdateRequency(Global.Consts.Battle.Warriors.Souls.UpdateDelay.Attack);
                            }

                            FixedVector2 vLookAtDirection = vWaypointPosition - (FixedVector2)Model.Position;
                            vLookAtDirection.Normalize();

                            FixedVector2 vPlayerDir = (FixedVector2)vPosDelta;

                            // Facing follows the actual movement scaled by how much of the
                            // intended move happened, plus a quarter of the goal direction, and
                            // the turn rate drops when the warrior barely moved.
                            FixedPoint fTemp = vPosDelta.Magnitude();
                            vPlayerDir.Normalize();
                            vPlayerDir *= fTemp / vTotalMove.Magnitude();
                            vPlayerDir += vLookAtDirection * (FixedPoint)0.25f;

                            FixedPoint fTBase = (FixedPoint)0.4f;
                            FixedPoint fT = fTBase * MathFixed.Min(FixedPoint.One, fTemp * 5);

                            LookAtDirection(vPlayerDir, fT);
                        }
                    }
                    break;
                }
            case EWarriorState.Attacking:
                {
                    // While attacking, the warrior only moves by knockback.
                    FixedPoint fPushForceWeight = MathFixed.Min(FixedPoint.One, Global.Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                    FixedVector2 vPushForceMove = m_vPushForce * fPushForceWeight;
                    m_vPushForce -= vPushForceMove;

                    Move(vPushForceMove, true, true);

                    // A new swing is set up when the phase is at its start: attack type, speed,
                    // timing and animation.
                    if (m_attackPhase.IsAtMin())
                    {
                        PrepareForHitting();
                    }

                    m_attackPhase.Increment(fDeltaTime, m_attackDuration);

                    // The two hits are tested in order, so a large step can deliver both in the
                    // same update.
                    if (m_nHitCount == 0 && m_attackPhase.Value >= m_actualFirstHitAtPhase)
                    {
                        HitTarget();
                    }

                    if (m_nHitCount == 1 && m_attackPhase.Value >= m_actualSecondHitAtPhase)
                    {
                        HitTarget();
                    }

                    if (m_attackPhase.IsAtMax())
                    {
                        LevelObjSoul targetSoul = m_Target is LevelObjModel ? (m_Target as LevelObjModel).Soul : null;
                        WarriorSoul targetWarriorSoul = m_Target is WarriorModel ? (m_Target as WarriorModel).Soul : null;

                        // The follow-up order: retreat, then answer the attacker, then drop
                        // targets that lost focus to a player-targeted enemy unless Berserker is
                        // active, then continue on or switch buildings, then continue on warriors.
                        if (IsTimeToRetreat())
                        {
                            ReturnHomeNow();
                            ForceFullNextUpdateNow();
                            ResetWarriorStuckChecking();
                        }
                        else if (VengenceModel != null)
                        {
                            SetAttackWarriorWaypoint(VengenceModel);
                        }
                        else if (m_Target == null ||
                                 (SpellsManager.GetSpellsEffect(ESpell.Berserker) == FixedPoint.Zero &&
                                  m_battle.TargetingManager.IsAnyModelTargeted(ItemDataManager.GetEnemySide(Model.Side)) &&
                                  !m_Target.Targeted))
                        {
                            TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                        }
                        else if (targetSoul != null)
                        {
                            // A building enchanted with Fear always drives the attacker off;
                            // otherwise a per-warrior chance decides.
                            FixedPoint fChangeTargetChance = targetSoul.Enchantment == EEnchantment.Fear
                                ? FixedPoint.One
                                : m_battle.ItemManager.GetWarriorNormalChangeTargetChance(Model.Warrior);

                            bool bChangeTarget = Global.NetRandom.GetValue("WarriorSoul(1367).FullUpdate()") <= fChangeTargetChance;

                            if (bChangeTarget || targetSoul.Model == m_badBuilding)
                            {
                                TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                            }
                            else
                            {
                                // Continuing the same building restarts the swing; if the warrior
                                // was pushed out of range it walks back first with home queued
                                // after.
                                m_attackPhase.Value = Phase.MIN;

                                FixedPoint fMinExactDistance = Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult + targetSoul.Model.Radius;
                                bool bCloseToBuilding = GetDistanceToTargetCenter(m_Target) <= fMinExactDistance;

                                if (!bCloseToBuilding)
                                {
                                    RunToAttackBuildingNow(targetSoul.Model);
                                    ReturnHomeLater();
                                }
                                // Even when staying, nearby enemy warriors may replace the
                                // building as target.
                                LookForEnemyWarriorsToAttack();
                            }
                        }
                        else if (targetWarriorSoul != null)
                        {
                            m_attackPhase.Value = Phase.MIN;

                            FixedPoint fMinExactDistance = Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult + targetWarriorSoul.Model.Radius;
                            bool bCloseToWarrior = GetDistanceToTargetCenter(m_Target) <= fMinExactDistance;

                            if (!bCloseToWarrior)
                            {
                                SetAttackWarriorWaypoint(targetWarriorSoul.Model);
                                ReturnHomeLater();
                            }
                            LookForEnemyWarriorsToAttack();
                        }
                        else
                        {
                            TryToAttackRandomEnemyBuildingAndReturnHomeLater(); 
                        }

                        // Shortens the update delay so the next swing or walk starts promptly.
                        IncreaseRealUpdateRequency(Global.Consts.Battle.Warriors.Souls.UpdateDelay.Attack);
                    }
                    break;
                }
            case EWarriorState.Dying:
                {
                    FixedPoint fPushForceWeight = MathFixed.Min(FixedPoint.One, Global.Consts.Battle.Warriors.PushForceEffectMult * fDeltaTime);
                    FixedVector2 vPushForceMove = m_vPushForce * fPushForceWeight;
                    m_vPushForce -= vPushForceMove;

                    // Corpses collide with buildings but not with warriors.
                    Move(vPushForceMove, false, true);

                    m_gettingColderPhase.Increment(fDeltaTime, Global.Consts.Battle.Warriors.GettingColderAfterDeathDuration);
                    m_dyingPhase.Increment(fDeltaTime, Global.Consts.Battle.Warriors.DyingDuration);

                    if (m_dyingPhase.IsAtMax())
                    {
                        m_eState = EWarriorState.Dead;
                        m_god.RegisterWarriorForDisposal(Model);
                    }

                    // Dying time still left, in seconds.
                    FixedPoint fDyingTimefixed = m_dyingPhase.InvValue * Global.Consts.Battle.Warriors.DyingDuration;

                    // The ghost leaves once ReleaseSoulDelay has passed since death, and only
                    // once.
                    if (StartReleasingSoul && fDyingTimefixed < Global.Consts.Battle.Warriors.DyingDuration - Global.Consts.Battle.Warriors.ReleaseSoulDelay)
                    {
                        string soulAnimName = "DeathRelease" + m_nDeathType;

                        WarriorInBuilding warriorBuildingData = Battle.ItemManager.GetWarriorData(Model);
                        // Clears poison on the data handed to the ghost.
                        warriorBuildingData.PoisonDamage = 0; //we do not want to mix ghost soul colour

                        FixedVector3 vSpawnPosition = Model.Position;

                        m_model.GameObject.animation.Play(soulAnimName);
                        m_model.GameObject.animation.Sample();

                        Transform[] allChildren = m_model.GameObject.GetComponentsInChildren<Transform>();

                        if (allChildren != null)
                        {
                            // Takes the spawn point from the third transform in the hierarchy
                            // after sampling the release animation, and swaps Y and Z to match the
                            // simulation's axes.
                            vSpawnPosition = allChildren[2].position;
                            Global.Helper.SwapYZ(ref vSpawnPosition);
                        }

                        DeadWarriorSoul deadSoul = m_game.World.DeadWarriorSoulsManager.SpawnNewSoul(vSpawnPosition
                                                                                                     , warriorBuildingData
                                                                                                     , this);

                        if (deadSoul != null)
                        {
                            ELevelObj eLevelObj = (Model.Side == ESide.Order) ? ELevelObj.ChurchOfFaith : ELevelObj.ChurchOfChaos;

                            FixedPoint fResurrectTime = FixedPoint.Zero;

                            LevelObjModel levelObjChurch = m_game.World.LevelObjs.FindFirstLevelObj(eLevelObj);
                            if (levelObjChurch != null)
                            {
                                fResurrectTime = LevelObjSoul.GetResurrectTime(levelObjChurch, warriorBuildingData);
                            }

                            FixedPoint fTotalTime = deadSoul.TotalTravelTime + fResurrectTime;

                            // Raises the dying phase so at most the ghost's travel and
                            // resurrection time remains; for example, a duration of 10 and a total
                            // of 4 gives at least 0.6.
                            m_dyingPhase.Value = MathFixed.Max(m_dyingPhase.Value, 1f - fTotalTime / Global.Consts.Battle.Warriors.DyingDuration);
                        }

                        StartReleasingSoul = false; // only one ghost can be spawned from one warrior
                    }

                    // A warrior with no home sinks freely; one with a home stays above ground
                    // until descent is allowed.
                    if (CanDescendToGrave || Home == null)
                    {
                        if (fDyingTimefixed < Global.Consts.Battle.Warriors.DescentToGraveDuration)
                        {
                            if (!CanDescendToGrave)
                            {
                                m_bCanDescendToGrave = true;
                                m_battle.BattleGUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
                            }
                            // Sinks linearly during the last DescentToGraveDuration; halfway
                            // through that window the body is at half the grave depth.
                            FixedPoint fNewDepth = -Global.Consts.Battle.Warriors.GraveDepth * (1f - fDyingTimefixed / Global.Consts.Battle.Warriors.DescentToGraveDuration);
                            Model.Position = new FixedVector3(Model.Position.x, Model.Position.y, fNewDepth);
                        }
                    }
                    else
                    {
                        // Holds the phase just before the descent window until DescendToGraveNow
                        // allows sinking.
                        m_dyingPhase.Value = MathFixed.Min(m_dyingPhase.Value, 1f - Global.Consts.Battle.Warriors.DescentToGraveDuration / Global.Consts.Battle.Warriors.DyingDuration);
                    }
                    break;
                }
            case EWarriorState.Dead:
                {
                    m_gettingColderPhase.Increment(fDeltaTime, Global.Consts.Battle.Warriors.GettingColderAfterDeathDuration);
                    break;
                }
        }

        if (m_fPoisonDamage > FixedPoint.Zero && m_eState != EWarriorState.Dying && m_eState != EWarriorState.Dead)
        {

            m_fPoisonAccumulationTime += fDeltaTime;

            if (m_fPoisonAccumulationTime >= Global.Consts.Battle.Warriors.ApplyPoisonDamageDelay)
            {
                // One tick deals the poison value as a fraction of maximum health; for example,
                // 0.05 on 200 health deals 10.
                FixedPoint fDamage = m_fPoisonDamage * Model.HealthMax;

                if (Model.Side != m_battle.Game.SharedState.Side)
                {
                    m_battle.Game.SharedState.DamageDoneByPlayerBuildings += fDamage.ToFloat();
                }

                TakeDamage(m_model.Position, fDamage);

                m_bHitOnlyByWeaklings = false;

                m_fPoisonAccumulationTime -= Global.Consts.Battle.Warriors.ApplyPoisonDamageDelay;
                m_fPoisonDamage -= MathFixed.Min(Global.Consts.Battle.Warriors.PoisonDamageLost, m_fPoisonDamage);

                // Once poison is gone, the slowdown from UpdateRunSpeed is lifted.
                if (m_fPoisonDamage == FixedPoint.Zero)
                {
                    UpdateRunSpeed();
                    m_god.ResetWarriorAnimationSpeeds(Model);
                }
            }
        }

        QuickUpdate(fDeltaTime);

        m_spellsManager.Update(fDeltaTime);
    }

    protected void HitEnemyBuilding(LevelObjSoul buildingSoul)
    {
        // Swing damage is split across the hits of the swing.
        FixedPoint fDamage = CalculateDamage() / m_nAttackCount;

        if (m_bRareAttack)
        {
            fDamage *= Global.Consts.Battle.Warriors.Weapons.RareHitDamageMult;
        }

        if (Model.Warrior == EWarrior.Paladin || Model.Warrior == EWarrior.ChiefPaladin)
        {
            fDamage *= Global.Consts.Battle.Warriors.Specials.PaladinsExtraDamageToBuildingsMult;
        }

        if (Model.Warrior == EWarrior.SuperMutant || Model.Warrior == EWarrior.ChiefPaladin)
        {
            if (buildingSoul.Model.LevelObj == ELevelObj.Castle || buildingSoul.Model.LevelObj == ELevelObj.MainCamp)
            {
                fDamage *= Global.Consts.Battle.Warriors.Specials.SuperWarriorsAttackMainBuildingDamageMult;
            }
        }

        (m_Waypoint as AttackWaypoint).Target.TakeDamage(Model.Position, fDamage);

        FixedPoint fDamageDone = fDamage;

        // fDamageDone is the amount credited for statistics and experience; Armour scales it, and
        // Spikes also hurts this warrior.
        switch (buildingSoul.Enchantment)
        {
            case EEnchantment.Armour:
            {
                fDamageDone *= Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Armour, Global.Consts.Battle.Enchantments.Effect.Armour);
                break;
            }
            case EEnchantment.Spikes:
            {
                FixedPoint fSpikeDamage = fDamageDone * Game.SharedState.ItemManager.GetEnchantmentEffect(EEnchantment.Spikes, Global.Consts.Battle.Enchantments.Effect.SpikesDamageToWarriorsMult);

                m_bHitOnlyByWeaklings = false;
                TakeDamage(m_Target.Position, fSpikeDamage);

                if (Model.HealthNow <= FixedPoint.Zero)
                {
                    m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Hedgehog).Progress++;
                }

                fDamageDone *= Global.Consts.Battle.Enchantments.Effect.SpikesDamageToBuildingMult;
                break;
            }
        }

        FixedPoint fSplashDamageDone = FixedPoint.Zero;

        if (Model.Warrior == EWarrior.Mutant || Model.Warrior == EWarrior.SuperMutant)
        {
            if (m_bRareAttack)
            {
                FixedPoint fSplashDamage = fDamage * Global.Consts.Battle.Warriors.Specials.MutantsSplashDamageMult;
                fSplashDamageDone = MutantSplashDamageToOrder(null, fSplashDamage);
            }
        }

        if (Model.Side == Game.SharedState.Side)
        {
            Game.SharedState.DamageDoneByPlayerWarriors += (fDamageDone + fSplashDamageDone).ToFloat();
        }

        // Experience is divided by the custom damage multiplier so boosted damage does not speed
        // up levelling; for example, 30 credited with a multiplier of 1.5 gives 20.
        GainExperience(MathFixed.RoundToInt((fDamageDone + fSplashDamageDone ) / m_fCustomDamagMult));
        MakeSureWeAreVisible();

        // A living warrior that hits an empty, normal slaves cage while it still stands is locked
        // inside and taken out of the battle as a prisoner.
        if (buildingSoul.Model.LevelObj == ELevelObj.SlavesCage
            && buildingSoul.AllWarriorsWaiting.List.Count == 0
            && buildingSoul.LevelObjState == ELevelObjState.Normal
            && m_Target.HealthNow > FixedPoint.Zero
            && Model.HealthNow > FixedPoint.Zero)
        {
            buildingSoul.GUI.SlaveInCage.Show();
            buildingSoul.GUI.SlaveInCage.Health = Model.HealthNow / Model.HealthMax;
            Target = null;
            m_god.AddWarriorToSlavesCage(buildingSoul.Model, this.Model);

            if (m_game.SharedState.Side == ESide.Chaos)
            {
                m_battle.BattleStatistics.CapturedSlaves++;

                if (m_battle.BattleStatistics.CapturedSlaves >= 10)
                {
                    m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.CatchEmAll).Progress++;
                }
            }

            m_eState = EWarriorState.Prisoner;

            m_spellsManager.EndAllSpells();

            m_god.RegisterWarriorForDisposal(Model);
        }
    }

    protected bool IsCloseEnoughToHitTarget(Model target)
    {
        if (target == null)
            return false;

        // Hit range is measured centre to centre, using MaxHitDistanceMult rather than the reach
        // multiplier used for walking.
        FixedPoint fMinExactDistance = Model.Radius * Global.Consts.Battle.Warriors.MaxHitDistanceMult + target.Radius;
        bool bCloseEnough = GetDistanceToTargetCenter(target) <= fMinExactDistance;

        return bCloseEnough;
    }

    protected void HitEnemyWarrior(WarriorSoul warriorSoul)
    {
        FixedPoint fDamage = 0f;
        fDamage = CalculateDamage() / m_nAttackCount;

        if (m_bRareAttack)
        {
            fDamage *= Global.Consts.Battle.Warriors.Weapons.RareHitDamageMult;
        }

        if (Model.Side == Game.SharedState.Side)
        {
            Game.SharedState.DamageDoneByPlayerWarriors += fDamage.ToFloat();
        }

        // Hits from Mercenaries and Goblins keep the victim's weakling flag set.
        if (Model.Warrior != EWarrior.Mercenary && Model.Warrior != EWarrior.Goblin)
        {
            warriorSoul.HitOnlyByWeaklings = false;
        }

        warriorSoul.TakeDamage(Model.Position, fDamage);
        // The victim turns on this warrior after the hit.
        warriorSoul.VengenceModel = Model;

        if (warriorSoul.Model.HealthNow <= FixedPoint.Zero)
        {
            ++m_nKillCount;
        }

        if (Model.Warrior == EWarrior.Mutant || Model.Warrior == EWarrior.SuperMutant)
        {
            if (m_bRareAttack)
            {
                FixedPoint fSplashDamage = fDamage * Global.Consts.Battle.Warriors.Specials.MutantsSplashDamageMult;
                // Splash skips the warrior struck directly, and its damage is added to the
                // experience total.
                fDamage += MutantSplashDamageToOrder(warriorSoul, fSplashDamage);
            }
        }

        GainExperience(MathFixed.RoundToInt(fDamage / m_fCustomDamagMult));
        MakeSureWeAreVisible();
    }

    protected void QuickUpdate(FixedPoint fDeltaTime)
    {
        // Shading strength follows the poison level clamped to 0..1.
        Model.PoisonShadingStrength = MathFixed.Clamp01(m_fPoisonDamage);
        if (Model.PoisonShadingStrength > 0)
        {
            m_poisonBlinkingPhase.IncrementCycled(fDeltaTime, Global.Consts.Battle.Warriors.PoisonedBlinkingDuration);
            // Sine of half a turn over the cycle fades the blink from 0 up to 1 and back.
            Model.PoisonBlinking = MathFixed.Sin(m_poisonBlinkingPhase.Value * MathFixed.PI);
        }

        switch (m_eState)
        {
            case EWarriorState.Attacking:
                {
                    UpdateLookAtTarget(fDeltaTime);
                    break;
                }
            case EWarriorState.Dying:
            case EWarriorState.Dead:
                {
                    if (Model.HealthNow <= FixedPoint.Zero)
                    {
                        Model.DeathShadingStrength = GettingColderPhase.Value;
                    }
                    break;
                }
        }

        UpdateStats(fDeltaTime);
    }

    protected void UpdateLookAtTarget(FixedPoint fDeltaTime)
    {
        if (m_Target == null)
        {
            return;
        }

        // Turns once for each elapsed delay period, so the turn rate does not depend on frame
        // length; each turn covers 10 percent of the remaining angle, so two turns cover 19
        // percent.
        int nUpdateCount = m_lookAtTargetUpdatePhase.GetIncrementCyclesCount(fDeltaTime, Global.Consts.Battle.Physics.WarriorLookAtTargetUpdateDelay);

        while (nUpdateCount-- > 0)
        {
            LookAtPosition(m_Target.Position, (FixedPoint)0.1f);
        }
    }

    public void UpdateGUI(FixedPoint fDeltaTime)
    {
        if (m_warriorGUI != null)
        {
            // The experience bar shows the fraction of this level's requirement.
            m_warriorGUI.ExperienceBar.Progress = (FixedPoint)ExperienceNow / ExperienceMax;
            m_warriorGUI.Update(fDeltaTime);
        }
    }

    public void LookForEnemyWarriorsToAttack()
    {
        FixedVector2 vPos = (FixedVector2)Model.Position;
        ESide eEnemySide = ItemDataManager.GetEnemySide(Model.Side);

        FixedPoint fTargetDist = GetDistanceToTargetCenter(m_Target);
        FixedPoint fMinSearchDist = Global.Consts.Battle.Warriors.EnemyWarriorSightRangeNormal;
        // Search range is the distance to the current target plus a margin, capped at the normal
        // sight range.
        FixedPoint fSearchDist = MathFixed.Min(fTargetDist + Global.Consts.Battle.Warriors.EnemyWarriorSightRangeAdd, fMinSearchDist);
        
        bool bBezerkerActive = SpellsManager.GetSpellsEffect(ESpell.Berserker) > FixedPoint.Zero;

        // A focused target, unless Berserker is active, or the attacker being avenged is kept
        // unless the warrior is stuck; then only enemies at least as close as the current target
        // are considered.
        if (m_Target != null && (!bBezerkerActive && m_Target.Targeted || m_Target == VengenceModel))
        {
            int nNoChangeToConsiderStuck = IsTimeToRetreat() ? 1 : 2;

            if (m_nNoChangeInPositionCount < nNoChangeToConsiderStuck)
            {
                return;
            }
            else
            {
                m_nNoChangeInPositionCount = 0;
                fSearchDist = m_Target.Radius + Model.Radius + (m_Target.Position - Model.Position).Magnitude();
            }
        }

        FixedPoint fSearchDistSqr = fSearchDist * fSearchDist;

        FixedPoint fMinDist = fSearchDist;
        WarriorModel search = null;
        bool bPrioritySpecialTarget = false;

        foreach (WarriorModel warriorModel in m_game.World.Warriors.List(eEnemySide))
        {
            // Candidates must be alive, visible, below the attacker cap and following a waypoint.
            if (warriorModel.HealthNow > 0 &&
                warriorModel.Visible &&
                warriorModel.WarriorsAttackingCount < Global.Consts.Battle.Warriors.MaxWarriorsAttackOneWarrior)
            {
                Waypoint otherWaypoint = warriorModel.Soul.Waypoint;

                if (otherWaypoint != null)
                {
                    bool isPriority = false;

                    // Enemies on attack runs qualify within search range; others qualify only when
                    // this warrior is nearer their destination than they are.
                    if (otherWaypoint.Type == global::Waypoint.EType.Attack)
                    {
                        FixedPoint fDistance = (warriorModel.Position - Model.Position).SqrMagnitude();

                        if (fDistance < fSearchDistSqr)
                        {
                            isPriority = true;
                        }
                    }
                    else
                    {
                        FixedPoint fDistance2 = ((FixedVector2)warriorModel.Position - otherWaypoint.Position).SqrMagnitude();
                        FixedPoint fDistance3 = (vPos - otherWaypoint.Position).SqrMagnitude();

                        if (fDistance2 > fDistance3)
                        {
                            isPriority = true;
                        }
                    }

                    if (isPriority) 
                    {
                        // Among qualifying enemies, the one with the smallest gap between edges
                        // wins.
                        FixedPoint fDistance1 = (warriorModel.Position - Model.Position).Magnitude() - warriorModel.Radius - Model.Radius;

                        if (fDistance1 < fMinDist || bPrioritySpecialTarget) 
                        {
                            fMinDist = fDistance1;
                            search = warriorModel;
                            bPrioritySpecialTarget = false;
                        }
                    }
                    else if (bPrioritySpecialTarget) 
                    {
                        if(otherWaypoint.Type == global::Waypoint.EType.Attack && warriorModel.Soul.Target is LevelObjModel)
                        {
                            FixedPoint fDistance1 = (otherWaypoint.Position - (FixedVector2)warriorModel.Position).Magnitude();

                            if (fDistance1 < fMinDist) 
                            {
                                fMinDist = fDistance1;
                                search = warriorModel;
                            }
                        }
                    }
                }
            }
        }

        if (search != null)
        {
            SetAttackWarriorWaypoint(search);
            // SetWaypoint just cleared the queues, so home is queued again after the new attack.
            ReturnHomeLater();
        }
    }

    private void OnWaypointReached()
    {
        // Reaching an attack waypoint starts a swing, with the phase reset so the first update
        // prepares a hit.
        if (m_Waypoint != null &&
            m_Waypoint.Type == global::Waypoint.EType.Attack &&
            m_eState != EWarriorState.Attacking)
        {
            m_attackPhase.Value = Phase.MIN;
            m_eState = EWarriorState.Attacking;

            IncreaseRealUpdateRequency(Global.Consts.Battle.Warriors.Souls.UpdateDelay.Attack);
        }
        else
        {
            // Detours come before queued waypoints, and each new leg starts at the waypoint just
            // reached.
            if (m_ViaWaypointQueue.Count > 0)
            {
                m_ViaWaypoint = true;
                m_eState = EWarriorState.Moving;

                m_WaypointProgress = FixedPoint.Zero;

                if (m_Waypoint != null)
                {
                    m_OldWaypoint = m_Waypoint;
                }
                else
                {
                    m_OldWaypoint = new Waypoint((FixedVector2)Model.Position, FixedPoint.Zero);
                }

                m_Waypoint = m_ViaWaypointQueue.Dequeue();

                FixedVector2 vDisplacement = m_OldWaypoint.Position - m_Waypoint.Position;
                m_PathLength = vDisplacement.Magnitude() - m_Waypoint.ReachDistance;

            }
            else if (m_WaypointQueue.Count > 0)
            {
                m_ViaWaypoint = false;
                m_eState = EWarriorState.Moving;

                m_WaypointProgress = FixedPoint.Zero;

                if (m_Waypoint != null)
                {
                    m_OldWaypoint = m_Waypoint;
                }
                else
                {
                    m_OldWaypoint = new Waypoint((FixedVector2)Model.Position, FixedPoint.Zero);
                }

                m_Waypoint = m_WaypointQueue.Dequeue();

                FixedVector2 vDisplacement = m_OldWaypoint.Position - m_Waypoint.Position;
                m_PathLength = vDisplacement.Magnitude() - m_Waypoint.ReachDistance;
            }
            else
            {
                m_ViaWaypoint = false;
                m_OldWaypoint = Waypoint;
                m_Waypoint = null;

                // With nothing left to do, a warrior at home leaves the battle and is disposed of;
                // elsewhere it looks for something new to attack.
                if (Home != null &&
                    (Home.Position - Model.Position).Magnitude() < Home.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult)
                {
                    m_eState = EWarriorState.Home;

                    m_spellsManager.EndAllSpells();

                    m_god.RegisterWarriorForDisposal(Model);
                }
                else
                {
                    TryToAttackRandomEnemyBuildingAndReturnHomeLater();
                }
            }
        }

        // Target and animation follow the resulting waypoint: Run toward an attack, Flee
        // otherwise.
        if (m_model.HealthNow > FixedPoint.Zero)
        {
            if (Waypoint != null && Waypoint.Type == global::Waypoint.EType.Attack)
            {
                Target = (Waypoint as AttackWaypoint).Target.Model;
                m_model.GameObject.animation.CrossFade("Run");
            }
            else
            {
                Target = null;
                m_model.GameObject.animation.CrossFade("Flee");
            }
        }
    }

    protected FixedPoint CalculateDamage()
    {
        FixedPoint fHitPower = m_battle.GetHitStrength(Model.Side);

        FixedPoint fMinDamage = Game.SharedState.ItemManager.GetWarriorDamageMin(Model.Warrior);
        FixedPoint fMaxDamage = Game.SharedState.ItemManager.GetWarriorDamageMax(Model.Warrior);

        // Hit power blends between minimum and maximum damage; for example, a minimum of 10, a
        // maximum of 20 and a power of 0.3 give 13 before the level multiplier.
        FixedPoint fDamage = (fMinDamage + (fMaxDamage - fMinDamage) * fHitPower) * Model.DamageMult;

        return fDamage;
    }

    public void ShowGUI()
    {
        // The GUI is created lazily and thrown away on HideGUI, so each show after a hide builds a
        // new one.
        if (m_warriorGUI == null)
        {
            m_warriorGUI = new WarriorGUI(m_battle, Game.World, Model);
        }

        m_warriorGUI.HealthBar.Show();
        m_warriorGUI.ExperienceBar.Show();

        m_warriorGUI.Update(FixedPoint.Zero);
    }

    public void HideGUI()
    {
        if (m_warriorGUI != null)
        {
            m_warriorGUI.ExperienceBar.Hide();
            m_warriorGUI.HealthBar.Hide();

            m_warriorGUI = null;
        }
    }

    protected FixedPoint GetPushImpulseMult(bool bDead, FixedPoint fDamage)
    {
        FixedPoint fPushImpulseMult = Global.Consts.Battle.Warriors.NormalPushImpulseMult;

        if (bDead)
        {
            fPushImpulseMult = Global.Consts.Battle.Warriors.OnDeathPushImpulseMult;
        }

        // Impulse grows with damage over mass and is square-rooted above one; for example, 4
        // becomes 2.
        fPushImpulseMult *= fDamage / Model.Mass;

        if (fPushImpulseMult > FixedPoint.One)
        {
            fPushImpulseMult = MathFixed.Sqrt(fPushImpulseMult);
        }

        return fPushImpulseMult;
    }

    protected FixedPoint TakeDamageMult(FixedPoint fCombatEffectiveness)
    {
        FixedPoint fMult = MathFixed.Lerp(Global.Consts.Battle.Warriors.TakeDamageWorstTimeMult, Global.Consts.Battle.Warriors.TakeDamageBestTimeMult, fCombatEffectiveness);
        return fMult;
    }

    public bool CanBeReanimated()
    {
        // Only natural, non-prisoner dead warriors that have not started sinking can be raised.
        return Model.HealthNow <= FixedPoint.Zero && !Model.Summoned && !m_bCanDescendToGrave && !(State == EWarriorState.Prisoner);
    }

    public override void TakeDamage(FixedVector3 vAttackerPosition, FixedPoint fDamage)
    {
        FixedPoint fCombatEffectiveness = m_battle.GetCombatEffectiveness(Model.Side, Model.Summoned);

        // A knight at full health hit from another spot takes only a nominal 1 point before
        // multipliers, with health first set just below the maximum.
        if (Model.Warrior == EWarrior.Knight && Model.HealthNow > Model.HealthMax - 1 && vAttackerPosition != Model.Position)
        {
            Model.HealthNow = Model.HealthMax - 1;
            fDamage = 1;
            string sKnightShielded = m_battle.Game.SharedState.Texts.GetText("KnightShielded");
            ShowPositiveTextAbove(sKnightShielded) ;
            m_battle.BattleStatistics.HitsShielded++;

            if (m_battle.BattleStatistics.HitsShielded >= 50)
            {
                m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.Protector).Progress++;
            }
        }
        else
        {
            // Retreating warriors on the move take changed damage.
            if (IsTimeToRetreat() && State == EWarriorState.Moving)
            {
                fDamage *= Global.Consts.Battle.Warriors.RetreatDamageMult;
            }
        }

        FixedVector2 vDirection = (FixedVector2)Model.Position - (FixedVector2)vAttackerPosition;

        bool bIsOnSameSpot = vDirection.x == 0 && vDirection.y == 0;

        FixedPoint fHealth = Model.HealthNow;

        // Stops after the Knight check if the warrior is already dead, so repeated hits in one
        // step do nothing further.
        if (fHealth <= FixedPoint.Zero) //died while attacked this turn
        {
            return;
        }

        FixedPoint fMightMult = FixedPoint.One;

        if (SpellsManager.GetSpellsEffect(ESpell.Might) > FixedPoint.Zero)
        {
            fMightMult = Global.Consts.Battle.Spells.Effect.MightDamageReceivedMult;
        }
        else if (SpellsManager.GetSpellsEffect(ESpell.Berserker) > FixedPoint.Zero)
        {
            fMightMult = Global.Consts.Battle.Spells.Effect.BerserkerDamageReceivedMult;
        }

        if (SpellsManager.GetSpellsEffect(ESpell.StoneSkin) > FixedPoint.Zero)
        {
            fMightMult *= Global.Consts.Battle.Spells.Effect.StoneSkinDamageReceivedMult;
        }

        FixedPoint fTakeDamageMult = TakeDamageMult(fCombatEffectiveness) * fMightMult;

        fDamage *= fTakeDamageMult;

        // Rounds randomly in proportion to the fraction; for example, 7.3 becomes 8 when the draw
        // falls below 0.3, otherwise 7.
        fDamage = MathFixed.FloorToInt(fDamage) + ((fDamage - MathFixed.FloorToInt(fDamage)) > Global.NetRandom.GetValue("WarriorSoul(1983).TakeDamage()") ? 1 : 0);

        // Damage is capped at the remaining health, so notifications and knockback never exceed
        // it.
        fDamage = MathFixed.Min(fDamage, fHealth);
        fHealth = MathFixed.Max(FixedPoint.Zero, fHealth - fDamage);

        Model.HealthNow = fHealth;

        int nWholeDamage = MathFixed.RoundToInt(fDamage);

        if (nWholeDamage > 0)
        {
            God.NotifyDamageDoneToWarrior(Model.Warrior, nWholeDamage);
        }

        bool bDead = fHealth == FixedPoint.Zero;

        // Damage from the warrior's own position gives no knockback and does not change the update
        // delay.
        if (!bIsOnSameSpot)
        {
            //repel other warrior instances, unless one of the instances is ghost!!!
            if (!Model.Ghost)
            {
                vDirection.Normalize();
                m_vPushForce += vDirection * GetPushImpulseMult(bDead, fDamage);
            }
            IncreaseRealUpdateRequency(Global.Consts.Battle.Warriors.Souls.UpdateDelay.Combat);
            ForceFullNextUpdateNow();
        }

        if (bDead)
        {
            if (m_bHitOnlyByWeaklings)
            {
                switch (Model.Warrior)
                {
                    case EWarrior.Mutant:
                        {
                            m_battle.Game.SharedState.Achievements.Find(EOrderAchievementType.SquadTactics).Progress++;
                            break;
                        }
                    case EWarrior.Paladin:
                        {
                            m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.Piranhas).Progress++;
                            break;
                        }
                }
            }

            if (m_fPoisonDamage > FixedPoint.Zero)
            {
                m_battle.BattleStatistics.PoisonedEnemiesOnThisAttack++;

                if (m_battle.BattleStatistics.PoisonedEnemiesOnThisAttack >= 5)
                {
                    m_battle.Game.SharedState.Achievements.Find(EChaosAchievementType.DeadlyPoison).Progress++;
                }
            }

            HideGUI();
            m_spellsManager.EndAllSpells();

            if (Model.Targeted)
            {
                m_battle.TargetingManager.SetVisualTargeting(Model, false);
                m_battle.TargetingManager.SetEffectiveTargeting(Model, Model.Side, false);
            }

            Model.Highlighting = WarriorModel.EHighlighting.None;

            if (!Model.Ghost) //do not need action animations on ghost
            {
                LookAtPosition(vAttackerPosition, (FixedPoint)0.93f);

                m_nDeathType = Global.NetRandom.GetValue("WarriorSoul(2064).TakeDamage()") <= Global.Consts.Battle.Warriors.DeathType2Chance ? 1 : 2;
                m_model.GameObject.animation.Play("Death" + m_nDeathType);
            }

            // Corpses stop blocking others right away.
            m_model.CollisionEnabled = false;

            m_eState = EWarriorState.Dying;

            // Clears the attacker count on whatever this warrior was fighting.
            Target = null;

            // Summoned copies give no kill rewards.
            if (!Model.Summoned)
            {
                bool bOrderCanUseFaith = m_battle.CanOrderUseFaith;

                if (bOrderCanUseFaith)
                {
                    int nFaithExtra = MathFixed.RoundToInt(m_battle.ItemManager.GetWarriorFaithOnKill(Model.Warrior) * ItemDataManager.GetWarriorDeathRewardMult(Level));

                    if (nFaithExtra != 0)
                    {
                        God.NotifyFaithChange(nFaithExtra);

                        if (BattleResources.IsResourceProductionVisible(EBattleResource.Faith, m_game.SharedState.Side))
                        {
                            FlyingResourcesText flyingFaithText = m_game.World.FlyingResourcesTexts.Create();
                            FixedVector3 vPos = Model.Position;
                            flyingFaithText.Setup(vPos, EBattleResource.Faith, nFaithExtra);
                        }
                    }
                }

                int nOrderFoodExtra = MathFixed.RoundToInt(m_battle.ItemManager.GetWarriorOrderFoodOnKill(Model.Warrior, Level) * ItemDataManager.GetWarriorDeathRewardMult(Level));
                if (nOrderFoodExtra != 0)
                {
                    God.NotifyOrderFoodChange(nOrderFoodExtra);

                    if (BattleResources.IsResourceProductionVisible(EBattleResource.OrderFood, m_game.SharedState.Side))
                    {
                        FlyingResourcesText flyingFoodText = m_game.World.FlyingResourcesTexts.Create();
                        FixedVector3 vPos = Model.Position;
                        flyingFoodText.Setup(vPos, EBattleResource.OrderFood, nOrderFoodExtra);
                    }
                }
            }

            if (!Model.Summoned)
            {
                int nChaosFoodExtra = MathFixed.RoundToInt(m_battle.ItemManager.GetWarriorChaosFoodOnKill(Model.Warrior) * ItemDataManager.GetWarriorDeathRewardMult(Level));
                if (nChaosFoodExtra != 0)
                {
                    m_battle.GameResourcesCurrent.IncrementTowardsMax(EBattleResource.ChaosFood, nChaosFoodExtra);

                    if (BattleResources.IsResourceProductionVisible(EBattleResource.ChaosFood, m_game.SharedState.Side))
                    {
                        FlyingResourcesText flyingFoodText = m_game.World.FlyingResourcesTexts.Create();
                        FixedVector3 vPos = Model.Position;
                        flyingFoodText.Setup(vPos, EBattleResource.ChaosFood, nChaosFoodExtra);
                    }
                }
            }

            if (!Model.Ghost)
            {
                if (Model.Side == ESide.Order)
                {
                    switch (Global.NetRandom.Range(0, 2, "WarriorSoul(2139).TakeDamage()"))
                    {
                        case 0: m_game.SoundPlayer.PlayOneShot(m_battle.m_sndOrderDeath1); break;
                        case 1: m_game.SoundPlayer.PlayOneShot(m_battle.m_sndOrderDeath2); break;
                    }
                }
                else
                {
                    switch (Global.NetRandom.Range(0, 2, "WarriorSoul(2151).TakeDamage()"))
                    {
                        case 0: m_game.SoundPlayer.PlayOneShot(m_battle.m_sndChaosDeath1); break;
                        case 1: m_game.SoundPlayer.PlayOneShot(m_battle.m_sndChaosDeath2); break;
                    }
                }
            }

            m_battle.NotifyWarriorDied(Model);
            
            // Warriors already counted when their home fell are not registered again here.
            if (!ForceAttack)
            {
                m_god.RegisterWarriorKilled(Model.Warrior);
            }

            m_battle.BattleGUI.Marketplace.UpdateCanUseWarriorsSpellInMap();
        }
        else
        {
            // Surviving warriors slow down according to their new health.
            UpdateRunSpeed();
            God.ResetWarriorAnimationSpeeds(Model);

            if (!bIsOnSameSpot && !Model.Ghost)
            {
                AudioClip acHitSound = null;
                FixedPoint fHitVolume = 0f;

                if (Model.Side == ESide.Order)
                {
                    // Hit sounds use Unity's random generator, not the battle's random source.
                    acHitSound = m_battle.m_sndOrderWarriorHitSoundsList[UnityEngine.Random.Range(0, m_battle.m_sndOrderWarriorHitSoundsList.Length)];
                }
                else
                {
                    acHitSound = m_battle.m_sndChaosWarriorHitSoundsList[UnityEngine.Random.Range(0, m_battle.m_sndChaosWarriorHitSoundsList.Length)];
                }

                switch (Model.Warrior)
                {
                    case EWarrior.Mercenary:
                    case EWarrior.Goblin:
                        {
                            fHitVolume = Global.Consts.Audio.Volume.WarriorHitEffectsWeak;
                            break;
                        }
                    case EWarrior.Knight:
                    case EWarrior.Orc:
                        {
                            fHitVolume = Global.Consts.Audio.Volume.WarriorHitEffectsMedium;
                            break;
                        }
                    case EWarrior.Paladin:
                    case EWarrior.Mutant:
                        {
                            fHitVolume = Global.Consts.Audio.Volume.WarriorHitEffectsLaud;
                            break;
                        }
                }

                fHitVolume *= m_battle.Game.SharedState.SoundEnabled ? Global.Consts.DefaultSoundVolume : FixedPoint.Zero;
                m_battle.FrequentSoundsManager.Play(acHitSound, fHitVolume);
            }
        }
    }

    public void ReturnHomeNow()
    {
        // A warrior with no home does nothing here.
        if (Home == null)
            return;

        FixedPoint fReachDistance = Home.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        FixedVector2 vPosition = new FixedVector2(Home.Position.x, Home.Position.y);
        // Replaces the whole route with a walk home.
        SetWaypoint(new Waypoint(vPosition, fReachDistance));
    }

    public void ReturnHomeLater()
    {
        if (Home == null)
            return;

        FixedPoint fReachDistance = Home.Radius + Model.Radius * Global.Consts.Battle.Warriors.CloseToTargetDistanceMult;
        FixedVector2 vPosition = new FixedVector2(Home.Position.x, Home.Position.y);
        // Appends home after the current route, or starts it at once if idle.
        AddWaypoint(new Waypoint(vPosition, fReachDistance));
    }

    public void RunToAttackModelNow(Model targetModel)
    {
        if (targetModel is LevelObjModel)
        {
            RunToAttackBuildingNow(targetModel as LevelObjModel);
        }
        else
        {
            // Anything that is not a building is treated as a warrior.
            RunToAttackWarriorNow(targetModel as WarriorModel);
        }
    }

    public void RunToAttackBuildingNow(LevelObjModel targetBuilding)
    {
        SetAttackBuildingWaypoint(targetBuilding);
    }

    public void RunToAttackWarriorNow(WarriorModel targetWarrior)
    {
        SetAttackWarriorWaypoint(targetWarrior);
    }

    public void TryToAttackRandomEnemyBuildingAndReturnHomeLater()
    {
        // While Berserker is active the enchantment flag passed to the search is false.
        bool bIncludeEnchantments = SpellsManager.GetSpellsEffect(ESpell.Berserker) == FixedPoint.Zero;
        Model model = m_battle.FindRandomModelToAttack(Model.Position, Model.Side, m_badBuilding, bIncludeEnchantments);

        if (model == null)
        {
            // With nothing to attack, the warrior walks home.
            ReturnHomeNow();
        }
        else
        {
            RunToAttackModelNow(model);
            ReturnHomeLater();
            // A nearby enemy warrior may replace the chosen target; that call queues home again
            // itself.
            LookForEnemyWarriorsToAttack();
        }
    }
}

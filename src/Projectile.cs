/*
 * Simulates one tower shot. The constructor picks a prefab by the tower's type and computes a
 * launch point on the tower's rim, raised by a fraction of its height. It then hands the launch
 * and target points to Balistics. Update advances the flight each tick, re-aims at warrior targets
 * and copies the position into the Unity object. Impact reports true once, on the first call after
 * the flight phase reaches its maximum.
 */
using System;
using UnityEngine;

public class Projectile {
    protected GameObject m_projectileModel;
    protected Balistics m_balistics;
    protected ESide m_eSide;
    protected Model m_targetModel;
    protected bool m_bExploded;
    protected EProjectile m_eType;
    protected FixedPoint m_fPoisonDamage = 0f;
    protected FixedPoint m_fImpactDamage = 0f;

    public Projectile(GameObject[] allProjectilePrefabs, Model tower, Model targetModel, FixedPoint fHorizontalSpeed,
    FixedPoint fImpactDamage, FixedPoint fPoisonDamage) {
        m_eSide = tower.Side;
        m_eType = GetProjectileType(tower);
        m_fImpactDamage = fImpactDamage;
        m_fPoisonDamage = fPoisonDamage;

        // The enum value is used as an array index, so the prefab array must be ordered like
        // EProjectile.
        m_projectileModel = (GameObject)GameObject.Instantiate(allProjectilePrefabs[(int)m_eType]);
        m_targetModel = targetModel;

        FixedVector3 towerTargetPos = GetTargetPos(targetModel);
        FixedVector3 towerPos = tower.Position;

        // Raw tower-to-target direction. The launch point moves along its normalized form by
        // radius times a multiplier, then up along z by height times another multiplier.
        FixedVector3 towerToTargetNormalized = towerTargetPos - towerPos;
        towerPos += towerToTargetNormalized.normalized * tower.Radius * Global.Consts.Battle.Physics.TowerFireRadiusMult
        + new FixedVector3(0, 0, tower.Height * Global.Consts.Battle.Physics.TowerFireHeightMult);
        m_balistics = new Balistics(towerPos, towerTargetPos, fHorizontalSpeed);
    }

    public GameObject ProjectileModel { get { return m_projectileModel; } }
    public Balistics Balistics { get { return m_balistics; } }
    public ESide Side { get { return m_eSide; } }
    public FixedPoint PoisonDamage { get { return m_fPoisonDamage; } }
    public FixedPoint ImpactDamage { get { return m_fImpactDamage; } }
    public Model TargetModel { get { return m_targetModel; } set { m_targetModel = value; } }
    public bool Exploded { get { return m_bExploded; } }
    public EProjectile Type { get { return m_eType; } }

    protected FixedVector3 GetTargetPos(Model targetModel) {
        // Aims at the model's vertical middle, since z is up in simulation space. For example, a
        // model at z 0 with height 2 is aimed at z 1.
        FixedVector3 towerTargetPos = targetModel.Position;
        towerTargetPos.z += targetModel.Height / 2;
        return towerTargetPos;
    }

    public static EProjectile GetProjectileType(Model tower) {
        LevelObjModel levelObjModel = tower as LevelObjModel;
        switch (levelObjModel.LevelObj) {
            case ELevelObj.Castle:
            case ELevelObj.GuardTower:
                return EProjectile.GuardTowerArrow;
            case ELevelObj.CannonTower:
                return EProjectile.CannonTowerBall;
            case ELevelObj.MainCamp:
            case ELevelObj.ScoutTower:
                return EProjectile.ScoutTowerSpear;
            case ELevelObj.PoisonTower:
                return EProjectile.PoisonTowerDart;
            default:
                return EProjectile.Unknown;
        }
    }

    public bool Impact() {
        // True only on the first call that finds the phase at max. m_bExploded latches, so later
        // calls return false even while the phase stays at max.
        bool bJustExploded = !m_bExploded && m_balistics.Phase.IsAtMax();
        m_bExploded |= bJustExploded;
        return bJustExploded;
    }

    public void Update(FixedPoint fDeltaTime) {
        m_balistics.Update(fDeltaTime);
        if (!m_bExploded) {
            // Warriors move, so their aim point is refreshed each tick and the shot follows them.
            // Other targets keep the point set at launch, and a null target also fails this test.
            if (m_targetModel is WarriorModel) {
                m_balistics.SetTargetPos(GetTargetPos(m_targetModel));
            }
            // Simulation space is z-up and Unity is y-up, so y and z are swapped when writing the
            // transform.
            m_projectileModel.transform.position = new FixedVector3(m_balistics.Position.x, m_balistics.Position.z, m_balistics.Position.y).ToVector3();
            m_projectileModel.transform.rotation = Quaternion.Euler(m_balistics.Rotation.ToVector3());
        }
    }
}

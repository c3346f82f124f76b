/*
 * Draws a ribbon tail behind every projectile, batching all projectiles of one type into a single
 * mesh per call. The constructor builds one mesh and additive material per projectile type,
 * texturing each from the array slot that matches the enum's integer value. Render rebuilds each
 * type's mesh from the projectiles manager's current lists. It places pairs of vertices at points
 * sampled behind each projectile along its ballistic path, then draws the mesh immediately at the
 * world origin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectilesTailRenderer
{
    // Nested classes

    protected class TailRenderer
    {
        public Mesh m_mesh;
        public Material m_material;

        public TailRenderer(Texture2D texture)
        {
            m_mesh = new Mesh();

            m_material = new Material(Shader.Find("Mobile/Particles/Additive"));
            m_material.mainTexture = texture;
            m_material.color = Color.white;
        }
    };

    // Attributes
    protected Dictionary<EProjectile, TailRenderer> m_renderersDict = new Dictionary<EProjectile, TailRenderer>();

    // Operations
    public ProjectilesTailRenderer(Texture2D[] texProjectileTails)
    {
        foreach (EProjectile e in Enum.GetValues(typeof(EProjectile)))
        {
            int nIndex = (int)e;
            Texture2D texture = null;
            // Types whose index is past the end of the array get a null texture instead of an
            // index error.
            if (nIndex < texProjectileTails.Length)
                texture = texProjectileTails[nIndex];

            TailRenderer tailRenderer = new TailRenderer(texture);
            m_renderersDict.Add(e, tailRenderer);
        }
    }

    public void Render(ProjectilesManager projectilesManager, FixedVector3 vCameraPos, FixedPoint fBrightness)
    {
        FixedPoint fMinBrightness = Global.Consts.Battle.Particles.ProjectilesTail.BrightnessMin;
        // Maps brightness from 0..1 onto BrightnessMin..1, so brightness 0 still gives the
        // minimum. With a minimum of 0.3 and brightness 0.5, the multiplier is 0.65.
        FixedPoint fBrightnessMult = fMinBrightness + (1 - fMinBrightness) * fBrightness;

        foreach (EProjectile e in Enum.GetValues(typeof(EProjectile)))
        {
            List<Projectile> projectiles = projectilesManager.ProjectilesDict[e];
            int n = projectiles.Count;
            // Types with no projectiles draw nothing, and their previous mesh is not rebuilt.
            if (n == 0)
                continue;

            TailRenderer tailRenderer = m_renderersDict[e];

            Vector3[] vVertices = null;
            Vector2[] vUVs = null;
            int[] nTriangles = null;
            Color[] colorTints = null;
            // Clearing first lets the new vertex array differ in length from the old one without
            // old triangle indices pointing past it.
            tailRenderer.m_mesh.Clear();

            // Arrays are sized per projectile from constants. Vertices must be at least twice
            // PathPositions, and TrianglePoints at least six times Quads, for the writes below to
            // stay in range.
            vVertices = new Vector3[n * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
            vUVs = new Vector2[n * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];
            nTriangles = new int[n * Global.Consts.Battle.Particles.ProjectilesTail.TrianglePoints];
            colorTints = new Color[n * Global.Consts.Battle.Particles.ProjectilesTail.Vertices];

            int i = 0;
            int c1 = 0;
            int c2 = 1;
            int t = 0;
            foreach (Projectile projectile in projectiles)
            {
                // The axis is perpendicular to both the horizontal flight direction and the line
                // of sight, so the ribbon's width lies across the view. Its y and z are swapped to
                // match the path positions below.
                FixedVector3 vRotationAxis = FixedVector3.Cross(projectile.Balistics.HorizontalVector, projectile.Balistics.Position - vCameraPos).normalized;
                vRotationAxis = new FixedVector3(vRotationAxis.x, vRotationAxis.z, vRotationAxis.y);

                // Normalized flight progress. Each sampled point steps back along the path by a
                // ground distance, which is converted to this 0..1 scale by dividing by horizontal
                // speed and flight time.
                FixedPoint fT = projectile.Balistics.Time / projectile.Balistics.ProjectileFlyTime;
                for (int j = 0; j < Global.Consts.Battle.Particles.ProjectilesTail.PathPositions; j++)
                {
                    FixedPoint fPathT = fT;
                    if (j == 0)
                        fPathT -= Global.Consts.Battle.Particles.ProjectilesTail.TailStartDist / projectile.Balistics.HorizontalSpeed / projectile.Balistics.ProjectileFlyTime;
                    else
                        fPathT -= (Global.Consts.Battle.Particles.ProjectilesTail.TailSecondDist + Global.Consts.Battle.Particles.ProjectilesTail.TailNextQuadsLen * (j - 1)) / projectile.Balistics.HorizontalSpeed / projectile.Balistics.ProjectileFlyTime;

                    // Clamping pins samples that would reach back before launch to the start of
                    // the path, and any past the end to the end.
                    fPathT = MathFixed.Clamp01(fPathT);
                    FixedVector3 vPathPosition = projectile.Balistics.GetPositionAtValue(fPathT);
                    vPathPosition = new FixedVector3(vPathPosition.x, vPathPosition.z, vPathPosition.y);

                    // Tail half-width grows with j. With six path positions, j=0 gives 0.1 and j=3
                    // gives 0.5.
                    FixedPoint fLocalScale = 0.1f + 0.8f * j / Global.Consts.Battle.Particles.ProjectilesTail.PathPositions;
                    vVertices[c1] = (vPathPosition + vRotationAxis * fLocalScale).ToVector3();
                    vVertices[c2] = (vPathPosition - vRotationAxis * fLocalScale).ToVector3();

                    FixedPoint[] fJFactor = new FixedPoint[]
                    {
                        0.0f,   // Q1
                        1.0f,   // Q2
                        0.9f,   // Q3
                        0.5f,   // Q4
                        0.2f,   // Q5
                        0.0f,   // Q6
                    };
                    // Per-sample fade indexed by j. The zeros at both ends make the ribbon fully
                    // transparent at its first and last points.
                    FixedPoint fAlphaFromPath = fJFactor[j];
                    // Stays 1 until Time reaches ProjectileFlyTime, then falls linearly to 0 at
                    // TotalTime. A fly time of 2 and a total of 3 give 0.5 at time 2.5.
                    FixedPoint fAlphaFromTotalTime = 1 - (MathFixed.Max(projectile.Balistics.Time, projectile.Balistics.ProjectileFlyTime) - projectile.Balistics.ProjectileFlyTime) / (projectile.Balistics.TotalTime - projectile.Balistics.ProjectileFlyTime);
                    Color cColor = new Color(Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha.ToFloat(), Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha.ToFloat(), Global.Consts.Battle.Particles.ProjectilesTail.MaxAlpha.ToFloat(), (fAlphaFromPath * fAlphaFromTotalTime).ToFloat());
                    // The brightness multiplier scales alpha as well as the colour channels.
                    cColor *= fBrightnessMult.ToFloat();
                    colorTints[c1] = cColor;
                    colorTints[c2] = cColor;

                    // U is the ground distance from the launch point, so texture coordinates
                    // follow distance travelled rather than tail length.
                    FixedPoint fHorizontalOffset = fPathT * projectile.Balistics.ProjectileFlyTime * projectile.Balistics.HorizontalSpeed;
                    vUVs[c1] = new Vector2(fHorizontalOffset.ToFloat(), 0);
                    vUVs[c2] = new Vector2(fHorizontalOffset.ToFloat(), 1);
                    c1 += 2;
                    c2 += 2;
                }

                for (int j = 0; j < Global.Consts.Battle.Particles.ProjectilesTail.Quads; j++)
                {
                    // Each quad joins sample j's vertex pair to sample j+1's. Its two triangles
                    // share the edge between vertices base+1 and base+2.
                    int nBaseIndex = i * Global.Consts.Battle.Particles.ProjectilesTail.Vertices + j * 2;

                    nTriangles[t++] = nBaseIndex;
                    nTriangles[t++] = nBaseIndex + 1;
                    nTriangles[t++] = nBaseIndex + 2;

                    nTriangles[t++] = nBaseIndex + 2;
                    nTriangles[t++] = nBaseIndex + 1;
                    nTriangles[t++] = nBaseIndex + 3;
                }

                i++;
            }

            tailRenderer.m_mesh.vertices = vVertices;
            tailRenderer.m_mesh.uv = vUVs;
            tailRenderer.m_mesh.triangles = nTriangles;
            tailRenderer.m_mesh.colors = colorTints;

            // SetPass binds this material for the immediate DrawMeshNow call, so it must come
            // first.
            tailRenderer.m_material.SetPass(0);
            Graphics.DrawMeshNow(tailRenderer.m_mesh, Vector3.zero, Quaternion.identity);
        }
    }
}

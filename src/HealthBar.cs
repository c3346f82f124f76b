/*
 * Draws a model's health as a progress bar over it. Its fill is current health over maximum health
 * and its colour is chosen from the model's side. Update computes the progress and colour before
 * the base update. UpdateOverride only recolours before the base update. Both skip all work while
 * the bar is not visible.
 */
using UnityEngine;

public class HealthBar : ProgressBar
{
    public HealthBar(ModelGUI modelGUI)
        : base(modelGUI)
    {
        FrontAlpha = Global.Consts.UI.HealthBar.FrontAlpha;
        BackAlpha = Global.Consts.UI.HealthBar.BackAlpha;
    }

    protected Color GetHealthBarColour(FixedPoint fHealth)
    {
        Color colour;

        // Only the side matters here. The health value passed in does not change the colour.
        if (m_modelGUI.Model.Side == ESide.Order)
        {
            colour = Global.Consts.UI.HealthBar.OrderHealthColour;
        }
        else
        {
            colour = Global.Consts.UI.HealthBar.ChaosHealthColour;
        }

        return colour;
    }

    public override void UpdateOverride(FixedPoint fDeltaTime, FixedVector3 vScreenPos, FixedPoint fTotalBarWidth)
    {
        if (!IsVisible())
        {
            return;
        }

        Colour = GetHealthBarColour(Progress);

        base.UpdateOverride(fDeltaTime, vScreenPos, fTotalBarWidth);
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        if (!IsVisible())
        {
            return;
        }

        // Both values are rounded to whole numbers before dividing. For example 37.6 of 100
        // becomes 38 / 100 = 0.38. A maximum of 0 or less gives progress 0 instead of dividing by
        // zero.
        FixedPoint fCurrent = (FixedPoint)MathFixed.RoundToInt(m_modelGUI.Model.HealthNow);
        FixedPoint fMax = (FixedPoint)MathFixed.RoundToInt(m_modelGUI.Model.HealthMax);

        Progress = fMax > 0 ? MathFixed.Clamp01(fCurrent / fMax) : 0;

        Colour = GetHealthBarColour(Progress);
        
        base.Update(fDeltaTime);

        // Runs after the base update so it overrides whatever alpha the base set: a bar at full
        // health is fully transparent.
        if (Progress >= 1.0f)
        {
            m_rectBar.Alpha = 0.0f;
            m_rectBarBack.Alpha = 0.0f;
        }
    }
}

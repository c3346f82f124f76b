/*
 * Sets up, for each kind of button, what it looks like in each of its six stable states (Initial,
 * Normal, FadedOut, Vanished, Selected, Done) by writing scale, alpha and position into the
 * ButtonState objects that Button.State returns. The Setup methods change a button that already
 * exists. The Create methods wrap an entity in a new Button and return it. DisableButton,
 * FreezeButton and RestoreButton later overwrite scale and alpha on a live button, and leave
 * positions alone. Every position is copied from entity.CenterPos at the moment of the call, so if
 * the entity moves afterwards the states must be set again, which ButtonWithPrice does with
 * SetPositionForAllStates.
 */
using UnityEngine;


public class ButtonFactory
{
    /// <summary>
    /// Changes an existing button in place. Initial starts small and half transparent (scale 0.3,
    /// alpha 0.5). Vanished keeps scale 1 at alpha 0. Done grows to 5 times its size at alpha 0.34,
    /// so the chosen button swells while it fades. Normal gets only its position, so its scale and
    /// alpha stay as the button had them.
    /// </summary>
    public static void SetupPremiumChooseSideButton(Button button)
    {
        Entity2D entity = button.Entity;
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)0.3f;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.FadedOut).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)1f;
        button.State(Button.EStableState.Vanished).Alpha = (FixedPoint)0f;
        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Scale = (FixedPoint)5f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)0.34f;
        button.State(Button.EStableState.Done).Position = entity.CenterPos;
    }

    /// <summary>
    /// Matches the premium setup in every state except Done, which holds scale 0.9 at full alpha 1.
    /// This button therefore stays in place and fully visible after it is chosen instead of
    /// swelling out.
    /// </summary>
    public static void SetupChaosChooseSideButton(Button button)
    {
        Entity2D entity = button.Entity;
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)0.3f;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.FadedOut).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)1f;
        button.State(Button.EStableState.Vanished).Alpha = (FixedPoint)0f;
        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)1f;
        button.State(Button.EStableState.Done).Position = entity.CenterPos;
    }

    /// <summary>
    /// Differs from the premium setup only in FadedOut and Vanished, which are both scale 0.9 at
    /// alpha 0.75. The unchosen button stays readable, and Vanished does not hide it. Done still
    /// swells to 5 at alpha 0.34.
    /// </summary>
    public static void SetupOrderChooseSideButton(Button button)
    {
        Entity2D entity = button.Entity;
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)0.3f;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.FadedOut).Alpha = (FixedPoint)0.75f;
        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.Vanished).Alpha = (FixedPoint)0.75f;
        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Scale = (FixedPoint)0.9f;
        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Scale = (FixedPoint)5f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)0.34f;
        button.State(Button.EStableState.Done).Position = entity.CenterPos;
    }

    /// <summary>
    /// The scales are squares of a step factor: 1.1664001 ≈ 1.08 × 1.08, 0.8649 = 0.93 × 0.93 and
    /// 0.6889 = 0.83 × 0.83. Initial starts a little larger at alpha 0.4, Selected shrinks, and
    /// Done shrinks further to alpha 0.2. RestoreButton writes these same numbers back, so change
    /// them in both places together.
    /// </summary>
    public static Button CreateMainMenuButton(Entity2D entity)
    {
        Button button = new Button(entity);
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)1.1664001f;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.4f;
        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        // Vanished changes only scale, so its alpha stays at the value the Button gave the state.
        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)1f;
        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Scale = (FixedPoint)0.8649f;
        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Position = entity.CenterPos;
        button.State(Button.EStableState.Done).Scale = (FixedPoint)0.6889f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)0.2f;
        return button;
    }

    /// <summary>
    /// Built on a 0.9 multiplier instead of 1. Initial, Normal and FadedOut hold 0.9. Selected is
    /// 0.9 × 0.93 = 0.837. Done is 0.9 × 0.83 × 0.83 = 0.9 × 0.6889 ≈ 0.620 at alpha 0.2.
    /// </summary>
    public static Button CreateOptionsPanelSpecialButton(Entity2D entity)
    {
        Button button = new Button(entity);
        FixedPoint fScaleMult = (FixedPoint)0.9f;

        button.State(Button.EStableState.Initial).Scale = fScaleMult;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.4f;
        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Scale = fScaleMult;
        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Scale = fScaleMult;
        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        button.State(Button.EStableState.Vanished).Scale = fScaleMult;
        // This assignment replaces the 0.9 written on the line above, so Vanished ends at scale 1.
        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)1f;
        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Scale = fScaleMult * (FixedPoint)0.93f;
        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Position = entity.CenterPos;
        button.State(Button.EStableState.Done).Scale = fScaleMult * (FixedPoint)0.83f * (FixedPoint)0.83f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)0.2f;
        return button;
    }

    /// <summary>
    /// Holds scale 0.885 across Initial, Normal, FadedOut and Vanished, so only Selected (0.75) and
    /// Done (0.8 at alpha 0.2) change size. Only Initial also starts dimmed, at alpha 0.4.
    /// </summary>
    public static Button CreatePowerupButton(Entity2D entity)
    {
        Button button = new Button(entity);
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)0.885f;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.4f;
        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Scale = (FixedPoint)0.885f;
        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Scale = (FixedPoint)0.885f;
        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)0.885f;
        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Scale = (FixedPoint)0.75f;
        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Position = entity.CenterPos;
        button.State(Button.EStableState.Done).Scale = (FixedPoint)0.8f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)0.2f;
        return button;
    }

    /// <summary>
    /// Pins only the positions to the entity's current center. All six states keep the scale and
    /// alpha the Button created them with.
    /// </summary>
    public static Button CreateSimpleButton(Entity2D entity)
    {
        Button button = new Button(entity);

        button.State(Button.EStableState.Initial).Position = entity.CenterPos;

        button.State(Button.EStableState.Normal).Position = entity.CenterPos;

        button.State(Button.EStableState.FadedOut).Position = entity.CenterPos;

        button.State(Button.EStableState.Vanished).Position = entity.CenterPos;

        button.State(Button.EStableState.Selected).Position = entity.CenterPos;

        button.State(Button.EStableState.Done).Position = entity.CenterPos;
        return button;
    }

    /// <summary>
    /// Writes alpha 0.5 and scale 1 into every state, so whichever state the button moves to, it
    /// looks the same: dimmed and at natural size. RestoreButton brings back the main-menu values.
    /// </summary>
    public static void DisableButton( Button button)
    {
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)1f;

        button.State(Button.EStableState.Normal).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Normal).Scale = (FixedPoint)1f;

        button.State(Button.EStableState.Done).Alpha   = (FixedPoint)0.5f;
        button.State(Button.EStableState.Done).Scale   = (FixedPoint)1f;

        button.State(Button.EStableState.FadedOut).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.FadedOut).Scale = (FixedPoint)1f;

        button.State(Button.EStableState.Normal).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Normal).Scale = (FixedPoint)1f;

        button.State(Button.EStableState.Selected).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Selected).Scale = (FixedPoint)1f;

        button.State(Button.EStableState.Vanished).Alpha = (FixedPoint)0.5f;
        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)1f;
    }

    /// <summary>
    /// Follows the same pattern as DisableButton but at alpha 1. The button stops changing size or
    /// transparency between states while still drawing fully opaque.
    /// </summary>
    public static void FreezeButton(Button button)
    {
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.Initial).Scale = (FixedPoint) 1f;

        button.State(Button.EStableState.Normal).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.Normal).Scale = (FixedPoint) 1f;

        button.State(Button.EStableState.Done).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.Done).Scale = (FixedPoint) 1f;

        button.State(Button.EStableState.FadedOut).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.FadedOut).Scale = (FixedPoint) 1f;

        button.State(Button.EStableState.Normal).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.Normal).Scale = (FixedPoint) 1f;

        button.State(Button.EStableState.Selected).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.Selected).Scale = (FixedPoint) 1f;

        button.State(Button.EStableState.Vanished).Alpha = (FixedPoint) 1f;
        button.State(Button.EStableState.Vanished).Scale = (FixedPoint) 1f;
    }

    /// <summary>
    /// Writes back the Initial, Vanished, Selected and Done scales and alphas of
    /// CreateMainMenuButton, so it matches buttons built there, not the choose-side or powerup
    /// setups. The Normal and FadedOut scale stays at the 1 that DisableButton or FreezeButton
    /// left.
    /// </summary>
    public static void RestoreButton(Button button)
    {
        button.State(Button.EStableState.Initial).Scale = (FixedPoint)1.1664001f;
        button.State(Button.EStableState.Initial).Alpha = (FixedPoint)0.4f;

        // Normal, FadedOut, Vanished and Selected get back the full alpha of a new state.
        button.State(Button.EStableState.Normal).Alpha = (FixedPoint)1f;
        button.State(Button.EStableState.FadedOut).Alpha = (FixedPoint)1f;

        button.State(Button.EStableState.Vanished).Scale = (FixedPoint)1f;
        button.State(Button.EStableState.Vanished).Alpha = (FixedPoint)1f;

        button.State(Button.EStableState.Selected).Scale = (FixedPoint)0.8649f;
        button.State(Button.EStableState.Selected).Alpha = (FixedPoint)1f;

        button.State(Button.EStableState.Done).Scale = (FixedPoint)0.6889f;
        button.State(Button.EStableState.Done).Alpha = (FixedPoint)0.2f;
    }
}

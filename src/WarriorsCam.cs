/*
 * Tints the ambient light for this camera's render toward BestColor by half its side's combat
 * effectiveness, then restores the light after rendering.
 */
using UnityEngine;

public class WarriorsCam : MonoBehaviour
{
    public ESide Side;
    public Color BestColor;

    protected Game m_game;
	protected Color m_colorAmbient;
	protected Color m_colorDirectional;

	protected Light m_lightDirectional;

	void Start()
	{
        GameObject goGame = GameObject.Find("Game");
		m_game = goGame.GetComponent<Game>();

		GameObject goLightDirectional = GameObject.Find("Directional Light");
		m_lightDirectional = goLightDirectional.GetComponent<Light>();
	}

	public void OnPreRender()
    {
        Battle battle = m_game.StageManager.StageCurrent as Battle;
        // Outside a battle, 0.5 is used, which gives a blend factor of 0.25.
        FixedPoint efficiency = (battle != null) ? battle.GetCombatEffectiveness(Side, false) : (FixedPoint)0.5f;

		m_colorAmbient = RenderSettings.ambientLight;
		// For example, effectiveness 1 blends the ambient light halfway toward BestColor.
		RenderSettings.ambientLight = Color.Lerp(m_colorAmbient, BestColor, (efficiency * (FixedPoint)0.5f).ToFloat());
	}

	public void OnPostRender()
    {
		// Restoring here means other cameras render with the unchanged ambient light.
		RenderSettings.ambientLight = m_colorAmbient;
	}
}

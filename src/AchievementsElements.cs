/*
 * Unity component exposing texture slots: one array plus three single textures.
 */
using UnityEngine;

public class AchievementsElements : MonoBehaviour
{
	public FastTexture []	m_texGroups;
	public FastTexture m_texEmpty;
	public FastTexture m_texProgress;
	public FastTexture m_texFlag;
}

/*
 * After each render of this camera, finds the Game object and has it draw particles.
 */
using UnityEngine;

public class GameplayCam : MonoBehaviour
{
    public void OnPostRender()
    {
        Game game = GameObject.Find("Game").GetComponent<Game>();
        game.OnParticlesRender();
    }

}

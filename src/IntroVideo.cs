/*
 * A stage that starts a coroutine which sets a finished flag after a very short wait; each world
 * update after that asks the game to switch to the stage named by strNextStageName.
 */
using UnityEngine;
using System.Collections;

public class IntroVideo : Stage {

    public string strNextStageName;
    protected bool m_bFinishedPlayingVideo = false;
    protected Phase m_delayBeforeSwitching = new Phase();
	
	public IEnumerator PlayGameInsightVideo()
	{
		// The wait is a tiny fraction of a second, so the flag is set within the first frames
		// after Start.
		yield return new WaitForSeconds(0.0001f);
        m_bFinishedPlayingVideo = true;
		yield break;
	}
	
	void Start ()
	{
		StartCoroutine(PlayGameInsightVideo());
	}
	
	public override void SetupWorld ( World world )
	{
        base.SetupWorld(world);
    }
	
	public override void UpdateWorld( World world, FixedPoint fDeltaTime)
	{
        base.UpdateWorld(world, fDeltaTime);
        if (m_bFinishedPlayingVideo)
        {
            Game.FindAndSwitchToStage(strNextStageName);
        }
    }
}

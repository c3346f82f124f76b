/*
 * Tracks a single pointer position and press state in screen pixels with the origin at the top,
 * using touches on iOS and Android and the mouse elsewhere. Update must run each frame; the static
 * helpers read the touch list directly.
 */
using UnityEngine;

public class Stylus
{
	public Stylus()
	{
		Enabled = true;
	}

	public bool Enabled { get; set; }
	public bool IsDown { get; set; }
	
	public int PosX { get; private set; }
	public int PosY { get; private set; }
	
	public bool ClickAttempt { get; private set; }
	public FixedRect DisabledClickArea { get; set; }
	
	private void SetStylusPositionChecked(int nPosX, int nPosY)
	{
		PosX = Global.Math.ClampI(nPosX, 0, Stage.ScreenWidth - 1);
		PosY = Global.Math.ClampI(nPosY, 0, Stage.ScreenHeight - 1);
	}

	public static int GetFingersCount()
	{
		int nFingersCount = 0;
		foreach(Touch touch in Input.touches)
		{
			if ((touch.phase != TouchPhase.Ended) && (touch.phase != TouchPhase.Canceled))
			{
				nFingersCount++;
			}
		}
		return nFingersCount;
	}

	public static bool EitherFingerFirstTouch()
	{
		foreach(Touch touch in Input.touches)
		{
			if (touch.phase == TouchPhase.Began)
			{
				// Got new finger or finger re-touched (TouchPhase.Ended)
				return true;
			}
		}
		return false;
	}
	
	public void Update()
	{
		Vector2 screenPos = new Vector2();
		bool bIsDown = false;

		if ((Application.platform == RuntimePlatform.IPhonePlayer) ||
			(Application.platform == RuntimePlatform.Android))
		{
			foreach(Touch touch in Input.touches)
			{
				bool bEnded = true;
				if ((touch.phase != TouchPhase.Ended) && (touch.phase != TouchPhase.Canceled))
				{
					// Flips Y so 0 is the top. With a screen height of 768, a touch at y 0 gives
					// 768, which SetStylusPositionChecked clamps to 767.
					screenPos = new Vector2((int)(touch.position.x), Stage.ScreenHeight - (int)(touch.position.y));
					bEnded = false;
					if (Enabled)
					{
						SetStylusPositionChecked((int)screenPos.x, (int)(screenPos.y));
					}
				}
				// Each touch overwrites the press state, so the last touch in the list decides it.
				// A disabled stylus never reports IsDown from touches.
				IsDown = !bEnded && Enabled;
				bIsDown = !bEnded;
			}
		}
		else
		{
			screenPos = new Vector2((int)Input.mousePosition.x, Stage.ScreenHeight - (int)Input.mousePosition.y);
			bIsDown = Input.GetMouseButton(0);
			if (Enabled)
			{
				SetStylusPositionChecked((int)screenPos.x, (int)screenPos.y);
				IsDown = Input.GetMouseButton(0);
			}
		}
		
		// Uses the raw, unclamped position and strict bounds, so a press exactly on the area's
		// edge does not count.
		ClickAttempt = bIsDown && 
						(DisabledClickArea.xMin < (FixedPoint)screenPos.x) && ((FixedPoint)screenPos.x < DisabledClickArea.xMax) && 
						(DisabledClickArea.yMin < (FixedPoint)screenPos.y) && ((FixedPoint)screenPos.y < DisabledClickArea.yMax);
	}
}

/*
 * Runs one group of on-screen buttons from a single stylus, so that one button at a time is
 * pressed and the rest react to it. Update, used as a stage update handler, hit-tests the stylus
 * and moves the pressed button through GoingDown, Selected, Finalizing and Done. Every other
 * button either mirrors that press or, when none is pressed, runs its own appear and settle
 * animations. The fields m_btnLastDown, m_btnLastClick, m_btnDone and m_bClickAndMiss carry a
 * press across frames, and Remove and Reset clear them. Clicks are reported through OnClickEvent,
 * and the end of the finalizing animation through ButtonDoneEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RelatedButtons
{
	protected static int ms_count = 0;
	#region "ButtonStateEventArgs"
	public class ButtonSelectedEventArgs : EventArgs
	{
		private Button m_button;

		public ButtonSelectedEventArgs(Button button)
		{
			m_button= button;
		}

		public Button GetSelectedButton() { return m_button; }
	}

	public class ButtonDoneEventArgs : EventArgs
	{
		private Button m_button;

		public ButtonDoneEventArgs(Button button)
		{
			m_button= button;
		}

		public Button GetDoneButton() { return m_button; }
	}
	#endregion

	#region "Events"
	/// <summary>
	/// Backing delegates for the two public events, held directly so the Raise methods can invoke
	/// them from inside the class.
	/// </summary>
	private EventHandler m_btnOnClickEvent;
	private EventHandler m_btnDoneEvent;

	public event EventHandler OnClickEvent
	{
		add
		{
			m_btnOnClickEvent+= value;
		}
		remove
		{
			m_btnOnClickEvent-= value;
		}
	}

	public event EventHandler ButtonDoneEvent
	{
		add
		{
			m_btnDoneEvent+= value;
		}
		remove
		{
			m_btnDoneEvent-= value;
		}
	}
	#endregion

	protected Stylus m_stylus;
	protected FixedPoint m_fInitializationAnimTime= Global.Consts.UI.Button.InitializationAnimTime.Default;
	protected FixedPoint m_fGoingDownAnimTime= Global.Consts.UI.Button.GoingDownAnimTime.Default;
	protected FixedPoint m_fFinalizationAnimTime= Global.Consts.UI.Button.FinalizationAnimTime.Default;
	protected FixedPoint m_fNormalizationAnimTime= Global.Consts.UI.Button.NormalizationAnimTime.Default;
	protected FixedPoint m_fHoldDownToSelectTime= Global.Consts.UI.Button.HoldDownToSelectTime.Default;
	/// <summary>
	/// m_btnLastDown is the button held past the hold time; it stays set after its click, so later
	/// frames keep driving it and the other buttons. m_btnLastClick locks a press to the first
	/// button touched, m_btnDone is the button whose click was raised, and m_bClickAndMiss latches
	/// a press that began off every button.
	/// </summary>
	protected Button m_btnLastDown;
	protected Button m_btnDone;
	protected Button m_btnLastClick;
	protected bool m_bClickAndMiss;

	protected List<Button> m_allButtonsList = new List<Button>();

	protected bool m_bActive = true;

	protected AudioClip		m_defaultClickSound = null;
	protected AudioSource	m_audioSource = null;

	public RelatedButtons(Stylus stylus, AudioSource audioSource)
	{
		m_stylus= stylus;
		m_audioSource = audioSource;
	}

	public FixedPoint InitializationAnimTime
	{
		get { return m_fInitializationAnimTime; }
		set { m_fInitializationAnimTime= value; }
	}

	public FixedPoint GoingDownAnimTime
	{
		get { return m_fGoingDownAnimTime; }
		set { m_fGoingDownAnimTime= value; }
	}

	public FixedPoint FinalizationAnimTime
	{
		get { return m_fFinalizationAnimTime; }
		set { m_fFinalizationAnimTime= value; }
	}

	public FixedPoint NormalizationTime
	{
		get { return m_fNormalizationAnimTime; }
		set { m_fNormalizationAnimTime= value; }
	}

	public FixedPoint HoldDownToSelectTime
	{
		get { return m_fHoldDownToSelectTime; }
		set { m_fHoldDownToSelectTime= value; }
	}

	public List<Button> List
	{
		get { return m_allButtonsList; }
		set { m_allButtonsList= value; }
	}

	public void Add(Button button)
	{
		m_allButtonsList.Add(button);
	}

	/// <summary>
	/// Clears any tracking that refers to the removed button, so Update stops driving it.
	/// </summary>
	public void Remove(Button button)
	{
		m_allButtonsList.Remove(button);
		if(m_btnLastDown == button)
			m_btnLastDown= null;
		if(m_btnDone == button)
			m_btnDone= null;
		if(m_btnLastClick == button)
			m_btnLastClick= null;
	}

	/// <summary>
	/// The held button is left at GoingDown with a full phase while all others return to Normal.
	/// Tracking is then cleared, so with nothing pressed it decays back to Normal over the
	/// normalization time instead of snapping.
	/// </summary>
	public void Reset()
	{
		foreach(Button button in m_allButtonsList)
		{
			if(button != m_btnLastDown)
			{
				button.Phase.Value = Phase.MIN;
				button.TransitionState= Button.ETransitionState.Normal;
			}
			else
			{
				button.Phase.Value = Phase.MAX;
				button.TransitionState= Button.ETransitionState.GoingDown;
			}
		}
		m_btnLastDown= null;
		m_btnDone= null;
		m_btnLastClick= null;
		m_bClickAndMiss= false;
	}

	/// <summary>
	/// Raises a click only while no click has been raised yet and the button is idle in Normal, so
	/// repeated or mid-animation programmatic clicks are ignored.
	/// </summary>
	public void SafeRaiseOnClickEvent(Button selectedButton)
	{
		if(m_btnDone == null && selectedButton.TransitionState == Button.ETransitionState.Normal)
		{
			RaiseOnClickEvent(selectedButton);
		}

	}

	/// <summary>
	/// Records the button as done before notifying, so SafeRaiseOnClickEvent ignores later
	/// requests. The button's own handlers run before the group's OnClickEvent subscribers.
	/// </summary>
	public void RaiseOnClickEvent(Button selectedButton)
	{
		m_btnDone= selectedButton;
		selectedButton.RaiseOnClickEvent();
		if(m_btnOnClickEvent != null)
		{
			EventArgs args = new ButtonSelectedEventArgs(selectedButton);
			m_btnOnClickEvent(this, args);
		}
	}

	private void RaiseOnButtonDoneEvent(Button doneButton)
	{
		if(m_btnDoneEvent != null)
		{
			EventArgs args = new ButtonDoneEventArgs(doneButton);
			m_btnDoneEvent(this, args);
		}
	}

	public Button GetDoneButton()
	{
		return m_btnDone;
	}

	public void RaiseManualActionEvent()
	{
		if(m_btnDone != null)
			m_btnDone.RaiseManualActionEvent();
	}

	/// <summary>
	/// Returns the first button in list order whose area contains the point, so earlier-added
	/// buttons win where areas overlap; returns null if none does.
	/// </summary>
	public Button FindButtonAtPoint(int nPosX, int nPosY)
	{
		foreach(Button button in m_allButtonsList)
		{
			if(button.IsPointWithinArea(nPosX, nPosY))
				return button;
		}
		return null;
	}

	/// <summary>
	/// A button's own sound takes priority over the group default; with neither, nothing plays.
	/// </summary>
	protected void PlayOnClickSound( Button button )
	{
		if( button.ClickSound != null )
			m_audioSource.PlayOneShot( button.ClickSound );
		else if( DefaultClickSound != null )
			m_audioSource.PlayOneShot( DefaultClickSound );
	}

	public bool Active
	{
		get { return m_bActive; }
		set { m_bActive= value; }
	}

	/* List of buttons that you can close to them and it will not mark this as click&missed button */
	public bool CloseToAnyButton( UnityEngine.Vector2 vPosition )
	{
		foreach(Button button in m_allButtonsList)
		{
			if(button.IsPointWithinArea(vPosition))
				return true;
		}
		return false;
	}

	public bool ClickAndMiss
	{
		get { return m_bClickAndMiss; }
		set { m_bClickAndMiss= value; }
	}

	public AudioClip DefaultClickSound
	{
		get{ return m_defaultClickSound; }
		set{ m_defaultClickSound = value; }
	}
	
	public void Update(object sender, EventArgs e)
	{
		// The event args must be a Stage.UpdateEventArgs; any other type leaves args null and the
		// next line throws.
		Stage.UpdateEventArgs args= e as Stage.UpdateEventArgs;
		FixedPoint fDeltaTime= args.GetDeltaTime();
		// A button held past the hold time is reused without a new hit test, so it stays pressed
		// even if another button lies under the stylus.
		Button btnDown= m_btnLastDown;
		// A latched click-and-miss makes the press count as not down until the stylus is lifted.
		bool bIsDown= m_stylus.IsDown && m_bActive && !m_bClickAndMiss;

		if(btnDown == null && bIsDown)
		{
			Button btnFound= FindButtonAtPoint(m_stylus.PosX, m_stylus.PosY);
			if(btnFound != null)
			{
				// Within one press only the first button touched can be picked, so sliding from
				// one button onto another does not press the second.
				if(m_btnLastClick == null || m_btnLastClick == btnFound)
				{
					m_btnLastClick= btnFound;
					// Buttons that are not shown yet or still appearing can't be pressed.
					if(btnFound.TransitionState != Button.ETransitionState.Initial
					&& btnFound.TransitionState != Button.ETransitionState.Appearing)
					{
						btnDown= btnFound;
					}
				}
			}
			// A press that starts on no button latches click-and-miss, which blocks every button
			// until release.
			if(btnFound == null)
				m_bClickAndMiss= true;
		}
		// Lifting the stylus or deactivating the group ends the press and clears the latch.
		if(!m_stylus.IsDown || !m_bActive)
		{
			m_btnLastClick= null;
			m_bClickAndMiss= false;
		}

		// Leaving the pressed button's area counts as a release for the state switch below.
		if(btnDown != null && !btnDown.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY))
		{	
			bIsDown= false;
			m_bClickAndMiss= false;
		}

		if(btnDown != null)
		{
			switch(btnDown.TransitionState)
			{
			case Button.ETransitionState.Done:
				break;

			// Pressing starts the going-down animation from MIN; the phase itself is advanced
			// after the switch.
			case Button.ETransitionState.Normal:
			case Button.ETransitionState.Fading:
				btnDown.TransitionState= Button.ETransitionState.GoingDown;
				btnDown.Phase.Value= Phase.MIN;
				break;

			case Button.ETransitionState.GoingDown:
			{
				// A click needs a release inside the area with m_btnLastDown set, which happens
				// only after the button has been held for the hold time. A shorter press, or a
				// release outside, drops tracking and latches click-and-miss.
				if(!bIsDown && btnDown.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY) && m_btnLastDown != null)
				{
					btnDown.Phase.Value= Phase.MAX;
					btnDown.TransitionState= Button.ETransitionState.Finalizing;
					PlayOnClickSound( btnDown );
					RaiseOnClickEvent(btnDown);
					// A click handler may remove the button from the group; if so, it is dropped
					// from the rest of this frame's updates.
					if (!m_allButtonsList.Contains(btnDown))
						btnDown = null;
				}
				else if (!bIsDown)
				{
					m_btnLastDown = null;
					m_bClickAndMiss = true;
				}
				break;
			}
			// If the stylus slides off a fully pressed button, it goes back to GoingDown and loses
			// tracking. Releasing on it clicks, and its phase is already at MAX for the finalizing
			// animation.
			case Button.ETransitionState.Selected:
				if(!btnDown.IsPointWithinArea(m_stylus.PosX, m_stylus.PosY))
				{
					btnDown.TransitionState= Button.ETransitionState.GoingDown;
					m_btnLastDown= null;
				}
				else if(!bIsDown)
				{
					btnDown.TransitionState= Button.ETransitionState.Finalizing;
					PlayOnClickSound( btnDown );
					RaiseOnClickEvent(btnDown);
				}
				break;

			// The finalizing animation counts the phase down; at MIN the button is Done and
			// ButtonDoneEvent fires. m_btnLastDown is not cleared, so the group keeps showing the
			// finished state until Reset.
			case Button.ETransitionState.Finalizing:
				btnDown.Phase.Decrement(fDeltaTime, m_fFinalizationAnimTime);
				if(btnDown.Phase.IsAtMin())
				{
					btnDown.TransitionState= Button.ETransitionState.Done;
					m_btnDone= btnDown;
					RaiseOnButtonDoneEvent(btnDown);
				}
				break;
			}
			if(btnDown != null)
			{
				// While held, the going-down phase advances. Once Value times the going-down time
				// reaches the hold time, the button becomes tracked: with 0.2 and 0.1, that
				// happens at Value 0.5. At MAX the button becomes Selected.
				if(btnDown.TransitionState == Button.ETransitionState.GoingDown
				&& !btnDown.Phase.IsAtMax() && bIsDown)
				{
					btnDown.Phase.Increment(fDeltaTime, m_fGoingDownAnimTime);
					if(btnDown.Phase.Value*m_fGoingDownAnimTime >= m_fHoldDownToSelectTime)
					{
						m_btnLastDown= btnDown;
						if(btnDown.Phase.IsAtMax())
						{
							btnDown.TransitionState= Button.ETransitionState.Selected;
						}
					}
				}
				btnDown.UpdateSurface();
			}
		}

		foreach(Button button in m_allButtonsList)
		{
			if(button == btnDown)
				continue;

			// Other buttons copy the pressed one: they fade in step while it goes down, vanish in
			// step while it finalizes, and are fully vanished once it is done. In any other state,
			// such as Selected, they are fully faded out.
			if(btnDown != null)
			{
				switch(btnDown.TransitionState)
				{
				case Button.ETransitionState.Normal:
				case Button.ETransitionState.Fading:
				case Button.ETransitionState.GoingDown:
					button.TransitionState= Button.ETransitionState.Fading;
					button.Phase.Value= btnDown.Phase.Value;
					break;
					
				case Button.ETransitionState.Finalizing:
					button.TransitionState= Button.ETransitionState.Vanishing;
					button.Phase.Value= btnDown.Phase.Value;
					break;

				case Button.ETransitionState.Done:
					button.TransitionState= Button.ETransitionState.Vanished;
					button.Phase.Value= Phase.MAX;
					break;

				default:
					button.TransitionState= Button.ETransitionState.FadedOut;
					button.Phase.Value= Phase.MAX;
					break;
				}
			}
			else
			{
				switch(button.TransitionState)
				{
				// With a positive DelayBeforeAppearing, the phase first runs over that delay; a
				// zero delay goes straight to Appearing.
				case Button.ETransitionState.Initial:
					if(!button.Phase.IsAtMax() && button.DelayBeforeAppearing > (FixedPoint)0f)
					{
						button.Phase.Increment(fDeltaTime, button.DelayBeforeAppearing);
					}
					else
					{
						button.TransitionState= Button.ETransitionState.Appearing;
						button.Phase.Value= Phase.MIN;
					}
					break;

				case Button.ETransitionState.Appearing:
					button.Phase.Increment(fDeltaTime, m_fInitializationAnimTime);
					if(button.Phase.IsAtMax())
					{
						button.TransitionState= Button.ETransitionState.Normal;
						button.Phase.Value= Phase.MIN;
					}
					break;

				case Button.ETransitionState.Finalizing:
					button.Phase.Decrement(fDeltaTime, m_fFinalizationAnimTime);
					if(button.Phase.IsAtMin())
					{
						button.TransitionState= Button.ETransitionState.Done;
					}
					break;

				// Buttons left faded or half-pressed run their phase back down over the
				// normalization time before returning to Normal.
				case Button.ETransitionState.Fading:
				case Button.ETransitionState.GoingDown:
					button.Phase.Decrement(fDeltaTime, m_fNormalizationAnimTime);
					if(button.Phase.IsAtMin())
					{
						button.TransitionState= Button.ETransitionState.Normal;
					}
					break;

				// Every other state, including Done, Vanished and FadedOut, snaps to Normal once
				// no button is pressed.
				default:
					button.TransitionState= Button.ETransitionState.Normal;
					break;
				}
			}

			button.UpdateSurface();
		}
	}
}

/*
 * Shows a stack of achievement-unlocked notices, each made of an icon, a flag strip and a caption
 * that pop in, hold and then fade. ShowAchievement first pushes every existing notice up by 35
 * stretch-scaled units, then appends a new one at a fixed start position and reports the reward to
 * the battle. Update must be called every frame: it advances each notice's show-up, living and
 * dying phases, eases any vertical move, and frees dead notices from the head of the list. The
 * list is kept oldest first, which is what lets dead notices be taken off its front.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuickInfo
{
	/// <summary>
	/// One notice with three timers: show-up (1 s) drives icon scale, alphas and flag width through
	/// the interpolators, living (5 s) delays the fade, and dying (1.25 s) multiplies every alpha
	/// by its InvValue until Dead reports true.
	/// </summary>
	protected class QuickInfoMessage
	{
		protected readonly FixedPoint NORMAL_ICON_SCALE= (FixedPoint)0.6f;

		protected World m_world;

		protected Sprite2D m_spriteIcon;
		protected Sprite2D m_spriteFlag;
		protected Text m_textMessage;
		protected FixedPoint m_fPosX;
		protected FixedPoint m_fLastPosY;
		protected FixedPoint m_fDestPosY;

		protected FixedVector2 m_vIconOffset= new FixedVector2();
		protected FixedVector2 m_vFlagOffset= new FixedVector2();
		protected FixedVector2 m_vTextOffset= new FixedVector2();

		protected BasicInterpolator m_iconAlphaInterpolator;
		protected BasicInterpolator m_iconScaleInterpolator;
		protected BasicInterpolator m_flagAlphaInterpolator;
		protected BasicInterpolator m_flagWidthInterpolator;

		protected FixedPoint m_fDefaultFlagWidth;
		protected FixedPoint m_fDefaultTextWidth;

		protected Phase m_phaseMovement= new Phase();
		protected Phase m_phaseLiving= new Phase();
		protected Phase m_phaseDying= new Phase();
		protected Phase m_phaseShowUp= new Phase();

		/// <summary>
		/// Number of PushUp calls the notice still accepts; the tenth push starts its fade at once,
		/// so a burst of achievements cannot stack notices without bound.
		/// </summary>
		protected int m_nPushLimit= 10;

		public QuickInfoMessage(World world, FastTexture texIcon, FastTexture texFlag, AngelFont font, string strText, FixedVector2 vInitialPos, int nDepth)
		{
			m_world= world;

			// Icon scale keyframes over the show-up phase: it starts at 0.3 (half of 0.6),
			// overshoots to 0.63 at 0.3, dips to 0.54 at 0.4 and settles at 0.6 from 0.5 on.
			m_iconScaleInterpolator= new BasicInterpolator(NORMAL_ICON_SCALE*(FixedPoint)0.5f);
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)0.3f, NORMAL_ICON_SCALE*(FixedPoint)1.05f, (FixedPoint)1.5f);
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)0.4f, NORMAL_ICON_SCALE*(FixedPoint)0.90f, (FixedPoint)(-0.5f));
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)0.5f, NORMAL_ICON_SCALE*(FixedPoint)1.0f, (FixedPoint)2.0f);
			m_iconScaleInterpolator.AddInterpolation((FixedPoint)1.00f, NORMAL_ICON_SCALE*(FixedPoint)1.0f, (FixedPoint)0);

			// Icon alpha starts at 0.25 and reaches 1 at 0.3 of the show-up phase.
			m_iconAlphaInterpolator= new BasicInterpolator((FixedPoint)0.25f);
			m_iconAlphaInterpolator.AddInterpolation((FixedPoint)0.3f, (FixedPoint)1, (FixedPoint)1.5f);
			m_iconAlphaInterpolator.AddInterpolation((FixedPoint)1.00f, (FixedPoint)1, (FixedPoint)0);

			// Flag and caption stay invisible until 0.4 of the show-up phase and are opaque by
			// 0.7, so they appear only after the icon has popped in.
			m_flagAlphaInterpolator= new BasicInterpolator((FixedPoint)0);
			m_flagAlphaInterpolator.AddInterpolation((FixedPoint)0.4f, (FixedPoint)0, (FixedPoint)0);
			m_flagAlphaInterpolator.AddInterpolation((FixedPoint)0.7f, (FixedPoint)1, (FixedPoint)0.5f);
			m_flagAlphaInterpolator.AddInterpolation((FixedPoint)1.00f, (FixedPoint)1, (FixedPoint)0);

			// Width factor for flag and caption: 0 until 0.4, then 1.05 at 0.5 and 0.97 at 0.7
			// before ending at 1.0. UpdatePos multiplies both widths and their x offsets by it.
			m_flagWidthInterpolator= new BasicInterpolator((FixedPoint)0);
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)0.4f, (FixedPoint)0.0f, (FixedPoint)0);
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)0.5f, (FixedPoint)1.05f, (FixedPoint)1.5f);
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)0.7f, (FixedPoint)0.97f, (FixedPoint)(-1));
			m_flagWidthInterpolator.AddInterpolation((FixedPoint)1.00f, (FixedPoint)1.0f, (FixedPoint)0.5f);

			m_spriteIcon= world.Sprites.Create();
			m_spriteIcon.Texture= texIcon;
			m_spriteIcon.ResizeToTextureFixNoStretch();
			m_spriteIcon.Depth= nDepth+1;
			m_spriteIcon.Scale= NORMAL_ICON_SCALE;

			m_vIconOffset= new FixedVector2((FixedPoint)0, (FixedPoint)0);

			m_spriteFlag= world.Sprites.Create();
			m_spriteFlag.Texture= texFlag;
			m_spriteFlag.ResizeToTextureFixNoStretch();
			// Unscaled flag width, kept so UpdatePos can rebuild the width from the factor each
			// frame instead of compounding it.
			m_fDefaultFlagWidth= m_spriteFlag.Width;
			m_spriteFlag.Depth= nDepth;
			m_spriteFlag.Scale= (FixedPoint)0.6f;
			// Half the scaled flag width to the right of the icon offset; for example, a 200-wide
			// texture at scale 0.6 gives an x offset of 60.
			m_vFlagOffset= m_vIconOffset+new FixedVector2(m_spriteFlag.Width*m_spriteFlag.Scale*(FixedPoint)0.5f, (FixedPoint)0);

			m_textMessage= world.Texts.Create();
			m_textMessage.Font= font;
			m_textMessage.Value= strText;
			m_textMessage.ResizeToFitTextFixNoStretch();
			m_fDefaultTextWidth= m_textMessage.Width;
			m_textMessage.Depth= nDepth+1;
			m_textMessage.Scale= (FixedPoint)0.5f;
			// Caption centre: 0.7 of the scaled icon width plus half the scaled caption width to
			// the right, and 8*0.5 = 4 stretch-scaled units in y.
			m_vTextOffset= new FixedVector2(
				m_spriteIcon.Width*m_spriteIcon.Scale*(FixedPoint)0.7f+m_textMessage.Width*m_textMessage.Scale*(FixedPoint)0.5f,
				(FixedPoint)8*m_textMessage.Scale*Stage.FixNoStretch);

			m_fPosX= vInitialPos.x;
			m_fLastPosY= vInitialPos.y;
			m_fDestPosY= vInitialPos.y;
			// Movement phase starts at MAX so UpdatePos places the notice straight at its
			// destination instead of easing in from a previous position.
			m_phaseMovement.Value = Phase.MAX;
			// A zero-time update applies the starting alpha, scale, width and positions before the
			// notice is first drawn.
			Update((FixedPoint)0.0f);
		}

		public bool Dead()
		{
			return m_phaseDying.IsAtMax();
		}

		/// <summary>
		/// Returns the sprites and text to the world and nulls the fields. The notice must not be
		/// updated after this, since every update step dereferences them.
		/// </summary>
		public void DestroyImages()
		{
			m_world.Sprites.Destroy(m_spriteIcon);
			m_spriteIcon= null;
			m_world.Sprites.Destroy(m_spriteFlag);
			m_spriteFlag= null;
			m_world.Texts.Destroy(m_textMessage);
			m_textMessage= null;
		}

		protected void UpdatePos(FixedPoint fDeltaTime)
		{
			FixedPoint fLerp= (FixedPoint)1;
			FixedVector2 vPos= new FixedVector2(m_fPosX, m_fDestPosY);

			// While a push is animating, Y is blended from m_fLastPosY toward m_fDestPosY over the
			// movement duration. With InvValue at 0.5, the blend is 1 - 0.25 = 0.75 of the way.
			if(!m_phaseMovement.IsAtMax())
			{
				FixedPoint fDuration= (FixedPoint)0.15f; // 150 milliseconds
				m_phaseMovement.Increment(fDeltaTime, fDuration);
				fLerp= (FixedPoint)1 - m_phaseMovement.InvValue*m_phaseMovement.InvValue;
				FixedPoint fPosY= MathFixed.Lerp(m_fLastPosY, m_fDestPosY, fLerp);
				vPos= new FixedVector2(m_fPosX, fPosY);
			}

			FixedPoint fNewFlagWidth= m_flagWidthInterpolator.GetValue(m_phaseShowUp);
			m_spriteIcon.CenterPos= vPos+m_vIconOffset;
			m_spriteFlag.CenterPos= vPos+new FixedVector2(m_vFlagOffset.x*fNewFlagWidth, m_vFlagOffset.y);
			m_spriteFlag.Width= m_fDefaultFlagWidth*fNewFlagWidth;
			m_textMessage.CenterPos= vPos+new FixedVector2(m_vTextOffset.x*fNewFlagWidth, m_vTextOffset.y);
			m_textMessage.Width= m_fDefaultTextWidth*fNewFlagWidth;
		}

		protected void UpdateLife(FixedPoint fDeltaTime)
		{
			m_phaseShowUp.Increment(fDeltaTime, (FixedPoint)1.00f);

			m_phaseLiving.Increment(fDeltaTime, (FixedPoint)5.00f);
			// The fade begins only after the living phase completes, or after PushUp forces that
			// phase to MAX.
			if(m_phaseLiving.IsAtMax())
				m_phaseDying.Increment(fDeltaTime, (FixedPoint)1.25f);
		}

		protected void UpdateEntities(FixedPoint fDeltaTime)
		{
			FixedPoint a_flag= m_flagAlphaInterpolator.GetValue(m_phaseShowUp)*m_phaseDying.InvValue;
			FixedPoint a_icon= m_iconAlphaInterpolator.GetValue(m_phaseShowUp)*m_phaseDying.InvValue;
			// Once the push limit is used up, alpha is also multiplied by the movement phase,
			// which the final push reset to MIN. Visibility then depends on that last move as well
			// as on the dying phase.
			if(m_nPushLimit == 0)
			{
				a_flag*= m_phaseMovement.Value;
				a_icon*= m_phaseMovement.Value;
			}
			m_spriteIcon.Alpha= a_icon;
			m_spriteIcon.Scale= m_iconScaleInterpolator.GetValue(m_phaseShowUp);

			m_spriteFlag.Alpha= a_flag;
			m_textMessage.Alpha= a_flag;
		}

		public void PushUp(FixedPoint fDistance)
		{
			if(m_nPushLimit == 0)
				return;

			m_fDestPosY-= fDistance;
			// The start point is recovered from the caption's current centre minus its vertical
			// offset. A push during an unfinished move therefore continues from where the notice
			// is drawn, not from its old target.
			m_fLastPosY= m_textMessage.CenterPos.y-m_vTextOffset.y;
			m_phaseMovement.Value = Phase.MIN;
			// Reaching zero forces the living phase to MAX, so the dying phase starts advancing on
			// the next update.
			if(--m_nPushLimit == 0)
				m_phaseLiving.Value = Phase.MAX;
		}

		/// <summary>
		/// Life runs before layout so that positions, widths and alphas all use this frame's
		/// phases.
		/// </summary>
		public void Update(FixedPoint fDeltaTime)
		{
			UpdateLife(fDeltaTime);
			UpdatePos(fDeltaTime);
			UpdateEntities(fDeltaTime);
		}
	}

	/// <summary>
	/// The owner must assign this before ShowAchievement, which calls into it; the constructor
	/// leaves it unset.
	/// </summary>
	public Battle m_battle;
	protected World m_world;
	protected AchievementsElements m_achievementsElements;
	protected string m_strAchievementUnlocked;
	protected AngelFont m_font;
	protected int m_nDepth;

	protected LinkedList<QuickInfoMessage> m_allMessages= new LinkedList<QuickInfoMessage>();

	public QuickInfo(World world, AchievementsElements achievementsElements, string strAchievementUnlocked, AngelFont font, int nDepth)
	{
		m_world= world;
		m_font= font;
		m_achievementsElements= achievementsElements;
		m_strAchievementUnlocked= strAchievementUnlocked;
		m_nDepth= nDepth;
	}

	protected void PushAllMessagesUp()
	{
		foreach(QuickInfoMessage message in m_allMessages)
			message.PushUp((FixedPoint)35*Stage.FixNoStretch);
	}

	protected void CreateNewAchievementMessage(Achievement achievement)
	{
		// Every new notice starts at the same spot: 50 x-scaled units in, and ScreenHeight minus
		// 140 stretch-scaled units in y. Older notices have already been moved off that spot by
		// PushAllMessagesUp.
		FixedVector2 vInitialPos= new FixedVector2((FixedPoint)50*Stage.FixX, (FixedPoint)Stage.ScreenHeight-(FixedPoint)140*Stage.FixNoStretch);

		int nGroupIndex= achievement.GetGroupIndex();
		FastTexture texGroupImage= m_achievementsElements.m_texGroups[nGroupIndex];
		FastTexture texFlag= m_achievementsElements.m_texFlag;

		string strMessage = m_strAchievementUnlocked+": "+achievement.Name;
		QuickInfoMessage message= new QuickInfoMessage(m_world, texGroupImage, texFlag, m_font, strMessage, vInitialPos, m_nDepth);
		m_allMessages.AddLast(message);

		// Coin rewards map to the Coins battle resource; any other currency is reported as
		// Diamonds.
		m_battle.ShowAchievementMessage(achievement.GetReward().Currency==ECurrency.Coins?EBattleResource.Coins:EBattleResource.Diamonds, achievement.GetReward().Amount);
	}

	// Event Handle
	public void ShowAchievement(Achievement achievement)
	{
		// Pushing before creating keeps the new notice out of the push, so it stays at the start
		// position while each older one moves 35 units.
		PushAllMessagesUp();
		CreateNewAchievementMessage(achievement);
	}

	protected void RemoveDeadMessages()
	{
		// Only the head is checked, and removal stops at the first notice still alive. A dead
		// notice behind a live one waits until everything in front of it is gone.
		while(m_allMessages.Count > 0 && m_allMessages.First.Value.Dead())
		{
			m_allMessages.First.Value.DestroyImages();
			m_allMessages.RemoveFirst();
		}
	}

	public void Update(FixedPoint fDeltaTime)
	{
		// Dead notices get one more update before removal. RemoveDeadMessages runs after the loop
		// because removing LinkedList nodes while enumerating would throw.
		foreach(QuickInfoMessage message in m_allMessages)
			message.Update(fDeltaTime);
		RemoveDeadMessages();
	}
}

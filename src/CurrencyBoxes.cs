/*
 * Builds and drives the currency bar at the top of the screen. It holds a background gradient, an
 * upgrades button with a circular highlight, and three bars for gold, diamonds and stars, each
 * with an icon and an animated count, plus purchase buttons beside gold and diamonds. The nested
 * Currency class owns one counter's text and eases it from its previous target to a new one
 * whenever the value passed to its Update changes. The outer Update is meant to run each frame
 * with the frame's delta. It pulls the three totals from the game's shared state into the
 * counters, pulses the triple-offer glows, scales the two plus buttons and sizes the upgrades
 * button from its highlight. All three buttons share one RelatedButtons group, whose Active flag
 * is exposed as Enabled and also gates the plus-button pulse.
 */
using System;
using UnityEngine;


public class CurrencyBoxes
{
	/// <summary>
	/// Animated on-screen number: it keeps the last two targets and a Phase that runs from MIN to
	/// MAX over a duration chosen by the direction of the change.
	/// </summary>
	public class Currency
	{
		/// <summary>
		/// Appended after the number before digit grouping, such as the "/" plus limit used for
		/// stars.
		/// </summary>
		protected string m_strSufix;
		/// <summary>
		/// m_nOldValue is where the current animation starts and m_nNewValue where it ends; both
		/// equal the starting value until the first change.
		/// </summary>
		protected int m_nOldValue;
		protected int m_nNewValue;
		protected Phase m_phaseValueChangeAnimation;
		/// <summary>
		/// Anchor for the right edge of the text; see Update.
		/// </summary>
		protected FixedVector2 m_vPosition;
		protected Text m_text;

		public Currency(
			World world,
			AngelFont font,
			int nDepth,
			FixedVector2 vPosition,
			int nValue,
			Color colour,
			string strSufix)
		{
			m_text = world.Texts.Create();
			m_text.Font = font;
			m_text.Depth = nDepth + 2;
			m_text.Colour = colour;
			m_text.Scale = (FixedPoint)0.6f;

			m_nOldValue = nValue;
			m_nNewValue = nValue;
			// Starting at MAX means nothing animates until the value first changes.
			m_phaseValueChangeAnimation = new Phase(Phase.MAX);
			m_strSufix = strSufix;
			m_vPosition = vPosition;
			// Zero delta writes and places the text without advancing the animation.
			Update((FixedPoint)0f, nValue);
		}

		public Text Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		/// <summary>
		/// Eases from old to new using the phase's InvValue raised to 20 when rising and 1.5 when
		/// falling. With InvValue 0.5, rising 100→200 gives a factor of about 1 and shows 200.
		/// Falling 200→100 gives 0.5^1.5 ≈ 0.354, a factor of ≈ 0.646, and shows round(135.4) =
		/// 135. Mathf.Lerp clamps the factor to 0–1.
		/// </summary>
		public int GetCurrentValue()
		{
			float fLerp =
				1f - Mathf.Pow(
				m_phaseValueChangeAnimation.InvValue.ToFloat(),
				m_nNewValue > m_nOldValue ?
				20f : 1.5f
			);
			int nCurrentValue =
				Mathf.RoundToInt(
				Mathf.Lerp(m_nOldValue, m_nNewValue, fLerp)
			);
			return nCurrentValue;
		}

		public bool IsPlayingAnimation()
		{
			return !m_phaseValueChangeAnimation.IsAtMax();
		}

		/// <summary>
		/// A new target restarts the animation from the previous target, not from the number
		/// currently shown; passing the same value again leaves a running animation alone.
		/// </summary>
		protected void UpdateValue(FixedPoint fDeltaTime, int nValue)
		{
			if (nValue != m_nNewValue)
			{
				m_nOldValue = m_nNewValue;
				m_nNewValue = nValue;
				m_phaseValueChangeAnimation.Value = Phase.MIN;
			}

			// Rising and falling values use separate durations, matching the separate exponents in
			// GetCurrentValue.
			FixedPoint fAnimDuration = m_nNewValue > m_nOldValue ?
				Global.Consts.Campaign.CurrencyBox.ValueChangeUpAnimationDuration :
				Global.Consts.Campaign.CurrencyBox.ValueChangeDownAnimationDuration;
			m_phaseValueChangeAnimation.Increment(fDeltaTime, fAnimDuration);
		}

		public void Update(FixedPoint fDeltaTime, int nValue)
		{
			UpdateValue(fDeltaTime, nValue);

			// Number and suffix go through digit grouping together.
			m_text.Value = Global.Helper.GetSeparatedNumbers(GetCurrentValue().ToString() + m_strSufix);
			m_text.ResizeToFitTextFixNoStretch();
			// The centre sits half the scaled width left of the anchor, so the text's right edge
			// stays on m_vPosition.x as the digit count changes; y is offset by one unit.
			m_text.CenterPos = new FixedVector2(
				m_vPosition.x - m_text.Width / (FixedPoint)2 * m_text.Scale,
				m_vPosition.y + (FixedPoint)1
			);
		}
	}

	protected Game m_game;
	protected Sprite2D m_spriteUpgrades1;
	protected SpriteWithText m_spriteUpgrade2;
	protected CircularHighlight m_shopBtnHighlight;

	protected Sprite2D m_spriteGradient;
	protected Sprite2D m_spriteGold;
	protected Sprite2D m_spriteDiamond;
	Sprite2D m_spriteStar;
	Sprite2D m_spriteDiamondPlus;
	Sprite2D m_spriteGoldPlus;
	/// <summary>
	/// While true, both plus sprites use texture 5 and the glow sprites pulse; DisableTrippleOffers
	/// clears it.
	/// </summary>
	protected bool m_bTrippleOffer;
	protected SharedPanelsElements m_sharedElements;

	/// <summary>
	/// Two glow layers per plus button, stacked on its centre and animated by their own phases in
	/// UpdateTrippleOffers.
	/// </summary>
	protected Sprite2D m_spriteDiamonds3xGlow1;
	protected Sprite2D m_spriteDiamonds3xGlow2;
	protected Sprite2D m_spriteGold3xGlow1;
	protected Sprite2D m_spriteGold3xGlow2;

	public CurrencyBoxes(
		Stage stage,
		CommonElements commonElements,
		SharedPanelsElements sharedElements,
		bool bTrippleOffer,
		int nDepth)
	{
		// Field initializers have already run, so m_gold3xGlowPhase1 holds its random start in
		// 0–0.5. Both second-layer phases start 0.5 beyond it, e.g. 0.2 gives 0.7.
		m_diamonds3xGlowPhase2 = new Phase(m_gold3xGlowPhase1.Value + (FixedPoint)0.5f);
		m_gold3xGlowPhase2 = new Phase(m_gold3xGlowPhase1.Value + (FixedPoint)0.5f);

		m_game = stage.Game;
		m_sharedElements = sharedElements;
		m_bTrippleOffer = bTrippleOffer;

		RelatedButtons = new RelatedButtons(
			stage.Game.Stylus,
			stage.Game.SoundPlayer
		);

		// Any click in the group resets the whole group, and the stage's update event drives the
		// group every frame.
		RelatedButtons.OnClickEvent += ResetPurchaseButtons;
		stage.UpdateEvent += RelatedButtons.Update;

		m_spriteGradient = stage.Game.World.Sprites.Create();
		m_spriteGradient.Texture = m_sharedElements.m_texCurrencyBarPics[0];
		m_spriteGradient.Depth = nDepth;
		m_spriteGradient.CenterPos = new FixedVector2(
			(FixedPoint)(Stage.ScreenWidth / 2),
			(FixedPoint)20 * Stage.FixNoStretch
		);
		// Slightly wider than the screen by a factor of 1 + 1/texture width; a 64-wide texture
		// gives 1.0156 × ScreenWidth.
		m_spriteGradient.Width = (FixedPoint)(Stage.ScreenWidth * (1f + 1f / m_spriteGradient.Texture.Width));
		m_spriteGradient.Height = (FixedPoint)60 * Stage.FixNoStretch;


		m_spriteUpgrades1 = stage.Game.World.Sprites.Create();
		m_spriteUpgrades1.Texture = m_sharedElements.m_texCurrencyBarPics[2];
		m_spriteUpgrades1.ResizeToTextureFixNoStretch();
		m_spriteUpgrades1.Depth = nDepth + 1;
		m_spriteUpgrades1.CenterPos = new FixedVector2(((FixedPoint)58 * Stage.FixX), (FixedPoint)53 * Stage.FixNoStretch);

		// Drawn one level above the upgrades sprite; Update moves and sizes it onto the button
		// every frame.
		m_shopBtnHighlight = new CircularHighlight(
			stage.Game.World,
			m_sharedElements.m_texCurrencyBarPics[(int)SharedPanelsElements.ECurrencyBarsPic.ShopButtonHighlight],
			m_spriteUpgrades1.Depth + 1
		);

		BtnUpgrades = ButtonFactory.CreateMainMenuButton(m_spriteUpgrades1);
		BtnUpgrades.LargerSensitivityArea = (FixedPoint)1.5f;

		RelatedButtons.Add(BtnUpgrades);

		// Gold, Diamonds, Stars
		FixedPoint fBarPosX1 = (FixedPoint)190 * Stage.FixX;
		FixedPoint fBarPosX2 = (FixedPoint)400 * Stage.FixX;
		FixedPoint fBarPosX3 = (FixedPoint)610 * Stage.FixX;

		bool bIsOrder = m_game.SharedState.Side == ESide.Order;
		FixedPoint fBarsHeightOffset = (FixedPoint)21 * Stage.FixNoStretch;
		FixedPoint fValuesHeightOffset = fBarsHeightOffset + (FixedPoint)(bIsOrder ? 3 : 3) * Stage.FixNoStretch;

		SpriteGoldBar = stage.Game.World.Sprites.Create();
		SpriteGoldBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
		SpriteGoldBar.ResizeToTextureFixNoStretch();
		SpriteGoldBar.Depth = nDepth + 1;
		SpriteGoldBar.CenterPos = new FixedVector2(fBarPosX1, fBarsHeightOffset);

		m_spriteGold = stage.Game.World.Sprites.Create();
		m_spriteGold.Texture = commonElements.m_texCurrency[(int)CommonElements.ECurrencyPic.Gold];
		m_spriteGold.ResizeToTextureFixNoStretch();
		m_spriteGold.Depth = nDepth + 2;
		m_spriteGold.Scale *= (FixedPoint)0.55f;
		// Shifts the icon toward the bar's left end by (scaled icon width × 1.5 − bar width) / 2.
		// For a 200-wide bar and a 40-wide scaled icon, that is (60 − 200) / 2 = −70, which puts
		// the icon's left edge 10 units inside the bar's.
		m_spriteGold.CenterPos =
			SpriteGoldBar.CenterPos +
			new FixedVector2(
				(m_spriteGold.Width * m_spriteGold.Scale * (FixedPoint)1.5f - SpriteGoldBar.Width) * (FixedPoint)0.5f + (FixedPoint)0 * Stage.FixX,
				(FixedPoint)0 * Stage.FixNoStretch
			);

		// The counter's right edge is anchored 60 units right of the bar centre, so longer numbers
		// extend left toward the icon.
		CurrencyGold = new Currency(
			stage.Game.World,
			commonElements.FontMain,
			nDepth + 2,
			new FixedVector2(fBarPosX1 + (FixedPoint)60 * Stage.FixX, fValuesHeightOffset),
			m_game.SharedState.PlayerGold.Get(),
			Global.Consts.UI.FontColour.OrderGoldCurrency,
			string.Empty
		);

		m_spriteGoldPlus = stage.Game.World.Sprites.Create();
		// Texture 5 while the triple offer is on, 4 otherwise; its position is set later by
		// UpdatePlusButtonsPositions.
		m_spriteGoldPlus.Texture = m_sharedElements.m_texCurrencyBarPics[m_bTrippleOffer ? 5 : 4];
		m_spriteGoldPlus.ResizeToTextureFixNoStretch();
		m_spriteGoldPlus.Depth = nDepth + 4;

		BtnGoldPlus = ButtonFactory.CreateMainMenuButton(m_spriteGoldPlus);
		RelatedButtons.Add(BtnGoldPlus);

		SpriteDiamondBar = stage.Game.World.Sprites.Create();
		SpriteDiamondBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
		SpriteDiamondBar.ResizeToTextureFixNoStretch();
		SpriteDiamondBar.Depth = nDepth + 1;
		SpriteDiamondBar.CenterPos = new FixedVector2(fBarPosX2, fBarsHeightOffset);

		m_spriteDiamond = stage.Game.World.Sprites.Create();
		m_spriteDiamond.Texture = commonElements.m_texCurrency[(int)CommonElements.ECurrencyPic.Diamonds];
		m_spriteDiamond.ResizeToTextureFixNoStretch();
		m_spriteDiamond.Depth = nDepth + 2;
		m_spriteDiamond.Scale *= (FixedPoint)0.55f;
		// Same left-end placement as the gold icon.
		m_spriteDiamond.CenterPos =
			SpriteDiamondBar.CenterPos +
			new FixedVector2(
				(m_spriteDiamond.Width * m_spriteDiamond.Scale * (FixedPoint)1.5f - SpriteDiamondBar.Width) * (FixedPoint)0.5f + (FixedPoint)0 * Stage.FixX,
				(FixedPoint)0 * Stage.FixNoStretch
			);

		CurrencyDiamonds = new Currency(
			stage.Game.World,
			commonElements.FontMain,
			nDepth + 2,
			new FixedVector2(fBarPosX2 + (FixedPoint)60 * Stage.FixX, fValuesHeightOffset),
			m_game.SharedState.PlayerDiamonds.Get(),
			Global.Consts.UI.FontColour.OrderDiamondsCurrency,
			string.Empty
		);

		m_spriteDiamondPlus = stage.Game.World.Sprites.Create();
		m_spriteDiamondPlus.Texture = m_sharedElements.m_texCurrencyBarPics[m_bTrippleOffer ? 5 : 4];
		m_spriteDiamondPlus.ResizeToTextureFixNoStretch();
		m_spriteDiamondPlus.Depth = nDepth + 4;

		BtnDiamondPlus = ButtonFactory.CreateMainMenuButton(m_spriteDiamondPlus);
		RelatedButtons.Add(BtnDiamondPlus);

		SpriteStarBar = stage.Game.World.Sprites.Create();
		SpriteStarBar.Texture = m_sharedElements.m_texCurrencyBarPics[1];
		SpriteStarBar.ResizeToTextureFixNoStretch();
		SpriteStarBar.Depth = nDepth + 1;
		SpriteStarBar.CenterPos = new FixedVector2(fBarPosX3, fBarsHeightOffset);

		m_spriteStar = stage.Game.World.Sprites.Create();
		m_spriteStar.Texture = m_sharedElements.m_texCurrencyBarPics[(int)SharedPanelsElements.ECurrencyBarsPic.IconStar];
		m_spriteStar.ResizeToTextureFixNoStretch();
		m_spriteStar.Depth = nDepth + 2;
		m_spriteStar.Scale *= (FixedPoint)0.55f;
		m_spriteStar.CenterPos =
			SpriteStarBar.CenterPos +
			new FixedVector2(
				(m_spriteStar.Width * m_spriteStar.Scale * (FixedPoint)1.5f - SpriteStarBar.Width) * (FixedPoint)0.5f + (FixedPoint)0 * Stage.FixX,
				(FixedPoint)0 * Stage.FixNoStretch
			);

		// Stars carry "/" plus the limit as a suffix, and their anchor is 80 rather than 60 units
		// right of centre.
		CurrencyStars = new Currency(
			stage.Game.World,
			commonElements.FontMain,
			nDepth + 2,
			new FixedVector2(fBarPosX3 + (FixedPoint)80 * Stage.FixX, fValuesHeightOffset),
			m_game.SharedState.PlayerStars.Get(),
			Global.Consts.UI.FontColour.OrderStarsCurrency,
			"/" + Global.Consts.Campaign.CurrencyBox.StarsLimit.ToString());

		// Must follow the creation of all bars and plus buttons, and must precede the glow sprites
		// below, which copy the plus buttons' final centres.
		UpdatePlusButtonsPositions();

		// All four glows sit at nDepth + 2, below the plus buttons at nDepth + 4.
		m_spriteGold3xGlow1 = stage.Game.World.Sprites.Create();
		m_spriteGold3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[(int)SharedPanelsElements.ECurrencyBarsPic.Tripple];
		m_spriteGold3xGlow1.ResizeToTextureFixNoStretch();
		m_spriteGold3xGlow1.Depth = nDepth + 2;
		m_spriteGold3xGlow1.CenterPos = m_spriteGoldPlus.CenterPos;

		m_spriteGold3xGlow2 = stage.Game.World.Sprites.Create();
		m_spriteGold3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[(int)SharedPanelsElements.ECurrencyBarsPic.Tripple];
		m_spriteGold3xGlow2.ResizeToTextureFixNoStretch();
		m_spriteGold3xGlow2.Depth = nDepth + 2;
		m_spriteGold3xGlow2.CenterPos = m_spriteGoldPlus.CenterPos;

		m_spriteDiamonds3xGlow1 = stage.Game.World.Sprites.Create();
		m_spriteDiamonds3xGlow1.Texture = m_sharedElements.m_texCurrencyBarPics[(int)SharedPanelsElements.ECurrencyBarsPic.Tripple];
		m_spriteDiamonds3xGlow1.ResizeToTextureFixNoStretch();
		m_spriteDiamonds3xGlow1.Depth = nDepth + 2;
		m_spriteDiamonds3xGlow1.CenterPos = m_spriteDiamondPlus.CenterPos;

		m_spriteDiamonds3xGlow2 = stage.Game.World.Sprites.Create();
		m_spriteDiamonds3xGlow2.Texture = m_sharedElements.m_texCurrencyBarPics[(int)SharedPanelsElements.ECurrencyBarsPic.Tripple];
		m_spriteDiamonds3xGlow2.ResizeToTextureFixNoStretch();
		m_spriteDiamonds3xGlow2.Depth = nDepth + 2;
		m_spriteDiamonds3xGlow2.CenterPos = m_spriteDiamondPlus.CenterPos;
	}

	public RelatedButtons RelatedButtons { get; protected set; }

	public bool Enabled
	{
		get { return RelatedButtons.Active; }
		set { RelatedButtons.Active = value; }
	}

	protected Phase m_phaseUpgradesScale = new Phase();
	/// <summary>
	/// Pulse phases for the plus buttons; they keep advancing even while the group is inactive.
	/// </summary>
	protected Phase m_phaseGoldScale = new Phase();
	protected Phase m_phaseDiamondScale = new Phase();

	/// <summary>
	/// Turning this off freezes the plus buttons at the Normal-state scale they last had.
	/// </summary>
	protected bool m_bAnimatedButtons = true;

	public bool AnimatedButtons
	{
		get { return m_bAnimatedButtons; }
		set { m_bAnimatedButtons = value; }
	}

	public Currency CurrencyGold { get; protected set; }
	public Currency CurrencyDiamonds { get; protected set; }
	public Currency CurrencyStars { get; protected set; }
	public Sprite2D SpriteGoldBar { get; protected set; }
	public Sprite2D SpriteDiamondBar { get; protected set; }
	public Sprite2D SpriteStarBar { get; protected set; }

	protected Phase m_phaseUpgradesBtnGlow = new Phase();

	protected bool m_bAnimateUpgradesButton = true;
	public bool AnimateUpgradesButton
	{
		get { return m_bAnimateUpgradesButton; }
		set { m_bAnimateUpgradesButton = value; }
	}


	/// <summary>
	/// The first-layer glow phases start at a random point in 0–0.5.
	/// </summary>
	protected Phase m_diamonds3xGlowPhase1 = new Phase((FixedPoint)UnityEngine.Random.Range(0f, 0.5f));
	protected Phase m_gold3xGlowPhase1 = new Phase((FixedPoint)UnityEngine.Random.Range(0f, 0.5f));

	protected Phase m_diamonds3xGlowPhase2 = new Phase();
	protected Phase m_gold3xGlowPhase2 = new Phase();

	public Button BtnUpgrades { get; protected set; }
	public Button BtnGoldPlus { get; protected set; }
	public Button BtnDiamondPlus { get; protected set; }

	/// <summary>
	/// Handler for RelatedButtons.OnClickEvent.
	/// </summary>
	protected void ResetPurchaseButtons(object sender, System.EventArgs e)
	{
		RelatedButtons.Reset();
	}

	/// <summary>
	/// Places each plus button 82 units right of its bar's centre, offset 3 units in y only when
	/// the triple offer is on and the side is not Order. Each button's touch area is then replaced
	/// by a rectangle centred on the bar and sized from the bar's width and height times the
	/// sensitivity multipliers.
	/// </summary>
	protected void UpdatePlusButtonsPositions()
	{
		bool bIsOrder = m_game.SharedState.Side == ESide.Order;
		FixedPoint fValuesHeightOffset = (FixedPoint)(bIsOrder
				|| !m_bTrippleOffer ?
			0 :
			3
		) * Stage.FixNoStretch;

		m_spriteGoldPlus.CenterPos = SpriteGoldBar.CenterPos + new FixedVector2((FixedPoint)82 * Stage.FixX, fValuesHeightOffset);
		// The position is copied to every button state and the surface refreshed before the touch
		// area is overridden.
		BtnGoldPlus.SetPositionForAllStates(m_spriteGoldPlus.CenterPos);
		BtnGoldPlus.UpdateSurface();

		BtnGoldPlus.Entity.ScreenArea = new ScreenAreaRectangle(
			SpriteGoldBar.CenterPos,
			SpriteGoldBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult,
			SpriteGoldBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult);

		m_spriteDiamondPlus.CenterPos = SpriteDiamondBar.CenterPos + new FixedVector2((FixedPoint)82 * Stage.FixX, fValuesHeightOffset);
		BtnDiamondPlus.SetPositionForAllStates(m_spriteDiamondPlus.CenterPos);
		BtnDiamondPlus.UpdateSurface();

		BtnDiamondPlus.Entity.ScreenArea = new ScreenAreaRectangle(
			SpriteDiamondBar.CenterPos,
			SpriteDiamondBar.Width * Global.Consts.Campaign.CurrencyBox.SensitivityAreaWidthMult,
			SpriteDiamondBar.Height * Global.Consts.Campaign.CurrencyBox.SensitivityAreaHeightMult);
	}

	/// <summary>
	/// Feeds the current shared-state totals into the counters; a changed total starts that
	/// counter's animation.
	/// </summary>
	protected void UpdateValues(FixedPoint fDeltaTime)
	{
		CurrencyGold.Update(fDeltaTime, m_game.SharedState.PlayerGold.Get());
		CurrencyDiamonds.Update(fDeltaTime, m_game.SharedState.PlayerDiamonds.Get());
		CurrencyStars.Update(fDeltaTime, m_game.SharedState.PlayerStars.Get());
	}

	/// <summary>
	/// The phase advances on every call, but the Normal-state scale is written only while the group
	/// is active and AnimatedButtons is on. The factor sin(πv)^4 is 0 at the cycle ends and 1 at v
	/// = 0.5. At v = 0.25 it is 0.707^4 = 0.25, so a max scale of 1.2 gives 1.05.
	/// </summary>
	protected void UpdateButtonScale(
		Button button,
		FixedPoint fDeltaTime,
		Phase scalePhase,
		FixedPoint fCycle,
		FixedPoint fMaxScale)
	{
		scalePhase.IncrementCycled(fDeltaTime, fCycle);

		if (RelatedButtons.Active && AnimatedButtons)
		{
			FixedPoint fLerp = MathFixed.Pow(MathFixed.Sin(scalePhase.Value * MathFixed.PI), (FixedPoint)4);
			button.State(Button.EStableState.Normal).Scale =
				MathFixed.Lerp((FixedPoint)1, fMaxScale, fLerp);
		}
	}

	protected void UpdateUpgradesButtonGlow(FixedPoint fDeltaTime)
	{
		m_phaseUpgradesBtnGlow.IncrementCycled(fDeltaTime, (FixedPoint)0.5f);
	}

	/// <summary>
	/// Returns at once if the offer is already off. Otherwise it switches both plus sprites to the
	/// plain texture and repositions them, which drops the 3-unit offset; UpdateTrippleOffers hides
	/// the glows from the next frame on.
	/// </summary>
	public void DisableTrippleOffers()
	{
		if (!m_bTrippleOffer)
		{
			return;
		}

		m_bTrippleOffer = false;

		m_spriteGoldPlus.Texture = m_sharedElements.m_texCurrencyBarPics[4];
		m_spriteGoldPlus.ResizeToTextureFix();

		m_spriteDiamondPlus.Texture = m_sharedElements.m_texCurrencyBarPics[4];
		m_spriteDiamondPlus.ResizeToTextureFix();

		UpdatePlusButtonsPositions();
	}

	/// <summary>
	/// When IncrementCycled returns true, the sprite gets a fresh random rotation in 0–2π. Alpha
	/// follows InvValue while scale grows as 1 + Value, so the glow expands as it fades.
	/// </summary>
	protected void UpdateGlow(ref Phase phase, Sprite2D sprite, FixedPoint fDeltaTime)
	{
		if (phase.IncrementCycled(fDeltaTime))
		{
			sprite.Rotation = (FixedPoint)UnityEngine.Random.Range(0f, Mathf.PI * 2);
		}

		sprite.Alpha = phase.InvValue;
		sprite.Scale = (FixedPoint)1 + phase.Value;
	}

	/// <summary>
	/// With the offer off, the four glows are held at zero alpha each frame, and their phases are
	/// not advanced.
	/// </summary>
	public void UpdateTrippleOffers(FixedPoint fDeltaTime)
	{
		if (m_bTrippleOffer)
		{
			UpdateGlow(ref m_gold3xGlowPhase1, m_spriteGold3xGlow1, fDeltaTime);
			UpdateGlow(ref m_gold3xGlowPhase2, m_spriteGold3xGlow2, fDeltaTime);

			UpdateGlow(ref m_diamonds3xGlowPhase1, m_spriteDiamonds3xGlow1, fDeltaTime);
			UpdateGlow(ref m_diamonds3xGlowPhase2, m_spriteDiamonds3xGlow2, fDeltaTime);
		}
		else
		{
			m_spriteDiamonds3xGlow1.Alpha = (FixedPoint)0f;
			m_spriteDiamonds3xGlow2.Alpha = (FixedPoint)0f;

			m_spriteGold3xGlow1.Alpha = (FixedPoint)0f;
			m_spriteGold3xGlow2.Alpha = (FixedPoint)0f;
		}
	}

	/// <summary>
	/// At the end, the highlight is first advanced with fDeltaTime and a zero centre and radius.
	/// Its current scale then sets the upgrades button between 0.8 and 0.9 (0.5 gives 0.85). A
	/// second, zero-time call moves the highlight onto the button with a radius of half its scaled
	/// width.
	/// </summary>
	public void Update(FixedPoint fDeltaTime)
	{
		UpdateValues(fDeltaTime);

		UpdateTrippleOffers(fDeltaTime);

		UpdateButtonScale(
			BtnGoldPlus,
			fDeltaTime,
			m_phaseGoldScale,
			(FixedPoint)0.7f,
			Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default
		);

		UpdateButtonScale(
			BtnDiamondPlus,
			fDeltaTime,
			m_phaseDiamondScale,
			(FixedPoint)0.8f,
			Global.Consts.Campaign.CurrencyBox.Buttons.MaxScale.Default
		);

		m_shopBtnHighlight.Update(fDeltaTime, (FixedVector2)Vector2.zero, (FixedPoint)0f);

		BtnUpgrades.State(Button.EStableState.Normal).Scale = MathFixed.Lerp((FixedPoint)0.8f, (FixedPoint)0.9f, m_shopBtnHighlight.GetCurrentScale());

		m_shopBtnHighlight.Update((FixedPoint)0f, BtnUpgrades.Entity.CenterPos, BtnUpgrades.Entity.Width * BtnUpgrades.Entity.Scale / (FixedPoint)2);
	}
}

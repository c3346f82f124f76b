/*
 * Builds and lays out the campaign start choice: three start buttons (normal, better, best), each
 * with a label; the better and best buttons also get a currency icon, a price and bonus widgets.
 * The constructor creates every sprite and text, places the labels and icons against the buttons
 * and pairs them with the button sprites through m_lockedEntitiesManager. It ends with Update,
 * which runs again later on the panel. Each Update re-evaluates the forced-repair state, enables
 * or greys out all three buttons together, repositions the buttons and bonus widgets from the
 * panel centre, and then refreshes the locked entities.
 */
using UnityEngine;

public class PowerupsPanelForCampaign : PowerupsPanel {
	/// <summary>
	/// Background sprites of the three start buttons; each one becomes the surface of the matching
	/// Button below, so its Texture is how the button's enabled or disabled look is switched.
	/// </summary>
	protected Sprite2D m_spriteNormalStart;
	protected Sprite2D m_spriteBetterStart;
	protected Sprite2D m_spriteBestStart;

	protected Sprite2D	m_spriteBetterStartCurrency;
	protected Sprite2D	m_spriteBestStartCurrency;
	protected Text		m_textNormalStart;
	protected Text		m_textBetterStart;
	protected Text		m_textBestStart;
	protected Text		m_textBetterStartPrice;
	protected Text		m_textBestStartPrice;
	protected Button	m_btnNormalStart;
	protected Button	m_btnBetterStart;
	protected Button	m_btnBestStart;

	/// <summary>
	/// Bonus widgets under the better and best buttons, built from start-bonus constants for the
	/// player's side; they are not locked to the buttons and Update places them directly each
	/// frame.
	/// </summary>
	protected BenefitsInfo	m_betterStartBonus1;
	protected BenefitsInfo	m_betterStartBonus2;
	protected BenefitsInfo	m_bestStartBonus1;
	protected Text			m_bestStartBonus2;

	/// <summary>
	/// All visuals are created at nDepth + 2 to + 4: bonus widgets at +2, button sprites at +3, and
	/// labels, prices and currency icons at +4, so text and icons sit on top of the buttons.
	/// </summary>
	public PowerupsPanelForCampaign( Stage stage, CommonElements commonElements, SharedPanelsElements sharedPanelElements, int nDepth ) : base( stage, commonElements, sharedPanelElements, nDepth ) {
		// Computed once; side-dependent colours, texts, textures and offsets chosen here are not
		// refreshed if the side changes after construction.
		bool bOrderSide = m_game.SharedState.Side == ESide.Order;

		m_spriteNormalStart = m_world.Sprites.Create();
		// The disabled texture is used when forced repair selection is on at construction; the
		// Update call at the end of the constructor sets the texture again through
		// UpdatePlayButtonsAvailability.
		m_spriteNormalStart.Texture = m_bForceRepairSelect ? m_commonElements.m_texBtnEmptyDisabled[2] : commonElements.m_texBtnEmpty[2];
		m_spriteNormalStart.ResizeToTextureFixNoStretch();
		m_spriteNormalStart.Height *= 1.25f;
		m_spriteNormalStart.Depth = nDepth + 3;

		m_btnNormalStart = ButtonFactory.CreateMainMenuButton( m_spriteNormalStart );
		// Registered in m_startGameplayButtons like the other two start buttons, so whatever the
		// base class does with that list applies to all three.
		m_btnNormalStart.Active = !m_bForceRepairSelect;
		m_startGameplayButtons.Add( m_btnNormalStart );

		m_spriteBetterStart = m_world.Sprites.Create();
		m_spriteBetterStart.Texture = m_bForceRepairSelect ? m_commonElements.m_texBtnEmptyDisabled[2] : commonElements.m_texBtnEmpty[2];
		m_spriteBetterStart.ResizeToTextureFixNoStretch();
		m_spriteBetterStart.Height *= 1.25f;
		m_spriteBetterStart.Depth = nDepth + 3;

		m_btnBetterStart = ButtonFactory.CreateMainMenuButton( m_spriteBetterStart );
		m_btnBetterStart.Active = !m_bForceRepairSelect;
		m_startGameplayButtons.Add( m_btnBetterStart );

		m_spriteBestStart = m_world.Sprites.Create();
		m_spriteBestStart.Texture = m_bForceRepairSelect ? m_commonElements.m_texBtnEmptyDisabled[2] : commonElements.m_texBtnEmpty[2];
		m_spriteBestStart.ResizeToTextureFixNoStretch();
		m_spriteBestStart.Height *= 1.25f;
		m_spriteBestStart.Depth = nDepth + 3;

		m_btnBestStart = ButtonFactory.CreateMainMenuButton( m_spriteBestStart );
		m_btnBestStart.Active = !m_bForceRepairSelect;
		m_startGameplayButtons.Add( m_btnBestStart );

		m_spriteBetterStartCurrency = m_world.Sprites.Create();
		m_spriteBetterStartCurrency.Texture = m_commonElements.m_texCurrency[m_bForceRepairSelect ? 3 : 0]; // diamonds or disabled diamonds
		m_spriteBetterStartCurrency.ResizeToTextureFixNoStretch();
		m_spriteBetterStartCurrency.Scale = 0.45f;
		m_spriteBetterStartCurrency.Depth = nDepth + 4;

		m_spriteBestStartCurrency = m_world.Sprites.Create();
		m_spriteBestStartCurrency.Texture = m_commonElements.m_texCurrency[m_bForceRepairSelect ? 3 : 0]; // diamonds or disabled diamonds
		m_spriteBestStartCurrency.ResizeToTextureFixNoStretch();
		m_spriteBestStartCurrency.Scale = 0.45f;
		m_spriteBestStartCurrency.Depth = nDepth + 4;

		m_textNormalStart = m_world.Texts.Create();
		m_textNormalStart.Font = commonElements.FontSmall;
		m_textNormalStart.Value = m_game.SharedState.Texts.GetText( "StartNormalText" );
		m_textNormalStart.Depth = nDepth + 4;
		// Each label is resized to fit its text and then scaled to 0.8, so its on-screen width is
		// Width * Scale, which the icon placement below relies on.
		m_textNormalStart.Colour = bOrderSide ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textNormalStart.ResizeToFitTextFixNoStretch();
		m_textNormalStart.Scale = 0.8f;

		m_textBetterStart = m_world.Texts.Create();
		m_textBetterStart.Font = commonElements.FontSmall;
		m_textBetterStart.Value = m_game.SharedState.Side == ESide.Order ? m_game.SharedState.Texts.GetText( "StartGoodOrderText" ) : m_game.SharedState.Texts.GetText( "StartGoodChaosText" );
		m_textBetterStart.Depth = nDepth + 4;
		m_textBetterStart.Colour = bOrderSide ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textBetterStart.ResizeToFitTextFixNoStretch();
		m_textBetterStart.Scale = 0.8f;

		m_textBestStart = m_world.Texts.Create();
		m_textBestStart.Font = commonElements.FontSmall;
		m_textBestStart.Value = m_game.SharedState.Side == ESide.Order ? m_game.SharedState.Texts.GetText( "StartPrefectOrderText" ) : m_game.SharedState.Texts.GetText( "StartPrefectChaosText" );
		m_textBestStart.Depth = nDepth + 4;
		m_textBestStart.Colour = bOrderSide ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
		m_textBestStart.ResizeToFitTextFixNoStretch();
		m_textBestStart.Scale = 0.8f;

		m_textBetterStartPrice = m_world.Texts.Create();
		m_textBetterStartPrice.Font = commonElements.FontSmall;
		// Prices are taken from the constants once as plain numbers, with no currency symbol; the
		// icon sprite next to them shows the currency.
		m_textBetterStartPrice.Value = Global.Consts.Battle.StartBonuses.Better.PriceDiamonds.ToString();
		m_textBetterStartPrice.Depth = nDepth + 4;
		m_textBetterStartPrice.ResizeToFitTextFixNoStretch();
		m_textBetterStartPrice.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
		m_textBetterStartPrice.Scale = 0.8f;

		m_textBestStartPrice = m_world.Texts.Create();
		m_textBestStartPrice.Font = commonElements.FontSmall;
		m_textBestStartPrice.Value = Global.Consts.Battle.StartBonuses.Best.PriceDiamonds.ToString();
		m_textBestStartPrice.Depth = nDepth + 4;
		m_textBestStartPrice.ResizeToFitTextFixNoStretch();
		m_textBestStartPrice.Colour = Global.Consts.UI.FontColour.OrderDiamondsCurrency;
		m_textBestStartPrice.Scale = 0.8f;

		// bonuses initialization

		FastTexture texfaith = bOrderSide ? sharedPanelElements.m_texBattleResourcesPics[3] : sharedPanelElements.m_texBattleResourcesPics[1]; // 3 - faith (order) / 1 - rage (chaos)
		// The resource images for the better-start bonuses differ by side; the index mapping is
		// given in the comments on these two lines.
		FastTexture texfood  = bOrderSide ? sharedPanelElements.m_texBattleResourcesPics[2] : sharedPanelElements.m_texBattleResourcesPics[0]; // 2 - food (order) / 0 - food (chaos)

		// The Better constants give two amounts (faith or rage, plus side-specific food); the Best
		// start shows only a food amount plus the unit text built below.
		int nFaith = bOrderSide ? Global.Consts.Battle.StartBonuses.Better.Faith : Global.Consts.Battle.StartBonuses.Better.Rage;
		int nFood = bOrderSide ? Global.Consts.Battle.StartBonuses.Better.OrderFood : Global.Consts.Battle.StartBonuses.Better.ChaosFood;
		int nBestFood = bOrderSide ? Global.Consts.Battle.StartBonuses.Best.OrderFood : Global.Consts.Battle.StartBonuses.Best.ChaosFood;

		Color colour = bOrderSide ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

		m_betterStartBonus1 = new BenefitsInfo( m_world, texfaith, commonElements.FontSmall, colour, nFaith, nDepth + 2 );
		m_betterStartBonus2 = new BenefitsInfo( m_world, texfood, commonElements.FontSmall, colour, nFood, nDepth + 2 );
		m_bestStartBonus1 = new BenefitsInfo( m_world, texfood, commonElements.FontSmall, colour, nBestFood, nDepth + 2 );

		m_bestStartBonus2 = m_world.Texts.Create();
		m_bestStartBonus2.Font = commonElements.FontSmall;
		// The char '+' concatenated with the localised string yields a string such as "+" followed
		// by the unit name, chosen by side.
		m_bestStartBonus2.Value = bOrderSide ? '+' + m_game.SharedState.Texts.GetText( "Knight" ) : '+' + m_game.SharedState.Texts.GetText( "Orc" );
		m_bestStartBonus2.ResizeToFitTextFixNoStretch();
		m_bestStartBonus2.Depth = nDepth + 2;
		m_bestStartBonus2.Scale = 0.7f;
		m_bestStartBonus2.Colour = bOrderSide ? Global.Consts.UI.FontColour.OrderMenuInfoTextColour : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

		// Despite its name, fTextOffsetX is passed as the second (vertical) component of the label
		// offsets: 5 units for Order, 8 for Chaos, scaled by Stage.FixNoStretch.
		FixedPoint fTextOffsetX = ( bOrderSide ? 5 : 8 ) * Stage.FixNoStretch;
		// position settings
		m_textNormalStart.CenterPos = m_btnNormalStart.Entity.CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, fTextOffsetX );
		m_textBetterStart.CenterPos = m_btnBetterStart.Entity.CenterPos + new FixedVector2( - 30 * Stage.FixNoStretch, fTextOffsetX );
		// The icon is set right of the button centre by half the label's scaled width minus 2
		// units; for a label 100 wide at scale 0.8 that is 40 - 2 = 38 units, before FixNoStretch
		// applies to the 2.
		m_spriteBetterStartCurrency.CenterPos = m_btnBetterStart.Entity.CenterPos + new FixedVector2( - 2 * Stage.FixNoStretch +m_textBetterStart.Width * m_textBetterStart.Scale / 2, 0 * Stage.FixNoStretch );
		// The price sits 27 units right of its icon, with a vertical nudge of 3 units for Order
		// and 4 for Chaos.
		m_textBetterStartPrice.CenterPos = m_spriteBetterStartCurrency.CenterPos + ( bOrderSide ? new FixedVector2( 27* Stage.FixNoStretch, 3 * Stage.FixNoStretch ) : new FixedVector2( 27* Stage.FixNoStretch, 4 * Stage.FixNoStretch ) );
	
		m_textBestStart.CenterPos = m_btnBestStart.Entity.CenterPos + new FixedVector2( -30 * Stage.FixNoStretch, fTextOffsetX );
		m_spriteBestStartCurrency.CenterPos = m_btnBestStart.Entity.CenterPos + new FixedVector2( -2 * Stage.FixNoStretch + m_textBestStart.Width * m_textBestStart.Scale / 2, 0 * Stage.FixNoStretch );
		m_textBestStartPrice.CenterPos = m_spriteBestStartCurrency.CenterPos + ( bOrderSide ? new FixedVector2( 27 * Stage.FixNoStretch, 3 * Stage.FixNoStretch ) : new FixedVector2( 27 * Stage.FixNoStretch, 4 * Stage.FixNoStretch ) );

		// entity locks
		m_lockedEntitiesManager.Lock( m_textNormalStart, m_spriteNormalStart );
		// These offsets are computed while the buttons are still at their creation position,
		// before Update moves them; each label, icon and price is paired with its button sprite,
		// and m_lockedEntitiesManager.Update runs after every move.
		m_lockedEntitiesManager.Lock( m_textBetterStart, m_spriteBetterStart );
		m_lockedEntitiesManager.Lock( m_spriteBetterStartCurrency, m_spriteBetterStart );
		m_lockedEntitiesManager.Lock( m_textBetterStartPrice, m_spriteBetterStart );
		m_lockedEntitiesManager.Lock( m_textBestStart, m_spriteBestStart );
		m_lockedEntitiesManager.Lock( m_spriteBestStartCurrency, m_spriteBestStart );
		m_lockedEntitiesManager.Lock( m_textBestStartPrice, m_spriteBestStart );

		// Runs the overridden Update once so availability, button placement and bonus positions
		// are in their final state before the panel is first shown.
		Update( 0.01f );
	}
	public Button BtnNormalStart { get { return m_btnNormalStart; } }
	public Button BtnBetterStart { get { return m_btnBetterStart; } }
	public Button BtnBestStart { get { return m_btnBestStart; } }

	/// <summary>
	/// Switches all three buttons and both currency icons together; one flag drives every start
	/// option, so none can be enabled on its own here.
	/// </summary>
	public void UpdatePlayButtonsAvailability( bool active ) {
		m_spriteNormalStart.Texture = active ? m_commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
		m_btnNormalStart.Active = active;

		m_spriteBetterStart.Texture = active ? m_commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
		m_btnBetterStart.Active = active;

		m_spriteBestStart.Texture = active ? m_commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
		m_btnBestStart.Active = active;

		// Index 0 and 3 are the same enabled and disabled currency textures used in the
		// constructor.
		m_spriteBetterStartCurrency.Texture = m_commonElements.m_texCurrency[active ? 0 : 3];
		m_spriteBestStartCurrency.Texture = m_commonElements.m_texCurrency[active ? 0 : 3];
	}

	/// <summary>
	/// Order matters: the forced-repair state is refreshed before availability is derived from it,
	/// and the buttons are moved before their surfaces and locked entities are updated.
	/// </summary>
	public override void Update( FixedPoint fDeltaTime ) {
		base.Update( fDeltaTime );

		// When forced repair selection is on, the buttons stay disabled until IsRepairSelected
		// returns true; otherwise they are always enabled.
		UpdateForceRepairSelect();

		if( m_bForceRepairSelect ) {
			UpdatePlayButtonsAvailability( IsRepairSelected() );
		}
		else {
			UpdatePlayButtonsAvailability( true );
		}

		// Buttons sit in a row 165 units from the panel centre vertically, at -210, 0 and +210
		// horizontally, so they follow the panel whenever CenterPos changes.
		m_btnNormalStart.Entity.CenterPos = CenterPos + new FixedVector2( -210 * Stage.FixNoStretch, 165 * Stage.FixNoStretch );
		m_btnBetterStart.Entity.CenterPos = CenterPos + new FixedVector2( 0 * Stage.FixNoStretch, 165 * Stage.FixNoStretch );
		m_btnBestStart.Entity.CenterPos = CenterPos + new FixedVector2( 210 * Stage.FixNoStretch, 165 * Stage.FixNoStretch );

		// Each bonus pair sits 45 units left and right of its button centre and 30 units below it
		// in the second coordinate; the Best start's right slot holds the unit text instead of a
		// BenefitsInfo.
		m_betterStartBonus1.CenterPos = m_btnBetterStart.Entity.CenterPos + new FixedVector2( -45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch );
		m_betterStartBonus2.CenterPos = m_btnBetterStart.Entity.CenterPos + new FixedVector2( 45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch );
		m_bestStartBonus1.CenterPos = m_btnBestStart.Entity.CenterPos + new FixedVector2( -45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch );
		m_bestStartBonus2.CenterPos = m_btnBestStart.Entity.CenterPos + new FixedVector2( 45 * Stage.FixNoStretch, -30 * Stage.FixNoStretch );

		// Moving Entity alone is not enough for the Button: SetPositionForAllStates carries the
		// new position to every state, and UpdateSurface then refreshes the drawn surface.
		m_btnNormalStart.SetPositionForAllStates( m_btnNormalStart.Entity.CenterPos );
		m_btnNormalStart.UpdateSurface();

		m_btnBetterStart.SetPositionForAllStates( m_btnBetterStart.Entity.CenterPos );
		m_btnBetterStart.UpdateSurface();

		m_btnBestStart.SetPositionForAllStates( m_btnBestStart.Entity.CenterPos );
		m_btnBestStart.UpdateSurface();

		// Runs last, after the button sprites have their final positions this frame, so the locked
		// labels, icons and prices are updated from those positions.
		m_lockedEntitiesManager.Update();
	}
}

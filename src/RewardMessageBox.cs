/// <summary>
/// A fragile panel reporting a received reward: a confirm button registered with the panel's
/// RelatedButtons, a currency icon and three texts, starting hidden. Setup copies the income's
/// reason, amount and currency, and uses currency texture 0 for Diamonds and 1 otherwise. It sets
/// the reason line from the income for Gift and from text keys for Purchase and SpecialOffer,
/// leaving it unchanged otherwise. If that text plus a 50-unit border is wider than the background,
/// the background grows to fit, with the text capped to the screen width less both offsets. Update
/// chains purchase text, icon and amount from the centre.
/// </summary>
public class RewardMessageBox : Panel
{
	protected Sprite2D		m_spriteCurrency;
	protected Text			m_textPurchase;
	protected Text			m_textReason;
	protected Text			m_textAmmount;

	protected Texts			m_texts;

	protected CommonElements m_commonElements;

	protected FixedPoint	m_fBorderOffsetX = (FixedPoint)50 * Stage.FixNoStretch;
	protected FixedPoint	m_fOffsetFromBorderX = (FixedPoint)50 * Stage.FixNoStretch;

	protected IngameResourcesIncome.EReason		m_eRewardReason;
	protected int							    m_nReward;
	protected ECurrency							m_eCurrency;

	protected Button						    m_btnConfirm;

	public RewardMessageBox( Stage stage, CommonElements commonElements, SharedPanelsElements sharedElements, int nDepth )
		: base( stage, commonElements, (FixedPoint)540 * Stage.FixNoStretch, (FixedPoint)180 * Stage.FixNoStretch, " ", commonElements.m_texBtnX, nDepth )
	{
		m_texts = stage.Game.SharedState.Texts;
		m_commonElements = commonElements;

		DualSpriteWithText confirmButton = new DualSpriteWithText( stage.Game.World, m_commonElements.m_texBtnGreat, new FastTexture[] {m_commonElements.m_texBtnEmpty[0]}, commonElements.FontMain, stage.Game.SharedState.Side );
		confirmButton.TextValue = stage.Game.SharedState.Texts.GetText("Great");
		confirmButton.TextScaleMult	= (FixedPoint)0.5f;
		confirmButton.Depth = nDepth + 2;
		m_btnConfirm = ButtonFactory.CreateMainMenuButton(confirmButton);
		
		this.RelatedButtons.Add( m_btnConfirm );

		m_spriteCurrency = stage.Game.World.Sprites.Create();
		m_spriteCurrency.Texture = commonElements.m_texCurrency[0];
		m_spriteCurrency.ResizeToTextureFixNoStretch();
		m_spriteCurrency.Depth = nDepth + 2;
		m_spriteCurrency.Scale = (FixedPoint)0.5f;

		m_textPurchase = stage.Game.World.Texts.Create();
		m_textPurchase.Font = commonElements.FontSmall;
		m_textPurchase.Depth = nDepth + 2;
		m_textPurchase.Colour = Global.Consts.UI.FontColour.OrderMoney;

		m_textReason = stage.Game.World.Texts.Create();
		m_textReason.Font = commonElements.FontSmall;
		m_textReason.Depth = nDepth + 2;
		m_textReason.Colour = Global.Consts.UI.FontColour.OrderMoney;

		m_textAmmount = stage.Game.World.Texts.Create();
		m_textAmmount.Font = commonElements.FontSmall;
		m_textAmmount.Depth = nDepth + 2;
		m_textAmmount.Colour = Global.Consts.UI.FontColour.OrderMoney;

		BtnClose.SetAlphaForAllStates((FixedPoint)0);

		this.VisiblePanelPos = new FixedVector2( (FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)285 * Stage.FixY );
		this.HiddenPanelPos = new FixedVector2( (FixedPoint)(Stage.ScreenWidth / 2), (FixedPoint)(-800) * Stage.FixY );

		this.Fragile = true;

		this.CenterPos = HiddenPanelPos;

		Update( (FixedPoint)0.0f );
	}

	public IngameResourcesIncome.EReason RewardReason
	{
		get{ return m_eRewardReason; }
	}

	public int Reward
	{
		get{ return m_nReward; }
	}

	public ECurrency Currency
	{
		get{ return m_eCurrency; }
	}

	public Button BtnConfirm
	{
		get{ return m_btnConfirm; }
	}

	public void Setup(IngameResourcesIncome income)
	{
		m_eRewardReason = income.m_eReason;
		m_nReward = income.m_nAmount;
		m_eCurrency = income.m_eCurrency;

		m_spriteCurrency.Texture = m_commonElements.m_texCurrency[ (m_eCurrency == ECurrency.Diamonds) ? 0 : 1];
		Title = m_texts.GetText( income.m_eReason.ToString() );

		m_textPurchase.Value = m_texts.GetText( "YouHaveReceived" );
		m_textPurchase.ResizeToFitTextFixNoStretch();

		m_textAmmount.Value = income.m_nAmount.ToString();
		m_textAmmount.ResizeToFitTextFixNoStretch();

		switch( income.m_eReason )
		{
			case IngameResourcesIncome.EReason.Gift:
				m_textReason.Value = income.m_strInfo;
			break;

			case IngameResourcesIncome.EReason.Purchase:
				m_textReason.Value = m_texts.GetText( "PurchaseDescription" );
			break;

			case IngameResourcesIncome.EReason.SpecialOffer:
				m_textReason.Value = m_texts.GetText( "SpecialOfferDescription" );
			break;
		}
		m_textReason.ResizeToFitTextFixNoStretch();

		if( m_textReason.Width + m_fBorderOffsetX > SpritePanelBackground.Width )
		{	
			if( m_textReason.Width + m_fBorderOffsetX > (FixedPoint)UnityEngine.Screen.width - m_fOffsetFromBorderX )
			{
				m_textReason.Width = (FixedPoint)UnityEngine.Screen.width - m_fOffsetFromBorderX - m_fBorderOffsetX;
			}

			SpritePanelBackground.Width = m_textReason.Width + m_fBorderOffsetX;
		}

	}

	public override void Update(FixedPoint fDeltaTime)
	{
		base.Update(fDeltaTime);

		m_textPurchase.CenterPos = this.CenterPos + new FixedVector2( (FixedPoint)0 * Stage.FixNoStretch - (m_spriteCurrency.Width*m_spriteCurrency.Scale)/(FixedPoint)2 - (m_textAmmount.Width*m_textAmmount.Scale)/(FixedPoint)2, (FixedPoint)(-40) * Stage.FixNoStretch );
		m_spriteCurrency.CenterPos = m_textPurchase.CenterPos + new FixedVector2( (FixedPoint)27 * Stage.FixNoStretch + (m_textPurchase.Width*m_textPurchase.Scale)/(FixedPoint)2, (FixedPoint)(-7) * Stage.FixNoStretch );
		m_textAmmount.CenterPos = m_spriteCurrency.CenterPos + new FixedVector2( (FixedPoint)22 * Stage.FixNoStretch + (m_textAmmount.Width*m_textAmmount.Scale)/(FixedPoint)2, (FixedPoint)6 * Stage.FixNoStretch );
		m_textReason.CenterPos = CenterPos + new FixedVector2( (FixedPoint)0 * Stage.FixNoStretch, (FixedPoint)0 * Stage.FixNoStretch );
		m_btnConfirm.SetPositionForAllStates( this.CenterPos + new FixedVector2( (FixedPoint)0 * Stage.FixNoStretch, SpritePanelBackground.Height/(FixedPoint)2 - m_btnConfirm.Entity.Height/(FixedPoint)2 + (FixedPoint)35 * Stage.FixNoStretch ) );

		m_btnConfirm.UpdateSurface();
	}
}

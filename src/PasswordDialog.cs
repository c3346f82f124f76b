/*
 * Asks the user for a private-match password inside a message box. It adds a "Password:" label and
 * exposes a Unity Rect sized to ten 'Z' glyphs of the small font, where the input field can be
 * drawn. Each Update recomputes the rect from the panel's animated centre. The confirm button is
 * enabled and given the normal texture only while the stored password is between 3 and 12
 * characters.
 */
using UnityEngine;

public class PasswordDialog : MessageBox
{
protected CommonElements m_commonElements;
protected Text m_textEnterPassword;

public PasswordDialog(Stage stage, CommonElements commonElements, int nDepth) : base(stage, commonElements, 640 * Stage.FixNoStretch, 180 * Stage.FixNoStretch, commonElements.m_texBtnEmpty[3], commonElements.m_texBtnX, nDepth, stage.Game.SharedState.Texts.GetText("DuelVsFriend"), stage.Game.SharedState.Texts.GetText("PrivateMultiplayerInfo"), stage.Game.SharedState.Texts.GetText("OK"))
{
m_commonElements = commonElements;
// The hidden position is right of the screen, so PanelManager pushes the previous panel off to the
// left.
HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, Stage.ScreenHeight * 0.4f);
VisiblePanelPos = new FixedVector2(Stage.ScreenWidth * 0.5f, Stage.ScreenHeight * 0.4f);
m_textEnterPassword = stage.Game.World.Texts.Create();
m_textEnterPassword.Font = commonElements.FontSmall;
m_textEnterPassword.Value = stage.Game.SharedState.Texts.GetText("Password") + ": ";
m_textEnterPassword.ResizeToFitTextFixNoStretch();
m_textEnterPassword.Depth = nDepth + 2;
m_textEnterPassword.Colour = Global.Consts.UI.FontColour.OrderMenuInfoTextColour;
FixedPoint fWidth = 0f;
FixedPoint fHeight = 0f;
// Ten wide glyphs set the field size, which is then scaled like the rest of the UI.
commonElements.FontSmall.GetTextSize(out fWidth, out fHeight, "ZZZZZZZZZZ");
fWidth *= Stage.FixNoStretch;
fHeight *= Stage.FixNoStretch;
// Only the size matters here; UpdatePasswordRect fills in the position.
RectPassword = new Rect(0, 0, fWidth.ToFloat(), fHeight.ToFloat());
UpdatePasswordRect();
m_textEnterPassword.CenterPos = CenterPos + new FixedVector2( -fWidth * 0.5f, (-45) * Stage.FixNoStretch );
// The label is locked to the background through the base's manager so it follows the slide.
m_lockedEntitiesManager.Lock(m_textEnterPassword, SpritePanelBackground);
}

public Rect RectPassword
{
get;
protected set;
}

protected void UpdatePasswordRect()
{
// The rect is centred, shifted right by half the label width, and moved 48 units on y. For
// example, width 200 and label 80 give left = cx − 100 + 40 = cx − 60.
float x = (CenterPos.x - (FixedPoint)(RectPassword.width * 0.5f) + m_textEnterPassword.Width * 0.5f).ToFloat();
float y = (CenterPos.y - (FixedPoint)(RectPassword.height * 0.5f) - 48 * Stage.FixNoStretch).ToFloat();
RectPassword = new Rect(x, y, RectPassword.width, RectPassword.height);
}

public bool IsPasswordValid()
{
// The bounds are inclusive: "abc" passes, while an empty password or a 13-character one fails.
return m_game.SharedState.PrivatePassword.Length >= 3 && m_game.SharedState.PrivatePassword.Length <= 12;
}

protected void UpdateConfirmButton()
{
bool bValidData = IsPasswordValid();
((Sprite2D)m_btnConfirm.Entity).Texture = bValidData ? m_commonElements.m_texBtnEmpty[0] : m_commonElements.m_texBtnEmptyDisabled[0];
m_btnConfirm.Active = bValidData;
}

public override void Update(FixedPoint fDeltaTime)
{
// base.Update runs first so CenterPos is current before the rect follows it.
base.Update(fDeltaTime);
UpdatePasswordRect();
UpdateConfirmButton();
m_message.CenterPos = m_message.CenterPos + new FixedVector2( 0, 20 * Stage.FixNoStretch );
}
}

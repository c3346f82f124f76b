/// <summary>
/// A panel that only stores a special title and an info text for other code to read. It is sized
/// 200 scaled units smaller than the screen in each direction, has a fully transparent background
/// and no close-button texture, is marked Fragile, and hides centred one and a half screen heights
/// down.
/// </summary>
public class SystemInfoWindow : Panel
{

    protected string m_strSpecialTitle;
    protected string m_strInfoText;

    public SystemInfoWindow(Stage stage, CommonElements commonElements, string strSpecialTitle, string strInfoText, int nDepth)
    : base(stage, commonElements, (FixedPoint)Stage.ScreenWidth - 200 * Stage.FixNoStretch, (FixedPoint)Stage.ScreenHeight - 200 * Stage.FixNoStretch, string.Empty, null, nDepth)
    {
        m_strSpecialTitle = strSpecialTitle;
        m_strInfoText = strInfoText;
        SpritePanelBackground.Alpha = 0.0f;
        Fragile = true;
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 0.5f, Stage.ScreenHeight * 1.5f);
    }

    public string SpecialTitle
    {
        get { return m_strSpecialTitle; }
    }

    public string InfoText
    {
        get { return m_strInfoText; }
    }
}

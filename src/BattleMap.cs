/*
 * Builds and animates the campaign's battle map: a scaled background, a chain of battle markers at
 * fixed layout positions, and dotted curved paths linking neighbouring markers. The constructor
 * reads the player's side and won-map count from the shared state, decides how many battles are
 * open, builds markers and paths through SetupBattleButtons, then creates the input handler,
 * background and info texts. Each frame, EarlyUpdate advances the input handler, and Update blends
 * the dimming colour, repositions every sprite from the current scroll and zoom, and refreshes the
 * tap hint and player ID. The nested Spline turns a cubic curve into points spaced by distance
 * along it, which is what lets the path dots sit evenly apart.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The overlorld is the map within the campaign map where the battles take place. We have a hard coded
/// worldmap via BattleMarkers and a few other classes, with a separate controller. This is some functionality
/// that is part of the campaign map related to the overlord map.
/// </summary>
public class BattleMap
{
  #region class SplineMod
  /// <summary>
  /// Holds the two handle offsets for one path segment, converted to stage units on construction.
  /// </summary>
  public class SplineMod
  {
    protected FixedVector2 m_vMidPointOffset1;
    protected FixedVector2 m_vMidPointOffset2;

    public SplineMod(FixedVector2 vMidPointOffset1, FixedVector2 vMidPointOffset2)
    {
      // Offsets are given in layout pixels and scaled per axis here, so the values in the
      // SetupBattleButtons table work at any stage size.
      this.m_vMidPointOffset1 = new FixedVector2(vMidPointOffset1.x * Stage.FixX, vMidPointOffset1.y * Stage.FixY);
      this.m_vMidPointOffset2 = new FixedVector2(vMidPointOffset2.x * Stage.FixX, vMidPointOffset2.y * Stage.FixY);
    }

    public FixedVector2 MidPointOffset1 { get { return this.m_vMidPointOffset1; } set { this.m_vMidPointOffset1 = value; } }
    public FixedVector2 MidPointOffset2 { get { return this.m_vMidPointOffset2; } set { this.m_vMidPointOffset2 = value; } }
  }
  #endregion

  #region class Spline
  /// <summary>
  /// movement along a cubic polynomial spline, simulated with a bunch of straight lines
  /// </summary>
  public class Spline
  {
    /// <summary>
    /// Control points of the cubic: start, two handles and end.
    /// </summary>
    protected FixedVector2 m_vStart;
    protected FixedVector2 m_vMid1;
    protected FixedVector2 m_vMid2;
    protected FixedVector2 m_vEnd;

    // magic values tailored for given spline
    protected FixedPoint m_fTotalLength;
    /// <summary>
    /// Chord length of each of the FragmentsCount straight pieces; GetSplinePos walks this list to
    /// turn a distance into a curve parameter.
    /// </summary>
    protected List<FixedPoint> m_lengthList = new List<FixedPoint>( Global.Consts.Campaign.BattleMap.Spline.FragmentsCount );

    /// <param name="vStart">basically a start pos</param>
    /// <param name="vEnd">basically an end pos</param>
    /// <param name="modifier">offsets of the first and the second handle</param>
    public Spline( FixedVector2 vStart, FixedVector2 vEnd, SplineMod modifier )
    {
      m_vStart = vStart;
      m_vMid1 = vStart + modifier.MidPointOffset1;
      // The second handle is relative to the end point, not the start, so each offset pulls the
      // curve near its own endpoint.
      m_vMid2 = vEnd + modifier.MidPointOffset2;
      m_vEnd = vEnd;

      int count = Global.Consts.Campaign.BattleMap.Spline.FragmentsCount;
      // Parameter step per fragment; for example, a count of 20 gives a step of 0.05, with samples
      // at t = 0.05, 0.10, … 1.0.
      FixedPoint add = (FixedPoint)(1f / count);
      FixedVector2 posLast = m_vStart;
      FixedVector2 pos = FixedVector2.zero;
      for ( int i = 1; i <= count; ++i )
      {
        FixedPoint t = add * (FixedPoint)i;
        pos.x = Global.Math.GetSpline( m_vStart.x, m_vMid1.x, m_vMid2.x, m_vEnd.x, t );
        pos.y = Global.Math.GetSpline( m_vStart.y, m_vMid1.y, m_vMid2.y, m_vEnd.y, t );

        // add magic
        FixedPoint magnitude = (pos - posLast).Magnitude();
        // The total is the sum of chord lengths, so it slightly underestimates the true arc
        // length; GetSplinePos uses the same chords, so the two stay consistent.
        m_fTotalLength += magnitude;
        m_lengthList.Add( magnitude );
        posLast.x = pos.x;
        posLast.y = pos.y;
      }
    }

    public FixedPoint TotalLength { get { return m_fTotalLength; } }

    /// <summary>
    /// Maps a distance along the curve to a point by walking the stored fragment lengths and
    /// interpolating linearly inside the fragment that holds the distance. Example with 4 fragments
    /// of length 10 and fLength 25: two whole fragments are used (t = 0.5, r = 5), the third is
    /// longer than 5, so t += 0.25 * 5 / 10, giving t = 0.625.
    /// </summary>
    public FixedVector2 GetSplinePos( FixedPoint fLength )
    {
      // Out-of-range distances are clamped, so negative input returns the start point and anything
      // past TotalLength returns the end.
      FixedPoint r = MathFixed.Clamp( fLength, 0, m_fTotalLength );

      // some magic with fractions
      int count = Global.Consts.Campaign.BattleMap.Spline.FragmentsCount;
      FixedPoint add = (FixedPoint)(1f / count);
      FixedPoint t = (FixedPoint)0f;
      for ( int i = 1; i <= count; ++i )
      {
        FixedPoint magnitude = m_lengthList[i - 1];

        // The strict comparison means a fragment of length zero is always skipped, so the division
        // below never divides by zero.
        if ( magnitude > r )
        {
          t += (add * r / magnitude);
          break;
        }

        // When r equals the total length, no fragment is longer than the remainder, and the loop
        // ends with t at 1, the end point.
        t += add;
        r -= magnitude;
      }

      // now some interpolation with our new time fraction
      FixedVector2 vRet = FixedVector2.zero;
      vRet.x = Global.Math.GetSpline( m_vStart.x, m_vMid1.x, m_vMid2.x, m_vEnd.x, t );
      vRet.y = Global.Math.GetSpline( m_vStart.y, m_vMid1.y, m_vMid2.y, m_vEnd.y, t );
      return vRet;
    }
  }
  #endregion

  protected CampaignMap m_campaignMapStage;

  protected bool m_bAllowTapHereMessage = false;
  protected TapHereMessage m_tapHereMessage;
  protected TapHereMessage m_tapToTryMessage;
  protected RelatedButtons m_battleButtons;
  protected bool m_bDim = false;
  /// <summary>
  /// Cyclic timer; each time it wraps, Update refreshes the player ID text.
  /// </summary>
  protected Phase m_phasePlayerIDUpdate = new Phase();
  protected Color m_dimmingColour = Color.white;
  /// <summary>
  /// Dimming progress from MIN (fully lit) upward; also handed to BattleMapInput, so both objects
  /// read the same phase.
  /// </summary>
  protected Phase m_dimmingPhase = new Phase( Phase.MIN );

  protected Sprite2D m_spriteBackground;
  /// <summary>
  /// Marker positions in stage units, ordered along the map path; the list order is fixed, while
  /// the side decides which end a campaign starts from.
  /// </summary>
  protected List<FixedVector2> m_vBattleMarkerPos = new List<FixedVector2>();
  protected List<BattleMarker> m_BattleMarkers;
  protected List<List<Sprite2D>> m_spriteSplinesBetweenBattles = new List<List<Sprite2D>>();
  protected List<List<FixedVector2>> m_vSplinesBetweenBattlesPos = new List<List<FixedVector2>>();
  /// <summary>
  /// One modifier per path segment, indexed by the lower marker index of the pair it connects;
  /// there is always one fewer than there are marker positions.
  /// </summary>
  protected List<SplineMod> m_vSplineMods = new List<SplineMod>();
  /// <summary>
  /// Equals won maps plus one, capped at the number of campaign maps, so the next unplayed battle
  /// is included.
  /// </summary>
  protected int m_nAvailableBattles;            // battles available for selecting
  protected int m_nWonMaps;                     // total maps player has won

  protected FixedVector2 m_vStartingMapOffset = new FixedVector2( (FixedPoint)Global.Consts.Campaign.BattleMap.MapOffset.x * Stage.FixX, (FixedPoint)Global.Consts.Campaign.BattleMap.MapOffset.y * Stage.FixY ); // starting map offset
  protected BattleMapInput m_battleMapInput;    // control over map behaviour
  protected Text m_textGameVersion;
  protected Text m_textPlayerID;

  public BattleMap( CampaignMap campaignMapStage, RelatedButtons currencyBoxButtons,
        RelatedButtons campaignMapButtons, AngelFont fontSmall, AudioClip sndMenuClick,
        FastTexture texBattleMap, FastTexture[] texBattleMarkerPics, int nDepth )
  {
    m_campaignMapStage = campaignMapStage;
    SharedState sharedState = campaignMapStage.Game.SharedState;

    // Order campaigns have one more map than Chaos, which matches the extra marker position
    // SetupBattleButtons adds for Order.
    m_nWonMaps = sharedState.Side == ESide.Order ? sharedState.WonOrderMaps : sharedState.WonChaosMaps;
    int nCampaignMaps = sharedState.Side == ESide.Order ? Global.Consts.Campaign.BattleMap.Count + 1 : Global.Consts.Campaign.BattleMap.Count;
    // For example, with 3 won maps and 21 Order maps, 4 battles are available: three won and one
    // current.
    m_nAvailableBattles = Math.Min( m_nWonMaps + 1, nCampaignMaps );

    // setup overworld pos + stuff
    m_battleButtons = new RelatedButtons( campaignMapStage.Game.Stylus, campaignMapStage.Game.SoundPlayer );
    m_battleButtons.OnClickEvent += new EventHandler( OnAnyButtonClick );
    // Must run before marker positions are read below, because it fills m_vBattleMarkerPos.
    SetupBattleButtons( campaignMapStage.Game, texBattleMarkerPics, sndMenuClick, nDepth + 1 );
    campaignMapStage.UpdateEvent += new EventHandler( m_battleButtons.Update );

    // locate input position if screen
    int nCurrentBattleNum = sharedState.Side == ESide.Order ? m_nAvailableBattles - 1 : m_vBattleMarkerPos.Count - m_nAvailableBattles;
    FixedVector2 vCurrentBattlePos = m_vBattleMarkerPos[nCurrentBattleNum];
    m_battleMapInput = new BattleMapInput( campaignMapStage, currencyBoxButtons, campaignMapButtons, m_battleButtons, m_dimmingPhase, vCurrentBattlePos );

    // bg stuff
    m_spriteBackground = campaignMapStage.Game.World.Sprites.Create();
    m_spriteBackground.Texture = texBattleMap;
    m_spriteBackground.Width = Global.Consts.Campaign.BattleMap.Width * Stage.FixX;
    m_spriteBackground.Height = Global.Consts.Campaign.BattleMap.Height * Stage.FixY;
    m_spriteBackground.Depth = nDepth;

    m_textGameVersion = campaignMapStage.Game.World.Texts.Create();
    m_textGameVersion.Font = campaignMapStage.CommonElements.FontSmall;
    m_textGameVersion.Colour = Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
    m_textGameVersion.Depth = nDepth + 1;
    m_textGameVersion.Value = string.Empty;
    m_textGameVersion.ResizeToFitTextFixNoStretch();
    m_textGameVersion.Scale = 1;
    m_textGameVersion.Alpha = 1;
    // Both info texts use the same slight tilt; the version text starts empty and is only
    // positioned each frame by UpdateMap.
    m_textGameVersion.Rotation = new FixedPoint( 0.06f );

    // player id
    m_textPlayerID = campaignMapStage.Game.World.Texts.Create();
    m_textPlayerID.Font = fontSmall;
    m_textPlayerID.Colour = Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;
    m_textPlayerID.Depth = nDepth + 1;
    m_textPlayerID.Scale = 1;
    m_textPlayerID.Alpha = 1;
    m_textPlayerID.Rotation = new FixedPoint( 0.06f );
    UpdatePlayerID();

    // optional empty messages
    if (sharedState.Side == ESide.Order && m_nWonMaps == 1)
    {
      // Shown only to an Order player who has won exactly one map.
      ShowTapMessage( texBattleMarkerPics[12], fontSmall, nDepth, sharedState.Side, sharedState.Texts.GetText( "TapHere" ) );
    }
  }

  #region propreties
  public RelatedButtons BattleButtons { get { return m_battleButtons; } }
  /// <summary>
  /// Setting Dim also turns battle buttons off while dimmed; the colour fade itself happens over
  /// time in UpdateDimming.
  /// </summary>
  public bool Dim { get { return m_bDim; } set { m_bDim = value; m_battleButtons.Active = !m_bDim; } }
  #endregion

  #region public
  /// <summary>
  /// allows tap here on end marker in team selection
  /// </summary>
  public void ShowTapMessage( FastTexture texTapHere, AngelFont fontSmall, int nDepth, ESide side, string strMessage )
  {
    m_bAllowTapHereMessage = true;
    m_tapHereMessage = new TapHereMessage( m_campaignMapStage, texTapHere, fontSmall, strMessage, nDepth + 1 );
    // Order points at the second marker in the list; Chaos points at the last one.
    int nBattleMarker = side == ESide.Order ? 1 : m_vBattleMarkerPos.Count - 1;
    FixedVector2 vCurrentBattlePos = m_vBattleMarkerPos[nBattleMarker];
    m_tapHereMessage.ShowNextTo( vCurrentBattlePos );
    // A zero delta places the message at once from the current scroll and zoom without advancing
    // its animation.
    m_tapHereMessage.UpdateForBattleMap( (FixedPoint)0f, m_battleMapInput.GetScrollPosFix(), m_campaignMapStage.Zoom );
  }

  public void UpdatePlayerID()
  {
    string strID = m_campaignMapStage.Game.SharedState.PlayerID;
    // IDs of length zero or one are shown as "???".
    string playerId = m_campaignMapStage.Game.SharedState.Texts.GetText( "FacebookID" ) + " " + ( strID.Length <= 1 ? "???" : strID );

    // The text is resized and the support ID passed on only when the displayed string changes, not
    // on every periodic refresh.
    if (m_textPlayerID.Value != playerId)
    {
      m_textPlayerID.Value = playerId;
      m_textPlayerID.ResizeToFitTextFixNoStretch();
      // Only do this on screen updates.
      Wrappers.CallFn_onSetSupportID( strID );
    }
  }

  /// <summary>
  /// hides the "tap here" message on order campaign map. Used on CC menu so that it wont show up
  /// when down on currency boxes
  /// </summary>
  public void HideTapHereMessage()
  {
    // Only clears the flag; Update hides the existing message on its next pass.
    m_bAllowTapHereMessage = false;
  }
  #endregion

  #region private
  protected void OnAnyButtonClick( object sender, EventArgs e )
  {
    // Any click on a battle button resets the whole group's state.
    m_battleButtons.Reset();
  }

  /// <summary>
  /// Places one dot sprite every DotSpacing along the curve, strictly between the ends, so no dot
  /// overlaps the marker at either end. A curve shorter than one spacing gets no dots.
  /// </summary>
  public List<Sprite2D> CreateSplineBetweenTiles( World world, FastTexture texMarker, Spline spline, bool bGettingHot, int nDepth )
  {
    List<Sprite2D> list = new List<Sprite2D>();

    FixedPoint dotSpacing = Global.Consts.Campaign.BattleMap.Spline.DotSpacing * Stage.FixNoStretch;

    for ( FixedPoint i = dotSpacing; i < spline.TotalLength; i += dotSpacing )
    {
      Sprite2D sprite = world.Sprites.Create();
      sprite.Texture = texMarker;
      sprite.ResizeToTextureFixNoStretch();
      sprite.Depth = nDepth;
      sprite.CenterPos = spline.GetSplinePos( i );
      sprite.Alpha = 1;
      list.Add( sprite );
    }

    return list;
  }

  /// <summary>
  /// Fills the layout table of marker positions and path modifiers for the player's side, then
  /// creates only the available markers and the dotted paths between consecutive ones. Order begins
  /// with three side-specific entries and Chaos with two, before both share the rest of the table.
  /// </summary>
  public void SetupBattleButtons( Game game, FastTexture[] texBattleMarkerPics, AudioClip sndMenuClick, int nDepth )
  {
    World world = game.World;

    if ( game.SharedState.Side == ESide.Order )
    {
      m_vBattleMarkerPos.Add( new Vector2( 284, 1060 ) );
      m_vSplineMods.Add( new SplineMod( new Vector2( 161, 35 ), new Vector2( -97, 6 ) ) );

      m_vBattleMarkerPos.Add( new Vector2( 439, 1023 ) );
      m_vSplineMods.Add( new SplineMod( new Vector2( 279, -88 ), new Vector2( -68, 1 ) ) );

      m_vBattleMarkerPos.Add( new Vector2( 503, 883 ) );
      m_vSplineMods.Add( new SplineMod( new Vector2( -30, 10 ), new Vector2( -30, 10 ) ) );
    }
    else
    {
      m_vBattleMarkerPos.Add( new Vector2( 284, 1060 ) );
      m_vSplineMods.Add( new SplineMod( new Vector2( 110, 60 ), new Vector2( -130, 20 ) ) );

      m_vBattleMarkerPos.Add( new Vector2( 471, 997 ) );
      m_vSplineMods.Add( new SplineMod( new Vector2( 220, -100 ), new Vector2( 100, 80 ) ) );
    }

    m_vBattleMarkerPos.Add( new Vector2( 371, 821 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 13, -80 ), new Vector2( 131, 153 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 415, 629 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 44, -154 ), new Vector2( -70, 82 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 360, 445 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 45, -76 ), new Vector2( -6, 82 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 490, 330 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 56, -63 ), new Vector2( -72, 19 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 645, 290 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 79, -18 ), new Vector2( 0, 0 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 830, 320 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 80, 39 ), new Vector2( -24, -71 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 960, 445 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( -22, -27 ), new Vector2( -45, 56 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 960, 655 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 16, 160 ), new Vector2( -80, -164 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 975, 860 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 9, 62 ), new Vector2( -73, -8 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1140, 995 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 58, 30 ), new Vector2( -41, 41 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1370, 1025 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 79, 30 ), new Vector2( 75, -26 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1585, 925 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 40, -114 ), new Vector2( -20, 19 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1550, 705 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( -110, -38 ), new Vector2( 26, -25 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1415, 555 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( -111, -69 ), new Vector2( 106, 172 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1310, 440 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( -84, -61 ), new Vector2( 63, 30 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1355, 265 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 130, -93 ), new Vector2( -54, -10 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1595, 230 ) );
    m_vSplineMods.Add( new SplineMod( new Vector2( 54, 89 ), new Vector2( -327, 87 ) ) );

    m_vBattleMarkerPos.Add( new Vector2( 1745, 395 ) );

    // set Fix pos
    for ( int i = 0; i < m_vBattleMarkerPos.Count; ++i )
    {
      // Converts the table from layout pixels to stage units in place; every later use of these
      // positions expects stage units.
      m_vBattleMarkerPos[i] = new FixedVector2( m_vBattleMarkerPos[i].x * Stage.FixX, m_vBattleMarkerPos[i].y * Stage.FixY );
    }

    // make markers
    m_BattleMarkers = new List<BattleMarker>();
    int nOrderStart = m_vBattleMarkerPos.Count - 1; // this is reversed side of chaos

    bool bIsOrder = game.SharedState.Side == ESide.Order;

    for ( int i = 0; i < m_nAvailableBattles; ++i )
    {
      // Chaos walks the list backward from the last position; for example, Chaos battle 1 uses
      // position index Count - 2.
      int nMarkerPos = bIsOrder ? i : nOrderStart - i;

      bool bWinned = i < m_nWonMaps;
      BattleMarker battleMarker = new BattleMarker( world, game, m_battleButtons, sndMenuClick, i,
          texBattleMarkerPics, m_vBattleMarkerPos[nMarkerPos], bWinned, nDepth + 1 );
      m_BattleMarkers.Add( battleMarker );

      // make the dotted spline between
      if ( i > 0 )
      {
        // Start and end are always the lower and higher index of the pair, so the curve runs in
        // list order for both sides and uses the modifier stored at the lower index.
        int start = bIsOrder ? nMarkerPos - 1 : nMarkerPos;
        int end = bIsOrder ? nMarkerPos : nMarkerPos + 1;
        Spline spline = new Spline( m_vBattleMarkerPos[start], m_vBattleMarkerPos[end], m_vSplineMods[start] );
        // Dots use marker texture 0; each path list is appended in battle order, so path i links
        // battle i and battle i + 1.
        m_spriteSplinesBetweenBattles.Add( CreateSplineBetweenTiles( world, texBattleMarkerPics[0], spline, !bWinned, nDepth ) );
      }
    }

    // for better perf (not having to calculate each frame) store values
    foreach ( List<Sprite2D> lst in m_spriteSplinesBetweenBattles )
    {
      // Records the unzoomed, unscrolled dot positions; UpdateMap rescales from these each frame,
      // because the sprite positions themselves are overwritten.
      List<FixedVector2> xx = new List<FixedVector2>();
      foreach ( Sprite2D spr in lst )
      {
        xx.Add( spr.CenterPos );
      }
      m_vSplinesBetweenBattlesPos.Add( xx );
    }
  }

  /// <summary>
  /// Recomputes every screen position as map position times zoom plus scroll offset, and applies
  /// the current dimming colour to markers and dots.
  /// </summary>
  public void UpdateMap( FixedPoint fDeltaTime )
  {
    FixedPoint fMapZoom = m_campaignMapStage.Zoom;
    m_spriteBackground.CenterPos = m_vStartingMapOffset * fMapZoom + m_battleMapInput.GetScrollPosFix();
    m_spriteBackground.Scale = (FixedPoint)1 * fMapZoom;

    // battle markers
    for ( int i = 0; i < m_nAvailableBattles; ++i )
    {
      BattleMarker battleMarker = m_BattleMarkers[i];
      battleMarker.UpdatePos( m_battleMapInput.GetScrollPosFix(), fMapZoom );
      battleMarker.Update( fDeltaTime, fMapZoom, m_dimmingColour );
    }

    // game version
    FixedVector2 vSize = new FixedVector2( m_spriteBackground.Width, m_spriteBackground.Height ) / 2;
    m_textGameVersion.Scale = fMapZoom;
    m_textGameVersion.CenterPos = m_spriteBackground.CenterPos +
        ( vSize + new FixedVector2( -226 - m_textGameVersion.Width / 2 / Stage.FixNoStretch, -140 ) * Stage.FixNoStretch ) * fMapZoom;

    // player id
    m_textPlayerID.Scale = fMapZoom;
    m_textPlayerID.CenterPos = m_spriteBackground.CenterPos +
        ( vSize + new FixedVector2( -230 - m_textPlayerID.Width / 2 / Stage.FixNoStretch, -115 ) * Stage.FixNoStretch ) * fMapZoom;

    // splines
    FixedVector2 scrollPos = m_battleMapInput.GetScrollPosFix();
    for ( int i = 0; i < m_spriteSplinesBetweenBattles.Count; ++i )
    {
      List<Sprite2D> lstSprites = m_spriteSplinesBetweenBattles[i];
      List<FixedVector2> lst = m_vSplinesBetweenBattlesPos[i];
      int n = 0;
      foreach ( Sprite2D spr in lstSprites )
      {
        // Lists of sprites and cached positions were built together, so index n matches between
        // them.
        FixedVector2 vec = lst[n];
        spr.CenterPos = vec * fMapZoom + scrollPos;
        spr.Colour = m_dimmingColour;
        spr.Scale = (FixedPoint)1 * fMapZoom;
        ++n;
      }
    }
  }

  protected void UpdateDimming( FixedPoint fDeltaTime )
  {
    // handle colour dimming
    if ( m_bDim )
    {
      // Moves toward dimmed over DimmingDuration while Dim is set, and back toward lit over
      // LightingUpDuration otherwise.
      m_dimmingPhase.Increment( fDeltaTime, Global.Consts.Campaign.BattleMap.DimmingDuration );
    }
    else
    {
      m_dimmingPhase.Decrement( fDeltaTime, Global.Consts.Campaign.BattleMap.LightingUpDuration );
    }
    // Phase 0 gives LightColor and full phase gives DimmedColor; values in between blend the two.
    m_dimmingColour = Global.Math.Lerp( Global.Consts.Campaign.BattleMap.LightColor, Global.Consts.Campaign.BattleMap.DimmedColor, (FixedPoint)m_dimmingPhase.Value.ToFloat() );
    m_spriteBackground.Colour = m_dimmingColour;

    // dim the battle buttons
    foreach ( Button button in m_battleButtons.List )
    {
      button.Entity.Colour = m_dimmingColour;
    }
  }

  public void EarlyUpdate( FixedPoint fDeltaTime )
  {
    // Advances scrolling and zoom input; Update reads the scroll position this produces.
    m_battleMapInput.Update( fDeltaTime );
  }

  public void Update( FixedPoint fDeltaTime )
  {
    // Dimming runs first so that UpdateMap applies this frame's colour to markers and dots.
    UpdateDimming( fDeltaTime );
    UpdateMap( fDeltaTime );

    if ( m_tapHereMessage != null )
    {
      // The hint is hidden while the map is dimmed, even when it is allowed.
      m_tapHereMessage.Visible = m_bAllowTapHereMessage && !m_bDim;
      m_tapHereMessage.UpdateForBattleMap( fDeltaTime, m_battleMapInput.GetScrollPosFix(), m_campaignMapStage.Zoom );
    }

    if ( m_phasePlayerIDUpdate.IncrementCycled( fDeltaTime ) )
    {
      UpdatePlayerID();
    }
  }
  #endregion
}

/*
 * Runs a global-ranking panel with a country leaderboard on the left and the selected country's
 * city leaderboard on the right. Below them sit a location status line, a rewards line and a play
 * button. Device location events drive the status text and enable the play button once a location,
 * or the fallback on error, is known. Tapping a country stores it as selected and asks both the
 * score tracker and the scoring data to refresh its cities. Each frame Update repositions
 * everything, swaps the loading texts for the lists as data becomes available, and feeds the
 * lists. The nested list box reuses five text rows, scrolls them by stylus drag and reports taps.
 */
using System;

public class GlobalGamePanel : Panel
{
    private static readonly ILogger Logger = Loggers.Null;

    private readonly SharedState m_sharedState;
    private readonly CommonElements m_commonElements;

    private readonly Sprite2D m_spriteVerticalDashedLine;
	private readonly SpriteWithText m_spritePlay;
	private readonly Text m_textLoadingCountries;
	private readonly Text m_textLoadingCities;
    private readonly Text m_textLocationDetectionStatus;
    private readonly Text m_textRewardsForVictory;
    private readonly Text m_textRewardValues;

    private readonly NameWithScoreListBox m_countryWithScoreListBox;
    private readonly NameWithScoreListBox m_cityWithScoreListBox;

    private readonly GeographicalScoringData m_geographicalScoringData;
    /// <summary>
    /// Chooses which city list is shown and which country row stays undimmed. It starts as "USA"
    /// until the player taps another country.
    /// </summary>
    private string m_strSelectedCountry;

    private readonly GlobalScoreTracker m_globalScoreTracker;
    private bool m_bCountriesWithScoresRefreshed;
    /// <summary>
    /// Set only when the refreshed country matches the detected device location's country.
    /// </summary>
    private bool m_bDeviceCountryCitiesWithScoresRefreshed;

    private Location m_detectedDeviceLocation;
    private bool m_bShowLocationDialogOnError = false;
    private bool m_bDeviceCoordinateRetrievalErrorOccured;

    public GlobalGamePanel(Stage stage, CommonElements commonElements, ShopElements shopElements, int nDepth, GeographicalScoringData geographicalScoringData, DeviceLocationDetector deviceLocationDetector)
        : base(stage, commonElements, 670 * Stage.FixNoStretch, 338 * Stage.FixNoStretch, "Global Order", commonElements.m_texBtnX, nDepth)
	{
        m_sharedState = stage.Game.SharedState; 
        m_commonElements = commonElements;

        m_spriteVerticalDashedLine = stage.Game.World.Sprites.Create();
        m_spriteVerticalDashedLine.Texture = shopElements.m_texShopTextures[(int)ShopElements.EShopTexIndex.ButtonSeperator];
        m_spriteVerticalDashedLine.ResizeToTextureFixNoStretch();
        m_spriteVerticalDashedLine.Depth = nDepth + 2;
        // The resize must come first because it resets the height, which is then reduced to 80% of
        // the texture height.
        m_spriteVerticalDashedLine.Height = m_spriteVerticalDashedLine.Height * 0.8f;


        // Starts with the disabled button texture at index 2. SetPlayButtonActive swaps between
        // this and the enabled texture at the same index.
        m_spritePlay = new SpriteWithText(stage.Game.World, commonElements.m_texBtnEmptyDisabled[2], commonElements.FontMain);
        m_spritePlay.TextValue = FormatPlayText();
        m_spritePlay.TextScaleMult = 0.6f;
        m_spritePlay.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderPanelTitleTextColour : Global.Consts.UI.FontColour.ChaosPanelTitleTextColour;
        m_spritePlay.Depth = nDepth + 2;
        // Starts fully transparent.
        m_spritePlay.Alpha = 0;


        m_textLoadingCountries = stage.Game.World.Texts.Create();
        m_textLoadingCountries.Font = commonElements.FontSmall;
        m_textLoadingCountries.Value = "Loading...";
        m_textLoadingCountries.ResizeToFitTextFixNoStretch();
        m_textLoadingCountries.Depth = nDepth + 2;
        m_textLoadingCountries.Scale = 0.63f;
        m_textLoadingCountries.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_textLoadingCities = stage.Game.World.Texts.Create();
        m_textLoadingCities.Font = commonElements.FontSmall;
        m_textLoadingCities.Value = "Loading...";
        m_textLoadingCities.ResizeToFitTextFixNoStretch();
        m_textLoadingCities.Depth = nDepth + 2;
        m_textLoadingCities.Scale = 0.63f;
        m_textLoadingCities.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_textLocationDetectionStatus = stage.Game.World.Texts.Create();
        m_textLocationDetectionStatus.Font = commonElements.FontSmall;
        m_textLocationDetectionStatus.Value = String.Empty;
        m_textLocationDetectionStatus.ResizeToFitTextFixNoStretch();
        m_textLocationDetectionStatus.Depth = nDepth + 2;
        m_textLocationDetectionStatus.Scale = 0.63f;
        m_textLocationDetectionStatus.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        m_textRewardsForVictory = stage.Game.World.Texts.Create();
        m_textRewardsForVictory.Font = commonElements.FontSmall;
        m_textRewardsForVictory.Value = "Rewards for Victory";
        m_textRewardsForVictory.ResizeToFitTextFixNoStretch();
        m_textRewardsForVictory.Depth = nDepth + 2;
        m_textRewardsForVictory.Scale = 0.63f;
        m_textRewardsForVictory.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        // No text is set here. It stays empty until SetRewardValuesText runs on a detected
        // location.
        m_textRewardValues = stage.Game.World.Texts.Create();
        m_textRewardValues.Font = commonElements.FontSmall;
        m_textRewardValues.Depth = nDepth + 2;
        m_textRewardValues.Scale = 0.63f;
        m_textRewardValues.Colour = stage.Game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

        // NameWithScore replaces the words elementIndex and elementName in this pattern, so
        // country rows show rank and name while city rows below show only the name.
        m_countryWithScoreListBox = new NameWithScoreListBox(stage.Game, commonElements, nDepth + 2, "#{elementIndex} {elementName}");
        // Only the country list reports taps. Tapping a city row selects nothing.
        m_countryWithScoreListBox.NameSelected += OnCountrySelected;

        m_cityWithScoreListBox = new NameWithScoreListBox(stage.Game, commonElements, nDepth + 2, "{elementName}");

        // When hidden the panel sits half a screen beyond the right edge, at the same height as
        // when visible.
        HiddenPanelPos = new FixedVector2(Stage.ScreenWidth * 1.5f, 270 * Stage.FixY);
        VisiblePanelPos = new FixedVector2(Stage.ScreenWidth / 2, 270 * Stage.FixY);

        BtnPlay = ButtonFactory.CreateMainMenuButton(m_spritePlay);
        // Play stays inactive until a location is detected.
        BtnPlay.Active = false;
        RelatedButtons.Add(BtnPlay);

        m_geographicalScoringData = geographicalScoringData;

        deviceLocationDetector.LocationDetectionStarted += OnLocationDetectionStarted;
        deviceLocationDetector.LocationCoordinatesDetected += OnLocationCoordinatesDetected;
        deviceLocationDetector.LocationDetected += OnLocationDetected;
        deviceLocationDetector.ErrorOccured += OnErrorOccured;

        m_globalScoreTracker = stage.Game.GlobalScoreTracker;
        m_globalScoreTracker.CountryCitiesWithScoresRefreshEnded += OnCountryCitiesWithScoresRefreshEnded;

        m_strSelectedCountry = "USA";
    }

    public Button BtnPlay { get; private set; }

    private void OnCountriesWithScoresRefreshEnded(object sender, EventArgs e)
    {
        m_bCountriesWithScoresRefreshed = true;
    }

    private void OnCountryCitiesWithScoresRefreshEnded(object sender, CountryCitiesWithScoresRefreshEndedEventArgs e)
    {
        if (m_detectedDeviceLocation != null && e.Country == m_detectedDeviceLocation.Country)
        {
            m_bDeviceCountryCitiesWithScoresRefreshed = true;
        }
    }

    private string FormatPlayText()
    {
		// Fills {0} with 5 and turns the bracketed marker into its special character through
		// Texts.
		string strPlayText = Texts.FormatAndReplaceSpecialCharacters("[D]{0} *Play*", (object)5);
		
        return strPlayText; 
    }

    private string FormatRewardValuesText(string strCountry, string strCity)
    {
		// For a country "France" and city "Paris" this yields "You +[D]8  France +[D]1  Paris
		// +[D]1", with each [D] replaced by its special character.
		string strRewardValues = Texts.FormatAndReplaceSpecialCharacters("{0} +[D]{1}  {2} +[D]{3}  {4} +[D]{5}", new object[] {"You", 8, strCountry, 1, strCity, 1 });
        return strRewardValues;
    }

    private void SetRewardValuesText(string strCountry, string strCity)
    {
        m_textRewardValues.Value = FormatRewardValuesText(strCountry, strCity);
        // Re-sized after each change so the width matches the new text and centring in Update
        // stays correct.
        m_textRewardValues.ResizeToFitTextFixNoStretch();    
    }

    private void OnCountrySelected(string strCountry)
    {
        // Set before the refreshes start, so the city list area shows loading until this country's
        // cities become available.
        m_strSelectedCountry = strCountry;

        m_globalScoreTracker.StartRefreshingCountryCitiesWithScores(strCountry);

        UnityEngine.Debug.LogError("111 ****");

        m_geographicalScoringData.StartRefreshingCountryCitiesWithScores(strCountry);
    }

    private void OnLocationDetectionStarted()
    {
        SetLocationDetectionStatus("Determining you location...");
        // Play is blocked while a new detection runs and re-enabled only by OnLocationDetected.
        SetPlayButtonActive(false);
    }

    private void OnLocationCoordinatesDetected(WorldCoordinates coordinates)
    {
        SetLocationDetectionStatus("Coodinates detected: " + coordinates);
    }

    private void OnLocationDetected(Location location)
    {
        // Saved in shared state so the last detected country and city outlive this panel.
        m_sharedState.LastKnownDeviceLocationCountry = location.Country;
        m_sharedState.LastKnownDeviceLocationCityOrTown = location.City;

        // An empty status hides the status line and reveals the rewards lines (see
        // SetLocationDetectionStatus).
        SetLocationDetectionStatus(String.Empty);
        SetRewardValuesText(location.Country, location.City);
        SetPlayButtonActive(true);
    }

    private void OnErrorOccured(string strErrorMessage)
    {
        // An error goes through the same path as a real detection with a fixed location, so the
        // rewards text is filled and play becomes active even when detection fails.
        OnLocationDetected(new Location("Lithuania", "Kaunas"));
    }

    private void SetLocationDetectionStatus(string strStatusMessage)
    {
        m_textLocationDetectionStatus.Value = strStatusMessage;
        m_textLocationDetectionStatus.ResizeToFitTextFixNoStretch();
        
        // The status line and the two rewards lines are shown exclusively: any non-empty status
        // hides both rewards texts.
        bool bStatusMessageNotEmpty = !String.IsNullOrEmpty(strStatusMessage);
        m_textLocationDetectionStatus.Alpha = bStatusMessageNotEmpty ? 1 : 0;
        m_textRewardsForVictory.Alpha = bStatusMessageNotEmpty ? 0 : 1;
        m_textRewardValues.Alpha = bStatusMessageNotEmpty ? 0 : 1;
    }

    private void SetPlayButtonActive(bool bActive)
    {
        m_spritePlay.MainTexture = bActive ? m_commonElements.m_texBtnEmpty[2] : m_commonElements.m_texBtnEmptyDisabled[2];
        BtnPlay.Active = bActive;
    }

    private bool AreCountriesAvailable()
    {
        return m_geographicalScoringData.AreCountriesAvailable();
    }

    private bool AreCitiesAvailable()
    {
        return m_geographicalScoringData.AreCountryCitiesAvailable(m_strSelectedCountry);
    }

    public override void Update(FixedPoint fDeltaTime)
    {
        // The base update runs first so SpritePanelBackground.CenterPos is current before
        // everything is placed relative to it.
        base.Update(fDeltaTime);

        m_spriteVerticalDashedLine.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0, -25 * Stage.FixY);
        m_textLoadingCountries.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(-160 * Stage.FixX, -20 * Stage.FixY);
        m_textLoadingCities.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(140 * Stage.FixX, -20 * Stage.FixY);
        // Each loading text disappears once its data exists. The city one depends on the currently
        // selected country, so it returns after selecting a country whose cities are not loaded.
        m_textLoadingCountries.Alpha = AreCountriesAvailable() ? 0 : 1;
        m_textLoadingCities.Alpha = AreCitiesAvailable() ? 0 : 1;
        m_textLocationDetectionStatus.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0, 95 * Stage.FixY);
        // These offsets are not scaled, so both rewards lines sit a fixed 70 and 40 units above
        // the panel's bottom edge.
        m_textRewardsForVictory.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0, SpritePanelBackground.Height / 2 - 70);
        m_textRewardValues.CenterPos = SpritePanelBackground.CenterPos + new FixedVector2(0, SpritePanelBackground.Height / 2 - 40);

        UpdateCountriesWithScores();
        UpdateCitiesWithScores();

        // The play button is centred on the bottom edge of the panel background.
        FixedVector2 vPlayButtonPos = SpritePanelBackground.CenterPos + new FixedVector2(0, SpritePanelBackground.Height / 2);
        BtnPlay.SetPositionForAllStates(vPlayButtonPos);
        BtnPlay.UpdateSurface();
    }

    private void UpdateCountriesWithScores()
    {
        bool bCountriesAvailable = AreCountriesAvailable();
        // Alpha is reset to 1 every frame before the list dims unselected rows by half, so the
        // dimming never compounds over frames. Without data the rows are hidden and the list is
        // not updated.
        m_countryWithScoreListBox.UpdateAlphas(bCountriesAvailable ? 1 : 0);

        if (bCountriesAvailable)
        {
            string[] strCountries = m_geographicalScoringData.GetCountries();
            int[] nCountries = m_geographicalScoringData.GetCountryScores();

            // Countries are centred 170 scaled units left of the panel centre and cities 170
            // right, both 120 up.
            FixedVector2 vCentralCountriesWithScoresPos = CenterPos + new FixedVector2(-170 * Stage.FixNoStretch, -(120 * Stage.FixNoStretch));
            m_countryWithScoreListBox.Update(vCentralCountriesWithScoresPos, strCountries, nCountries, m_strSelectedCountry);
        }
    }

    private void UpdateCitiesWithScores()
    {
        bool bCitiesAvailable = AreCitiesAvailable();
        m_cityWithScoreListBox.UpdateAlphas(bCitiesAvailable ? 1 : 0);

        if (bCitiesAvailable)
        {
            string[] strCities = m_geographicalScoringData.GetCountryCities(m_strSelectedCountry);
            int[] nCities = m_geographicalScoringData.GetCountryCityScores(m_strSelectedCountry);

            FixedVector2 vCentralCountriesWithScoresPos = CenterPos + new FixedVector2(170 * Stage.FixNoStretch, -(120 * Stage.FixNoStretch));
            // With null as the selection no city name matches, so every city row is drawn at half
            // alpha.
            m_cityWithScoreListBox.Update(vCentralCountriesWithScoresPos, strCities, nCities, null);
        }
    }
    

    /// <summary>
    /// Fixed set of five rows reused each frame; rows show a window of five names that scrolls
    /// with the offset.
    /// </summary>
    private class NameWithScoreListBox
    {
        /// <summary>
        /// Five rows are spaced 30 units apart. The 350 width sets where names left-align and
        /// scores right-align.
        /// </summary>
        private const int VisibleElementCount = 5;
        private const int ElementWidth = 350;
        private const int ElementHeight = 30;

        private readonly Stylus m_stylus;
        private readonly NameWithScore[] m_visibleNamesWithScores;

        private bool m_bStylusWasDown;
        /// <summary>
        /// Last frame's stylus state and position, used to detect the press frame and to compute
        /// the drag delta.
        /// </summary>
        private FixedVector2 m_fPreviousStylusPos;

        private bool m_bScollingInProgress;
        /// <summary>
        /// Kept at zero or below. More negative values scroll further down the list.
        /// </summary>
        private FixedPoint m_fOffsetFromTop;

        public NameWithScoreListBox(Game game, CommonElements commonElements, int nDepth, string strNameTextPattern)
        {
            m_stylus = game.Stylus;
            m_visibleNamesWithScores = CreateVisibleCountriesWithScores(game, commonElements, nDepth, strNameTextPattern);
        }

        public event Action<string> NameSelected;

        /// <summary>
        /// Only each row's name text counts as a hit area.
        /// </summary>
        private bool IsStylusWithinAnyElement()
        {
            foreach (NameWithScore visibleNameWithScore in m_visibleNamesWithScores)
            {
                if (visibleNameWithScore.IsPointWithinArea((int)m_stylus.PosX, (int)m_stylus.PosY))
                {
                    return true;
                }
            }
            return false;
        }

        private NameWithScore[] CreateVisibleCountriesWithScores(Game game, CommonElements commonElements, int nDepth, string strNameTextPattern)
        {
            // Built once. Update refills these rows with whichever names the scroll offset
            // reaches.
            NameWithScore[] visibleCountriesWithScores = new NameWithScore[VisibleElementCount];
            for (int i = 0; i < visibleCountriesWithScores.Length; i++)
            {
                visibleCountriesWithScores[i] = new NameWithScore(game, commonElements, ElementWidth, nDepth, strNameTextPattern);
            }
            return visibleCountriesWithScores;
        }

        public void UpdateAlphas(FixedPoint alpha)
        {
            foreach (NameWithScore visibleNameWithScore in m_visibleNamesWithScores)
            {
                visibleNameWithScore.Alpha = alpha;
            }
        }

        public void Update(FixedVector2 centerPos, string[] strAllNames, int[] nAllScores, string strSelectedElement)
        {
            // First frame of a press only marks scrolling, and only when it lands on a row of this
            // list; the drag delta is taken from the next frame on, once the previous position is valid.
            if (m_stylus.IsDown && !m_bStylusWasDown)
            {
                m_bScollingInProgress = IsStylusWithinAnyElement();
            }
            else if (m_stylus.IsDown && m_bScollingInProgress)
            {
                // The stylus Y change since last frame moves the list directly, so dragging down
                // raises the offset toward 0 and shows earlier names.
                FixedPoint fStylusYOffsetDelta = m_stylus.PosY - m_fPreviousStylusPos.y;
                // Offset is kept between the list top and the point where the last name is in the last row.
                m_fOffsetFromTop += fStylusYOffsetDelta;
                // With 12 names the minimum is -(12 - 5) * 30 = -210, so the offset stays within
                // [-210, 0]. With five or fewer names both bounds are 0 and the list cannot
                // scroll.
                int nMinOffset = -Math.Max(0, strAllNames.Length - VisibleElementCount) * ElementHeight;
                m_fOffsetFromTop = MathFixed.Clamp(m_fOffsetFromTop, nMinOffset, 0);


            }
            else
            {
                // Scrolling stops on release, and also when the press began outside the rows.
                m_bScollingInProgress = false;
            }


            // The truncated offset picks the first shown name. For example an offset of -75 gives
            // 75 / 30 = 2.5, so the rows show indices 2 to 6.
            int nFirstIndex = (int)(-m_fOffsetFromTop.ToFloat() / ElementHeight);
            for (int i = 0; i < m_visibleNamesWithScores.Length; i++)
            {
                NameWithScore nameWithScore = m_visibleNamesWithScores[i];
                int nIndex = nFirstIndex + i;
                // Rows past the end of either array are hidden, for example rows 3 and 4 when
                // there are only three names.
                if (nIndex >= strAllNames.Length || nIndex >= nAllScores.Length)
                {
                    nameWithScore.Alpha = 0;
                    continue;
                }

                // The position uses the full offset plus the name's own index. In the -75 example,
                // index 2 sits 15 units above centre and index 3 sits 15 below, so rows slide
                // smoothly between whole steps.
                FixedVector2 vElementPos = centerPos + new FixedVector2(0, m_fOffsetFromTop.ToFloat() + ElementHeight * nIndex);
                // The displayed rank is the name's index plus one.
                nameWithScore.Update(vElementPos, strAllNames[nIndex], nAllScores[nIndex], nIndex + 1);

                // A tap is reported only on the frame the press starts. That same frame also
                // decides whether scrolling begins, so touching a row both selects it and starts a
                // drag.
                if (m_stylus.IsDown && !m_bStylusWasDown && NameSelected != null && nameWithScore.IsPointWithinArea((int)m_stylus.PosX, (int)m_stylus.PosY))
                {
                    NameSelected(strAllNames[nIndex]);
                }

                if (strAllNames[nIndex] != strSelectedElement)
                {
                    nameWithScore.Alpha = nameWithScore.Alpha * 0.5f;
                }
            }

            // Stored last so the next frame's press detection and drag delta compare against this
            // frame.
            m_fPreviousStylusPos = new FixedVector2(m_stylus.PosX, m_stylus.PosY);
            m_bStylusWasDown = m_stylus.IsDown;
        }

        private class NameWithScore
        {
            private readonly Text m_textName;
            private readonly Text m_textScore;

            private readonly FixedPoint m_fHalfWidth;

            private readonly string m_strNameTextPattern;

            public NameWithScore(Game game, CommonElements commonElements, FixedPoint fWidth, int nDepth, string strNameTextPattern)
            {
                m_textName = game.World.Texts.Create();
                m_textName.Font = commonElements.FontSmall;
                m_textName.Depth = nDepth;
                m_textName.Scale = 0.63f;
                m_textName.Colour = game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

                m_textScore = game.World.Texts.Create();
                m_textScore.Font = commonElements.FontSmall;
                m_textScore.Depth = nDepth;
                m_textScore.Scale = 0.63f;
                m_textScore.Colour = game.SharedState.Side == ESide.Order ? Global.Consts.UI.FontColour.OrderMoney : Global.Consts.UI.FontColour.ChaosMenuInfoTextColour;

                m_fHalfWidth = fWidth / 2;

                m_strNameTextPattern = strNameTextPattern;
            }

            public FixedPoint Alpha
            {
                get
                {
                    // Both texts always receive the same alpha, so the name's alpha stands for the
                    // row.
                    return m_textName.Alpha;
                }
                set
                {
                    m_textName.Alpha = value;
                    m_textScore.Alpha = value;
                }
            }

            public void Update(FixedVector2 centerPos, string strName, int nScore, int nElementIndex)
            {
                // Plain string replacement of the words elementIndex and elementName with the rank
                // and the name.
                string strFormattedName = m_strNameTextPattern.Replace("elementIndex", nElementIndex.ToString()).Replace("elementName", strName);

                m_textName.Value = strFormattedName;
                m_textName.ResizeToFitTextFixNoStretch();

				// The score is prefixed by the special character that Texts produces for the [D]
				// marker.
				m_textScore.Value = Texts.ReplaceSpecialCharacters("[D] ") + nScore;
                m_textScore.ResizeToFitTextFixNoStretch();

                // The name's left edge sits at the row's left bound and the score's right edge at
                // its right bound. With width 350 these are 175 units either side of centerPos.
                m_textName.CenterPos = centerPos + new FixedVector2(+(m_textName.Width / 2) - m_fHalfWidth, 0);
                m_textScore.CenterPos = centerPos + new FixedVector2(-(m_textScore.Width / 2) + m_fHalfWidth, 0);
            }

            public bool IsPointWithinArea(int nPosX, int nPosY)
            {
                return m_textName.IsPointWithinArea(nPosX, nPosY);
            }
        }
    }
}

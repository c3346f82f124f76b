/*
 * Converts the game's SharedState to and from one tagged text string, used for local saves in
 * PlayerPrefs and for data exchanged with a server. ProcessAllVariables makes one fixed list of
 * calls that works in both directions. On save, each Process method appends "tag", the marker, and
 * its value passed through ConvertStringToHex to m_strSave, and the whole string then goes through
 * AddChecksumToString. On load, the string must pass FailedChecksumCheck. It is then split into
 * tag/value pairs in m_dictSaveData, and the same calls read each tag back, using a default when
 * the tag is missing or the value will not parse. The public entry points reset or set m_strSave
 * before calling ProcessAllVariables, because save only appends to it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using ClashOfLights;

public partial class SharedStateManager{
    /// <summary>
    /// Passed to every Process method to choose its direction: Load assigns the ref field from
    /// m_dictSaveData, and Save appends the field to m_strSave.
    /// </summary>
    protected enum EOperation{
        Save,
        Load
    }

    /// <summary>
    /// Source of the SharedState whose fields ProcessAllVariables reads and writes.
    /// </summary>
    protected Game m_game;
    /// <summary>
    /// Set inside ProcessAllVariables before any Process call, because loading missions and the
    /// item manager constructs objects from it.
    /// </summary>
    protected  Texts m_texts;
    /// <summary>
    /// Maps each tag to its still-encoded value, filled by the split in ProcessAllVariables on
    /// load. Entries are assigned by key, so a later duplicate tag overwrites an earlier one.
    /// </summary>
    protected Dictionary<string,string> m_dictSaveData = new Dictionary<string, string>( );

    public SharedStateManager( Game game ){
        m_game = game;
    }

    private static readonly ILogger Logger = Loggers.Null;

    /// <summary>
    /// Holds the output being built during a save, and the raw input string during a load.
    /// </summary>
    protected string m_strSave;
    /// <summary>
    /// The same marker separates a tag from its value and one pair from the next, so a saved string
    /// alternates tag, value, tag, value.
    /// </summary>
    protected static string m_strMarker = "]![";

    /// <summary>
    /// On load, a present tag is decoded with ConvertHexToString and parsed with Int32.Parse. A
    /// missing tag or any exception (bad encoding, non-numeric text, overflow) yields nDefaultValue
    /// instead. On save, the decimal text of the value is encoded and appended after the tag.
    /// </summary>
    protected void ProcessIntVariable( ref int rnInt, string strTag, int nDefaultValue,
                                       EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) )
                        rnInt = Int32.Parse( Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                    else
                        rnInt = nDefaultValue;
                }
                catch ( Exception ) {
                    rnInt = nDefaultValue;
                }
                break;
            case EOperation.Save:
                // The marker is added only before the second and later fields. For example, saving
                // tags A then B gives "A]![a]![B]![b", not a string that starts with the marker,
                // which would shift the tag/value pairing on load.
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex( rnInt.ToString( ) );
                break;
        }
    }

    /// <summary>
    /// Same scheme as ProcessIntVariable, except the value is read with Get and written with Set
    /// rather than assigned directly.
    /// </summary>
    protected void ProcessMaskedIntVariable( ref MaskedInt rnMaskedInt, string strTag,
                                             int nDefaultValue, EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) )
                        rnMaskedInt.Set(
                            Int32.Parse(
                                Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) ) );
                    else
                        rnMaskedInt.Set( nDefaultValue );
                }
                catch ( Exception ) {
                    rnMaskedInt.Set( nDefaultValue );
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker +
                             Global.Helper.ConvertStringToHex( rnMaskedInt.Get( ).ToString( ) );
                break;
        }
    }
    /// <summary>
    /// Same scheme as ProcessIntVariable for 64-bit values, parsed with Convert.ToInt64. Any
    /// exception falls back to lDefaultValue.
    /// </summary>
    protected void ProcessLongVariable( ref Int64 rnLong, string strTag, Int64 lDefaultValue,
                                        EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) )
                        rnLong = Convert.ToInt64(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                    else
                        rnLong = lDefaultValue;
                }
                catch ( Exception ) {
                    rnLong = lDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex( rnLong.ToString( ) );
                break;
        }
    }

    /// <summary>
    /// Stores the text itself through the encoding with no parsing, so on load only a failure
    /// inside ConvertHexToString brings in strDefaultValue.
    /// </summary>
    protected void ProcessStringVariable( ref string rstrString, string strTag,
                                          string strDefaultValue, EOperation eOperation ){
        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) )
                        rstrString = Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] );
                    else
                        rstrString = strDefaultValue;
                }
                catch ( Exception ) {
                    rstrString = strDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex( rstrString );
                break;
        }
    }

    /// <summary>
    /// Each side gets its own tag, made by appending the enum name, for example "Achievements" plus
    /// Order gives "AchievementsOrder".
    /// </summary>
    protected void SaveAchievementsForOneSide( AchievementsCollection achievements, string strTag,
                                               ESide eSide ){

        int[] nArray = achievements.GetProgressValues( eSide );
        ProcessIntArrayVariable( ref nArray, strTag + eSide.ToString( ), EOperation.Save );
    }

    protected void LoadAchievementsForOneSide( AchievementsCollection achievements, string strTag,
                                               ESide eSide ){

        // The current progress array is fetched only for its length. ProcessIntArrayVariable
        // replaces it with a fresh array of that length before filling it from the saved text.
        var nArray = achievements.GetProgressValues( eSide );
        ProcessIntArrayVariable( ref nArray, strTag + eSide.ToString( ), EOperation.Load );
        achievements.SetProgressValues( eSide, nArray );
    }

    /// <summary>
    /// On load the incoming collection is discarded and rebuilt from the factory defaults, so saved
    /// progress is layered onto a collection that always has the default achievements.
    /// </summary>
    protected void ProcessAchievementsCollectionVariable( ref AchievementsCollection achievements,
                                                          Texts texts, string strTag,
                                                          EOperation eOperation ){
        switch ( eOperation ) {
            case EOperation.Load:
                achievements = AchievementFactory.GetDefaultAchievementsCollection( texts );
                // Both sides share one try block, so an exception while loading the Order side
                // skips the Chaos side, which keeps its factory values.
                try {
                    LoadAchievementsForOneSide( achievements, strTag, ESide.Order );
                    LoadAchievementsForOneSide( achievements, strTag, ESide.Chaos );
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                SaveAchievementsForOneSide( achievements, strTag, ESide.Order );
                SaveAchievementsForOneSide( achievements, strTag, ESide.Chaos );
                break;
        }
    }

    /// <summary>
    /// On load, any nonzero integer counts as true and zero as false. On save only "1" or "0" is
    /// written.
    /// </summary>
    protected void ProcessBoolVariable( ref bool rbBool, string strTag, bool bDefaultValue,
                                        EOperation eOperation ){
        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) )
                        rbBool = ( Int32.Parse(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) )
                                   == 0 ? false : true );
                    else
                        rbBool = bDefaultValue;
                }
                catch ( Exception ) {
                    rbBool = bDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker
                             + Global.Helper.ConvertStringToHex( rbBool ? "1" : "0" );
                break;
        }
    }

    /// <summary>
    /// Unlike the difficulty, battle-start and side loaders, Enum.ToObject accepts any integer, so
    /// a stored number that is not a defined member is still assigned. Save writes the integral
    /// value from GetEnumIntegralValue as decimal text.
    /// </summary>
    void ProcessEnumVariable<TEnum>( ref TEnum reValue, string strTag, TEnum eDefaultValue,
                                     EOperation eOperation )
        where TEnum : struct, IComparable, IFormattable, IConvertible{

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) ) {
                        var nValue = Int32.Parse(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                        Logger.Log( "nValue: " + nValue );

                        Logger.Log( "reValue (BEFORE): " + reValue );
                        reValue = (TEnum)Enum.ToObject( typeof(TEnum), nValue );
                        Logger.Log( "reValue (AFTER): " + reValue );
                    }
                    else {
                        reValue = eDefaultValue;
                        Logger.Log( "reValue (DEFAULT): " + reValue );
                    }
                }
                catch ( Exception ) {
                    reValue = eDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                var theValueStr = Global.Helper.GetEnumIntegralValue( reValue ).ToString( );
                Logger.Log( "reValue: " + reValue + "theValueStr: " + theValueStr );
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex( theValueStr );
                break;
        }
    }

    /// <summary>
    /// The field is set to the default first, and the parsed number is matched against each defined
    /// EDifficulty member. A number with no matching member leaves the default in place.
    /// </summary>
    protected void ProcessDifficultyVariable( ref EDifficulty reDifficulty, string strTag,
                                              EDifficulty eDefaultValue, EOperation eOperation ){
        switch ( eOperation ) {
            case EOperation.Load:
                reDifficulty = eDefaultValue;
                try {
                    // NOTE: This will let the following foreach test for values that are still valid.
                    Int32 nValue = (Int32)eDefaultValue;
                    if ( m_dictSaveData.ContainsKey( strTag ) ) {
                        nValue = Int32.Parse(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                    }
                    // For example, if the stored number equals no member's value, the loop ends
                    // without assigning and reDifficulty keeps eDefaultValue from the earlier
                    // line.
                    foreach ( EDifficulty value in Enum.GetValues( typeof(EDifficulty) ) ) {
                        if ( (Int32)value == nValue ) {
                            reDifficulty = value;
                            break;
                        }
                    }
                }
                catch ( Exception ) {
                    reDifficulty = eDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker
                             + Global.Helper.ConvertStringToHex( ( (Int32)reDifficulty ).ToString( ) );
                break;
        }
    }

    /// <summary>
    /// Same validated-enum scheme as ProcessDifficultyVariable, applied to EBattleStartType.
    /// </summary>
    protected void ProcessBattleStartVariable( ref EBattleStartType reBattleStart, string strTag,
                                               EBattleStartType eDefaultValue, EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                reBattleStart = eDefaultValue;
                try {
                    // NOTE: This will let the following foreach test for values that are still valid.
                    Int32 nValue = (Int32)eDefaultValue;
                    if ( m_dictSaveData.ContainsKey( strTag ) ) {
                        nValue = Int32.Parse(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                    }
                    foreach ( EBattleStartType value in Enum.GetValues( typeof(EBattleStartType) ) ) {
                        if ( (Int32)value == nValue ) {
                            reBattleStart = value;
                            break;
                        }
                    }
                }
                catch ( Exception ) {
                    reBattleStart = eDefaultValue;
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker
                             + Global.Helper.ConvertStringToHex( ( (Int32)reBattleStart ).ToString( ) );
                break;
        }
    }

    /// <summary>
    /// Same validated-enum scheme as ProcessDifficultyVariable. The catch block is empty, but the
    /// field was already set to eDefaultValue before the try, and only a matching member overwrites
    /// it.
    /// </summary>
    protected void ProcessSideVariable( ref ESide reSide, string strTag, ESide eDefaultValue,
                                        EOperation eOperation ){
        switch ( eOperation ) {
            case EOperation.Load:
                reSide = eDefaultValue;
                try {
                    // NOTE: This will let the following foreach test for values that are still valid.
                    Int32 nValue = (Int32)eDefaultValue;
                    if ( m_dictSaveData.ContainsKey( strTag ) ) {
                        nValue = Int32.Parse(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                    }
                    foreach ( ESide value in Enum.GetValues( typeof(ESide) ) ) {
                        if ( (Int32)value == nValue ) {
                            reSide = value;
                            break;
                        }
                    }
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker
                             + Global.Helper.ConvertStringToHex( ( (Int32)reSide ).ToString( ) );
                break;
        }
    }

    /// <summary>
    /// On load the list is always rebuilt with one fresh MapMissions per campaign map from the
    /// factory, using m_texts. Only missions listed in the saved text are then marked completed, so
    /// a missing or rejected entry leaves every mission not completed.
    /// </summary>
    protected void ProcessMissionsVariable( ref List<MapMissions> rMapMissionsList, string strTag,
                                            ESide eSide, EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                Int32 nCount = Global.Consts.Campaign.BattleMap.Count;
                rMapMissionsList = new List<MapMissions>(nCount);
                for ( Int32 i = 0; i < nCount; i++ ) {
                    rMapMissionsList.Add( MapMissionsFactory.CreateMapMissions( m_texts, eSide, i ) );
                }
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) ) {
                        UpdateMissionsFromString( rMapMissionsList,
                                                  Global.Helper.ConvertHexToString(
                                                      m_dictSaveData[ strTag ] ) );
                    }
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker
                             + Global.Helper.ConvertStringToHex( GetMissionsString( rMapMissionsList ) );
                break;
        }
    }

    /// <summary>
    /// On load, saved offers are added to the existing rShopOffers.List without clearing it first,
    /// and only when the tag is present.
    /// </summary>
    protected void ProcessShopOffersVariable( ref ShopOffers rShopOffers, string strTag,
                                              EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) == true ) {
                        LoadShopOffersFromString( rShopOffers.List,
                                                  Global.Helper.ConvertHexToString(
                                                      m_dictSaveData[ strTag ] ) );
                        // Remove expired offers
                        rShopOffers.Cleanup( );
                    }
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                // Remove expired offers
                rShopOffers.Cleanup( );
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker + Global.Helper.ConvertStringToHex(
                                 GetShopOffersString( rShopOffers.List ) );
                break;
        }
    }

    /// <summary>
    /// On load a new ItemDataManager always replaces the current one before SetItemsData runs. On
    /// save a new one is created only when the field is null, so a null field saves the data string
    /// of an empty manager.
    /// </summary>
    protected void ProcessItemDataManagerVariable( ref ItemDataManager rItemDataManager,
                                                   string strTag, EOperation eOperation ){

        if ( rItemDataManager == null || eOperation == EOperation.Load ) {
            rItemDataManager = new ItemDataManager( m_texts );
        }
        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    if ( m_dictSaveData.ContainsKey( strTag ) == true ) {
                        rItemDataManager.SetItemsData(
                            Global.Helper.ConvertHexToString( m_dictSaveData[ strTag ] ) );
                    }
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker +
                             Global.Helper.ConvertStringToHex( rItemDataManager.GetDataString( ) );
                break;
        }
    }

    /// <summary>
    /// On load the array is replaced by an all-false array of the same length, then true is set at
    /// each saved index. A null array throws inside the try and stays null.
    /// </summary>
    protected void ProcessBoolArrayVariable( ref bool[] rBoolArray, string strTag,
                                             EOperation eOperation ){

        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    rBoolArray = new bool[rBoolArray.Length];

                    if ( m_dictSaveData.ContainsKey( strTag ) == true ) {
                        UpdateBoolArrayFromString( rBoolArray,
                                                   Global.Helper.ConvertHexToString(
                                                       m_dictSaveData[ strTag ] ) );
                    }
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker +
                             Global.Helper.ConvertStringToHex( GetBoolArrayString( rBoolArray ) );
                break;
        }
    }

    /// <summary>
    /// On load the array is replaced by an all-zero array of the same length, then filled in order
    /// from the saved values. The saved string never changes the array length.
    /// </summary>
    protected void ProcessIntArrayVariable( ref int[] rIntArray, string strTag, EOperation eOperation ){
        switch ( eOperation ) {
            case EOperation.Load:
                try {
                    rIntArray = new int[rIntArray.Length];

                    if ( m_dictSaveData.ContainsKey( strTag ) ) {
                        UpdateIntArrayFromString( rIntArray,
                                                  Global.Helper.ConvertHexToString(
                                                      m_dictSaveData[ strTag ] ) );
                    }
                }
                catch ( Exception ) {
                }
                break;
            case EOperation.Save:
                m_strSave += ( m_strSave == String.Empty ? String.Empty : m_strMarker );
                m_strSave += strTag + m_strMarker +
                             Global.Helper.ConvertStringToHex( GetIntArrayString( rIntArray ) );
                break;
        }
    }

    /// <summary>
    /// bTakeAllVariables adds the unsent server messages. The local save and load pass true, while
    /// sending to and loading from the server pass false.
    /// </summary>
    protected void ProcessAllVariables( EOperation eOperation, bool bTakeAllVariables ){
        string strData;
        // Data is taken only when FailedChecksumCheck returns false. Otherwise m_dictSaveData
        // keeps what it had and each field gets its default.
        if ( eOperation == EOperation.Load && !Global.Helper.FailedChecksumCheck( m_strSave, out strData ) ) {
            string[] strLines = strData.Split( new string[ ] { m_strMarker }, StringSplitOptions.None );
            // The split must give an even count of tag/value parts, so an odd count discards every
            // pair. For example, "A]![x]![B]![y" gives four parts and maps A to x and B to y. This
            // split relies on no encoded tag or value containing the marker.
            if ( ( strLines.Length % 2 ) != 0 )
                strLines = new string[0];
            for ( var i = 0; i < strLines.Length; i += 2 ) {
                var strTag = strLines[ i ];
                var strValue = strLines[ i + 1 ];
                m_dictSaveData[ strTag ] = strValue;
            }
        }

        // Texts are built when absent and copied to m_texts here, before the missions, item
        // manager and achievements calls that depend on them.
        SharedState sharedState = m_game.SharedState;
        if ( sharedState.Texts == null )
            sharedState.Texts = Game.SlowlyBuildAllTexts( );
        m_texts = sharedState.Texts;

        // Many calls pass the field's current value as the default, so on load a missing or
        // unparsable tag leaves that field as it was. Calls with literal defaults such as 0,
        // false, true or String.Empty instead reset the field.
        ProcessIntVariable( ref sharedState.WonOrderMaps, "WonOrderMaps", sharedState.WonOrderMaps, eOperation );
        ProcessIntVariable( ref sharedState.WonChaosMaps, "WonChaosMaps", sharedState.WonChaosMaps, eOperation );
        ProcessBoolVariable( ref sharedState.CompletedLastOrderBattle, "CompletedLastOrderBattle",
                             sharedState.CompletedLastOrderBattle, eOperation );
        ProcessBoolVariable( ref sharedState.CompletedLastChaosBattle, "CompletedLastChaosBattle",
                             sharedState.CompletedLastChaosBattle, eOperation );
        ProcessDifficultyVariable( ref sharedState.LastDifficulty, "LastDifficulty",
                                   sharedState.LastDifficulty, eOperation );
        ProcessMaskedIntVariable( ref sharedState.PlayerGold, "PlayerGold",
                                  sharedState.PlayerGold.Get( ), eOperation );
        ProcessMaskedIntVariable( ref sharedState.PlayerStars, "PlayerStars",
                                  sharedState.PlayerStars.Get( ), eOperation );
        ProcessMaskedIntVariable( ref sharedState.PlayerDiamonds, "PlayerDiamonds",
                                  sharedState.PlayerDiamonds.Get( ), eOperation );
        ProcessMissionsVariable( ref sharedState.OrderMissionLists, "OrderMissionLists", ESide.Order, eOperation );
        ProcessMissionsVariable( ref sharedState.ChaosMissionLists, "ChaosMissionLists", ESide.Chaos, eOperation );
        ProcessBoolVariable( ref sharedState.CompletedTutorial, "CompletedTutorial",
                             sharedState.CompletedTutorial, eOperation );
        ProcessBattleStartVariable( ref sharedState.BattleStartType, "BattleStartType",
                                    sharedState.BattleStartType, eOperation );
        ProcessIntVariable( ref sharedState.GoldSpentOnPowerups, "GoldSpentOnPowerups",
                            sharedState.GoldSpentOnPowerups, eOperation );
        ProcessSideVariable( ref sharedState.Side, "Side", sharedState.Side, eOperation );
        ProcessItemDataManagerVariable( ref sharedState.ItemManager, "ItemManager", eOperation );
        ProcessBoolVariable( ref sharedState.FacebookLoginRewarded, "FacebookLoginRewarded",
                             sharedState.FacebookLoginRewarded, eOperation );
        ProcessBoolVariable( ref sharedState.TwitterLoginRewarded, "TwitterLoginRewarded",
                             sharedState.TwitterLoginRewarded, eOperation );
        ProcessBoolVariable( ref sharedState.LastFacebookBoxChecked, "LastFacebookBoxChecked",
                             sharedState.LastFacebookBoxChecked, eOperation );
        ProcessBoolVariable( ref sharedState.LastTwitterBoxChecked, "LastTwitterBoxChecked",
                             sharedState.LastTwitterBoxChecked, eOperation );
        ProcessBoolArrayVariable( ref sharedState.OrderFacebookRewardedMapsArray,
                                  "OrderFacebookRewardedMapsArray", eOperation );
        ProcessBoolArrayVariable( ref sharedState.ChaosFacebookRewardedMapsArray,
                                  "ChaosFacebookRewardedMapsArray", eOperation );
        ProcessBoolArrayVariable( ref sharedState.OrderTwitterRewardedMapsArray,
                                  "OrderTwitterRewardedMapsArray", eOperation );
        ProcessBoolArrayVariable( ref sharedState.ChaosTwitterRewardedMapsArray,
                                  "ChaosTwitterRewardedMapsArray", eOperation );
        ProcessLongVariable( ref sharedState.LastVersionCheckTime, "LastVersionCheckTime",
                             0, eOperation );
        ProcessLongVariable( ref sharedState.DailyRewardStartLocalTime, "DailyRewardStartLocalTime",
                             0, eOperation );
        ProcessLongVariable( ref sharedState.DailyRewardStartServerTime, "DailyRewardStartServerTime",
                            0, eOperation );
        ProcessBoolVariable( ref sharedState.PlayedSeriouslySinceLastBonus,
                            "PlayedSeriouslySinceLastBonus", false, eOperation );
        // The tag string differs from the field name. Existing data is keyed by
        // "DailyRewardDayNum", so the tag must stay as written for older saves to load.
        ProcessIntVariable( ref sharedState.DailyRewardDaysCompleted, "DailyRewardDayNum",
                            0, eOperation );

        ProcessStringVariable( ref sharedState.OneTimeOfferLastPrice, "OneTimeOfferLastPrice", String.Empty,
                               eOperation );
        ProcessLongVariable( ref sharedState.RawOneTimeOfferStartLocalTime, "OneTimeOfferStartLocalTime",
                             0, eOperation );
        ProcessEnumVariable<ESide>( ref sharedState.OneTimeOfferStartSide, "OneTimeOfferStartSide",
                                    ESide.Unknown, eOperation );
        ProcessBoolVariable( ref sharedState.OneTimeOfferEnded, "OneTimeOfferEnded",
                            false, eOperation );

        ProcessBoolVariable( ref sharedState.DontAskToRateAgain, "DontAskToRateAgain",
                            false, eOperation );
        ProcessLongVariable( ref sharedState.LastAskedToRateTime, "LastAskedToRateTime",
                            0, eOperation );

        ProcessStringVariable( ref sharedState.SpecialOfferAppUrl, "SpecialOfferAppUrl", String.Empty, eOperation );
        ProcessIntVariable( ref sharedState.SpecialOfferShowCount, "SpecialOfferShowCount", 0, eOperation);

        ProcessIntVariable( ref sharedState.NextSendMessageID, "NextSendMessageID",
                            1, eOperation );
        ProcessIntVariable( ref sharedState.ServerReceivedMessagesCount, "ServerReceivedMessagesCount",
                            0, eOperation );

        if ( bTakeAllVariables ) {
            ProcessStringVariable( ref sharedState.UnsentServerMessages, "UnsentServerMessages",
                                   String.Empty, eOperation );
            if ( eOperation == EOperation.Load ) {
                sharedState.UnsentServerMessagesList.Clear( );
                // On load the joined string is split on the configured separator, with empty
                // pieces dropped, and rebuilt into the list in order. The list is cleared first,
                // so earlier entries do not remain.
                string[] messages = sharedState.UnsentServerMessages.Split(
                    new[ ] { Global.Consts.MainServerCommunications.MessagesSeparator },
                    StringSplitOptions.RemoveEmptyEntries );
                foreach ( string message in messages ) {
                    sharedState.UnsentServerMessagesList.AddLast( message );
                }
            }
        }
        ProcessStringVariable( ref sharedState.FacebookID, "FacebookID", String.Empty, eOperation );
        ProcessStringVariable( ref sharedState.FacebookEmail, "FacebookEmail", String.Empty, eOperation );
        ProcessStringVariable( ref sharedState.PlayerID, "PlayerID", String.Empty, eOperation );
        ProcessBoolVariable( ref sharedState.NotificationsEnabled, "NotificationsEnabled",
                             true, eOperation );
        ProcessBoolVariable( ref sharedState.MusicEnabled, "MusicEnabled",
                             true, eOperation );
        ProcessBoolVariable( ref sharedState.SoundEnabled, "SoundEnabled",
                             true, eOperation );
        ProcessIntArrayVariable( ref sharedState.TotalMarketplaceItemUses, "TotalMarketplaceItemUses",
                                 eOperation );
        ProcessLongVariable( ref sharedState.LastSpecialOfferTime, "LastSpecialOfferTime",
                             0, eOperation );
        ProcessStringVariable( ref sharedState.PendingPurchaseNotifications, "PendingPurchaseNotifications",
                               String.Empty, eOperation );
        ProcessStringVariable( ref sharedState.ReceivedGifts, "ReceivedGifts", String.Empty, eOperation );
        ProcessStringVariable( ref sharedState.LastPrices, "LastPrices", String.Empty, eOperation );
        ProcessLongVariable( ref sharedState.TrippleOfferValidUntil, "TrippleOfferValidUntil",
                             0, eOperation );
        ProcessBoolVariable( ref sharedState.ShowShareWithFriends, "ShowShareWithFriends",
                             true, eOperation );
        ProcessBoolVariable( ref sharedState.ShowSelectDifficulty, "ShowSelectDifficulty",
                             true, eOperation );
        ProcessBoolVariable( ref sharedState.ShowClickOnShopFirstTime, "ShowClickOnShopFirstTime",
                             true, eOperation );
        ProcessBoolVariable( ref sharedState.ShowClickOnShopOffer, "ShowClickOnShopOffer",
                             false, eOperation );
        ProcessShopOffersVariable( ref sharedState.ShopOffers, "ShopOffers", eOperation );

        ProcessStringVariable(ref sharedState.PrivatePassword, "PrivatePassword", String.Empty, eOperation);
        ProcessIntVariable( ref sharedState.TotalAutomatchVictories, "TotalAutomatchVictories", 0, eOperation );
        ProcessIntVariable( ref sharedState.TotalAutomatchDefeats, "TotalAutomatchDefeats", 0, eOperation );
        ProcessIntVariable( ref sharedState.TotalPrivateVictories, "TotalPrivateVictories", 0, eOperation );
        ProcessIntVariable( ref sharedState.TotalPrivateDefeats, "TotalPrivateDefeats", 0, eOperation );
        ProcessBoolVariable( ref sharedState.PurchasedAnything, "PurchasedAnything",
                             sharedState.PurchasedAnything, eOperation );
        ProcessStringVariable( ref sharedState.PendingPurchaseItem, "PendingPurchaseItem",
                               sharedState.PendingPurchaseItem, eOperation );
        ProcessAchievementsCollectionVariable( ref sharedState.Achievements, sharedState.Texts,
                                               "Achievements", eOperation );
        ProcessBoolVariable( ref sharedState.RewardForPreviousAchievements, "RewardForPreviousAchievements",
                             true, eOperation );
        ProcessFixedPointVariable(ref sharedState.AverageFramesPerSecond, "AverageFramesPerSecond", (FixedPoint)0, eOperation);
        ProcessFixedPointVariable(ref sharedState.AverageFPSWeight, "AverageFPSWeight", (FixedPoint)0, eOperation);
        ProcessStringVariable( ref sharedState.LastKnownDeviceLocationCountry,
                               "LastKnownDeviceLocationCountry", string.Empty, eOperation );
        ProcessStringVariable( ref sharedState.LastKnownDeviceLocationCityOrTown,
                               "LastKnownDeviceLocationCityOrTown", string.Empty, eOperation );

        // The checksum covers the whole tag/value string and is added only after every field has
        // been appended.
        if ( eOperation == EOperation.Save ) {
            m_strSave = Global.Helper.AddChecksumToString( m_strSave );
        }
    }

    /// <summary>
    /// m_strSave is cleared first because every Process save step appends to it. Unsent server
    /// messages are left out of this string.
    /// </summary>
    public String GetSharedStateDataForSending( ){
        m_strSave = String.Empty;
        ProcessAllVariables( EOperation.Save, false );
        return m_strSave;
    }

    /// <summary>
    /// Builds the full string including unsent messages and writes it to PlayerPrefs under the key
    /// "Save", flushing with PlayerPrefs.Save.
    /// </summary>
    public void SaveSharedState( ){
        m_strSave = String.Empty;
        ProcessAllVariables( EOperation.Save, true );

        PlayerPrefs.SetString( "Save", m_strSave );
        PlayerPrefs.Save( );
    }

    /// <summary>
    /// Reads the string stored under "Save" and loads every field, including the unsent-messages
    /// list.
    /// </summary>
    public void LoadSharedState( ){
        m_strSave = PlayerPrefs.GetString( "Save" );
        ProcessAllVariables( EOperation.Load, true );
    }

    /// <summary>
    /// The server data does not carry unsent messages, so after loading, both the string form and
    /// the list are emptied explicitly.
    /// </summary>
    public void LoadSharedStateFromServer( string strSharedStateData ){
        m_strSave = strSharedStateData;
        ProcessAllVariables( EOperation.Load, false );
        m_game.SharedState.UnsentServerMessages = String.Empty;
        m_game.SharedState.UnsentServerMessagesList.Clear( );
    }

    /// <summary>
    /// Writes the indices of true entries, comma-separated, then "=" and the GetMd5Sum of that
    /// index list. For example, {false, true, true} gives "1,2=" followed by the sum, and an
    /// all-false array gives "=" followed by the sum of an empty string.
    /// </summary>
    protected string GetBoolArrayString( bool[] bArray ){
        var sb = new StringBuilder( );
        int i = 0;
        foreach ( bool value in bArray ) {
            if ( value == true ) {
                if ( sb.Length > 0 ) sb.Append( "," );
                sb.Append( i );
            }
            i++;
        }
        string strSubstring = sb.ToString( );
        var md5data = Global.Helper.GetMd5Sum( strSubstring );
        sb.Append("=");
        sb.Append( md5data );
        return sb.ToString( );
    }

    // NOTE: If we move away from dictionary, we may need to force reinitialise of values
    protected void UpdateBoolArrayFromString( bool[] bArray, string strBools ){
        string strData;
        if ( Global.Helper.FailedChecksumCheck( strBools, out strData ) ) return;

        // For an empty index list the split yields one empty string, whose parse throws and is
        // ignored, so no entry changes.
        string[] strValues = strData.Split( new char[] { ',' } );
        foreach ( string strValue in strValues ) {
            try {
                bArray[ Int32.Parse( strValue ) ] = true;
            }
            catch ( Exception ) {
            }
        }
    }

    /// <summary>
    /// Writes every value in order, comma-separated, then "=" and GetMd5Sum of that list. For
    /// example, {3, 0, 5} gives "3,0,5=" followed by the sum.
    /// </summary>
    protected string GetIntArrayString( int[] nArray ){
        var sb = new StringBuilder( );
        int i = 0;
        foreach ( int value in nArray ) {
            if ( sb.Length > 0 ) sb.Append( "," );
            sb.Append( value );
            i++;
        }
        string strSubstring = sb.ToString( );
        var md5data = Global.Helper.GetMd5Sum( strSubstring );
        sb.Append("=");
        sb.Append( md5data );
        return sb.ToString( );
    }

    /// <summary>
    /// Fills positions from index 0 and stops once the array is full, so extra saved values are
    /// ignored and missing ones leave zeros.
    /// </summary>
    protected void UpdateIntArrayFromString( int[] nArray, string strInts ){
        string strData;
        if ( Global.Helper.FailedChecksumCheck( strInts, out strData ) ) return;
        string[] strValues = strData.Split( new char[] { ',' } );
        int i = 0;
        foreach ( string strValue in strValues ) {
            if ( i >= nArray.Length ) break;
            try {
                // The index i++ is evaluated before Int32.Parse runs, so an unparsable entry still
                // uses up its slot. That slot stays zero, and later values keep their positions.
                nArray[ i++ ] = Int32.Parse( strValue );
            }
            catch ( Exception ) {
            }
        }
    }

    /// <summary>
    /// Writes "mapIndex:missionIndex" for each completed mission, comma-separated, then "=" and
    /// GetMd5Sum of that list. For example, completed mission 2 of map 0 and mission 1 of map 3
    /// gives "0:2,3:1=" followed by the sum.
    /// </summary>
    protected string GetMissionsString( List<MapMissions> mapMissionsList ){
        var sb = new StringBuilder( );
        int i = 0;
        foreach ( MapMissions mapMissions in mapMissionsList ) {
            int j = 0;
            foreach ( Mission mission in mapMissions.AllMissionsList ) {
                if ( mission.Completed ) {
                    if ( sb.Length > 0 ) sb.Append( "," );
                    sb.Append( i );
                    sb.Append( ":" );
                    sb.Append( j );
                }
                j++;
            }
            i++;
        }
        string strSubstring = sb.ToString( );
        var md5data = Global.Helper.GetMd5Sum( strSubstring );
        sb.Append("=");
        sb.Append( md5data );
        return sb.ToString( );
    }

    /// <summary>
    /// Each offer becomes five colon-separated fields: percent discount, DateTime.ToBinary of its
    /// expiry, item number, currency number, and 1 or 0 for IsShown. Offers are comma-separated,
    /// then "=" and GetMd5Sum of that list follow.
    /// </summary>
    protected string GetShopOffersString( List<ShopOffer> shopOfferList ){
        var sb = new StringBuilder( );
        foreach ( ShopOffer shopOffer in shopOfferList ) {
            if ( sb.Length > 0 ) sb.Append( "," );
            sb.Append( shopOffer.PercentDiscount );
            sb.Append( ":" );
            sb.Append( shopOffer.TimeValidUntil.ToBinary( ).ToString( ) );
            sb.Append( ":" );
            sb.Append( (Int32)shopOffer.MarketplaceItem );
            sb.Append( ":" );
            sb.Append( (Int32)shopOffer.ECurrency );
            sb.Append( ":" );
            sb.Append( shopOffer.IsShown ? 1 : 0 );
        }
        string strSubstring = sb.ToString( );
        var md5data = Global.Helper.GetMd5Sum( strSubstring );
        sb.Append("=");
        sb.Append( md5data );
        return sb.ToString( );
    }

    /// <summary>
    /// A pair is applied only when both indices are in range: the map index below the list count,
    /// and the mission index below MissionsPerBattle. Malformed pairs, or pairs without exactly one
    /// colon, are skipped.
    /// </summary>
    protected void UpdateMissionsFromString( List<MapMissions> mapMissionList, string strMissions ){
        string strData;
        if ( Global.Helper.FailedChecksumCheck( strMissions, out strData ) ) return;
        Int32 nBattleCount = mapMissionList.Count;
        Int32 nMissionCount = Global.Consts.Battle.Missions.MissionsPerBattle;
        string[] strValues = strData.Split( new char[] { ',' } );
        foreach ( string strValue in strValues ) {
            try {
                string[] strSideParts = strValue.Split( new char[] { ':' } );
                if ( strSideParts.Length != 2 ) continue;
                Int32 nIndex1 = Int32.Parse( strSideParts[ 0 ] );
                Int32 nIndex2 = Int32.Parse( strSideParts[ 1 ] );
                if ( nIndex1 >= 0 && nIndex1 < nBattleCount && nIndex2 >= 0 && nIndex2 < nMissionCount ) {
                    mapMissionList[ nIndex1 ].AllMissionsList[ nIndex2 ].Completed = true;
                }
            }
            catch ( Exception ) {
            }
        }
    }

    /// <summary>
    /// Offers are appended to shopOfferList, and entries already in the list stay.
    /// </summary>
    protected void LoadShopOffersFromString( List<ShopOffer> shopOfferList, string strOffers ){
        string strData;
        if ( Global.Helper.FailedChecksumCheck( strOffers, out strData ) ) return;
        string[] strValues = strData.Split( new char[] { ',' } );
        foreach ( string strValue in strValues ) {
            try {
                string[] strOffer = strValue.Split( new char[] { ':' } );
                // Exactly five fields are required, but the fifth (the IsShown flag) is not read,
                // and the rebuilt ShopOffer is constructed without it.
                if ( strOffer.Length != 5 ) continue;
                Int32 nPercentDiscount = Int32.Parse( strOffer[ 0 ] );
                long lTimeValidUntilTicks = long.Parse( strOffer[ 1 ] );
                DateTime dtTimeValidUntil = DateTime.FromBinary( lTimeValidUntilTicks );
                EMarketplaceItem eMarketplaceItem = (EMarketplaceItem)( Int32.Parse( strOffer[ 2 ] ) );
                Int32 nECurrency = Int32.Parse( strOffer[ 3 ] );
                EShopOfferCurrency eShopOfferCurrency = EShopOfferCurrency.Gold;
                // The stored currency number is matched against the defined EShopOfferCurrency
                // members. A number with no match keeps Gold.
                foreach ( EShopOfferCurrency value in Enum.GetValues( typeof(EShopOfferCurrency) ) ) {
                    if ( (Int32)value == nECurrency ) {
                        eShopOfferCurrency = value;
                        break;
                    }
                }
                // Expiry is compared with local DateTime.Now, so an offer whose expiry has passed
                // is dropped at load and never added.
                if ( dtTimeValidUntil > DateTime.Now ) {
                    shopOfferList.Add( new ShopOffer( nPercentDiscount, dtTimeValidUntil, eMarketplaceItem,
                                                      eShopOfferCurrency ) );
                }
            }
            catch ( Exception ) {
            }
        }
    }
}

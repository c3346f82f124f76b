using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// The lockstep of a multiplayer battle. Every action of the local player becomes a command; the
/// commands are gathered into frames, one frame for each ExecuteCommands (every second physics
/// step), and the local frames go to the opponent through the ActionServer while the opponent's
/// come back. Both peers run a frame only when they have both sides' commands for it, Order's
/// first, so both run the same commands at the same frame through Battle's own methods. The
/// frames that both sides have sent and this peer has not played yet are the buffered "movie".
/// </summary>
public class NetworkManager
{
	// Frames on the wire: "up to frame|frame=command;command|frame=command..." lists the commands
	// of the frames below "up to frame" that have any; a command is "name,argument,argument...".
	protected const char FrameSeparator = '|';
	protected const char FrameNumberSeparator = '=';
	protected const char CommandSeparator = ';';
	protected const char ArgumentSeparator = ',';

	protected Battle m_battle;
	protected Game m_game;
	protected ESide m_eLocalSide = ESide.Unknown;

	protected int m_nCurrentFrame = -1;			// -1 until the match begins.
	protected int m_nLocalFramesCount;			// Frames whose local commands are final.
	protected int m_nRemoteFramesCount;			// Frames whose opponent's commands have arrived.
	protected int m_nSentFramesCount;			// Local frames already handed to the action server.
	protected FixedPoint m_fTimeSinceLastLocalFrame = 0;

	protected List<string> m_listPendingCommands = new List<string>();
	protected List<string> m_listFramesToSend = new List<string>();	// Closed local frames with commands, not sent yet.
	protected Dictionary<int, List<string>> m_localFrameCommands = new Dictionary<int, List<string>>();
	protected Dictionary<int, List<string>> m_remoteFrameCommands = new Dictionary<int, List<string>>();

	public NetworkManager()
	{
	}

	/// <summary>
	/// Simulated time of one frame: the two physics steps between ExecuteCommands calls.
	/// </summary>
	public static FixedPoint FrameDuration
	{
		get { return Global.Consts.Battle.Physics.FixedUpdateStep.Default * 2; }
	}

	/// <summary>
	/// The frame that ExecuteCommands runs next; -1 until the match begins.
	/// </summary>
	public int CurrentFrame
	{
		get { return m_nCurrentFrame; }
	}

	public void Start( Battle battle, Game game )
	{
		m_battle = battle;
		m_game = game;
	}

	/// <summary>
	/// Called by the ActionServer once both peers are set up: frame 0 starts now.
	/// </summary>
	public void BeginMatch( ESide eLocalSide )
	{
		m_eLocalSide = eLocalSide;
		m_nCurrentFrame = 0;
		m_fTimeSinceLastLocalFrame = 0;
	}

	/// <summary>
	/// Closes one local frame for each frame's worth of real time, with the commands added since
	/// the last one.
	/// </summary>
	public void Update( FixedPoint fDeltaTime )
	{
		if ( m_nCurrentFrame < 0 )
		{
			return;
		}

		m_fTimeSinceLastLocalFrame += fDeltaTime;
		FixedPoint fFrameDuration = FrameDuration;
		while ( m_fTimeSinceLastLocalFrame >= fFrameDuration )
		{
			m_fTimeSinceLastLocalFrame -= fFrameDuration;
			CloseLocalFrame();
		}
	}

	/// <summary>
	/// Closes a frame now if commands wait for one, so that they can be sent before leaving.
	/// </summary>
	public void PublishPendingCommands()
	{
		if ( m_nCurrentFrame >= 0 && m_listPendingCommands.Count > 0 )
		{
			CloseLocalFrame();
		}
	}

	protected void CloseLocalFrame()
	{
		if ( m_listPendingCommands.Count > 0 )
		{
			m_localFrameCommands.Add( m_nLocalFramesCount, m_listPendingCommands );
			// Kept apart for sending, since the frame may run here before it goes out.
			m_listFramesToSend.Add( m_nLocalFramesCount.ToString( CultureInfo.InvariantCulture ) + FrameNumberSeparator
				+ string.Join( CommandSeparator.ToString(), m_listPendingCommands.ToArray() ) );
			m_listPendingCommands = new List<string>();
		}
		m_nLocalFramesCount++;
	}

	public bool CanPlay()
	{
		return m_nCurrentFrame >= 0 && m_nCurrentFrame < GetMovieFramesCount();
	}

	protected int GetMovieFramesCount()
	{
		return Math.Min( m_nLocalFramesCount, m_nRemoteFramesCount );
	}

	public FixedPoint GetMovieAvailableInSeconds()
	{
		if ( m_nCurrentFrame < 0 )
		{
			return 0;
		}
		return FrameDuration * ( GetMovieFramesCount() - m_nCurrentFrame );
	}

	public FixedPoint GetMovieTotalLengthInSeconds()
	{
		return FrameDuration * GetMovieFramesCount();
	}

	/// <summary>
	/// The local frames closed since the last call, in the wire form; null when there are none.
	/// </summary>
	public string TakeFramesToSend()
	{
		if ( m_nSentFramesCount >= m_nLocalFramesCount )
		{
			return null;
		}

		StringBuilder sb = new StringBuilder();
		sb.Append( m_nLocalFramesCount.ToString( CultureInfo.InvariantCulture ) );
		foreach ( string strFrame in m_listFramesToSend )
		{
			sb.Append( FrameSeparator ).Append( strFrame );
		}
		m_listFramesToSend.Clear();
		m_nSentFramesCount = m_nLocalFramesCount;
		return sb.ToString();
	}

	/// <summary>
	/// Frames from the opponent, as TakeFramesToSend on the other peer wrote them.
	/// </summary>
	public void ReceivedOpponentFrames( string strFrames )
	{
		string[] arrParts = strFrames.Split( FrameSeparator );
		for ( int nPart = 1; nPart < arrParts.Length; nPart++ )
		{
			int nSeparator = arrParts[ nPart ].IndexOf( FrameNumberSeparator );
			int nFrame = int.Parse( arrParts[ nPart ].Substring( 0, nSeparator ), CultureInfo.InvariantCulture );
			string[] arrCommands = arrParts[ nPart ].Substring( nSeparator + 1 ).Split( CommandSeparator );
			m_remoteFrameCommands[ nFrame ] = new List<string>( arrCommands );
		}
		m_nRemoteFramesCount = Math.Max( m_nRemoteFramesCount, int.Parse( arrParts[ 0 ], CultureInfo.InvariantCulture ) );
	}

	/// <summary>
	/// Runs the current frame's commands, Order's before Chaos's, and moves on to the next frame.
	/// </summary>
	public void ExecuteCommands()
	{
		if ( !CanPlay() )
		{
			return;
		}

		ExecuteFrameCommands( ESide.Order );
		ExecuteFrameCommands( ESide.Chaos );
		m_localFrameCommands.Remove( m_nCurrentFrame );
		m_remoteFrameCommands.Remove( m_nCurrentFrame );
		m_nCurrentFrame++;
	}

	protected void ExecuteFrameCommands( ESide eSide )
	{
		Dictionary<int, List<string>> frameCommands = ( eSide == m_eLocalSide ) ? m_localFrameCommands : m_remoteFrameCommands;
		List<string> listCommands;
		if ( frameCommands.TryGetValue( m_nCurrentFrame, out listCommands ) )
		{
			foreach ( string strCommand in listCommands )
			{
				ExecuteCommand( eSide, strCommand );
			}
		}
	}

	//===============================================================================
	public void AddBuyBuildingCommand( ELevelObj eLevelObj, FixedVector3 vPosition )
	{
		AddLocalCommand( "Build" + ArgumentSeparator + eLevelObj + ArgumentSeparator + WritePosition( vPosition ) );
	}

	public void AddHireWarriorCommand( EWarrior eWarrior, FixedVector3 vPosition )
	{
		AddLocalCommand( "Hire" + ArgumentSeparator + eWarrior + ArgumentSeparator + WritePosition( vPosition ) );
	}

	public void AddCastSpellCommand( ESpell eSpell, FixedVector3 vPosition )
	{
		AddLocalCommand( "Spell" + ArgumentSeparator + eSpell + ArgumentSeparator + WritePosition( vPosition ) );
	}

	public void AddEnchantBuildingCommand( EEnchantment eEnchantment, FixedVector3 vPosition )
	{
		AddLocalCommand( "Enchant" + ArgumentSeparator + eEnchantment + ArgumentSeparator + WritePosition( vPosition ) );
	}

	public void AddSellBuildingCommand( FixedVector3 vPosition )
	{
		AddLocalCommand( "Sell" + ArgumentSeparator + WritePosition( vPosition ) );
	}

	public void AddTargetBuildingCommand( bool bTarget, int nUniqueID )
	{
		AddLocalCommand( "Target" + ArgumentSeparator + ( bTarget ? "1" : "0" ) + ArgumentSeparator + nUniqueID.ToString( CultureInfo.InvariantCulture ) );
	}

	/// <summary>
	/// A side's named command: "OrderAttack", "ChaosDefend", "OrderWon", "ChaosLost",
	/// "OrderSurrender"...
	/// </summary>
	public void AddCommand( string strCommand )
	{
		AddLocalCommand( "Do" + ArgumentSeparator + strCommand );
	}

	protected void AddLocalCommand( string strCommand )
	{
		m_listPendingCommands.Add( strCommand );
	}

	protected static string WritePosition( FixedVector3 vPosition )
	{
		return vPosition.x.m_nRawValue.ToString( CultureInfo.InvariantCulture ) + ArgumentSeparator
			+ vPosition.y.m_nRawValue.ToString( CultureInfo.InvariantCulture ) + ArgumentSeparator
			+ vPosition.z.m_nRawValue.ToString( CultureInfo.InvariantCulture );
	}

	protected static FixedVector3 ReadPosition( string[] arrArguments, int nFirst )
	{
		return new FixedVector3(
			new FixedPoint( int.Parse( arrArguments[ nFirst ], CultureInfo.InvariantCulture ), true ),
			new FixedPoint( int.Parse( arrArguments[ nFirst + 1 ], CultureInfo.InvariantCulture ), true ),
			new FixedPoint( int.Parse( arrArguments[ nFirst + 2 ], CultureInfo.InvariantCulture ), true ) );
	}

	//===============================================================================
	/// <summary>
	/// Runs one command of eSide the way Battle runs that action of a local player.
	/// </summary>
	protected virtual void ExecuteCommand( ESide eSide, string strCommand )
	{
		string[] arrArguments = strCommand.Split( ArgumentSeparator );
		switch ( arrArguments[ 0 ] )
		{
		case "Build":
			BuyBuilding( eSide, ( ELevelObj ) Enum.Parse( typeof( ELevelObj ), arrArguments[ 1 ] ), ReadPosition( arrArguments, 2 ) );
			break;
		case "Hire":
			HireWarrior( eSide, ( EWarrior ) Enum.Parse( typeof( EWarrior ), arrArguments[ 1 ] ), ReadPosition( arrArguments, 2 ) );
			break;
		case "Spell":
			m_battle.ApplySpellAtPosition( ReadPosition( arrArguments, 2 ), ( ESpell ) Enum.Parse( typeof( ESpell ), arrArguments[ 1 ] ) );
			break;
		case "Enchant":
			m_battle.ApplyEnchantAtPosition( ReadPosition( arrArguments, 2 ), ( EEnchantment ) Enum.Parse( typeof( EEnchantment ), arrArguments[ 1 ] ) );
			break;
		case "Sell":
			SellBuilding( eSide, ReadPosition( arrArguments, 1 ) );
			break;
		case "Target":
			TargetModel( eSide, arrArguments[ 1 ] == "1", int.Parse( arrArguments[ 2 ], CultureInfo.InvariantCulture ) );
			break;
		case "Do":
			ExecuteSideCommand( arrArguments[ 1 ] );
			break;
		}
	}

	/// <summary>
	/// Builds on, or upgrades, the place of eSide nearest to the drop point, as BattleInput picks
	/// it: a live building of the same type, or an empty place when it is no main building.
	/// </summary>
	protected void BuyBuilding( ESide eSide, ELevelObj eLevelObj, FixedVector3 vPosition )
	{
		FixedVector3 vDropPosition = new FixedVector3( vPosition.x, vPosition.y, 0 );
		LevelObjModel place = null;
		FixedPoint fPlaceDistance = 0;
		foreach ( LevelObjModel levelObjModel in m_game.World.LevelObjs.List( eSide ) )
		{
			bool bUpgradable = levelObjModel.LevelObj == eLevelObj && levelObjModel.HealthNow > 0;
			bool bExpandable = levelObjModel.LevelObj == ELevelObj.None && eLevelObj != ELevelObj.Castle && eLevelObj != ELevelObj.MainCamp;
			if ( bUpgradable || bExpandable )
			{
				FixedPoint fDistance = ( new FixedVector3( levelObjModel.Position.x, levelObjModel.Position.y, 0 ) - vDropPosition ).Magnitude();
				if ( place == null || fDistance < fPlaceDistance )
				{
					place = levelObjModel;
					fPlaceDistance = fDistance;
				}
			}
		}

		if ( place != null && fPlaceDistance < place.Radius + Global.Consts.Battle.LevelObjs.LevelUp.IconDropDistance )
		{
			m_battle.TryBuild( m_battle.GetLevelObjPrefab( eLevelObj ), place );
		}
	}

	protected void HireWarrior( ESide eSide, EWarrior eWarrior, FixedVector3 vPosition )
	{
		ELevelObj eMainBuilding = ( eSide == ESide.Order ) ? ELevelObj.Castle : ELevelObj.MainCamp;
		LevelObjModel mainBuilding = m_game.World.LevelObjs.FindFirstLevelObj( eMainBuilding );
		if ( mainBuilding != null )
		{
			m_battle.TryPurchaseWarrior( eWarrior, vPosition, mainBuilding );
		}
	}

	protected void SellBuilding( ESide eSide, FixedVector3 vPosition )
	{
		foreach ( LevelObjModel levelObjModel in m_game.World.LevelObjs.List( eSide ) )
		{
			if ( levelObjModel.Position == vPosition && m_battle.CanSellBuilding( levelObjModel ) )
			{
				m_battle.SellBuilding( levelObjModel );
				if ( eSide == m_eLocalSide )
				{
					m_game.SharedState.Achievements.Find( EOrderAchievementType.Broker ).Progress++;
				}
				return;
			}
		}
	}

	/// <summary>
	/// Sets or clears eSide's targeting of a building or warrior, as Battle.ToggleTargeting does
	/// for a local player.
	/// </summary>
	protected void TargetModel( ESide eSide, bool bTarget, int nUniqueID )
	{
		Model targetModel = null;
		foreach ( LevelObjModel levelObjModel in m_game.World.LevelObjs.ListAll )
		{
			if ( levelObjModel.UniqueID == nUniqueID )
			{
				targetModel = levelObjModel;
				break;
			}
		}
		if ( targetModel == null )
		{
			foreach ( WarriorModel warriorModel in m_game.World.Warriors.ListAll )
			{
				if ( warriorModel.UniqueID == nUniqueID )
				{
					targetModel = warriorModel;
					break;
				}
			}
		}
		if ( targetModel == null )
		{
			return;
		}

		m_battle.TargetingManager.SetEffectiveTargeting( targetModel, ItemDataManager.GetEnemySide( eSide ), bTarget );
		if ( bTarget )
		{
			m_battle.CheckForWarriorsToAttackTargetedModel( targetModel );
		}
		else
		{
			m_battle.CheckForWarriorsToNotAttackUntargetedModel( targetModel );
		}
	}

	/// <summary>
	/// "&lt;Side&gt;Attack"/"Defend" switch that side's warriors; "Won", "Lost" and "Surrender" end
	/// the battle here too if it is still on (the peer that sent them has ended it already).
	/// </summary>
	protected void ExecuteSideCommand( string strCommand )
	{
		ESide eSide = strCommand.StartsWith( ESide.Order.ToString(), StringComparison.Ordinal ) ? ESide.Order : ESide.Chaos;
		string strAction = strCommand.Substring( eSide.ToString().Length );
		bool bBattleOn = m_battle.GameState == EGameState.Playing || m_battle.GameState == EGameState.Paused;

		switch ( strAction )
		{
		case "Attack":
			m_battle.SetSpawningWarriors( eSide, true );
			break;
		case "Defend":
			m_battle.SetSpawningWarriors( eSide, false );
			break;
		case "Won":
			if ( bBattleOn )
			{
				EndBattle( eSide == m_eLocalSide );
			}
			break;
		case "Lost":
		case "Surrender":
			if ( bBattleOn )
			{
				EndBattle( eSide != m_eLocalSide );
			}
			break;
		}
	}

	protected void EndBattle( bool bLocalVictory )
	{
		if ( bLocalVictory )
		{
			m_battle.EndGameInVictory( false );
		}
		else
		{
			m_battle.EndGameInDefeat( false );
		}
	}
}

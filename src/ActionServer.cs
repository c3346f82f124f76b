using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

/// <summary>
/// The client of the action server, which pairs players for multiplayer battles and passes their
/// messages to each other. Start opens a session that runs as a coroutine of the Game: it connects
/// over UDP (ClientConnectionUDP) to the server that MainServerCommunications' ActionServerInfo
/// names, asks to be paired (automatch for the player's side, or a private duel by SharedState's
/// password), exchanges with the opponent the shop data that Battle.LateInitEverythingForMultiplayer
/// needs (which restarts Global.NetRandom on both peers alike), and then passes the
/// NetworkManager's frames both ways. One session runs at a time; a new Game (a new scene) ends the previous
/// scene's one.
/// </summary>
public class ActionServer
{
	public enum EState
	{
		Undefined,				// No session, or waiting for the action server's address.
		Connecting,				// Opening the connection.
		Initializing,			// Asked to be paired; no answer yet.
		WaitingForOpponent,
		Starting,				// Paired; both peers send their setup.
		Playing,
	}

	// Lines to the server: "Pair|side|Auto" or "Pair|side|Private|password", "Ping", "Bye", and
	// for the opponent "Setup|shop data" and "Frames|frames". From it: "Waiting", "Paired|seed",
	// "Pong", "Bye", "OpponentLeft" and the opponent's lines.
	protected const char Separator = '|';
	protected const float PingInterval = 1f;

	protected static EState ms_eState = EState.Undefined;
	protected static ActionServer ms_sessionOwner;

	protected Game m_game;
	protected Battle m_battle;
	protected NetworkManager m_networkManager;
	protected ClientConnectionUDP m_connection;
	protected int m_nSession;
	protected bool m_bStopCommunications;
	protected bool m_bPlaying;
	protected bool m_bCancelLockConfirmed;
	protected bool m_bSetupSent;
	protected bool m_bByeSent;
	protected string m_strOpponentSetup;
	protected DateTime m_timeLastReceived;
	protected DateTime m_timeLastPing;

	public ActionServer( Game game )
	{
		m_game = game;

		if ( ms_sessionOwner != null )
		{
			ms_sessionOwner.EndSession();
		}
	}

	/// <summary>
	/// The state of the running session.
	/// </summary>
	public static EState State
	{
		get { return ms_eState; }
	}

	/// <summary>
	/// True when no session runs, so that Start may start one: before the first, and once a
	/// session has ended (stopped, connection lost, opponent gone).
	/// </summary>
	public static bool StartCoRoutime
	{
		get { return ms_sessionOwner == null; }
	}

	public static bool IsWaitingForOpponent()
	{
		return ms_eState == EState.WaitingForOpponent;
	}

	/// <summary>
	/// Set to end the session (the player cancelled, or connecting takes too long).
	/// </summary>
	public bool StopCommunications
	{
		get { return m_bStopCommunications; }
		set { m_bStopCommunications = value; }
	}

	/// <summary>
	/// True while the match is on; set to false when the player leaves it, so that the session
	/// sends the last commands and says goodbye.
	/// </summary>
	public bool Playing
	{
		get { return m_bPlaying; }
		set { m_bPlaying = value; }
	}

	/// <summary>
	/// Cancelling is possible until an opponent is found.
	/// </summary>
	public bool IsCancelEnabled()
	{
		return ms_eState != EState.Starting && ms_eState != EState.Playing;
	}

	/// <summary>
	/// The waiting screen confirms that its cancel button is off; only then does the session
	/// commit to the match by sending its setup to the opponent.
	/// </summary>
	public void ConfirmCancelIsLocked()
	{
		m_bCancelLockConfirmed = true;
	}

	/// <summary>
	/// Starts a session for the current battle if none runs.
	/// </summary>
	public void Start()
	{
		if ( ms_sessionOwner != null )
		{
			return;
		}

		m_battle = m_game.StageManager.StageCurrent as Battle;
		m_networkManager = m_battle.NetworkManager;
		m_bStopCommunications = false;
		m_bPlaying = false;
		m_bByeSent = false;
		m_nSession++;

		ms_sessionOwner = this;
		ms_eState = EState.Undefined;
		m_game.StartCoroutine( Communicate( m_nSession ) );
	}

	protected bool IsSessionOn( int nSession )
	{
		return ms_sessionOwner == this && m_nSession == nSession;
	}

	protected IEnumerator Communicate( int nSession )
	{
		MainServerCommunications.ActionServerInfo info = m_game.MainServerCommunications.GetActionServerInfo();
		if ( info == null )
		{
			m_game.MainServerCommunications.RequestUpdateActionServerInfo();
		}
		while ( info == null && !m_bStopCommunications && IsSessionOn( nSession ) )
		{
			yield return null;
			info = m_game.MainServerCommunications.GetActionServerInfo();
		}

		if ( info != null && !m_bStopCommunications && IsSessionOn( nSession ) )
		{
			ms_eState = EState.Connecting;
			Connect( info );
			if ( m_connection != null )
			{
				RequestPairing();
			}
		}

		while ( m_connection != null && !m_bStopCommunications && IsSessionOn( nSession ) )
		{
			ReceiveLines();
			if ( m_connection == null )
			{
				break;
			}

			if ( ms_eState == EState.Starting )
			{
				if ( m_bCancelLockConfirmed && !m_bSetupSent )
				{
					Send( "Setup" + Separator + m_game.SharedState.ItemManager.GetDataString() );
					m_bSetupSent = true;
				}
				if ( m_bSetupSent && m_strOpponentSetup != null )
				{
					BeginMatch();
				}
			}

			if ( ms_eState == EState.Playing && !m_bByeSent )
			{
				if ( !m_bPlaying )
				{
					// Leaving: the last commands go out, then goodbye; the server's "Bye" ends the
					// session once everything before it has arrived.
					m_networkManager.PublishPendingCommands();
					SendFrames();
					Send( "Bye" );
					m_bByeSent = true;
				}
				else
				{
					SendFrames();
				}
			}

			if ( !m_bByeSent && ( DateTime.UtcNow - m_timeLastPing ).TotalSeconds >= PingInterval )
			{
				Send( "Ping" );
				m_timeLastPing = DateTime.UtcNow;
			}

			if ( ( DateTime.UtcNow - m_timeLastReceived ).TotalSeconds > Global.Consts.ActionServer.MaxTimeBetweenPings
				|| m_connection.State == Connection.EState.Disconnected )
			{
				if ( Global.Consts.DetailedLogs ) { Global.Log( "ActionServer: connection lost." ); }
				break;
			}

			yield return null;
		}

		if ( IsSessionOn( nSession ) )
		{
			EndSession();
		}
	}

	protected void Connect( MainServerCommunications.ActionServerInfo info )
	{
		try
		{
			IPEndPoint serverEndPoint = new IPEndPoint( IPAddress.Parse( info.Address ), info.Port );
			UdpClient udpClient = new UdpClient();
			udpClient.Connect( serverEndPoint );
			m_connection = new ClientConnectionUDP( Guid.NewGuid().ToString( "N" ), udpClient, serverEndPoint );
			m_timeLastReceived = DateTime.UtcNow;
			m_timeLastPing = DateTime.UtcNow;
		}
		catch ( Exception e )
		{
			if ( Global.Consts.DetailedLogs ) { Global.LogExceptionInfo( e, "ActionServer.Connect" ); }
			m_connection = null;
		}
	}

	/// <summary>
	/// Asks to be paired: by password for a private duel, otherwise with anyone of the other side.
	/// </summary>
	protected void RequestPairing()
	{
		SharedState sharedState = m_game.SharedState;
		string strMatch = sharedState.UsePrivatePassword ? "Private" + Separator + sharedState.PrivatePassword : "Auto";
		Send( "Pair" + Separator + sharedState.Side + Separator + strMatch );

		m_bCancelLockConfirmed = false;
		m_bSetupSent = false;
		m_strOpponentSetup = null;
		ms_eState = EState.Initializing;
	}

	protected void ReceiveLines()
	{
		foreach ( string strLine in m_connection.AllReceivedLines() )
		{
			m_timeLastReceived = DateTime.UtcNow;
			if ( Global.Consts.DetailedLogs ) { Global.Log( "ActionServer received: " + strLine ); }

			string[] arrParts = strLine.Split( new char[] { Separator }, 2 );
			switch ( arrParts[ 0 ] )
			{
			case "Waiting":
				if ( ms_eState == EState.Initializing )
				{
					ms_eState = EState.WaitingForOpponent;
				}
				break;
			case "Paired":
				ms_eState = EState.Starting;
				break;
			case "Setup":
				m_strOpponentSetup = arrParts[ 1 ];
				break;
			case "Frames":
				m_networkManager.ReceivedOpponentFrames( arrParts[ 1 ] );
				break;
			case "OpponentLeft":
				if ( ms_eState == EState.Playing )
				{
					// A match cannot go on alone: the session ends.
					EndSession();
					return;
				}
				// Before the match, find another opponent.
				RequestPairing();
				break;
			case "Bye":
				EndSession();
				return;
			}
		}
	}

	protected void BeginMatch()
	{
		// This also restarts Global.NetRandom, so both peers draw the same sequence from here on.
		m_battle.LateInitEverythingForMultiplayer( m_strOpponentSetup );
		m_networkManager.BeginMatch( m_game.SharedState.Side );
		m_bPlaying = true;
		ms_eState = EState.Playing;
	}

	protected void SendFrames()
	{
		string strFrames = m_networkManager.TakeFramesToSend();
		if ( strFrames != null )
		{
			Send( "Frames" + Separator + strFrames );
		}
	}

	protected void Send( string strLine )
	{
		m_connection.WriteLine( strLine );
	}

	/// <summary>
	/// Closes the connection (saying goodbye unless done) and lets a new session start.
	/// </summary>
	protected void EndSession()
	{
		if ( m_connection != null )
		{
			if ( !m_bByeSent )
			{
				Send( "Bye" );
				m_bByeSent = true;
			}
			m_connection.Disconnect();
			m_connection = null;
		}
		m_bPlaying = false;

		if ( ms_sessionOwner == this )
		{
			ms_sessionOwner = null;
			ms_eState = EState.Undefined;
		}
	}
}

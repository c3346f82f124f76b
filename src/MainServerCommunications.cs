using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's client of its main server, over HTTP. Messages (in-game transactions, tutorial
/// steps, finished battles, game starts, progress) are queued in SharedState's unsent-message
/// fields, so they are saved with it and outlive a restart, and are dropped once the server confirms
/// them. What the server answers (its clock, gifts, a new version's URL, the action server, a save)
/// is kept for the whole run, because every scene's Game makes its own instance.
/// </summary>
public class MainServerCommunications
{
	/// <summary>
	/// Where the action server is, how long players of each side wait there for an opponent, in
	/// seconds, and the private password that it was asked for.
	/// </summary>
	public class ActionServerInfo
	{
		public string Address;
		public int Port;
		public int OrderWaitTime;
		public int ChaosWaitTime;
		public string CompatiblePassword;
	}

	/// <summary>
	/// Set by OpenGraph when a Graph request completes; the first unsent Open Graph message is then
	/// dropped and the next one is posted.
	/// </summary>
	public static bool m_bOpenGraphMessageDelivered;

	public event EventHandler<CountriesWithScoresRetrievedEventArgs> CountriesWithScoresRetrieved;
	public event EventHandler<CountriesWithScoresRetrievalErrorOccuredEventArgs> CountriesWithScoresRetrievalErrorOccured;
	public event EventHandler<CountryCitiesWithScoresRetrievedEventArgs> CountryCitiesWithScoresRetrieved;
	public event EventHandler<CountryCitiesWithScoresRetrievalErrorOccuredEventArgs> CountryCitiesWithScoresRetrievalErrorOccured;

	/// <summary>
	/// The server's base URL, from the address and port in Consts; a test points it at its own server.
	/// </summary>
	public static string ServerURL
	{
		get { return ms_strServerURL; }
		set { ms_strServerURL = value; }
	}

	public MainServerCommunications( Game game )
	{
		m_game = game;
		m_game.StartCoroutine( SendMessages() );
	}

	public void SendIngameTransactionMessage( string strScreen, string strAction, string strItem, string strDetail, int nAmount, string strCurrency )
	{
		QueueMessage( "Transaction", "screen", strScreen, "action", strAction, "item", strItem, "detail", strDetail,
			"amount", nAmount.ToString(), "currency", strCurrency );
	}

	public void SendTutorialStepMessage( string strStep )
	{
		QueueMessage( "TutorialStep", "step", strStep );
	}

	/// <summary>
	/// The battle's side, type, map, result and length, and where the player is, so that the server
	/// can score multiplayer victories by country and city.
	/// </summary>
	public void SendBattleFinishedMessage()
	{
		SharedState sharedState = m_game.SharedState;
		QueueMessage( "BattleFinished", "side", sharedState.Side.ToString(), "gametype", sharedState.GameType.ToString(),
			"map", sharedState.MapNumber.ToString(), "result", sharedState.LastGame.ToString(),
			"seconds", sharedState.TotalSecondsPlayed.ToInt().ToString(),
			"country", sharedState.LastKnownDeviceLocationCountry, "city", sharedState.LastKnownDeviceLocationCity );
	}

	public void NotifyGameStarted()
	{
		QueueMessage( "GameStarted", "side", m_game.SharedState.Side.ToString() );
	}

	/// <summary>
	/// Sends the save as the server keeps it. Only the newest save matters, so an older one that is
	/// still unsent is replaced.
	/// </summary>
	public void SendProgressUpdate()
	{
		RemoveUnsentMessages( strMessage => strMessage.Contains( "&type=Progress&" ) );

		// The message takes its id before the save is made, so a game restored from this save
		// counts on past it; the server gives the save to a game whose next id is not past it.
		int nID = m_game.SharedState.NextSendMessageID++;
		QueueMessage( nID, "Progress", "save", m_game.SharedStateManager.GetSharedStateDataForSending() );
	}

	/// <summary>
	/// Stops talking to the server before quitting; what is still queued is sent on the next start.
	/// </summary>
	public static void StopSending()
	{
		ms_bStopSending = true;
	}

	public bool HaveValidServerTime()
	{
		return ms_bHaveServerTime;
	}

	/// <summary>
	/// The server's clock (UTC) as of its last answer, moved on by the time passed since.
	/// </summary>
	public DateTime GetServerTime()
	{
		return ms_serverTime.AddSeconds( Time.realtimeSinceStartup - ms_fServerTimeReceivedAt );
	}

	/// <summary>
	/// All the gifts that the server holds for the player, "G:100;D:5;" (currency letter, amount);
	/// SharedState.ReceivedGifts lists the ones given, in the same order.
	/// </summary>
	public string GetGifts()
	{
		return ms_strGifts;
	}

	public string GetNewVersionURL()
	{
		return ms_strNewVersionURL;
	}

	/// <summary>
	/// Null until the server has told where the action server is.
	/// </summary>
	public ActionServerInfo GetActionServerInfo()
	{
		return ms_actionServerInfo;
	}

	public void RequestUpdateActionServerInfo()
	{
		if( !m_bActionServerInfoRequestRunning )
		{
			m_bActionServerInfoRequestRunning = true;
			m_game.StartCoroutine( RequestActionServerInfo() );
		}
	}

	/// <summary>
	/// Forgets the action server (e.g. it was asked for another private password) and asks again.
	/// </summary>
	public void ForceResetActionServerInfo()
	{
		ms_actionServerInfo = null;
		RequestUpdateActionServerInfo();
	}

	/// <summary>
	/// Tells the server the player's Facebook ID and email, once known; its answer says whether the
	/// game may publish on Facebook for the player.
	/// </summary>
	public void CheckFacebookIDandEmail()
	{
		if( m_game.SharedState.FacebookID.Length == 0 )
		{
			ms_bCanPublishOnFacebook = false;
			return;
		}
		m_game.StartCoroutine( RequestFacebookCheck( m_game.SharedState.FacebookID, m_game.SharedState.FacebookEmail ) );
	}

	public bool CanPublishOnFacebook()
	{
		return ms_bCanPublishOnFacebook;
	}

	public void StartGetCountriesWithScores( ESide eSide )
	{
		m_game.StartCoroutine( RequestCountriesWithScores( eSide ) );
	}

	public void StartGetCountryCitiesWithScores( string strCountry, ESide eSide )
	{
		m_game.StartCoroutine( RequestCountryCitiesWithScores( strCountry, eSide ) );
	}

	/// <summary>
	/// A message is one line "id=N&amp;type=T&amp;time=...&amp;key=value..." with its values escaped,
	/// so that neither the line end nor Consts.MainServerCommunications.MessagesSeparator can occur in it.
	/// </summary>
	protected void QueueMessage( string strType, params string[] aKeysAndValues )
	{
		int nID = m_game.SharedState.NextSendMessageID++;
		QueueMessage( nID, strType, aKeysAndValues );
	}

	protected void QueueMessage( int nID, string strType, params string[] aKeysAndValues )
	{
		SharedState sharedState = m_game.SharedState;
		StringBuilder message = new StringBuilder();
		message.Append( "id=" ).Append( nID );
		message.Append( "&type=" ).Append( strType );
		message.Append( "&time=" ).Append( Global.Math.GetUnixTimestamp() );
		for( int i = 0; i < aKeysAndValues.Length; i += 2 )
		{
			message.Append( '&' ).Append( aKeysAndValues[ i ] ).Append( '=' ).Append( Escape( aKeysAndValues[ i + 1 ] ) );
		}

		sharedState.UnsentServerMessagesList.AddLast( message.ToString() );
		UpdateUnsentServerMessages();
	}

	/// <summary>
	/// Drops the queued messages that match and gives how many were dropped.
	/// </summary>
	protected int RemoveUnsentMessages( Predicate<string> match )
	{
		int nRemoved = 0;
		LinkedList<string> messages = m_game.SharedState.UnsentServerMessagesList;
		LinkedListNode<string> node = messages.First;
		while( node != null )
		{
			LinkedListNode<string> next = node.Next;
			if( match( node.Value ) )
			{
				messages.Remove( node );
				nRemoved++;
			}
			node = next;
		}
		return nRemoved;
	}

	/// <summary>
	/// The flat string is what SharedStateManager saves; it is rebuilt whenever the list changes.
	/// </summary>
	protected void UpdateUnsentServerMessages()
	{
		SharedState sharedState = m_game.SharedState;
		sharedState.UnsentServerMessages = string.Join( Global.Consts.MainServerCommunications.MessagesSeparator, sharedState.UnsentServerMessagesList );
	}

	/// <summary>
	/// Runs as long as this scene's Game: sends what is queued, or asks for news once the last answer
	/// is old; while the server does not answer, the messages stay queued and are sent again later.
	/// </summary>
	protected IEnumerator SendMessages()
	{
		while( !ms_bStopSending )
		{
			DeliverOpenGraphMessages();

			bool bAnswerIsOld = !ms_bHaveServerTime ||
				Time.realtimeSinceStartup - ms_fServerTimeReceivedAt >= Global.Consts.MainServerCommunications.RefreshInterval;
			if( m_game.SharedState.UnsentServerMessagesList.Count > 0 || bAnswerIsOld )
			{
				SharedState sharedState = m_game.SharedState;
				WWW www = new WWW( GetURL( "messages" ) + "&next=" + sharedState.NextSendMessageID,
					Encoding.UTF8.GetBytes( string.Join( "\n", sharedState.UnsentServerMessagesList ) ) );
				yield return www;

				if( www.error == null )
				{
					OnMessagesAnswer( ReadAnswer( www.text ) );
				}
				else if( !m_bServerDown )
				{
					Debug.Log( "Main server: " + www.error + "; messages stay queued until it answers" );
				}
				m_bServerDown = www.error != null;
			}
			yield return new WaitForSeconds( Global.Consts.MainServerCommunications.SendInterval );
		}
	}

	protected void OnMessagesAnswer( Dictionary<string, string> answer )
	{
		SharedState sharedState = m_game.SharedState;

		// The server confirms by id every message it has got, also one that it had got before.
		HashSet<string> confirmedIDs = new HashSet<string>( GetValue( answer, "confirmed" ).Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) );
		sharedState.ServerReceivedMessagesCount += RemoveUnsentMessages( strMessage => confirmedIDs.Contains( GetMessageID( strMessage ) ) );
		UpdateUnsentServerMessages();

		ms_strGifts = GetValue( answer, "gifts" );
		ms_strNewVersionURL = GetValue( answer, "newversionurl" );

		// The server sends its last save only when it holds progress that this game has not seen
		// (a new install): it replaces the local state and is written at once.
		if( answer.ContainsKey( "save" ) )
		{
			m_game.SharedStateManager.LoadSharedStateFromServer( answer[ "save" ] );
			m_game.WriteSharedState();
		}
	}

	protected IEnumerator RequestActionServerInfo()
	{
		while( !ms_bStopSending )
		{
			string strPassword = m_game.SharedState.PrivatePassword;
			WWW www = new WWW( GetURL( "actionserver" ) + "&side=" + m_game.SharedState.Side.ToString() + "&password=" + Escape( strPassword ) );
			yield return www;

			if( www.error == null )
			{
				Dictionary<string, string> answer = ReadAnswer( www.text );
				ActionServerInfo info = new ActionServerInfo();
				info.Address = GetValue( answer, "address" );
				info.Port = int.Parse( GetValue( answer, "port" ) );
				info.OrderWaitTime = int.Parse( GetValue( answer, "orderwait" ) );
				info.ChaosWaitTime = int.Parse( GetValue( answer, "chaoswait" ) );
				info.CompatiblePassword = GetValue( answer, "password" );

				// The password may have changed while asking: then ask again for the new one.
				if( info.CompatiblePassword == m_game.SharedState.PrivatePassword )
				{
					ms_actionServerInfo = info;
					break;
				}
			}
			else
			{
				yield return new WaitForSeconds( Global.Consts.MainServerCommunications.SendInterval );
			}
		}
		m_bActionServerInfoRequestRunning = false;
	}

	protected IEnumerator RequestFacebookCheck( string strFacebookID, string strFacebookEmail )
	{
		WWW www = new WWW( GetURL( "facebook" ) + "&id=" + Escape( strFacebookID ) + "&email=" + Escape( strFacebookEmail ) );
		yield return www;

		if( www.error == null )
		{
			ms_bCanPublishOnFacebook = GetValue( ReadAnswer( www.text ), "facebook" ) == "1";
		}
	}

	protected IEnumerator RequestCountriesWithScores( ESide eSide )
	{
		WWW www = new WWW( GetURL( "countries" ) + "&side=" + eSide.ToString() );
		yield return www;

		if( www.error == null )
		{
			string[] strCountries;
			int[] nCountryScores;
			ReadScores( GetValue( ReadAnswer( www.text ), "countries" ), out strCountries, out nCountryScores );
			EventHandlerExtensions.SafeRaise( CountriesWithScoresRetrieved, this, new CountriesWithScoresRetrievedEventArgs( eSide, strCountries, nCountryScores ) );
		}
		else
		{
			EventHandlerExtensions.SafeRaise( CountriesWithScoresRetrievalErrorOccured, this, new CountriesWithScoresRetrievalErrorOccuredEventArgs( eSide, www.error ) );
		}
	}

	protected IEnumerator RequestCountryCitiesWithScores( string strCountry, ESide eSide )
	{
		WWW www = new WWW( GetURL( "cities" ) + "&side=" + eSide.ToString() + "&country=" + Escape( strCountry ) );
		yield return www;

		if( www.error == null )
		{
			string[] strCities;
			int[] nCityScores;
			ReadScores( GetValue( ReadAnswer( www.text ), "cities" ), out strCities, out nCityScores );
			EventHandlerExtensions.SafeRaise( CountryCitiesWithScoresRetrieved, this, new CountryCitiesWithScoresRetrievedEventArgs( strCountry, eSide, strCities, nCityScores ) );
		}
		else
		{
			EventHandlerExtensions.SafeRaise( CountryCitiesWithScoresRetrievalErrorOccured, this, new CountryCitiesWithScoresRetrievalErrorOccuredEventArgs( strCountry, eSide, www.error ) );
		}
	}

	/// <summary>
	/// Posts the first unsent Open Graph message while the player may publish on Facebook, and drops
	/// it once OpenGraph reports it delivered.
	/// </summary>
	protected void DeliverOpenGraphMessages()
	{
		List<OpenGraphMessage> messages = m_game.SharedState.UnsentOpenGraphMessages;
		if( m_bOpenGraphMessageDelivered )
		{
			m_bOpenGraphMessageDelivered = false;
			m_bOpenGraphMessagePosted = false;
			if( messages.Count > 0 )
			{
				messages.RemoveAt( 0 );
			}
		}
		if( !m_bOpenGraphMessagePosted && messages.Count > 0 && CanPublishOnFacebook() )
		{
			m_bOpenGraphMessagePosted = true;
			OpenGraph.SendData( messages[ 0 ].Aggregation, messages[ 0 ].Parameters );
		}
	}

	protected string GetURL( string strRequest )
	{
		return ms_strServerURL + strRequest + "?device=" + Escape( m_game.GetDeviceUniqueID() );
	}

	/// <summary>
	/// An answer is lines "key=value"; time= (the server's clock, Unix milliseconds) comes with every one.
	/// </summary>
	protected static Dictionary<string, string> ReadAnswer( string strAnswer )
	{
		Dictionary<string, string> answer = new Dictionary<string, string>();
		foreach( string strLine in strAnswer.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ) )
		{
			int nEquals = strLine.IndexOf( '=' );
			if( nEquals > 0 )
			{
				answer[ strLine.Substring( 0, nEquals ) ] = strLine.Substring( nEquals + 1 ).TrimEnd( '\r' );
			}
		}

		long lServerTime;
		if( long.TryParse( GetValue( answer, "time" ), out lServerTime ) )
		{
			ms_serverTime = ms_unixEpoch.AddMilliseconds( lServerTime );
			ms_fServerTimeReceivedAt = Time.realtimeSinceStartup;
			ms_bHaveServerTime = true;
		}
		return answer;
	}

	/// <summary>
	/// Reads "Name|score|Name|score", the form that the scores are kept in.
	/// </summary>
	protected static void ReadScores( string strScores, out string[] strNames, out int[] nScores )
	{
		string[] strParts = strScores.Split( new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
		strNames = new string[ strParts.Length / 2 ];
		nScores = new int[ strParts.Length / 2 ];
		for( int i = 0; i < strNames.Length; i++ )
		{
			strNames[ i ] = strParts[ 2 * i ];
			nScores[ i ] = int.Parse( strParts[ 2 * i + 1 ] );
		}
	}

	protected static string GetMessageID( string strMessage )
	{
		int nEnd = strMessage.IndexOf( '&' );
		return strMessage.Substring( "id=".Length, nEnd - "id=".Length );
	}

	protected static string GetValue( Dictionary<string, string> answer, string strKey )
	{
		string strValue;
		return answer.TryGetValue( strKey, out strValue ) ? strValue : string.Empty;
	}

	protected static string Escape( string strValue )
	{
		return strValue == null ? string.Empty : Uri.EscapeDataString( strValue );
	}

	protected static readonly DateTime ms_unixEpoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

	protected Game m_game;
	protected bool m_bServerDown;
	protected bool m_bActionServerInfoRequestRunning;
	protected bool m_bOpenGraphMessagePosted;

	protected static string ms_strServerURL = "http://" + Global.Consts.MainServerCommunications.ServerAddress + ":" +
		Global.Consts.MainServerCommunications.ServerPort + "/";
	protected static bool ms_bStopSending;
	protected static bool ms_bHaveServerTime;
	protected static DateTime ms_serverTime;
	protected static float ms_fServerTimeReceivedAt;
	protected static string ms_strGifts = string.Empty;
	protected static string ms_strNewVersionURL = string.Empty;
	protected static bool ms_bCanPublishOnFacebook;
	protected static ActionServerInfo ms_actionServerInfo;
}

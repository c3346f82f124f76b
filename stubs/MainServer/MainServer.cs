// Stand-in for the game's main server: the HTTP server on this machine that the game's MainServerCommunications talks to.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace MainServerStandIn
{
	/// <summary>
	/// Keeps in memory what the game sends (its messages, each device's last save, the multiplayer
	/// victories by country and city) and answers from it. Requests, each with device= (the game's
	/// device id) where it matters:
	///   messages?device=&amp;next=      body: the queued messages, one a line, each "id=N&amp;type=T&amp;key=value..."
	///                                   with escaped values; answers confirmed=, gifts=, newversionurl=
	///                                   and save= (the last save, when the game's counter next= is not past it)
	///   actionserver?side=&amp;password=   answers address=, port=, orderwait=, chaoswait=, password=
	///   countries?side=                 answers countries=Name|score|Name|score...
	///   cities?side=&amp;country=          answers cities=Name|score...
	///   facebook?device=&amp;id=&amp;email=    answers facebook=1 once it holds a Facebook ID for the device
	/// Every answer is lines key=value and starts with time= (the server's clock, Unix milliseconds).
	/// </summary>
	public class MainServer
	{
		public const int DefaultPort = 18080;
		public const int DefaultActionServerPort = 18081;

		protected static readonly DateTime ms_unixEpoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

		/// <summary>
		/// The server's clock, sent with every answer.
		/// </summary>
		public Func<DateTime> Clock = () => DateTime.UtcNow;
		public string NewVersionURL = string.Empty;

		protected readonly int m_nPort;
		protected readonly int m_nActionServerPort;
		protected HttpListener m_listener;
		protected Thread m_thread;
		protected readonly object m_lock = new object();

		protected readonly List<Dictionary<string, string>> m_messages = new List<Dictionary<string, string>>();
		protected readonly HashSet<string> m_receivedLines = new HashSet<string>();
		protected readonly List<string> m_gifts = new List<string>();
		protected readonly Dictionary<string, string> m_lastSaves = new Dictionary<string, string>();
		protected readonly Dictionary<string, int> m_lastSaveCounters = new Dictionary<string, int>();
		protected readonly Dictionary<string, string> m_facebookIDs = new Dictionary<string, string>();
		protected readonly Dictionary<string, string> m_facebookEmails = new Dictionary<string, string>();
		// Keyed by side, and for cities by side and country.
		protected readonly Dictionary<string, Dictionary<string, int>> m_countryScores = new Dictionary<string, Dictionary<string, int>>();
		protected readonly Dictionary<string, Dictionary<string, int>> m_cityScores = new Dictionary<string, Dictionary<string, int>>();

		public MainServer( int nPort, int nActionServerPort )
		{
			m_nPort = nPort;
			m_nActionServerPort = nActionServerPort;
		}

		public int Port
		{
			get { return m_nPort; }
		}

		public void Start()
		{
			m_listener = new HttpListener();
			m_listener.Prefixes.Add( "http://127.0.0.1:" + m_nPort + "/" );
			m_listener.Start();

			m_thread = new Thread( Serve );
			m_thread.IsBackground = true;
			m_thread.Start();
		}

		public void Stop()
		{
			m_listener.Close();
			m_thread.Join();
		}

		/// <summary>
		/// A gift is a currency letter and an amount, e.g. "G:100" or "D:5"; every player gets all of them.
		/// </summary>
		public void AddGift( string strGift )
		{
			lock( m_lock )
			{
				m_gifts.Add( strGift );
			}
		}

		/// <summary>
		/// Copies of the messages kept so far, in the order received; each holds its fields and "device".
		/// </summary>
		public List<Dictionary<string, string>> GetMessages()
		{
			lock( m_lock )
			{
				List<Dictionary<string, string>> messages = new List<Dictionary<string, string>>();
				foreach( Dictionary<string, string> message in m_messages )
				{
					messages.Add( new Dictionary<string, string>( message ) );
				}
				return messages;
			}
		}

		public string GetLastSave( string strDevice )
		{
			lock( m_lock )
			{
				string strSave;
				return m_lastSaves.TryGetValue( strDevice, out strSave ) ? strSave : null;
			}
		}

		protected void Serve()
		{
			while( true )
			{
				HttpListenerContext context;
				try
				{
					context = m_listener.GetContext();
				}
				catch( Exception )
				{
					// The listener was closed by Stop.
					return;
				}
				Answer( context );
			}
		}

		protected void Answer( HttpListenerContext context )
		{
			NameValueCollection query = context.Request.QueryString;
			string strBody;
			using( StreamReader reader = new StreamReader( context.Request.InputStream, Encoding.UTF8 ) )
			{
				strBody = reader.ReadToEnd();
			}

			string strRequest = context.Request.Url.AbsolutePath.Trim( '/' );
			StringBuilder answer = new StringBuilder();
			int nStatus = 200;
			lock( m_lock )
			{
				DateTime now = Clock().ToUniversalTime();
				AppendLine( answer, "time", ( (long)( now - ms_unixEpoch ).TotalMilliseconds ).ToString() );
				switch( strRequest )
				{
					case "messages":
						AnswerMessages( GetValue( query, "device" ), GetValue( query, "next" ), strBody, answer );
						break;
					case "actionserver":
						AppendLine( answer, "address", "127.0.0.1" );
						AppendLine( answer, "port", m_nActionServerPort.ToString() );
						// The stand-in keeps no queue of players, so it reports no waiting time.
						AppendLine( answer, "orderwait", "0" );
						AppendLine( answer, "chaoswait", "0" );
						AppendLine( answer, "password", GetValue( query, "password" ) );
						break;
					case "countries":
						AppendLine( answer, "countries", SerializeScores( GetScores( m_countryScores, GetValue( query, "side" ) ) ) );
						break;
					case "cities":
						AppendLine( answer, "cities", SerializeScores( GetScores( m_cityScores, GetValue( query, "side" ) + "|" + GetValue( query, "country" ) ) ) );
						break;
					case "facebook":
						AnswerFacebook( GetValue( query, "device" ), GetValue( query, "id" ), GetValue( query, "email" ), answer );
						break;
					default:
						nStatus = 404;
						break;
				}
			}
			Console.WriteLine( "[main server] " + strRequest + " " + context.Request.Url.Query + " -> " + nStatus );

			byte[] data = Encoding.UTF8.GetBytes( answer.ToString() );
			context.Response.StatusCode = nStatus;
			context.Response.ContentType = "text/plain; charset=utf-8";
			context.Response.ContentLength64 = data.Length;
			context.Response.OutputStream.Write( data, 0, data.Length );
			context.Response.OutputStream.Close();
		}

		/// <summary>
		/// Every message with an id is confirmed, also one received before (the game sends again what
		/// it has no confirmation for), but each is kept once.
		/// </summary>
		protected void AnswerMessages( string strDevice, string strNext, string strBody, StringBuilder answer )
		{
			List<string> confirmed = new List<string>();
			foreach( string strLine in strBody.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ) )
			{
				Dictionary<string, string> fields = ParseMessage( strLine );
				if( !fields.ContainsKey( "id" ) )
				{
					continue;
				}
				confirmed.Add( fields[ "id" ] );
				if( !m_receivedLines.Add( strDevice + "\n" + strLine ) )
				{
					continue;
				}
				fields[ "device" ] = strDevice;
				m_messages.Add( fields );
				Console.WriteLine( "[main server] " + strDevice + ": " + strLine.Substring( 0, Math.Min( strLine.Length, 200 ) ) );
				KeepMessage( strDevice, fields );
			}
			AppendLine( answer, "confirmed", string.Join( ",", confirmed ) );

			StringBuilder gifts = new StringBuilder();
			foreach( string strGift in m_gifts )
			{
				gifts.Append( strGift ).Append( ';' );
			}
			AppendLine( answer, "gifts", gifts.ToString() );

			if( NewVersionURL.Length > 0 )
			{
				AppendLine( answer, "newversionurl", NewVersionURL );
			}

			// The save's counter is the id of the message that brought it, and the save holds the id after
			// it; a game whose next id is not past the counter (a new install) has not seen that progress
			// and gets the save.
			int nNext;
			if( m_lastSaves.ContainsKey( strDevice ) && int.TryParse( strNext, out nNext ) && m_lastSaveCounters[ strDevice ] >= nNext )
			{
				AppendLine( answer, "save", m_lastSaves[ strDevice ] );
			}
		}

		protected void KeepMessage( string strDevice, Dictionary<string, string> fields )
		{
			string strType = GetValue( fields, "type" );
			if( strType == "Progress" )
			{
				m_lastSaves[ strDevice ] = GetValue( fields, "save" );
				m_lastSaveCounters[ strDevice ] = int.Parse( fields[ "id" ] );
			}
			else if( strType == "BattleFinished" )
			{
				// A multiplayer victory scores a point for the player's country and city on its side.
				string strSide = GetValue( fields, "side" );
				string strCountry = GetValue( fields, "country" );
				string strCity = GetValue( fields, "city" );
				if( GetValue( fields, "result" ) == "Victory" && GetValue( fields, "gametype" ) == "Multiplayer" && strCountry.Length > 0 )
				{
					AddScore( GetScores( m_countryScores, strSide ), strCountry );
					if( strCity.Length > 0 )
					{
						AddScore( GetScores( m_cityScores, strSide + "|" + strCountry ), strCity );
					}
				}
			}
		}

		protected void AnswerFacebook( string strDevice, string strFacebookID, string strEmail, StringBuilder answer )
		{
			if( strFacebookID.Length > 0 )
			{
				m_facebookIDs[ strDevice ] = strFacebookID;
				m_facebookEmails[ strDevice ] = strEmail;
			}
			AppendLine( answer, "facebook", m_facebookIDs.ContainsKey( strDevice ) ? "1" : "0" );
		}

		protected static Dictionary<string, string> ParseMessage( string strLine )
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach( string strPair in strLine.Split( '&' ) )
			{
				int nEquals = strPair.IndexOf( '=' );
				if( nEquals > 0 )
				{
					fields[ strPair.Substring( 0, nEquals ) ] = Uri.UnescapeDataString( strPair.Substring( nEquals + 1 ) );
				}
			}
			return fields;
		}

		protected static Dictionary<string, int> GetScores( Dictionary<string, Dictionary<string, int>> scoresByKey, string strKey )
		{
			Dictionary<string, int> scores;
			if( !scoresByKey.TryGetValue( strKey, out scores ) )
			{
				scores = new Dictionary<string, int>();
				scoresByKey.Add( strKey, scores );
			}
			return scores;
		}

		protected static void AddScore( Dictionary<string, int> scores, string strName )
		{
			int nScore;
			scores.TryGetValue( strName, out nScore );
			scores[ strName ] = nScore + 1;
		}

		protected static string SerializeScores( Dictionary<string, int> scores )
		{
			StringBuilder sb = new StringBuilder();
			foreach( KeyValuePair<string, int> score in scores )
			{
				if( sb.Length > 0 )
				{
					sb.Append( '|' );
				}
				sb.Append( score.Key ).Append( '|' ).Append( score.Value );
			}
			return sb.ToString();
		}

		protected static string GetValue( NameValueCollection values, string strKey )
		{
			return values[ strKey ] ?? string.Empty;
		}

		protected static string GetValue( Dictionary<string, string> values, string strKey )
		{
			string strValue;
			return values.TryGetValue( strKey, out strValue ) ? strValue : string.Empty;
		}

		protected static void AppendLine( StringBuilder answer, string strKey, string strValue )
		{
			answer.Append( strKey ).Append( '=' ).Append( strValue ).Append( '\n' );
		}
	}
}

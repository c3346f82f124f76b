using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// One message of a UDP connection (ConnectionUDP) as it travels in ASCII datagrams:
/// "S|client id|message number|fragment id|fragments count|data of the fragment" sends (a part
/// of) a message, "C|client id|message number|fragment id|fragments count" confirms it. Data
/// longer than MaxFragmentLength goes in several fragments, each sent, confirmed and resent on its
/// own. '%' and characters beyond ASCII travel as %XX of their UTF-8 bytes.
/// </summary>
public class MessageUDP
{
	public enum EMessageType
	{
		Invalid,
		Sending,
		Confirming,
	}

	public const int MaxFragmentLength = 1000;
	public static readonly TimeSpan ResendDelay = TimeSpan.FromMilliseconds( 500 );

	protected const char Separator = '|';
	protected const string TypeSending = "S";
	protected const string TypeConfirming = "C";

	protected EMessageType m_eMessageType = EMessageType.Invalid;
	protected string m_strUniqueClientID = string.Empty;
	protected int m_nMessageNumber;
	protected int m_nFragmentConfirmed;
	protected int m_nFragmentsCount = 1;
	protected string m_strData;
	protected string[] m_arrFragments;			// Encoded data of each fragment, null until received.
	protected bool[] m_arrFragmentConfirmed;
	protected DateTime m_timeLastSent = DateTime.MinValue;

	/// <summary>
	/// Reads a received datagram; IsValid tells whether it was one.
	/// </summary>
	public MessageUDP( string strLine )
	{
		string[] arrParts = strLine.Split( new char[] { Separator }, 6 );
		if ( arrParts.Length < 5 )
		{
			return;
		}

		EMessageType eType = EMessageType.Invalid;
		if ( arrParts[ 0 ] == TypeSending && arrParts.Length == 6 )
		{
			eType = EMessageType.Sending;
		}
		else if ( arrParts[ 0 ] == TypeConfirming && arrParts.Length == 5 )
		{
			eType = EMessageType.Confirming;
		}

		int nMessageNumber, nFragment, nFragmentsCount;
		if ( eType == EMessageType.Invalid || arrParts[ 1 ].Length == 0
			|| !int.TryParse( arrParts[ 2 ], NumberStyles.Integer, CultureInfo.InvariantCulture, out nMessageNumber )
			|| !int.TryParse( arrParts[ 3 ], NumberStyles.Integer, CultureInfo.InvariantCulture, out nFragment )
			|| !int.TryParse( arrParts[ 4 ], NumberStyles.Integer, CultureInfo.InvariantCulture, out nFragmentsCount )
			|| nFragmentsCount < 1 || nFragment < 0 || nFragment >= nFragmentsCount )
		{
			return;
		}

		m_eMessageType = eType;
		m_strUniqueClientID = arrParts[ 1 ];
		m_nMessageNumber = nMessageNumber;
		m_nFragmentConfirmed = nFragment;
		m_nFragmentsCount = nFragmentsCount;
		m_arrFragments = new string[ nFragmentsCount ];
		m_arrFragmentConfirmed = new bool[ nFragmentsCount ];
		if ( eType == EMessageType.Sending )
		{
			m_arrFragments[ nFragment ] = arrParts[ 5 ];
		}
	}

	/// <summary>
	/// Confirms the reception of one fragment of a fragmented message.
	/// </summary>
	public MessageUDP( string strUniqueClientID, int nMessageNumber, int nFragmentConfirmed, int nFragmentsCount )
	{
		m_eMessageType = EMessageType.Confirming;
		m_strUniqueClientID = strUniqueClientID;
		m_nMessageNumber = nMessageNumber;
		m_nFragmentConfirmed = nFragmentConfirmed;
		m_nFragmentsCount = nFragmentsCount;
		m_arrFragments = new string[ nFragmentsCount ];
		m_arrFragmentConfirmed = new bool[ nFragmentsCount ];
	}

	/// <summary>
	/// Confirms the reception of a whole message.
	/// </summary>
	public MessageUDP( string strUniqueClientID, int nMessageNumber ) : this( strUniqueClientID, nMessageNumber, 0, 1 )
	{
	}

	/// <summary>
	/// A message to send, cut into fragments when its data is long.
	/// </summary>
	public MessageUDP( string strUniqueClientID, int nMessageNumber, string strData )
	{
		m_eMessageType = EMessageType.Sending;
		m_strUniqueClientID = strUniqueClientID;
		m_nMessageNumber = nMessageNumber;
		m_strData = strData;

		string strEncoded = Encode( strData );
		m_nFragmentsCount = Math.Max( 1, ( strEncoded.Length + MaxFragmentLength - 1 ) / MaxFragmentLength );
		m_arrFragments = new string[ m_nFragmentsCount ];
		m_arrFragmentConfirmed = new bool[ m_nFragmentsCount ];
		for ( int nFragment = 0; nFragment < m_nFragmentsCount; nFragment++ )
		{
			int nStart = nFragment * MaxFragmentLength;
			m_arrFragments[ nFragment ] = strEncoded.Substring( nStart, Math.Min( MaxFragmentLength, strEncoded.Length - nStart ) );
		}
	}

	public EMessageType MessageType
	{
		get { return m_eMessageType; }
	}

	public string UniqueClientID
	{
		get { return m_strUniqueClientID; }
	}

	public int MessageNumber
	{
		get { return m_nMessageNumber; }
	}

	/// <summary>
	/// The fragment that this datagram carries (Sending) or confirms (Confirming).
	/// </summary>
	public int FragmentConfirmed
	{
		get { return m_nFragmentConfirmed; }
	}

	public int FragmentsCount
	{
		get { return m_nFragmentsCount; }
	}

	/// <summary>
	/// The whole data; null while fragments are missing.
	/// </summary>
	public string Data
	{
		get
		{
			if ( m_strData == null && m_eMessageType == EMessageType.Sending && IsCompletelyReceived() )
			{
				m_strData = Decode( string.Concat( m_arrFragments ) );
			}
			return m_strData;
		}
	}

	public bool IsValid()
	{
		return m_eMessageType != EMessageType.Invalid;
	}

	public bool IsDataFragmented()
	{
		return m_nFragmentsCount > 1;
	}

	public bool IsCompletelyReceived()
	{
		foreach ( string strFragment in m_arrFragments )
		{
			if ( strFragment == null )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// ConnectionUDP asks this when a confirmation arrives: a whole message is then sent, a
	/// fragmented one once every fragment is confirmed.
	/// </summary>
	public bool IsCompletelySent()
	{
		if ( !IsDataFragmented() )
		{
			return true;
		}
		foreach ( bool bConfirmed in m_arrFragmentConfirmed )
		{
			if ( !bConfirmed )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The fragments still unconfirmed, the ones that a (re)send puts on the wire.
	/// </summary>
	public IEnumerable<int> AllFragmentIDs()
	{
		for ( int nFragment = 0; nFragment < m_nFragmentsCount; nFragment++ )
		{
			if ( !m_arrFragmentConfirmed[ nFragment ] )
			{
				yield return nFragment;
			}
		}
	}

	public void RemoveFragmentAfterConfirmation( int nFragment )
	{
		if ( nFragment >= 0 && nFragment < m_nFragmentsCount )
		{
			m_arrFragmentConfirmed[ nFragment ] = true;
		}
	}

	public string GetMessageFragmentData( int nFragment )
	{
		return m_arrFragments[ nFragment ];
	}

	public void ReceivedNewFragment( int nFragment, string strData )
	{
		if ( nFragment >= 0 && nFragment < m_nFragmentsCount && m_arrFragments[ nFragment ] == null )
		{
			m_arrFragments[ nFragment ] = strData;
		}
	}

	public bool NeedsResending()
	{
		return DateTime.UtcNow - m_timeLastSent >= ResendDelay;
	}

	public void DelayResending()
	{
		m_timeLastSent = DateTime.UtcNow;
	}

	public string GetEncodedMessageFragment( int nFragmentID )
	{
		return GetHeader( nFragmentID, m_nFragmentsCount ) + Separator + m_arrFragments[ nFragmentID ];
	}

	/// <summary>
	/// The message in one datagram: a confirmation, or all the data of a message to send.
	/// </summary>
	public string GetFullEncodedMessage()
	{
		if ( m_eMessageType == EMessageType.Confirming )
		{
			return GetHeader( m_nFragmentConfirmed, m_nFragmentsCount );
		}
		return GetHeader( 0, 1 ) + Separator + string.Concat( m_arrFragments );
	}

	protected string GetHeader( int nFragment, int nFragmentsCount )
	{
		string strType = ( m_eMessageType == EMessageType.Confirming ) ? TypeConfirming : TypeSending;
		return strType + Separator + m_strUniqueClientID + Separator + m_nMessageNumber.ToString( CultureInfo.InvariantCulture )
			+ Separator + nFragment.ToString( CultureInfo.InvariantCulture ) + Separator + nFragmentsCount.ToString( CultureInfo.InvariantCulture );
	}

	protected static string Encode( string strData )
	{
		StringBuilder sb = new StringBuilder( strData.Length );
		for ( int i = 0; i < strData.Length; i++ )
		{
			char c = strData[ i ];
			if ( c != '%' && c <= 0x7E )
			{
				sb.Append( c );
				continue;
			}

			// A surrogate pair is one character of UTF-8.
			int nChars = ( char.IsHighSurrogate( c ) && i + 1 < strData.Length && char.IsLowSurrogate( strData[ i + 1 ] ) ) ? 2 : 1;
			foreach ( byte b in Encoding.UTF8.GetBytes( strData.Substring( i, nChars ) ) )
			{
				sb.Append( '%' ).Append( b.ToString( "X2", CultureInfo.InvariantCulture ) );
			}
			i += nChars - 1;
		}
		return sb.ToString();
	}

	protected static string Decode( string strEncoded )
	{
		if ( strEncoded.IndexOf( '%' ) < 0 )
		{
			return strEncoded;
		}

		StringBuilder sb = new StringBuilder( strEncoded.Length );
		List<byte> listBytes = new List<byte>();
		for ( int i = 0; i < strEncoded.Length; i++ )
		{
			if ( strEncoded[ i ] == '%' && i + 2 < strEncoded.Length )
			{
				listBytes.Add( byte.Parse( strEncoded.Substring( i + 1, 2 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture ) );
				i += 2;
				continue;
			}
			if ( listBytes.Count > 0 )
			{
				sb.Append( Encoding.UTF8.GetString( listBytes.ToArray() ) );
				listBytes.Clear();
			}
			sb.Append( strEncoded[ i ] );
		}
		if ( listBytes.Count > 0 )
		{
			sb.Append( Encoding.UTF8.GetString( listBytes.ToArray() ) );
		}
		return sb.ToString();
	}
}

// Stand-in for the game's action server: over UDP on 127.0.0.1 it pairs two clients that ask for the same kind of match (automatch, or a private duel by password) on opposite sides, and passes each one's messages to the other, confirming, ordering and resending them as src/ConnectionUDP.cs does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

/// <summary>
/// Usage: ActionServer [port]. Lines that a client sends (in the order it sends them):
/// "Pair|Side|Auto" or "Pair|Side|Private|password" asks to be paired and is answered "Waiting",
/// then "Paired|seed" once a client of the other side asks for the same kind of match (both get
/// the same seed); "Ping" is answered "Pong"; "Bye" leaves, is answered "Bye", and the partner
/// gets "OpponentLeft"; any other line goes to the partner as it is. A client silent for longer
/// than Consts.ActionServer.MaxTimeBetweenPings leaves too.
/// </summary>
public static class Program
{
	private class Client
	{
		public string m_strID;
		public IPEndPoint m_endPoint;
		public DateTime m_timeLastHeard = DateTime.UtcNow;
		public int m_nNextExpectedMessageID = 1;
		public Dictionary<int, MessageUDP> m_allReceivedMessages = new Dictionary<int, MessageUDP>();
		public int m_nNextMessageSendID = 1;
		public Dictionary<int, MessageUDP> m_allSentUnconfirmedMessages = new Dictionary<int, MessageUDP>();
		public string m_strSide;
		public string m_strMatchKind;		// null while not asking to be paired.
		public Client m_partner;
	}

	private static UdpClient ms_udp;
	private static Dictionary<string, Client> ms_allClients = new Dictionary<string, Client>();
	private static Random ms_random = new Random();

	public static int Main( string[] args )
	{
		int nPort = ( args.Length > 0 ) ? int.Parse( args[ 0 ], CultureInfo.InvariantCulture ) : Global.Consts.ActionServer.PortUDP;
		ms_udp = new UdpClient( new IPEndPoint( IPAddress.Loopback, nPort ) );
		Console.WriteLine( "Action server listening on UDP 127.0.0.1:" + nPort );

		while ( true )
		{
			if ( ms_udp.Client.Poll( 50000, SelectMode.SelectRead ) )
			{
				IPEndPoint remoteEndPoint = new IPEndPoint( IPAddress.Any, 0 );
				byte[] arrData;
				try
				{
					arrData = ms_udp.Receive( ref remoteEndPoint );
				}
				catch ( SocketException )
				{
					continue;
				}
				Received( Encoding.ASCII.GetString( arrData ), remoteEndPoint );
			}
			ResendAndDropSilentClients();
		}
	}

	private static void Received( string strDatagram, IPEndPoint remoteEndPoint )
	{
		MessageUDP message = new MessageUDP( strDatagram );
		if ( !message.IsValid() )
		{
			return;
		}

		Client client;
		if ( !ms_allClients.TryGetValue( message.UniqueClientID, out client ) )
		{
			client = new Client();
			client.m_strID = message.UniqueClientID;
			ms_allClients.Add( client.m_strID, client );
		}
		client.m_endPoint = remoteEndPoint;
		client.m_timeLastHeard = DateTime.UtcNow;

		switch ( message.MessageType )
		{
		case MessageUDP.EMessageType.Confirming:
			MessageUDP sentMessage;
			if ( client.m_allSentUnconfirmedMessages.TryGetValue( message.MessageNumber, out sentMessage ) )
			{
				if ( message.IsDataFragmented() )
				{
					sentMessage.RemoveFragmentAfterConfirmation( message.FragmentConfirmed );
				}
				if ( sentMessage.IsCompletelySent() )
				{
					client.m_allSentUnconfirmedMessages.Remove( message.MessageNumber );
				}
			}
			break;

		case MessageUDP.EMessageType.Sending:
			MessageUDP confirmation = message.IsDataFragmented()
				? new MessageUDP( client.m_strID, message.MessageNumber, message.FragmentConfirmed, message.FragmentsCount )
				: new MessageUDP( client.m_strID, message.MessageNumber );
			SendDatagram( client, confirmation.GetFullEncodedMessage() );

			if ( message.MessageNumber >= client.m_nNextExpectedMessageID )
			{
				MessageUDP receivedMessage;
				if ( !client.m_allReceivedMessages.TryGetValue( message.MessageNumber, out receivedMessage ) )
				{
					client.m_allReceivedMessages.Add( message.MessageNumber, message );
				}
				else if ( receivedMessage.IsDataFragmented() )
				{
					receivedMessage.ReceivedNewFragment( message.FragmentConfirmed, message.GetMessageFragmentData( message.FragmentConfirmed ) );
				}
			}

			// Lines are handled in the order the client sent them.
			MessageUDP nextMessage;
			while ( client.m_allReceivedMessages.TryGetValue( client.m_nNextExpectedMessageID, out nextMessage ) && nextMessage.IsCompletelyReceived() )
			{
				client.m_allReceivedMessages.Remove( client.m_nNextExpectedMessageID++ );
				HandleLine( client, nextMessage.Data );
			}
			break;
		}
	}

	private static void HandleLine( Client client, string strLine )
	{
		string[] arrParts = strLine.Split( new char[] { '|' }, 4 );
		switch ( arrParts[ 0 ] )
		{
		case "Pair":
			Leave( client );
			client.m_strSide = arrParts[ 1 ];
			client.m_strMatchKind = ( arrParts.Length > 3 ) ? arrParts[ 2 ] + "|" + arrParts[ 3 ] : arrParts[ 2 ];
			SendLine( client, "Waiting" );
			Console.WriteLine( client.m_strID + " (" + client.m_strSide + ") waits for a " + ( arrParts.Length > 3 ? "private" : "public" ) + " match" );
			foreach ( Client other in ms_allClients.Values )
			{
				if ( other != client && other.m_partner == null && other.m_strMatchKind == client.m_strMatchKind && other.m_strSide != client.m_strSide )
				{
					client.m_partner = other;
					other.m_partner = client;
					client.m_strMatchKind = null;
					other.m_strMatchKind = null;
					string strPaired = "Paired|" + ms_random.Next().ToString( CultureInfo.InvariantCulture );
					SendLine( client, strPaired );
					SendLine( other, strPaired );
					Console.WriteLine( client.m_strID + " paired with " + other.m_strID );
					break;
				}
			}
			break;

		case "Ping":
			SendLine( client, "Pong" );
			break;

		case "Bye":
			Leave( client );
			SendLine( client, "Bye" );
			break;

		default:
			if ( client.m_partner != null )
			{
				SendLine( client.m_partner, strLine );
			}
			break;
		}
	}

	/// <summary>
	/// Ends the client's wait or match; the partner is told.
	/// </summary>
	private static void Leave( Client client )
	{
		client.m_strMatchKind = null;
		if ( client.m_partner != null )
		{
			Console.WriteLine( client.m_strID + " left " + client.m_partner.m_strID );
			SendLine( client.m_partner, "OpponentLeft" );
			client.m_partner.m_partner = null;
			client.m_partner = null;
		}
	}

	private static void SendLine( Client client, string strLine )
	{
		MessageUDP message = new MessageUDP( client.m_strID, client.m_nNextMessageSendID++, strLine );
		client.m_allSentUnconfirmedMessages.Add( message.MessageNumber, message );
		SendMessage( client, message );
	}

	private static void SendMessage( Client client, MessageUDP message )
	{
		if ( message.IsDataFragmented() )
		{
			foreach ( int nFragment in message.AllFragmentIDs() )
			{
				SendDatagram( client, message.GetEncodedMessageFragment( nFragment ) );
			}
		}
		else
		{
			SendDatagram( client, message.GetFullEncodedMessage() );
		}
		message.DelayResending();
	}

	private static void SendDatagram( Client client, string strDatagram )
	{
		byte[] arrData = Encoding.ASCII.GetBytes( strDatagram );
		try
		{
			ms_udp.Send( arrData, arrData.Length, client.m_endPoint );
		}
		catch ( SocketException )
		{
			// Resent later, or the client goes silent and is dropped.
		}
	}

	private static void ResendAndDropSilentClients()
	{
		List<Client> listSilentClients = new List<Client>();
		foreach ( Client client in ms_allClients.Values )
		{
			if ( ( DateTime.UtcNow - client.m_timeLastHeard ).TotalSeconds > Global.Consts.ActionServer.MaxTimeBetweenPings )
			{
				listSilentClients.Add( client );
				continue;
			}
			foreach ( MessageUDP message in client.m_allSentUnconfirmedMessages.Values )
			{
				if ( message.NeedsResending() )
				{
					SendMessage( client, message );
				}
			}
		}

		foreach ( Client client in listSilentClients )
		{
			Leave( client );
			ms_allClients.Remove( client.m_strID );
		}
	}
}

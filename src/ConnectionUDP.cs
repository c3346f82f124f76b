/*
 * Reliable, ordered line messaging over UDP. WriteLine numbers each message from an increasing
 * counter, sends it and keeps it until Received gets Confirming messages for it, per fragment when
 * fragmented. Received confirms every incoming Sending message, stores it by number and signals
 * when the next expected one is complete. BlockToReadLine first resends at most one unconfirmed
 * message that is due, waits for that signal and then hands out messages strictly in number order.
 * A failed send sets Reconnecting, and the next send calls Reconnect, which builds a new client or
 * gives up after MaxTimeBetweenPings seconds.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

using Random = UnityEngine.Random;

public class ConnectionUDP : Connection {

	protected string m_strUniqueClientID = null;
	protected UdpClient m_udpClient = null;
	protected IPEndPoint m_clientEndPoint = null;
	protected object m_lockConnection = new object();

	/// <summary>
	/// Sent messages by number, kept until completely confirmed; this is where resends come from.
	/// </summary>
	protected Dictionary<int, MessageUDP> m_allSentUnconfirmedMessages = new Dictionary<int, MessageUDP>();
	protected object m_lockSentUnconfirmedMessages = new object();

	/// <summary>
	/// Received messages by number, holding out-of-order arrivals until all lower numbers are
	/// delivered.
	/// </summary>
	protected Dictionary<int, MessageUDP> m_allReceivedMessages = new Dictionary<int, MessageUDP>();
	protected object m_lockReceivedMessages = new object();

	/// <summary>
	/// Set by Received when the next expected message is complete; one WaitOne in BlockToReadLine
	/// consumes it.
	/// </summary>
	protected AutoResetEvent m_waitForReadyMessage = new AutoResetEvent( false );

	public ConnectionUDP( string strUniqueClientID, UdpClient udpClient, IPEndPoint clientEndPoint ) {
		m_strUniqueClientID = strUniqueClientID;
		m_udpClient = udpClient;
		m_clientEndPoint = clientEndPoint;
		m_eState = EState.Connected;
	}

	public string UniqueClientID {
		get {
			return m_strUniqueClientID;
		}
	}

	override public string GetUniqueConnectionName() {
		return "ConnectionUDP[" + UniqueConnectionID + "]";
	}

	/// <summary>
	/// Start of the current reconnect attempt, compared against MaxTimeBetweenPings to decide when
	/// to give up.
	/// </summary>
	protected DateTime m_disconnectTime = DateTime.UtcNow;

	/// <summary>
	/// With an existing client it first closes it and restarts the timer. Example: with
	/// MaxTimeBetweenPings of 10, a failed attempt at 4 s stays Reconnecting, and one at 11 s
	/// becomes Disconnected.
	/// </summary>
	override public void Reconnect() {
		lock ( m_lockConnection ) {
			if ( m_udpClient != null ) { // server -> Client
				this.Disconnect();
				m_disconnectTime = DateTime.UtcNow;
				m_eState = EState.Reconnecting;
			}
			if ( m_eState == EState.Reconnecting ) {
				try {
					if ( Global.Consts.DetailedLogs ) {
						Global.Log( "Reconnecting..." );
					}
					string dotted_IP = m_clientEndPoint.Address.ToString(); // the action server that ActionServerInfo named
					// Only the address of the stored endpoint is kept; the port always comes from
					// the configured UDP port.
					IPEndPoint serverIPEndpoint = new IPEndPoint( IPAddress.Parse( dotted_IP ), Global.Consts.ActionServer.PortUDP );
					m_udpClient = new UdpClient();
					m_udpClient.Connect( serverIPEndpoint );
					m_eState = EState.Connected;
				} catch ( Exception e ) {
					if ( Global.Consts.DetailedLogs ) {
						Global.LogExceptionInfo( e, "ConnectionUDP.Reconnect" );
					}
					m_udpClient = null;
				}
			}
			if ( m_eState == EState.Reconnecting ) {
				if ( ( DateTime.UtcNow - m_disconnectTime ).TotalSeconds > Global.Consts.ActionServer.MaxTimeBetweenPings ) {
					m_eState = EState.Disconnected;
				}
			}
		}
	}

	/// <summary>
	/// Interlocked.Increment minus one hands out 1, 2, 3… even when WriteLine is called from
	/// several threads.
	/// </summary>
	protected int m_nNextMessageSendID = 1;
	/// <summary>
	/// Number of the next message to deliver; it advances only in BlockToReadLine.
	/// </summary>
	protected int m_nNextExpectedMessageID = 1;

	protected bool HaveReadyMessages() {
		lock ( m_lockReceivedMessages ) {
			if ( m_allReceivedMessages.ContainsKey( m_nNextExpectedMessageID ) ) {
				return m_allReceivedMessages[ m_nNextExpectedMessageID ].IsCompletelyReceived();
			}
		}

		return false;
	}

	public void Received( MessageUDP message, IPEndPoint clientEndPoint ) {
		// The endpoint stored here is the one whose address Reconnect uses.
		if ( m_clientEndPoint != clientEndPoint ) { // Client changed its port number -> make sure the Server always has current port number
			lock ( m_lockConnection ) {
				m_clientEndPoint = clientEndPoint;
			}
		}
		switch ( message.MessageType ) {
		case MessageUDP.EMessageType.Confirming: // Client/Server confirmed the delivery of the message
			lock ( m_lockSentUnconfirmedMessages ) {
				// Confirmations for numbers no longer or never in the table are ignored.
				if ( m_allSentUnconfirmedMessages.ContainsKey( message.MessageNumber ) ) {
					if ( message.IsDataFragmented() ) {
						m_allSentUnconfirmedMessages[ message.MessageNumber ].RemoveFragmentAfterConfirmation( message.FragmentConfirmed );
					}
					if ( m_allSentUnconfirmedMessages[ message.MessageNumber ].IsCompletelySent() ) {
						m_allSentUnconfirmedMessages.Remove( message.MessageNumber );
					}
				}
			}
			break;
		case MessageUDP.EMessageType.Sending: // Client/Server sent specific message to us - save it to the dictionary of pending messages
			MessageUDP confirmationMessage = null;
			if ( message.IsDataFragmented() ) {
				confirmationMessage = new MessageUDP( m_strUniqueClientID, message.MessageNumber, message.FragmentConfirmed, message.FragmentsCount );
			} else {
				confirmationMessage = new MessageUDP( m_strUniqueClientID, message.MessageNumber );
			}
			// The confirmation is sent before the duplicate checks, so a retransmitted copy is
			// acknowledged again.
			SendUDPMessageNow( confirmationMessage ); // confirm reception of the message (as opposed to delivering it to the application)
			lock ( m_lockReceivedMessages ) {
				// Numbers below the next expected one were already delivered and are dropped.
				if ( message.MessageNumber >= m_nNextExpectedMessageID ) { // just in case - Confirming can reach us later than Sending :)
					if ( !m_allReceivedMessages.ContainsKey( message.MessageNumber ) ) {
						m_allReceivedMessages.Add( message.MessageNumber, message ); // just save it, we'll deliver it later when it's the next one expected, to maintain the order
					} else if ( m_allReceivedMessages[ message.MessageNumber ].IsDataFragmented() && !m_allReceivedMessages[ message.MessageNumber ].IsCompletelyReceived() ) { // we already have it, only a new fragment of it
						int iNewFragment = message.FragmentConfirmed;
						m_allReceivedMessages[ message.MessageNumber ].ReceivedNewFragment( iNewFragment, message.GetMessageFragmentData( iNewFragment ) );
					}
					// Only the next expected message signals. Example: when 3 is expected and a
					// complete 4 arrives, 4 is stored without a signal.
					if ( ( message.MessageNumber == m_nNextExpectedMessageID )
						&& m_allReceivedMessages[ message.MessageNumber ].IsCompletelyReceived() )
					{ // ... unless this is the one expected next
						m_waitForReadyMessage.Set();
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Picks only the first due message in dictionary enumeration order, so each read resends at
	/// most one message.
	/// </summary>
	protected void ResendOneUndeliveredMessage() {
		MessageUDP firstMessageToResend = null;
		lock ( m_lockSentUnconfirmedMessages ) {
			foreach ( MessageUDP message in m_allSentUnconfirmedMessages.Values ) {
				if ( message.NeedsResending() ) {
					firstMessageToResend = message;
					break;
				}
			}
		}
		if ( firstMessageToResend != null ) {
			SendUDPMessageNow( firstMessageToResend );
		}
	}

	override public string BlockToReadLine( int nMiliseconds ) {
		ResendOneUndeliveredMessage();
		// HaveReadyMessages covers a message that became ready without a signal, such as 4 already
		// complete when delivering 3 advanced the counter.
		if ( !HaveReadyMessages() ) {
			m_waitForReadyMessage.WaitOne( nMiliseconds );
		}
		lock ( m_lockReceivedMessages ) {
			if ( m_allReceivedMessages.ContainsKey( m_nNextExpectedMessageID )
				&& m_allReceivedMessages[ m_nNextExpectedMessageID ].IsCompletelyReceived() )
			{
				string strReturnMessage = m_allReceivedMessages[ m_nNextExpectedMessageID ].Data;
				// The post-increment removes the delivered number and then advances to the next
				// one.
				m_allReceivedMessages.Remove( m_nNextExpectedMessageID++ );
				return strReturnMessage;
			}
			return string.Empty;
		}
	}

	protected void SendUDPMessageNow( MessageUDP message ) {
		// If Reconnect does not reach Connected, nothing is sent, but the resend delay is still
		// applied.
		if ( m_eState != EState.Connected ) {
			this.Reconnect();
		}
		lock ( m_lockConnection ) {
			try {
				if ( m_eState == EState.Connected ) {
					// Only Sending messages go out fragment by fragment; confirmations always use
					// the full encoding.
					if ( message.IsDataFragmented() && ( message.MessageType == MessageUDP.EMessageType.Sending ) ) {
						foreach ( int fragmentID in message.AllFragmentIDs() ) {
							string messageData = message.GetEncodedMessageFragment( fragmentID );
							// Encoding.ASCII turns any non-ASCII character into '?'.
							byte[] data = Encoding.ASCII.GetBytes( messageData );
							int nSent = m_udpClient.Send( data, data.Length );
							if ( Global.Consts.DetailedLogs ) {
								Global.Log( "[" + Time.timeSinceLevelLoad + "] Send(" + nSent + " bytes): '" + messageData + "'" );
							}
						}
					} else {
						string messageData = message.GetFullEncodedMessage();
						byte[] data = Encoding.ASCII.GetBytes( messageData );
						int nSent = m_udpClient.Send( data, data.Length );
						if ( Global.Consts.DetailedLogs ) {
							Global.Log( "[" + Time.timeSinceLevelLoad + "] Send(" + nSent + " bytes): '" + messageData + "'" );
						}
					}
				}
			} catch ( Exception e ) {
				if ( Global.Consts.DetailedLogs ) {
					Global.LogExceptionInfo( e, "SendUDPMessageNow exception" );
				}
				// The next SendUDPMessageNow will call Reconnect because the state is no longer
				// Connected.
				m_eState = EState.Reconnecting;
			} finally {
				message.DelayResending();
			}
		}
	}

	override public void WriteLine( string strLine ) {
		MessageUDP dataMessage = new MessageUDP( m_strUniqueClientID, Interlocked.Increment( ref m_nNextMessageSendID ) - 1, strLine );
		SendUDPMessageNow( dataMessage );
		lock ( m_lockSentUnconfirmedMessages ) {
			m_allSentUnconfirmedMessages.Add( dataMessage.MessageNumber, dataMessage );
		}
	}

	/// <summary>
	/// The state changes only when a client exists; otherwise this only logs.
	/// </summary>
	override public void Disconnect() {
		if ( Global.Consts.DetailedLogs ) {
			Global.Log( "Disconnect UDP connection." );
		}
		lock ( m_lockConnection ) {
			if ( m_udpClient != null ) {
				try {
					m_udpClient.Close();
				} catch ( Exception e ) {
					if ( Global.Consts.DetailedLogs ) {
						Global.LogExceptionInfo( e, "Disconnect UDP connection exception" );
					}
				} finally {
					m_udpClient = null;
				}
				m_eState = EState.Disconnected;
			}
		}
	}
}

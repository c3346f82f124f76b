/*
 * Line-based reads and writes over a TCP client, where reads run asynchronously through a delegate
 * so a caller can poll or wait a bounded time. BlockToReadLine keeps one asynchronous read
 * pending, collects its result when it finishes and starts the next one at once. WriteLine writes
 * under its own lock. Any exception in either path calls Disconnect, which tears down the
 * delegate, pending read, streams and client under the shared base-class lock and marks the state
 * Disconnected. After that both methods do nothing, since they act only in the Connected state.
 */
using System;
using System.Net.Sockets;
using System.IO;

public class ConnectionTCP : Connection {

	protected TcpClient m_tcpClient = null;
	protected StreamReader m_streamReader = null;
	protected StreamWriter m_streamWriter = null;
	/// <summary>
	/// Reads and writes use separate locks, so a write is not held up by a reader waiting up to
	/// nMiliseconds.
	/// </summary>
	protected object m_lockWriter = new object();
	protected object m_lockReader = new object();

	protected delegate string ReadLineDelegate();
	protected ReadLineDelegate m_readlineDelegate = null;
	/// <summary>
	/// The pending asynchronous read: null until the first BlockToReadLine call, and reset to null
	/// by Disconnect.
	/// </summary>
	protected IAsyncResult m_asyncResultHandler = null;

	override public string GetUniqueConnectionName() {
		return "ConnectionTCP[" + UniqueConnectionID + "]";
	}

	/// <summary>
	/// Returns the next line if the pending read finished in time, otherwise an empty string; 0
	/// means poll without waiting. Example: with a 100 ms wait and no line yet, bDone is false, ""
	/// is returned and the same read is waited on by the next call.
	/// </summary>
	override public string BlockToReadLine( int nMiliseconds ) {
		string strLine = string.Empty; // so that server thinks there is still data coming

		try {
			if ( m_eState == EState.Connected ) {
				lock( m_lockReader ) {
					if ( null == m_asyncResultHandler ) {
						m_asyncResultHandler = m_readlineDelegate.BeginInvoke( null, null );
					}
					bool bDone = nMiliseconds == 0
						? m_asyncResultHandler.IsCompleted
						: m_asyncResultHandler.AsyncWaitHandle.WaitOne( nMiliseconds );
					if ( bDone && m_asyncResultHandler.IsCompleted ) {
						strLine = m_readlineDelegate.EndInvoke( m_asyncResultHandler );
						m_asyncResultHandler.AsyncWaitHandle.Close();
						// Starts the next read right away so the following call finds one already
						// underway.
						m_asyncResultHandler = m_readlineDelegate.BeginInvoke( null, null );
						// A null result is mapped to the empty string, the same value callers get
						// for "nothing yet".
						if ( null == strLine ) {
							strLine = string.Empty;
						}
					}
				}
			}
		} catch ( IOException ) {
			if ( Global.Consts.DetailedLogs ) {
				Global.Log( GetUniqueConnectionName() + " is no longer available for reading via TCP connection." );
			}
			this.Disconnect();
		} catch ( Exception e ) {
			Global.LogExceptionInfo( e, "ConnectionTCP::BlockToReadLine()" );
			this.Disconnect();
		}

		return strLine;
	}

	override public void WriteLine( string strLine ) {
		try {
			if ( m_eState == EState.Connected ) {
				lock( m_lockWriter ) {
					m_streamWriter.WriteLine( strLine );
				}
			}
		} catch ( IOException ) {
			if ( Global.Consts.DetailedLogs ) {
				Global.Log( GetUniqueConnectionName() + " is no longer available for writing via TCP connection." );
			}
			this.Disconnect();
		} catch ( Exception e ) {
			Global.LogExceptionInfo( e, "ConnectionTCP::WriteLine()" );
			this.Disconnect();
		}
	}

	override public void Disconnect() {
		// Checked without the lock and again under it, so concurrent failures in the reader and
		// writer run the teardown only once.
		if ( m_eState == EState.Disconnected ) {
			return; // an easy false-positive
		}
		lock ( Connection.ms_lock ) {
			if ( m_eState == EState.Disconnected ) {
				return; // a false-positive
			}
			if ( Global.Consts.DetailedLogs ) {
				Global.Log( "Disconnecting " + GetUniqueConnectionName() + "." );
			}
			if ( m_readlineDelegate != null ) {
				m_readlineDelegate = null;
			}
			if ( null != m_asyncResultHandler ) {
				try {
					m_asyncResultHandler.AsyncWaitHandle.Close();
				} catch ( Exception ) {
					// doesn't really matter, just using 'try' to work around a strange (unsubstantiated) problem
				}
				m_asyncResultHandler = null;
			}
			// The streams are only dropped here; closing the client follows.
			m_streamReader = null;
			m_streamWriter = null;
			if ( m_tcpClient != null ) {
				try {
					m_tcpClient.Close();
				} catch ( Exception e ) {
					Global.LogExceptionInfo( e, "Exception while closing " + GetUniqueConnectionName() );
				}
				m_tcpClient = null;
			}
			m_eState = EState.Disconnected;
			if ( Global.Consts.DetailedLogs ) {
				Global.Log( GetUniqueConnectionName() + " is disconnected." );
			}
		}
	}
}

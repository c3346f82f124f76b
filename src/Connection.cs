/*
 * Is the abstract base for line-based connections, which subclasses give reading, writing and
 * naming. Each instance takes a sequential ID from a static counter under a lock and records its
 * UTC creation time. NonBlockingReadLine and AllReceivedLines call BlockToReadLine with zero wait.
 */
using System;
using System.Net.Sockets;
using System.Collections.Generic;

public abstract class Connection
{
	public enum EState { Initial, Connected, Reconnecting, Disconnected};
	
	public static int ms_nNextUniqueConnectionID = 1;
	protected static object ms_lock = new object();
	protected int m_nUniqueConnectionID;
	protected EState m_eState;

  public abstract string GetUniqueConnectionName();
	public abstract string BlockToReadLine(int nMiliseconds);
  public abstract void WriteLine(string strLine);
  public abstract void Disconnect();

  protected DateTime m_timeOfConnection = DateTime.UtcNow;

	public Connection()
	{
		lock (ms_lock)
		{
			// The lock keeps two threads from taking the same ID; the first connection gets 1.
			m_nUniqueConnectionID = ms_nNextUniqueConnectionID++;
		}

		// This virtual call runs before the subclass constructor body, so the subclass's own
		// fields are not yet set.
		if (Global.Consts.DetailedLogs) { Global.Log("New " + GetUniqueConnectionName() + "!"); }
	}

	public int UniqueConnectionID
	{
		get{ return m_nUniqueConnectionID; }
	}

	public EState State
	{
		get{ return m_eState; }
	}

  public float GetSecondsSinceConnection()
  {
    float fTotalSeconds = (float)((DateTime.UtcNow - m_timeOfConnection).TotalSeconds);
    return fTotalSeconds;
  }

	public virtual void Reconnect()
	{
	}
	
	public string NonBlockingReadLine()
	{
		return BlockToReadLine(0);
	}
	
	public IEnumerable<string> AllReceivedLines()
	{
		while (true)
		{
			string strLine = NonBlockingReadLine();
			// An empty string ends the sequence.
			if (strLine.Length == 0)
			{
				yield break;
			}

			yield return strLine;
		}
	}
}

/*
 * Gives a client a UDP connection whose socket always has one asynchronous receive pending: the
 * constructor starts it, and each completed receive is replaced before its datagram is parsed.
 * BlockToReadLine first drains the datagrams already queued on the socket. If no message is then
 * ready, it waits up to the timeout for one more, and finally hands back whatever the base class
 * has ready without waiting. Each datagram is decoded as ASCII into a MessageUDP. It is passed to
 * Received only if it is valid and carries this connection's client ID.
 */
using System;
using System.Net;
using System.Text;
using System.Net.Sockets;

public class ClientConnectionUDP : ConnectionUDP
{
  protected IAsyncResult m_listenerAsyncResult;

  public ClientConnectionUDP(string strUniqueClientID, UdpClient udpClient, IPEndPoint clientEndPoint) : base(strUniqueClientID, udpClient, clientEndPoint)
  {
    // Starting the receive here gives CheckForNewMessages a pending result to wait on from the
    // first call.
    m_listenerAsyncResult = m_udpClient.BeginReceive(null, null);
  }

  public override void Reconnect()
  {
    base.Reconnect();

    // The receive is restarted only if the base reconnect left the connection Connected.
    if (m_eState == EState.Connected)
    {
      m_listenerAsyncResult = m_udpClient.BeginReceive(null, null);
    }
  }

  protected void CheckForNewMessages(int nMiliseconds)
  {
    bool bReadDataPresent = false;
    try
    {
      // With nMiliseconds of 0 this only polls, so a datagram that has already arrived is still
      // caught.
      bReadDataPresent = m_listenerAsyncResult.AsyncWaitHandle.WaitOne(nMiliseconds) || m_listenerAsyncResult.IsCompleted;
    }
    catch (Exception e)
    {
      if (Global.Consts.DetailedLogs) { Global.LogExceptionInfo(e, "CheckForNewMessages waiting for new messages."); }
      bReadDataPresent = false;
    }

    // Check if task is completed or timeout waiting.
    if (bReadDataPresent)
    {
      IAsyncResult finishedAsyncResult = m_listenerAsyncResult;
      try
      {
        IPEndPoint RemoteIpEndPoint = new IPEndPoint(IPAddress.Any, 0);
        Byte[] abReadBuffer = m_udpClient.EndReceive(m_listenerAsyncResult, ref RemoteIpEndPoint);
        // EndReceive has consumed the old result, so the next receive must start now or no later
        // datagram would be read.
        m_listenerAsyncResult = m_udpClient.BeginReceive(null, null);

        string strLine = Encoding.ASCII.GetString(abReadBuffer);
        MessageUDP msg = new MessageUDP(strLine);

        if (Global.Consts.DetailedLogs) { Global.Log("[" + UnityEngine.Time.timeSinceLevelLoad + "] Received: '" + strLine + "'"); }

        // Datagrams addressed to another client ID are dropped without notice.
        if (msg.IsValid() && string.Equals(msg.UniqueClientID, UniqueClientID))
        {
          Received(msg, RemoteIpEndPoint);
        }
      }
      catch (Exception e)
      {
        if (Global.Consts.DetailedLogs) { Global.LogExceptionInfo(e, "Critical UDP connection exception"); }
        // If the receive that failed was not yet replaced, a new one is started.
        if (m_listenerAsyncResult == finishedAsyncResult)
        {
          try { m_listenerAsyncResult = m_udpClient.BeginReceive(null, null); }
          catch (Exception) { }
        }
      }
    }
  }

  protected bool HaveSomeDataViaUDP()
  {
    try
    {
      lock(m_lockConnection)
      {
        if (m_udpClient != null)
        {
          // Available is the byte count already queued on the socket, so any nonzero value means
          // at least one datagram is waiting.
          return (m_udpClient.Available > 0);
        }
      }
    }
    catch (Exception e)
    {
      if (Global.Consts.DetailedLogs) { Global.LogExceptionInfo(e, "HaveSomeDataViaUDP"); }
    }

    return false;
  }

  public override string BlockToReadLine(int nMiliseconds)
  {
    // Each pass ends one receive, so three queued datagrams take three passes, all without
    // waiting.
    while (HaveSomeDataViaUDP())
    {
      CheckForNewMessages(0);
    }

    if (!HaveReadyMessages())
    {
      CheckForNewMessages(nMiliseconds);
    }

    // A wait of 0 returns only what the calls above already delivered.
    return base.BlockToReadLine(0);
  }

  public override void Disconnect()
  {
    base.Disconnect();

    if (m_listenerAsyncResult != null)
    {
      try
      {
        m_listenerAsyncResult.AsyncWaitHandle.Close();
      }
      catch (Exception) { }
      finally
      {
        m_listenerAsyncResult = null;
      }
    }
  }
}

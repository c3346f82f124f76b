using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MainServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's client of its main server against the server stand-in, started in-process on a free
/// loopback port. The client's coroutines run on a Game whose own Start is kept from running.
/// </summary>
public class MainServerCommunicationsTests
{
	[Fact]
	public void MessageQueuedWhileTheServerIsDownIsSentOnceItAnswersThenDropped()
	{
		int nPort = GetFreePort();
		MainServerCommunications.ServerURL = "http://127.0.0.1:" + nPort + "/";
		Game game = CreateGame();
		try
		{
			MainServerCommunications communications = new MainServerCommunications( game );
			communications.SendIngameTransactionMessage( "Shop", "Unlock", "QueuedWhileDown", "-", -250, "Gold" );

			// Nobody listens yet: the client tries and keeps the message, also in the form that is saved.
			RunFrames( 5.0f );
			Assert.Single( game.SharedState.UnsentServerMessagesList );
			Assert.Contains( "QueuedWhileDown", game.SharedState.UnsentServerMessages );

			MainServer server = new MainServer( nPort, MainServer.DefaultActionServerPort );
			server.Start();
			try
			{
				Assert.True( RunUntil( () => game.SharedState.UnsentServerMessagesList.Count == 0 ) );
				Assert.Equal( string.Empty, game.SharedState.UnsentServerMessages );

				Dictionary<string, string> message = Assert.Single( server.GetMessages(), m => m[ "type" ] == "Transaction" );
				Assert.Equal( "QueuedWhileDown", message[ "item" ] );
				Assert.Equal( "-250", message[ "amount" ] );
				Assert.Equal( "Gold", message[ "currency" ] );
			}
			finally
			{
				server.Stop();
			}
		}
		finally
		{
			DestroyGame( game );
		}
	}

	[Fact]
	public void GiftsAndServerTimeComeFromTheServersAnswer()
	{
		int nPort = GetFreePort();
		MainServerCommunications.ServerURL = "http://127.0.0.1:" + nPort + "/";
		DateTime serverNow = new DateTime( 2031, 5, 6, 7, 8, 9, DateTimeKind.Utc );
		MainServer server = new MainServer( nPort, MainServer.DefaultActionServerPort );
		server.Clock = () => serverNow;
		server.AddGift( "G:150" );
		server.AddGift( "D:7" );
		server.Start();
		Game game = CreateGame();
		try
		{
			MainServerCommunications communications = new MainServerCommunications( game );
			communications.NotifyGameStarted();

			Assert.True( RunUntil( () => communications.GetGifts() == "G:150;D:7;" ) );
			Assert.True( communications.HaveValidServerTime() );
			// The server's clock, moved on only by the frames run since its answer.
			Assert.InRange( ( communications.GetServerTime() - serverNow ).TotalSeconds, 0.0, 10.0 );
		}
		finally
		{
			DestroyGame( game );
			server.Stop();
		}
	}

	private static Game CreateGame()
	{
		GameObject gameObject = new GameObject( "Game" );
		Game game = gameObject.AddComponent<Game>();
		// Game's own Start (the whole scene's set-up) stays out; coroutines still run on it.
		game.enabled = false;
		game.SharedState = gameObject.AddComponent<SharedState>();
		return game;
	}

	private static void DestroyGame( Game game )
	{
		UnityEngine.Object.Destroy( game.gameObject );
		EngineHost.RunFrame();
	}

	private static int GetFreePort()
	{
		TcpListener listener = new TcpListener( IPAddress.Loopback, 0 );
		listener.Start();
		int nPort = ( (IPEndPoint)listener.LocalEndpoint ).Port;
		listener.Stop();
		return nPort;
	}

	private static void RunFrames( float fSeconds )
	{
		for( float fTime = 0; fTime < fSeconds; fTime += EngineHost.FrameSeconds )
		{
			EngineHost.RunFrame();
			Thread.Sleep( 1 );
		}
	}

	private static bool RunUntil( Func<bool> condition )
	{
		Stopwatch stopwatch = Stopwatch.StartNew();
		while( stopwatch.Elapsed.TotalSeconds < 20 )
		{
			EngineHost.RunFrame();
			if( condition() )
			{
				return true;
			}
			Thread.Sleep( 5 );
		}
		return false;
	}
}

// Stand-in for the game's main server: starts it from the command line and runs until Ctrl+C.
using System;
using System.Threading;

namespace MainServerStandIn
{
	/// <summary>
	/// MainServer [port] [--action-server-port N] [--gifts G:100;D:5] [--new-version-url URL]
	/// The port defaults to Consts.MainServerCommunications.ServerPort and the action server's port to
	/// Consts.ActionServer.PortUDP.
	/// </summary>
	public static class Program
	{
		public static int Main( string[] args )
		{
			int nPort = MainServer.DefaultPort;
			int nActionServerPort = MainServer.DefaultActionServerPort;
			string strGifts = string.Empty;
			string strNewVersionURL = string.Empty;

			for( int i = 0; i < args.Length; i++ )
			{
				switch( args[ i ] )
				{
					case "--action-server-port":
						nActionServerPort = int.Parse( args[ ++i ] );
						break;
					case "--gifts":
						strGifts = args[ ++i ];
						break;
					case "--new-version-url":
						strNewVersionURL = args[ ++i ];
						break;
					default:
						if( !int.TryParse( args[ i ], out nPort ) )
						{
							Console.Error.WriteLine( "usage: MainServer [port] [--action-server-port N] [--gifts G:100;D:5] [--new-version-url URL]" );
							return 2;
						}
						break;
				}
			}

			MainServer server = new MainServer( nPort, nActionServerPort );
			server.NewVersionURL = strNewVersionURL;
			foreach( string strGift in strGifts.Split( new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries ) )
			{
				server.AddGift( strGift );
			}
			server.Start();
			Console.WriteLine( "[main server] listening on http://127.0.0.1:" + nPort + "/, action server 127.0.0.1:" + nActionServerPort );

			ManualResetEvent stopped = new ManualResetEvent( false );
			Console.CancelKeyPress += ( sender, e ) =>
			{
				e.Cancel = true;
				stopped.Set();
			};
			stopped.WaitOne();
			server.Stop();
			return 0;
		}
	}
}

// The start program, which does the engine's part of starting the game: it registers the scenes, loads
// scene 0 and runs the frame loop at a fixed screen size, with input read from standard input, one command a
// line; what the game logs goes to standard output. PlayerPrefs (the save) is kept in PlayerPrefs.txt beside
// the program, so a later start loads it; --data DIR keeps it in DIR instead, and DIR is the install that the
// device id stands for, so two copies with two folders are two phones (Resources are read beside the program
// either way). --realtime paces the frames at the frame time (1/30 s each) instead of running them as fast as
// it can, so that a wait takes its real time, as the servers and another copy of the game see it.
//
//   tap X Y       press at X, Y, hold for a finger's tap (4 frames), then release there (5 frames in all)
//   press X Y     press (one frame)
//   move X Y      move while pressed (one frame)
//   release X Y   release (one frame)
//   key NAME      press and release a key, e.g. key Escape (two frames)
//   type TEXT     type the text (one frame); a text field takes it after a tap on the field
//   wait N        run N frames
//   wheel D       turn the mouse wheel by D (positive away from the user), then run a frame
//   pause         leave the game as a phone does (focus lost, application paused), then run a frame
//   resume        come back to it (application resumed, focus regained), then run a frame
//   quit          quit the game and end the program
//
// X and Y are pixels of the 800x480 screen, counted from its top left corner. Empty lines and lines that
// start with # are skipped. At the end of the input the game quits, unless --frames N asks for a run of N
// frames in all: then frames run until there are N, and the game quits at the N-th frame whatever the input.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace GameHost
{
	public static class Program
	{
		public const int ScreenWidth = 800;
		public const int ScreenHeight = 480;
		// How long a tap holds the pointer down: about 0.13 s, as a finger does.
		public const int TapFrames = 4;

		private static int ms_nFrames;
		private static int ms_nMaxFrames = -1;
		// The wall time since the start when --realtime paces the frames, else null.
		private static Stopwatch ms_realTime;

		public static int Main(string[] args)
		{
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--frames" && i + 1 < args.Length && int.TryParse(args[i + 1], out ms_nMaxFrames))
				{
					i++;
				}
				else if (args[i] == "--data" && i + 1 < args.Length)
				{
					EngineHost.DataFolder = System.IO.Path.GetFullPath(args[++i]);
				}
				else if (args[i] == "--realtime")
				{
					ms_realTime = new Stopwatch();
				}
				else
				{
					Console.Error.WriteLine("Usage: Host [--frames N] [--data DIR] [--realtime] < commands");
					return 1;
				}
			}

			EngineHost.SetScreenSize(ScreenWidth, ScreenHeight);
			Scenes.RegisterAll();
			ms_realTime?.Start();
			EngineHost.Start();

			string strLine;
			while (!Finished() && (strLine = Console.ReadLine()) != null)
			{
				Execute(strLine.Trim());
			}
			while (ms_nMaxFrames >= 0 && !Finished())
			{
				RunFrames(1);
			}
			EngineHost.Quit();
			return 0;
		}

		private static bool Finished()
		{
			return EngineHost.HasQuit || (ms_nMaxFrames >= 0 && ms_nFrames >= ms_nMaxFrames);
		}

		private static void RunFrames(int nCount)
		{
			for (int i = 0; i < nCount && !Finished(); i++)
			{
				EngineHost.RunFrame();
				ms_nFrames++;
				if (ms_realTime != null)
				{
					// Sleeps until the frames run so far have taken their frame time of wall time.
					int nAhead = (int)(ms_nFrames * (double)EngineHost.FrameSeconds * 1000 - ms_realTime.ElapsedMilliseconds);
					if (nAhead > 0)
					{
						Thread.Sleep(nAhead);
					}
				}
			}
		}

		private static void Execute(string strLine)
		{
			if (strLine.Length == 0 || strLine.StartsWith("#", StringComparison.Ordinal))
			{
				return;
			}
			string[] aWords = strLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string strCommand = aWords[0].ToLowerInvariant();
			float fX;
			float fY;
			int nFrames;
			KeyCode eKey;
			if (strCommand == "quit" && aWords.Length == 1)
			{
				EngineHost.Quit();
			}
			else if (strCommand == "wheel" && aWords.Length == 2 && TryParse(aWords[1], out fX))
			{
				EngineHost.ScrollWheel(fX);
				RunFrames(1);
			}
			else if (strCommand == "pause" && aWords.Length == 1)
			{
				EngineHost.Focus(false);
				EngineHost.Pause(true);
				RunFrames(1);
			}
			else if (strCommand == "resume" && aWords.Length == 1)
			{
				EngineHost.Pause(false);
				EngineHost.Focus(true);
				RunFrames(1);
			}
			else if (strCommand == "wait" && aWords.Length == 2 && int.TryParse(aWords[1], out nFrames))
			{
				RunFrames(nFrames);
			}
			else if (strCommand == "type" && aWords.Length == 2)
			{
				EngineHost.Type(aWords[1]);
				RunFrames(1);
			}
			else if (strCommand == "key" && aWords.Length == 2 && Enum.TryParse(aWords[1], true, out eKey))
			{
				EngineHost.KeyDown(eKey);
				RunFrames(1);
				EngineHost.KeyUp(eKey);
				RunFrames(1);
			}
			else if (aWords.Length == 3 && TryParse(aWords[1], out fX) && TryParse(aWords[2], out fY))
			{
				// The engine counts y from the bottom of the screen.
				fY = ScreenHeight - fY;
				switch (strCommand)
				{
					case "tap":
						EngineHost.Press(fX, fY);
						RunFrames(TapFrames);
						EngineHost.Release(fX, fY);
						RunFrames(1);
						break;
					case "press":
						EngineHost.Press(fX, fY);
						RunFrames(1);
						break;
					case "move":
						EngineHost.Move(fX, fY);
						RunFrames(1);
						break;
					case "release":
						EngineHost.Release(fX, fY);
						RunFrames(1);
						break;
					default:
						Console.Error.WriteLine("Unknown command: " + strLine);
						break;
				}
			}
			else
			{
				Console.Error.WriteLine("Unknown command: " + strLine);
			}
		}

		private static bool TryParse(string strNumber, out float fValue)
		{
			return float.TryParse(strNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
		}
	}
}

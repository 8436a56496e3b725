// Stand-in for the PlayStation Mobile SDK (Sce.PlayStation.Core.Input): the touch screen is standard input.
// A background reader takes one command a line; each frame's Touch.GetData hands out the touches due then:
//   tap X Y                         finger down at pixel (X, Y) (origin top-left) for one frame, up the next
//   drag X1 Y1 X2 Y2 [SECONDS]      down at the first point, moves to the second over the time (0.3 s), up
//   wait SECONDS                    waits this long before the next command
//   screen                          prints what is on the screen now
//   quit                            ends the program (the device's home button)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus { Down, Move, Up }

	public struct TouchData
	{
		public int ID;
		public TouchStatus Status;
		// Normalised: -0.5 .. 0.5 from the screen centre, X to the right, Y down
		public float X;
		public float Y;
	}

	public static class Touch
	{
		static readonly BlockingCollection<string> s_lines = new BlockingCollection<string>();
		static readonly Stopwatch s_time = Stopwatch.StartNew();
		static Thread s_reader;

		// The command being carried out
		static string[] s_command;
		static double s_commandStart;
		static bool s_fingerDown;
		static bool s_fingerAtEnd;

		// Set by the program to print the screen
		internal static Action PrintScreen;

		public static List<TouchData> GetData(int deviceIndex)
		{
			if (s_reader == null)
			{
				s_reader = new Thread(ReadInput) { IsBackground = true };
				s_reader.Start();
			}
			var touches = new List<TouchData>();
			while (true)
			{
				if (s_command == null)
				{
					string line;
					if (!s_lines.TryTake(out line))
						return touches;
					s_command = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					s_commandStart = s_time.Elapsed.TotalSeconds;
					s_fingerDown = false;
					s_fingerAtEnd = false;
					if (s_command.Length == 0)
					{
						s_command = null;
						continue;
					}
				}
				if (Step(touches))
					return touches;
				s_command = null;
			}
		}

		// Carries out the current command for this frame; false when it is done and takes no frame
		static bool Step(List<TouchData> touches)
		{
			double elapsed = s_time.Elapsed.TotalSeconds - s_commandStart;
			try
			{
				switch (s_command[0])
				{
					case "tap":
						if (!s_fingerDown)
						{
							touches.Add(Finger(TouchStatus.Down, Number(1), Number(2)));
							s_fingerDown = true;
							return true;
						}
						touches.Add(Finger(TouchStatus.Up, Number(1), Number(2)));
						s_command = null;
						return true;
					case "drag":
						double duration = s_command.Length > 5 ? Number(5) : 0.3;
						if (!s_fingerDown)
						{
							touches.Add(Finger(TouchStatus.Down, Number(1), Number(2)));
							s_fingerDown = true;
							return true;
						}
						float t = (float)Math.Min(1.0, elapsed / duration);
						float x = Number(1) + (Number(3) - Number(1)) * t, y = Number(2) + (Number(4) - Number(2)) * t;
						if (!s_fingerAtEnd)
						{
							touches.Add(Finger(TouchStatus.Move, x, y));
							s_fingerAtEnd = t >= 1;
							return true;
						}
						touches.Add(Finger(TouchStatus.Up, x, y));
						s_command = null;
						return true;
					case "wait":
						return elapsed < Number(1);
					case "screen":
						if (PrintScreen != null)
							PrintScreen();
						return false;
					case "quit":
						Console.Out.Flush();
						System.Environment.Exit(0);
						return false;
					default:
						Console.Error.WriteLine("Unknown input command: " + string.Join(" ", s_command));
						return false;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.Error.WriteLine("Bad input command: " + string.Join(" ", s_command));
				return false;
			}
		}

		static float Number(int i) { return float.Parse(s_command[i], CultureInfo.InvariantCulture); }

		static TouchData Finger(TouchStatus status, float x, float y)
		{
			return new TouchData { ID = 0, Status = status, X = x / 960f - 0.5f, Y = y / 544f - 0.5f };
		}

		static void ReadInput()
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				s_lines.Add(line);
		}
	}
}

// Stand-in for the handheld's touch panel, pad and system services (Sce.PlayStation.Core.Input
// and Sce.PlayStation.Core.Environment). There is no panel: a test, or any caller, puts a finger
// down at a screen pixel with TouchPanel, and SystemEvents.CheckEvents samples it once a frame.
using System;
using System.Collections.Generic;

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus
	{
		Down,
		Up,
		Move
	}

	/// <summary>
	/// X and Y run from -0.5 to 0.5 across the screen, with Y down.
	/// </summary>
	public struct TouchData
	{
		public TouchStatus Status;
		public float X;
		public float Y;
	}

	public static class Touch
	{
		internal static List<TouchData> Sampled = new List<TouchData>();

		public static List<TouchData> GetData(int deviceIndex)
		{
			return new List<TouchData>(Sampled);
		}
	}

	/// <summary>
	/// The fingers of the stand-in panel, in pixels of the 960x544 screen, x from the left and y
	/// from the top; finger 0 unless a finger is named. Each finger reports Down on its first
	/// frame, Move while it is held, Up on the frame after it is lifted, and then nothing; the
	/// frame's list holds them in the order of their numbers.
	/// </summary>
	public static class TouchPanel
	{
		class Finger
		{
			public bool held;
			public bool reported;
			public float x;
			public float y;
		}

		static SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();

		public static void Down(float px, float py, int finger = 0)
		{
			fingers[finger] = new Finger { held = true };
			Move(px, py, finger);
		}

		public static void Move(float px, float py, int finger = 0)
		{
			fingers[finger].x = px;
			fingers[finger].y = py;
		}

		public static void Up(int finger = 0)
		{
			fingers[finger].held = false;
		}

		internal static void Sample()
		{
			Touch.Sampled.Clear();
			foreach (Finger f in fingers.Values) {
				TouchStatus status;
				if (f.held) {
					status = f.reported ? TouchStatus.Move : TouchStatus.Down;
					f.reported = true;
				} else if (f.reported) {
					status = TouchStatus.Up;
					f.reported = false;
				} else {
					continue;
				}
				Touch.Sampled.Add(new TouchData { Status = status, X = f.x / 960f - 0.5f, Y = f.y / 544f - 0.5f });
			}
		}
	}

	[Flags]
	public enum GamePadButtons
	{
		Left = 1 << 0,
		Right = 1 << 2,
		Cross = 1 << 5,
		Circle = 1 << 6,
		Triangle = 1 << 7,
		L = 1 << 8,
		R = 1 << 9,
		Start = 1 << 10,
		Select = 1 << 11
	}

	/// <summary>
	/// The stand-in has no pad: every GamePadData is empty.
	/// </summary>
	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public GamePadButtons ButtonsDown;
		public float AnalogLeftX;
	}
}

namespace Sce.PlayStation.Core.Environment
{
	public static class SystemEvents
	{
		public static void CheckEvents()
		{
			Sce.PlayStation.Core.Input.TouchPanel.Sample();
		}
	}

	public static class SystemParameters
	{
		/// <summary>
		/// The machine's language: "ja-JP" when LANG starts with ja_JP, else "en-US".
		/// </summary>
		public static string Language
		{
			get {
				string lang = System.Environment.GetEnvironmentVariable("LANG") ?? "";
				return lang.StartsWith("ja_JP") ? "ja-JP" : "en-US";
			}
		}

		public static YesNoLayout YesNoLayout
		{
			get { return YesNoLayout.Normal; }
		}
	}

	/// <summary>
	/// Stand-in for the host's browser launch: it prints the address it would open.
	/// </summary>
	public static class Shell
	{
		public struct Action
		{
			public string Uri;

			public static Action BrowserAction(string uri)
			{
				return new Action { Uri = uri };
			}
		}

		public static void Execute(ref Action action)
		{
			Console.WriteLine("browser: " + action.Uri);
		}
	}
}

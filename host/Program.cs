// The start: does Unity's part and no more. Builds the main scene, runs frames and passes on the
// player's commands from standard input, one a line (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// Built in code; Program calls Load once.
	/// </summary>
	public static class Scene
	{
		/// <summary>The main scene: the camera, the splash, and the Game object whose splash is set before Awake.</summary>
		public static void Load()
		{
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			var splash = new GameObject("Splash");
			splash.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Splash");
			var game = new GameObject("Game");
			// Game is inactive while its component is added, so Unity holds back Awake until
			// SetActive(true), by which time splash is set.
			game.SetActive(false);
			game.AddComponent<Assets.Scripts.Game.Game>().splash = splash;
			game.SetActive(true);
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = null, locale = null;
			var language = SystemLanguage.English;
			var net = NetworkReachability.ReachableViaLocalAreaNetwork;
			int width = 1080, height = 1920;
			// Options come in pairs, so a last option without a value is ignored; an unknown one
			// exits with code 2 before any setup.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				switch (args[i])
				{
					case "--data": data = args[i + 1]; break;
					case "--lang": language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[i + 1], true); break;
					case "--locale": locale = args[i + 1]; break;
					// "720x1280" gives width 720 and height 1280.
					case "--screen": width = int.Parse(args[i + 1].Split('x')[0]); height = int.Parse(args[i + 1].Split('x')[1]); break;
					// Any value but "on" turns real time off.
					case "--realtime": Host.RealTime = args[i + 1] == "on"; break;
					case "--net": net = Reachability(args[i + 1]); break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}
			// The culture is set before the host resets and the scene loads.
			if (locale != null) SetLocale(locale);
			Host.Reset(data);
			Application.systemLanguage = language;
			Application.internetReachability = net;
			Screen.width = width;
			Screen.height = height;
			// Requests to the GDPR API host go to the server Start returns, started with the same
			// hash code ContextInitializer gives the client.
			UnityEngine.Networking.UnityWebRequest.HostMap["gdpr-api.example"] = GdprApi.GdprApiServer.Start(0, Assets.Scripts.Game.ContextInitializer.GDPR_HASH_SECRET_CODE);

			Scene.Load();
			Host.Frame();
			string line;
			while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
			{
				string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				// Blank lines and lines starting with # are skipped without an echo.
				if (w.Length == 0 || w[0].StartsWith("#")) continue;
				Console.WriteLine("> " + line.Trim());
				if (w[0] == "quit") break;
				// Each command is echoed after "> "; an unknown one is echoed again after "? ".
				if (!Command(w)) Console.WriteLine("? " + line.Trim());
			}
			Host.Quit();
			GdprApi.GdprApiServer.Stop();
			return 0;
		}

		private static bool Command(string[] w)
		{
			bool ok = true;
			// Empty entries are dropped above, so "type a hello   world" gives rest "hello world".
			string rest = w.Length > 2 ? string.Join(" ", w.Skip(2)) : "";
			switch (w[0])
			{
				// wait and screen return at once, without the extra frame the other commands get.
				case "wait": Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); return true;
				case "click": ok = Host.Click(w[1]); break;
				case "type": ok = Host.Type(w[1], rest); break;
				case "link": ok = Host.Link(w[1], w[2]); break;
				case "drag":
					// Invariant culture, so "1.5" parses the same after a locale command.
					float[] p = w.Skip(1).Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
					ok = Host.Drag(new Vector3(p[0], p[1]), new Vector3(p[2], p[3]));
					break;
				case "screen": Console.Write(Host.Describe()); return true;
				case "pause": Host.Pause(true); break;
				case "resume": Host.Pause(false); break;
				case "blur": Host.Focus(false); break;
				case "focus": Host.Focus(true); break;
				case "net": Application.internetReachability = Reachability(w[1]); break;
				case "locale": SetLocale(w[1]); break;
				default: return false;
			}
			Host.Frame();
			return ok;
		}

		private static NetworkReachability Reachability(string onOff)
		{
			// Only "off" means no network; any other word means reachable.
			return onOff == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		private static void SetLocale(string locale)
		{
			// "en_US" becomes "en-US"; the default thread culture is set too.
			CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(locale.Replace('_', '-'));
		}
	}
}

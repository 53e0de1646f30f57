/*
 * Runs the game for tests. Play starts GameHost.dll as a child dotnet process, feeds it commands
 * through standard input and returns everything it printed. Services and Boot run in this process
 * and start either only the game services or the whole scene. Both call ClearStatics first, so
 * static state left by an earlier test is emptied.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game;
using BrataRen.Framework.Services;
using UnityEngine;

/// <summary>Runs the start as a player would (Play), or boots the scene in this process (Boot).</summary>
public static class TestWorld
{
	public static string NewDataDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static string Play(string commands, string dataDir = null, params string[] options)
	{
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameHost.dll"));
		foreach (string o in new[] { "--data", dataDir ?? NewDataDir() }.Concat(options)) start.ArgumentList.Add(o);
		using (Process p = Process.Start(start))
		{
			// Reading starts before any input is written, so a full output pipe cannot block the
			// child while this side waits.
			var output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace("\r", "") + "\n");
			// Closing standard input tells the host that there are no more commands.
			p.StandardInput.Close();
			// After 120 seconds the child is killed, and the test gets whatever output it had
			// printed.
			if (!p.WaitForExit(120000)) p.Kill();
			return output.Result;
		}
	}

	public static void Services(string dataDir = null)
	{
		ClearStatics();
		Host.Reset(dataDir);
		GameServices.Initialize(() => { });
	}

	public static void Boot(string dataDir = null)
	{
		ClearStatics();
		Host.Reset(dataDir);
		GameHost.Scene.Load();
		Host.RunUntil(() => Game.GetInstance() != null, 5);
	}

	// The notice of a fresh install covers the game until it is accepted.
	public static void AcceptNotice()
	{
		Host.RunUntil(() => Host.Find("NoticeAcceptButton") != null, 2);
		Host.Click("NoticeAcceptButton");
	}

	private static void ClearStatics()
	{
		// Destroy may throw when nothing was initialized, so its failure is ignored.
		try { GameServices.Destroy(); } catch (Exception) { }
		foreach (Type t in typeof(GameServices).Assembly.GetTypes().Where(t => t.Namespace == "BrataRen.Framework.Core.EventSystem" || t.Namespace == "BrataRen.Framework.Bridge"))
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.GetValue(null) is IDictionary d) d.Clear(); else if (f.GetValue(null) is IList l) l.Clear();
	}
}

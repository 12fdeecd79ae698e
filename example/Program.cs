using System;
using System.Linq;
using UnityEngine;

/// <summary>Reads one command a line until the input ends or the game quits; prints a status line after each.</summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Host.Start(args.Contains("--mobile"), args.Contains("--editor"));
		Console.WriteLine(Host.Status());
		string line;
		while (!Application.quitRequested && (line = Console.ReadLine()) != null) Console.WriteLine(Host.Run(line));
		// The window closes: the engine saves the prefs on quit.
		PlayerPrefs.Save();
	}
}

// Starts Infinite Velocity as the Unity player would, with the stand-ins of stubs/: loads the menu
// scene, then plays the game on the commands typed into standard input, one a line (README.md).
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		int data = Array.IndexOf(args, "--data");
		string folder = data >= 0 ? args[data + 1]
			: Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".InfiniteVelocity");
		Host host = new Host(folder);
		string line;
		while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
			Console.Write(host.Run(line));
	}
}

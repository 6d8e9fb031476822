// Plays the game's scenes through the example's host, on the same commands a player types.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
	public readonly string Data = Path.Combine(Path.GetTempPath(), "InfiniteVelocity-" + Guid.NewGuid());
	public Host Host { get; private set; }

	public Game()
	{
		Restart();
	}

	// Starts the game anew on the same device storage.
	public void Restart()
	{
		Host = new Host(Data);
		Play("frames 120");
	}

	public string Play(params string[] commands) => string.Concat(commands.Select(Host.Run));

	public string Screen => Host.Run("screen");

	public void Press(string action, int frames = 90)
	{
		Assert.Equal("", Play("press " + action, "frames " + frames));
	}

	public ScreenType Shown => Menu.Instance.ActiveScreenType;

	public static T Find<T>() where T : Component => (T)UnityEngine.Object.FindObjectOfType(typeof(T));

	public static bool Playing(string clip) =>
		Find<AudioManager>().GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip);

	// From the main menu into the game scene, on the racer a first start gives.
	public void Race()
	{
		Press("Play");
		Press("BeginRace", 15);
		Play("tap 400 240", "frames 5");
		Assert.Equal("TestScene", Application.loadedLevelName);
	}

	// The active section of the tube holding the piece: A or B at the start.
	public static string OnTrack(string piece) => GameObject.Find("A." + piece) ? "A." + piece : "B." + piece;

	public string Hit(string piece) => Play("hit Racer " + OnTrack(piece));

	public void Dispose()
	{
		// A shop screen left shown would still hear the billing plug-in's events.
		if (Menu.Instance && !(Menu.Instance is InGameMenu))
			Menu.Instance.ShowScreen(ScreenType.Main);
		Engine.Reset();
		Directory.Delete(Data, true);
	}
}

// The highscore server stand-in, run on a free port that the game reaches through http_proxy.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

public sealed class Server : IDisposable
{
	public static readonly int Port = FreePort();
	readonly Process process;

	/// <summary>
	/// Runs as the test assembly loads, before any test or the game reads the proxy setting, so
	/// every request goes to Port.
	/// </summary>
	[ModuleInitializer]
	internal static void UseProxy()
	{
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
		Environment.SetEnvironmentVariable("no_proxy", "");
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public Server()
	{
		string server = Path.Combine(AppContext.BaseDirectory, "HighscoreServer.dll");
		process = Process.Start(new ProcessStartInfo("dotnet", server + " " + Port) { RedirectStandardOutput = true });
		// Blocks until the server writes its first line, so no test sends a request before the
		// server is ready.
		process.StandardOutput.ReadLine();
	}

	// Asks the server as the game does, through the proxy setting.
	public static string Get(string script)
	{
		using (HttpClient client = new HttpClient())
			return client.GetStringAsync("http://highscores.example/InfiniteVelocity/" + script).Result;
	}

	public void Dispose()
	{
		process.Kill();
		process.WaitForExit();
	}
}

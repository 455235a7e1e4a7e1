// Starts the game at Home and plays the commands of a script file or of standard input, printing each command and what it shows.
using System;
using System.IO;

static class Program
{
	static void Main(string[] args)
	{
		// The game talks to the service stand-in on this machine unless GAME_API_URL or --api says otherwise.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_API_URL")))
			Environment.SetEnvironmentVariable("GAME_API_URL", "http://127.0.0.1:5080/api");
		string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-host", "prefs.txt"), script = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--prefs") prefs = args[i + 1];
			else if (args[i] == "--api") Environment.SetEnvironmentVariable("GAME_API_URL", args[i + 1]);
			else if (args[i] == "--script") script = args[i + 1];
		}
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(prefs)));
		Console.Write(GameHost.Start(prefs));
		TextReader input = script == null ? Console.In : new StreamReader(script);
		for (string line; (line = input.ReadLine()) != null;)
		{
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Console.Write(GameHost.Execute(line));
			if (line == "quit") break;
		}
	}
}

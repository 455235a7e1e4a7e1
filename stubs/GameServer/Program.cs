// Stand-in for the game's web service: starts Server on 127.0.0.1 until the process is killed.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			string data = null;
			for (int i = 0; i + 1 < args.Length; i++) {
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--data") data = args[i + 1];
			}
			Server server = new Server(port, data ?? findData());
			server.Start();
			Console.WriteLine("Game web service stand-in on http://127.0.0.1:" + port + "/api");
			Thread.Sleep(Timeout.Infinite);
		}

		// The data folder beside GameServer.csproj, found upwards from the program or the current directory.
		static string findData()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() }) {
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
					if (File.Exists(Path.Combine(d.FullName, "GameServer.csproj"))) return Path.Combine(d.FullName, "data");
					string nested = Path.Combine(d.FullName, "stubs", "GameServer", "data");
					if (Directory.Exists(nested)) return nested;
				}
			}
			return "data";
		}
	}
}

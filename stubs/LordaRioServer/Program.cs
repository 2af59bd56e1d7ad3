// Starts the Lorda Rio server stand-in: port from --port N or LORDARIO_PORT, start gold of new users from --gold N or LORDARIO_GOLD.
using System;
using System.Threading;

namespace LordaRioServer
{
	public static class Program
	{
		const int DEFAULT_PORT = 7777;
		const int DEFAULT_GOLD = 10000;

		public static void Main(string[] vArgs)
		{
			Server server = new Server(Setting(vArgs, "--port", "LORDARIO_PORT", DEFAULT_PORT));
			server.StartGold = Setting(vArgs, "--gold", "LORDARIO_GOLD", DEFAULT_GOLD);
			server.Start();
			Console.WriteLine("Lorda Rio server stand-in listening on loopback port " + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		private static int Setting(string[] vArgs, string sOption, string sEnvironment, int iDefault)
		{
			int iIndex = Array.IndexOf(vArgs, sOption);
			string sValue = iIndex >= 0 && iIndex + 1 < vArgs.Length ? vArgs[iIndex + 1] : Environment.GetEnvironmentVariable(sEnvironment);
			return string.IsNullOrEmpty(sValue) ? iDefault : int.Parse(sValue);
		}
	}
}

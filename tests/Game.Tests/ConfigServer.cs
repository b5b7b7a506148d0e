// Runs a copy of the config server stand-in (stubs/config-server) on this machine, with the test's own changes to its files.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Game.Tests
{
	public sealed class ConfigServer : IDisposable
	{
		/// <summary>The game reaches the server through http_proxy, set once for the whole test run.</summary>
		public static readonly int Port = FreePort();

		readonly string root = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid().ToString("N"));
		readonly Process process;

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
			return port;
		}

		public ConfigServer(Func<string, string> configXml = null, Func<string, string> dataXml = null)
		{
			string source = AppContext.BaseDirectory;
			while (source != null && !Directory.Exists(Path.Combine(source, "stubs", "config-server")))
				source = Path.GetDirectoryName(source);
			source = source ?? Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", ".."));
			Copy(Path.Combine(source, "stubs", "config-server"), root);
			Change(Path.Combine(root, "root", "p007", "config.xml"), configXml);
			Change(Path.Combine(root, "root", "p007", "data.xml"), dataXml);
			process = Process.Start(new ProcessStartInfo("python3", "serve.py " + Port) { WorkingDirectory = root, UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
			for (int i = 0; i < 100; i++)
			{
				try { using (new TcpClient("127.0.0.1", Port)) return; }
				catch (SocketException) { Thread.Sleep(50); }
			}
		}

		/// <summary>This file's path at build time: the repository is found from it when the build output lies elsewhere.</summary>
		static string SourceFile([System.Runtime.CompilerServices.CallerFilePath] string path = "") { return path; }

		static void Change(string file, Func<string, string> change)
		{
			if (change != null)
				File.WriteAllText(file, change(File.ReadAllText(file)));
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from))
				Copy(d, Path.Combine(to, Path.GetFileName(d)));
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
			Directory.Delete(root, true);
		}
	}
}

// Stand-in for the trial server (licensing-server.example), which can't be had here. It listens
// on this machine only and takes the requests that the wizard's proxy setting sends it, as an
// HTTP proxy would. It stands in for a licence server, so it refuses every request with
// 403 Forbidden, and writes each request line it refused to its log.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Neurotec.Stubs
{
	public sealed class TrialServer : IDisposable
	{
		private readonly TcpListener _listener;
		private readonly TextWriter _log;

		public TrialServer(int port, TextWriter log)
		{
			_log = log;
			_listener = new TcpListener(IPAddress.Loopback, port);
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port
		{
			get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
		}

		public void Dispose()
		{
			_listener.Stop();
		}

		private void Serve()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = _listener.AcceptTcpClient())
					{
						Refuse(client.GetStream());
					}
				}
			}
			catch (SocketException)
			{
				// Stopped.
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Refuse(NetworkStream stream)
		{
			StreamReader reader = new StreamReader(stream, Encoding.ASCII);
			string requestLine = reader.ReadLine();
			string header;
			while (!string.IsNullOrEmpty(header = reader.ReadLine()))
			{
			}
			lock (_log)
			{
				_log.WriteLine("{0:yyyy-MM-dd HH:mm:ss} refused: {1}", DateTime.Now, requestLine);
				_log.Flush();
			}
			byte[] body = Encoding.ASCII.GetBytes("Trial refused by the trial server stand-in.\r\n");
			byte[] head = Encoding.ASCII.GetBytes(string.Format(
				"HTTP/1.1 403 Forbidden\r\nContent-Type: text/plain\r\nContent-Length: {0}\r\nConnection: close\r\n\r\n", body.Length));
			stream.Write(head, 0, head.Length);
			stream.Write(body, 0, body.Length);
		}

		/// <summary>
		/// TrialServer.exe [port]: serves on 127.0.0.1 (port 3128 unless given) until Enter is
		/// pressed or the input ends.
		/// </summary>
		private static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 3128;
			using (TrialServer server = new TrialServer(port, Console.Out))
			{
				Console.WriteLine("Trial server stand-in: proxy at 127.0.0.1:{0}", server.Port);
				if (Console.ReadLine() == null)
				{
					Thread.Sleep(Timeout.Infinite);
				}
			}
		}
	}
}

// Stand-in for the web pages the game reads (VersionChecker's and MessageBoard's): a tiny HTTP server on 127.0.0.1 serving text files.
// TextServer.Start(folder) returns the port; point http_proxy at http://127.0.0.1:<port> before the first WWW of the process.
// GET http://HOST/PATH (the full URL, as a proxy is asked) answers the file <folder>/HOST/PATH; a direct GET /PATH, or one
// for http://127.0.0.1:<port>/PATH, answers <folder>/PATH. The query is ignored; anything else, or a missing file, is 404. Start again with another folder while
// running: the same port keeps serving from the new folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class TextServer {
	static TcpListener listener;
	static volatile string root;

	public static int Start(string folder, int port = 0) {
		root = Path.GetFullPath(folder);
		if (listener == null) {
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			TcpListener l = listener;
			Task.Run(() => Accept(l));
		}
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	public static void Stop() {
		listener?.Stop();
		listener = null;
	}

	static async Task Accept(TcpListener l) {
		while (true) {
			TcpClient c;
			try {
				c = await l.AcceptTcpClientAsync();
			} catch (Exception) {
				return;
			}
			_ = Task.Run(() => Serve(c));
		}
	}

	static void Serve(TcpClient c) {
		using (c)
		using (NetworkStream s = c.GetStream()) {
			try {
				s.ReadTimeout = 10000;
				var reader = new StreamReader(s, Encoding.ASCII);
				string[] request = (reader.ReadLine() ?? "").Split(' ');
				while (!string.IsNullOrEmpty(reader.ReadLine())) {
				}
				byte[] body = request.Length == 3 && request[0] == "GET" ? Find(request[1]) : null;
				string head = body != null ? "200 OK" : "404 Not Found";
				body = body ?? Encoding.ASCII.GetBytes("not found\n");
				byte[] h = Encoding.ASCII.GetBytes("HTTP/1.1 " + head + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				s.Write(h, 0, h.Length);
				s.Write(body, 0, body.Length);
			} catch (Exception) {
			}
		}
	}

	static byte[] Find(string target) {
		Uri uri;
		if (!Uri.TryCreate(new Uri("http://localhost"), target, out uri) || uri.Scheme != "http")
			return null;
		string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
		if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !uri.IsLoopback)
			path = uri.Host + "/" + path;
		string folder = root;
		string full = Path.GetFullPath(Path.Combine(folder, path));
		return full.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(full) ? File.ReadAllBytes(full) : null;
	}
}

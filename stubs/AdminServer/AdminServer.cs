// Small working replacement of the app's admin web service, the one behind AppInfo.BASE_URL.
// It listens on 127.0.0.1 (port: ADMIN_PORT, default 5055) and answers
// api/Applications?appName={0}&platform={1} with the application of that Name in
// data/applications.json (404 when there is none), and serves the files in data/files (feeds
// and media). In text files, {base} is replaced by the server's own base URL.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

public sealed class AdminServer : IDisposable
{
	readonly HttpListener listener = new HttpListener ();
	readonly string data;

	public string BaseUrl { get; }

	/// <summary>Starts serving the data folder; port 0 takes a free port.</summary>
	public AdminServer (string dataFolder, int port)
	{
		data = Path.GetFullPath (dataFolder);
		if (port == 0) {
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			port = ((IPEndPoint) probe.LocalEndpoint).Port;
			probe.Stop ();
		}
		BaseUrl = "http://127.0.0.1:" + port;
		listener.Prefixes.Add (BaseUrl + "/");
		listener.Start ();
		Task.Run (Serve);
	}

	public static string DataFolder => Path.Combine (AppContext.BaseDirectory, "data");

	static void Main ()
	{
		var port = int.Parse (Environment.GetEnvironmentVariable ("ADMIN_PORT") ?? "5055");
		using var server = new AdminServer (DataFolder, port);
		Console.WriteLine ("Admin server at " + server.BaseUrl + "/");
		Thread.Sleep (Timeout.Infinite);
	}

	async Task Serve ()
	{
		while (listener.IsListening) {
			HttpListenerContext context;
			try {
				context = await listener.GetContextAsync ();
			} catch (Exception) {
				return;
			}
			_ = Task.Run (() => Answer (context));
		}
	}

	void Answer (HttpListenerContext context)
	{
		var response = context.Response;
		try {
			var path = context.Request.Url.AbsolutePath;
			byte[] body = null;
			if (path.Equals ("/api/Applications", StringComparison.OrdinalIgnoreCase)) {
				var name = context.Request.QueryString ["appName"];
				using var apps = JsonDocument.Parse (Text (Path.Combine (data, "applications.json")));
				var app = apps.RootElement.EnumerateArray ().FirstOrDefault (a => a.GetProperty ("Name").GetString () == name);
				if (app.ValueKind != JsonValueKind.Undefined) {
					body = Encoding.UTF8.GetBytes (app.GetRawText ());
					response.ContentType = "application/json";
				}
			} else {
				var file = Path.GetFullPath (Path.Combine (data, Uri.UnescapeDataString (path.TrimStart ('/'))));
				if (file.StartsWith (data + Path.DirectorySeparatorChar) && File.Exists (file))
					body = IsText (file) ? Encoding.UTF8.GetBytes (Text (file)) : File.ReadAllBytes (file);
			}
			if (body == null) {
				response.StatusCode = 404;
				body = Encoding.UTF8.GetBytes ("Not found");
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write (body, 0, body.Length);
		} catch (Exception) {
			response.StatusCode = 500;
		} finally {
			try {
				response.Close ();
			} catch (Exception) {
			}
		}
	}

	static bool IsText (string file) => new [] { ".json", ".xml", ".txt", ".stream" }.Contains (Path.GetExtension (file));

	string Text (string file) => File.ReadAllText (file).Replace ("{base}", BaseUrl);

	public void Dispose ()
	{
		listener.Close ();
	}
}

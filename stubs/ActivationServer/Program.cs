// Stand-in for the licence server (activateDevice.php) that the game asks to verify, activate and
// deactivate a device. It ALWAYS REFUSES: verification and deactivation answer "0" (device not
// activated), activation answers "4" (activations limit reached), whatever the other fields say.
// It never answers "1", "2", "3" or "-1", so nothing can make a device activated through it.
// It listens on 127.0.0.1 only; the game reaches it with HTTP_PROXY=http://127.0.0.1:PORT.
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace ActivationServer
{
	public sealed class Server : IDisposable
	{
		private const string ScriptPath = "/games/activateDevice.php";

		private readonly WebApplication app;
		private bool stopped;

		/// <summary>The port the server listens on (the one picked when started with port 0).</summary>
		public int Port { get; private set; }

		/// <summary>http://127.0.0.1:PORT/</summary>
		public string Url
		{
			get { return "http://127.0.0.1:" + Port + "/"; }
		}

		private Server(WebApplication app, int port)
		{
			this.app = app;
			Port = port;
		}

		/// <summary>Starts a server on 127.0.0.1:port (0 picks a free port) and returns once it listens.</summary>
		public static Server Start(int port)
		{
			WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { Args = new string[0] });
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));

			WebApplication app = builder.Build();
			app.Run(Answer);
			app.Start();

			int boundPort = port;
			foreach (string address in app.Urls)
				boundPort = new Uri(address).Port;
			return new Server(app, boundPort);
		}

		/// <summary>Blocks until the process is told to stop (Ctrl+C or SIGTERM).</summary>
		public void WaitForShutdown()
		{
			app.WaitForShutdown();
		}

		public void Stop()
		{
			if (stopped)
				return;
			stopped = true;
			app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)app).Dispose();
		}

		public void Dispose()
		{
			Stop();
		}

		// A request sent through the server as a proxy carries an absolute URL
		// (GET http://activation.example/games/activateDevice.php?... HTTP/1.1); Kestrel takes the path and
		// query from it, so it is answered like a direct request.
		private static async Task Answer(HttpContext context)
		{
			HttpRequest request = context.Request;
			if (!HttpMethods.IsGet(request.Method) || request.Path != ScriptPath)
			{
				context.Response.StatusCode = StatusCodes.Status404NotFound;
				return;
			}

			string operation = request.Query["operation"];

			string answer;
			if (operation == "verification" || operation == "deactivation")
				answer = "0";   // device not activated
			else if (operation == "activation")
				answer = "4";   // activations limit reached
			else
			{
				context.Response.StatusCode = StatusCodes.Status404NotFound;
				return;
			}

			context.Response.ContentType = "text/plain";
			await context.Response.WriteAsync(answer);
		}
	}

	public static class Program
	{
		public const int DefaultPort = 5080;

		// Port from `--port N`, else the ACTIVATION_PORT setting, else 5080. Runs until killed.
		public static int Main(string[] args)
		{
			int port = DefaultPort;
			string setting = Environment.GetEnvironmentVariable("ACTIVATION_PORT");
			if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
			{
				Console.Error.WriteLine("ACTIVATION_PORT is not a port number: " + setting);
				return 2;
			}
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
				{
					if (!int.TryParse(args[i + 1], out port))
					{
						Console.Error.WriteLine("--port needs a port number, not: " + args[i + 1]);
						return 2;
					}
					i++;
				}
				else
				{
					Console.Error.WriteLine("usage: ActivationServer [--port N]");
					return 2;
				}
			}

			using (Server server = Server.Start(port))
			{
				Console.WriteLine("Licence server stand-in (always refuses) listening on " + server.Url);
				server.WaitForShutdown();
			}
			return 0;
		}
	}
}

// Shared part of the stand-in servers below (not a stand-in of its own): a small HTTP server on 127.0.0.1
// (System.Net.HttpListener) that hands every request, with its body read as UTF-8 text, to its server's answer
// function on a pool thread, one request at a time per server.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Lannodex.Servers
{
	/// <summary>What a stand-in server answers: an HTTP status, a content type and the body.</summary>
	public struct StandInAnswer
	{
		public int status;
		public string contentType;
		public byte[] body;

		public static StandInAnswer Json(string json, int status = 200) => new StandInAnswer { status = status, contentType = "application/json", body = Encoding.UTF8.GetBytes(json) };
		public static StandInAnswer Bytes(byte[] body, string contentType) => new StandInAnswer { status = 200, contentType = contentType, body = body };
		public static StandInAnswer NotFound(string path) => new StandInAnswer { status = 404, contentType = "text/plain", body = Encoding.UTF8.GetBytes("Not found: " + path) };
	}

	public sealed class StandInHttpServer
	{
		readonly HttpListener listener = new HttpListener();
		readonly Func<HttpListenerRequest, string, StandInAnswer> answer;
		readonly object gate = new object();

		/// <summary>The server's address, "http://127.0.0.1:port" (no slash at the end).</summary>
		public string baseUrl { get; }

		StandInHttpServer(Func<HttpListenerRequest, string, StandInAnswer> answer)
		{
			this.answer = answer;
			baseUrl = "http://127.0.0.1:" + FreePort();
			listener.Prefixes.Add(baseUrl + "/");
		}

		/// <summary>
		/// Starts listening on a free port, answers each request with answer(request, body), points the host the game's
		/// addresses name at it (WWW.hostOverrides) and returns its address.
		/// </summary>
		public static string Start(string host, Func<HttpListenerRequest, string, StandInAnswer> answer)
		{
			var server = new StandInHttpServer(answer);
			server.listener.Start();
			new Thread(server.Listen) { IsBackground = true, Name = "StandInHttpServer " + server.baseUrl }.Start();
			UnityEngine.WWW.hostOverrides[host] = server.baseUrl;
			return server.baseUrl;
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Listen()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			StandInAnswer reply;
			try
			{
				string body;
				using (var reader = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				lock (gate) reply = answer(context.Request, body);
			}
			catch (Exception e)
			{
				reply = new StandInAnswer { status = 500, contentType = "text/plain", body = Encoding.UTF8.GetBytes(e.Message) };
			}
			try
			{
				context.Response.StatusCode = reply.status;
				context.Response.ContentType = reply.contentType;
				context.Response.ContentLength64 = reply.body.Length;
				context.Response.OutputStream.Write(reply.body, 0, reply.body.Length);
				context.Response.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}
	}
}

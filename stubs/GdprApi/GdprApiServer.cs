// Stand-in for the GDPR API server: a small HTTP server on 127.0.0.1 answering the /v2 endpoints that
// BrataRenGDPRClientAPIAdapter calls. It checks each request's header hash with the shared secret,
// keeps per-user state in memory, "mails" codes by printing them, signs its responses as the client
// validates them and serves language content from its own few phrases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace GdprApi
{
	public static class GdprApiServer
	{
		private class User
		{
			public bool Terms, Verified, Deleted;
			public string Consent, Email, Code;
		}

		// Phrases that override the client's built-in ones, by the request's language (SystemLanguage name).
		private static readonly Dictionary<string, string> noticeTitles = new Dictionary<string, string>
		{
			{ "English", "Before You Play" }, { "German", "Bevor du spielst" }, { "Spanish", "Antes de jugar" },
			{ "French", "Avant de jouer" }, { "Italian", "Prima di giocare" }
		};

		private static readonly Dictionary<string, User> users = new Dictionary<string, User> ();
		private static readonly Random random = new Random ();
		private static HttpListener listener;
		private static string secret;

		/// <summary>
		/// Starts serving on 127.0.0.1 (a free port when 0) and returns the base URL. The secret defaults
		/// to the environment variable GDPR_SHARED_SECRET.
		/// </summary>
		public static string Start (int port = 0, string sharedSecret = null)
		{
			secret = sharedSecret ?? Environment.GetEnvironmentVariable ("GDPR_SHARED_SECRET");
			if (port == 0)
			{
				var probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop ();
			}
			listener = new HttpListener ();
			listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
			listener.Start ();
			Task.Run (() => Serve (listener));
			return "http://127.0.0.1:" + port;
		}

		public static void Stop ()
		{
			listener?.Close ();
			listener = null;
		}

		private static async Task Serve (HttpListener server)
		{
			while (server.IsListening)
			{
				HttpListenerContext context;
				try { context = await server.GetContextAsync (); }
				catch (Exception) { return; }
				var request = JObject.Parse (new StreamReader (context.Request.InputStream).ReadToEnd ());
				string path = context.Request.Url.AbsolutePath;
				JObject body;
				int code;
				lock (users) code = Handle (path, request, out body);
				Console.WriteLine ("[GdprApi] " + path + " user=" + request.Value<string> ("user_id") + " -> " + code);
				byte[] bytes = Encoding.UTF8.GetBytes (body.ToString ());
				context.Response.StatusCode = code;
				context.Response.ContentType = "application/json";
				context.Response.OutputStream.Write (bytes, 0, bytes.Length);
				context.Response.Close ();
			}
		}

		private static int Handle (string path, JObject request, out JObject body)
		{
			body = new JObject ();
			string[] signed = { "app_id", "app_version", "language", "platform", "request_timestamp", "sdk_version", "user_id" };
			if (request.Value<string> ("header") != Hash (string.Join ("-", signed.Select (k => request.Value<string> (k))) + "-" + secret))
			{
				return Error (body, 401, "invalid header");
			}
			string id = request.Value<string> ("user_id");
			User user;
			if (!users.TryGetValue (id, out user))
			{
				users[id] = user = new User ();
			}
			string email = request.Value<string> ("email");
			switch (path)
			{
			case "/v2/accept": user.Terms = true; break;
			case "/v2/consent/accept": user.Consent = "accept"; break;
			case "/v2/consent/deny": user.Consent = "deny"; break;
			case "/v2/personal-data/show":
				user.Email = email;
				user.Code = random.Next (100000, 1000000).ToString ();
				user.Verified = false;
				Console.WriteLine ("[Mail] to " + email + " code " + user.Code);
				break;
			case "/v2/personal-data/verify-email":
				if (user.Code == null || email != user.Email || request.Value<string> ("email_verification_code") != user.Code)
				{
					return Error (body, 400, "wrong code");
				}
				user.Verified = true;
				break;
			case "/v2/personal-data/delete": users[id] = new User { Deleted = true }; break;
			case "/v2/get-text": body["text"] = ""; break;
			case "/v2/get-language-content":
				string title;
				noticeTitles.TryGetValue (request.Value<string> ("language") ?? "", out title);
				body["content"] = new JObject { { "Notice_Title", title ?? noticeTitles["English"] } };
				break;
			case "/v2/get-user-data":
				body["userdata"] = new JObject { { "email", user.Email }, { "emailIsVerified", user.Verified } };
				break;
			default: return Error (body, 404, "unknown endpoint");
			}
			Sign (body);
			return 200;
		}

		private static int Error (JObject body, int code, string message)
		{
			body["status"] = "error";
			body["error_code"] = code;
			body["message"] = message;
			return code;
		}

		/// <summary>
		/// Signs as the client checks it: Hash of "status-data_timestamp-secret" (GGBaseAPIResponse.CreateValidationString).
		/// </summary>
		private static void Sign (JObject body)
		{
			long timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds ();
			body["status"] = "ok";
			body["data_timestamp"] = timestamp;
			body["header"] = Hash ("ok-" + timestamp + "-" + secret);
		}

		/// <summary>
		/// MD5 as lowercase hex, then base64 of that hex string's UTF-8 (the client's header formula).
		/// </summary>
		private static string Hash (string text)
		{
			string hex = Convert.ToHexStringLower (MD5.HashData (Encoding.UTF8.GetBytes (text)));
			return Convert.ToBase64String (Encoding.UTF8.GetBytes (hex));
		}
	}
}

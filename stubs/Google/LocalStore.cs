// Stand-in for Google's servers behind the 2012 Google API client: the tokens, task lists, tasks
// and Drive files live in a folder under LocalApplicationData, and a small HttpListener on
// 127.0.0.1 serves a Drive file's content at its DownloadUrl. The port is the environment variable
// DRARENO_GOOGLE_PORT (default 47080).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using Google.Apis.Authentication;

namespace Google.Apis
{
    internal static class LocalStore
    {
        internal static readonly object Gate = new object();
        private const string TokensFile = "tokens.xml";
        private static HttpListener listener;

        internal static string Root
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GoogleStandIn"); }
        }

        internal static int Port
        {
            get
            {
                string port = Environment.GetEnvironmentVariable("DRARENO_GOOGLE_PORT");
                return string.IsNullOrEmpty(port) ? 47080 : int.Parse(port, CultureInfo.InvariantCulture);
            }
        }

        internal static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        internal static T Load<T>(string name) where T : new()
        {
            string path = Path.Combine(Root, name);
            if (!File.Exists(path))
                return new T();
            using (var s = File.OpenRead(path))
                return (T)new DataContractSerializer(typeof(T)).ReadObject(s);
        }

        internal static void Save<T>(string name, T value)
        {
            string path = Path.Combine(Root, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var s = File.Create(path))
                new DataContractSerializer(typeof(T)).WriteObject(s, value);
        }

        /// <summary>Tokens are kept as access token to refresh token.</summary>
        internal static string IssueRefreshToken()
        {
            lock (Gate)
            {
                var tokens = Load<Dictionary<string, string>>(TokensFile);
                string refresh = NewId();
                tokens[NewId()] = refresh;
                Save(TokensFile, tokens);
                return refresh;
            }
        }

        /// <summary>A new access token for a known refresh token; null for an unknown one.</summary>
        internal static string Refresh(string refreshToken)
        {
            lock (Gate)
            {
                var tokens = Load<Dictionary<string, string>>(TokensFile);
                if (refreshToken == null || !tokens.ContainsValue(refreshToken))
                    return null;
                string access = NewId();
                tokens[access] = refreshToken;
                Save(TokensFile, tokens);
                return access;
            }
        }

        internal static bool IsAuthorized(string authorizationHeader)
        {
            const string bearer = "Bearer ";
            if (authorizationHeader == null || !authorizationHeader.StartsWith(bearer, StringComparison.Ordinal))
                return false;
            lock (Gate)
                return Load<Dictionary<string, string>>(TokensFile).ContainsKey(authorizationHeader.Substring(bearer.Length));
        }

        /// <summary>Applies the authenticator to a request as the service would send it, and refuses a request it does not authorize.</summary>
        internal static void Authorize(IAuthenticator authenticator)
        {
            var request = (HttpWebRequest)WebRequest.Create(BaseUrl);
            authenticator.ApplyAuthenticationToRequest(request);
            if (!IsAuthorized(request.Headers[HttpRequestHeader.Authorization]))
                throw new WebException("401 Unauthorized", WebExceptionStatus.ProtocolError);
        }

        internal static string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/"; }
        }

        internal static Exception NotFound(string id)
        {
            return new WebException("404 Not Found: " + id, WebExceptionStatus.ProtocolError);
        }

        /// <summary>Starts the listener that serves DownloadUrl once, for the life of the process.</summary>
        internal static void StartListener()
        {
            lock (Gate)
            {
                if (listener != null)
                    return;
                listener = new HttpListener();
                listener.Prefixes.Add(BaseUrl);
                listener.Start();
            }
            var thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>GET /drive/{id}/{revision} with a valid bearer token gives that revision's content.</summary>
        private static void Serve()
        {
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    string[] parts = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                    byte[] content = null;
                    if (!IsAuthorized(context.Request.Headers["Authorization"]))
                        context.Response.StatusCode = 401;
                    else if (parts.Length == 3 && parts[0] == "drive")
                        content = Drive.v2.FilesResource.ReadContent(parts[1], parts[2]);
                    if (content != null)
                        context.Response.OutputStream.Write(content, 0, content.Length);
                    else if (context.Response.StatusCode != 401)
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
                catch (HttpListenerException)
                {
                    // The client went away mid-reply; serve the next request.
                }
            }
        }
    }

    /// <summary>A request whose Fetch() authorizes and then does the work against the local store.</summary>
    public class ServiceRequest<T>
    {
        private readonly IAuthenticator authenticator;
        private readonly Func<T> work;

        internal ServiceRequest(IAuthenticator authenticator, Func<T> work)
        {
            this.authenticator = authenticator;
            this.work = work;
        }

        public T Fetch()
        {
            lock (LocalStore.Gate)
            {
                LocalStore.Authorize(authenticator);
                return work();
            }
        }
    }
}

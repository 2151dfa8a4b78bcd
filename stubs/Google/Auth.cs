// Stand-in for the 2012 Google API client's sign-in (Google.Apis.Authentication, .OAuth2,
// .OAuth2.DotNetOpenAuth, Google.Apis.Util, Google.Apis.Helper's AuthorizationMgr and CommandLine)
// and the DotNetOpenAuth.OAuth2 / DotNetOpenAuth.Messaging types it rests on. Nobody is asked to
// sign in: the local store (LocalStore.cs) issues and checks the tokens.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace DotNetOpenAuth.Messaging
{
    public class ProtocolException : Exception
    {
        public ProtocolException(string message) : base(message) { }
    }
}

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
    }

    public class AuthorizationState : IAuthorizationState
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }

    public class AuthorizationServerDescription
    {
    }
}

namespace Google.Apis.Authentication
{
    public interface IAuthenticator
    {
        void ApplyAuthenticationToRequest(HttpWebRequest request);
    }
}

namespace Google.Apis.Authentication.OAuth2
{
    using global::DotNetOpenAuth.OAuth2;

    public static class GoogleAuthenticationServer
    {
        /// <summary>
        /// Empty in this stub; the Google client's description holds Google's OAuth2 authorization
        /// and token endpoints, which nothing here contacts.
        /// </summary>
        public static readonly AuthorizationServerDescription Description = new AuthorizationServerDescription();
    }

    /// <summary>Asks authProvider for the authorization the first time a request needs it.</summary>
    public class OAuth2Authenticator<TClient> : IAuthenticator
    {
        private readonly TClient tokenProvider;
        private readonly Func<TClient, IAuthorizationState> authProvider;
        private IAuthorizationState state;

        public OAuth2Authenticator(TClient tokenProvider, Func<TClient, IAuthorizationState> authProvider)
        {
            this.tokenProvider = tokenProvider;
            this.authProvider = authProvider;
        }

        public void ApplyAuthenticationToRequest(HttpWebRequest request)
        {
            if (state == null)
                state = authProvider(tokenProvider);
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + state.AccessToken;
        }
    }
}

namespace Google.Apis.Authentication.OAuth2.DotNetOpenAuth
{
    using global::DotNetOpenAuth.Messaging;
    using global::DotNetOpenAuth.OAuth2;

    public class NativeApplicationClient
    {
        public NativeApplicationClient(AuthorizationServerDescription authorizationServer) { }

        public string ClientIdentifier { get; set; }
        public string ClientSecret { get; set; }

        /// <summary>Gets a new access token for the state's refresh token.</summary>
        public bool RefreshToken(IAuthorizationState authorization)
        {
            string access = LocalStore.Refresh(authorization.RefreshToken);
            if (access == null)
                throw new ProtocolException("invalid_grant: unknown refresh token");
            authorization.AccessToken = access;
            return true;
        }
    }
}

namespace Google.Apis.Util
{
    public static class Utilities
    {
        /// <summary>The text in the enum value's [Description].</summary>
        public static string GetStringValue(Enum value)
        {
            // This stub reads [Description], while the Google client's GetStringValue reads its
            // own StringValue attribute instead. A value without [Description] fails here on
            // attrs[0].
            var attrs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            return ((DescriptionAttribute)attrs[0]).Description;
        }
    }
}

namespace Google.Apis.Helper
{
    using global::DotNetOpenAuth.OAuth2;
    using global::Google.Apis.Authentication.OAuth2.DotNetOpenAuth;

    public static class AuthorizationMgr
    {
        /// <summary>Signs in without asking anyone: the local store issues new tokens.</summary>
        public static IAuthorizationState RequestNativeAuthorization(NativeApplicationClient client, string scope)
        {
            var state = new AuthorizationState();
            state.RefreshToken = LocalStore.IssueRefreshToken();
            state.AccessToken = LocalStore.Refresh(state.RefreshToken);
            return state;
        }

        /// <summary>The state's refresh token, encrypted with pass (AES, key from the password), as Base64.</summary>
        public static string SetCachedRefreshToken(IAuthorizationState state, string pass)
        {
            byte[] salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            using (var aes = MakeAes(pass, salt))
            using (var ms = new MemoryStream())
            {
                ms.Write(salt, 0, salt.Length);
                using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(state.RefreshToken);
                    cs.Write(plain, 0, plain.Length);
                }
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        /// <summary>The state whose refresh token SetCachedRefreshToken stored; null if pass does not open it.</summary>
        public static IAuthorizationState GetCachedRefreshToken(string token, string pass)
        {
            try
            {
                byte[] data = Convert.FromBase64String(token);
                byte[] salt = new byte[16];
                Array.Copy(data, salt, salt.Length);
                using (var aes = MakeAes(pass, salt))
                using (var dec = aes.CreateDecryptor())
                {
                    byte[] plain = dec.TransformFinalBlock(data, salt.Length, data.Length - salt.Length);
                    return new AuthorizationState { RefreshToken = Encoding.UTF8.GetString(plain) };
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static Aes MakeAes(string pass, byte[] salt)
        {
            using (var kdf = new Rfc2898DeriveBytes(pass ?? string.Empty, salt, 10000))
            {
                var aes = Aes.Create();
                aes.Key = kdf.GetBytes(32);
                aes.IV = kdf.GetBytes(16);
                return aes;
            }
        }
    }

    public static class CommandLine
    {
        public static void WriteError(string error)
        {
            Console.Error.WriteLine(error);
        }
    }
}

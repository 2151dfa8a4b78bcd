/*
 * Signs the user in to the Google Tasks API and keeps the resulting service in the public static
 * TasksService field for the other task classes to use. LoginTask stores the user name and save
 * flag in static fields and builds an OAuth2 authenticator whose callback is GetAuthentication.
 * That callback reads those fields when it runs, so LoginTask must be called first, and a later
 * LoginTask call changes which user it serves. GetAuthentication first tries the refresh token
 * stored for that user under "GTask". If there is none, or refreshing it fails, it asks the user
 * to authorize and can save the new token.
 */
using Google.Apis.Authentication;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using Google.Apis.Tasks.v1;
using Google.Apis.Tasks.v1.Data;
using Google.Apis.Util;
using DotNetOpenAuth.OAuth2;
using com.Drareno.SqliteServer;
using com.Drareno.Model;
using Google.Apis.Helper;

namespace Com.Drareno.Google.GTask {
    public class GTaskOp {
        private static readonly string Scope = Utilities.GetStringValue(TasksService.Scopes.Tasks);
        public static TasksService TasksService=null;
        /// <summary>
        /// Set by LoginTask and read by GetAuthentication to pick the stored token record.
        /// </summary>
        private static string _userName = null;
        /// <summary>
        /// When true, a token obtained by interactive authorization is stored for reuse on later
        /// logins.
        /// </summary>
        private static bool _isSaveToken = false;

        public static void LoginTask(string userName, bool isSaveToken) {
            _userName = userName;
            _isSaveToken = isSaveToken;
            var provider =
                new NativeApplicationClient(GoogleAuthenticationServer.Description);
            provider.ClientIdentifier = "YOUR_CLIENT_ID";
            provider.ClientSecret = "YOUR_CLIENT_SECRET";
            var authenticator =
                new OAuth2Authenticator<NativeApplicationClient>(provider, GetAuthentication);
            TasksService = new TasksService(authenticator);    
        }

        /// <summary>
        /// The same password is used to read the stored token and to save a new one, so both steps
        /// depend on GetDESPassword returning the same value each time.
        /// </summary>
        private static IAuthorizationState GetAuthentication(NativeApplicationClient client) {
            string pass = new UserTokenServer().GetDESPassword();
            // If there is a cached refresh token available, use it.
            IAuthorizationState state = null;
            var entity = new UserTokenServer().GetEntity(_userName, "GTask");
            if (entity != null && !string.IsNullOrEmpty(entity.Token)) {
                state = AuthorizationMgr.GetCachedRefreshToken(entity.Token,pass);        
                // A null result from GetCachedRefreshToken skips the refresh and falls through to
                // interactive authorization.
                if (state != null) {
                    try {
                        client.RefreshToken(state);
                        return state; // Yes - we are done
                    } catch (DotNetOpenAuth.Messaging.ProtocolException ex) {
                        // A ProtocolException is logged and not rethrown, so control continues to
                        // the interactive request. Other exception types propagate out of the
                        // callback.
                        CommandLine.WriteError("Using existing refresh token failed: " + ex.Message);
                    }
                }
            }

            // Retrieve the authorization from the user
            state = AuthorizationMgr.RequestNativeAuthorization(client, Scope);                      
            // A successfully refreshed token has already returned above, so only a freshly
            // authorized state is saved.
            if (_isSaveToken) {
                var stateStr = AuthorizationMgr.SetCachedRefreshToken(state, pass);
                new UserTokenServer().Save(new UserModelTokenModel(0, _userName, stateStr, "GTask"));
            }
            return state;
        }
    }
}

// Stand-in for the Facebook SDK's sign-in (Facebook.Unity.FB): a local sign-in for the user in
// stubs/Facebook/facebook-user.json; FACEBOOK_LOGIN_CANCEL=1 (read at each login) makes a login cancel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public class AccessToken
    {
        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; private set; }
    }

    class Result : IResult
    {
        public string Error { get; internal set; }
        public IDictionary<string, object> ResultDictionary { get; internal set; }
        /// <summary>
        /// Always null in this stub; in the Facebook SDK it holds the raw text of the response.
        /// </summary>
        public string RawResult { get { return null; } }
        public bool Cancelled { get; internal set; }
    }

    class LoginResult : Result, ILoginResult
    {
        public AccessToken AccessToken { get; internal set; }
    }

    class GraphResult : Result, IGraphResult
    {
        public IList<object> ResultList { get { return null; } }
        public Texture2D Texture { get; internal set; }
    }

    public static class FB
    {
        internal class User
        {
            public string id;
            public string firstName;
            public string lastName;
            public string token;
        }

        static User s_User;

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        // Answers on a later frame: cancelled when FACEBOOK_LOGIN_CANCEL=1, else signed in as the local user.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            // Needs no FB.Init call in this stub, unlike the SDK, where FB calls made before
            // FB.Init throw.
            var cancel = Environment.GetEnvironmentVariable("FACEBOOK_LOGIN_CANCEL") == "1";
            Engine.Later(() =>
            {
                if (cancel)
                {
                    callback(new LoginResult { Cancelled = true });
                    return;
                }
                var path = Path.Combine(AppContext.BaseDirectory, "stubs", "Facebook", "facebook-user.json");
                s_User = JsonSerializer.Deserialize<User>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
                AccessToken.CurrentAccessToken = new AccessToken(s_User.token);
                Debug.Log("[FB] Logged in as " + s_User.firstName + " " + s_User.lastName + " (" + string.Join(",", permissions) + ")");
                callback(new LoginResult { AccessToken = AccessToken.CurrentAccessToken });
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Graph GET queries on the signed-in user, answered on a later frame: "/me" (id and the requested
        // fields: first_name, last_name, name) and "/me/picture" (a blank texture of the asked width and height).
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Engine.Later(() => callback(Answer(query, method)));
        }

        static GraphResult Answer(string query, HttpMethod method)
        {
            // Only GET is answered here; the SDK also sends POST and DELETE requests to the Graph
            // API.
            if (method != HttpMethod.GET)
            {
                return new GraphResult { Error = "Unsupported method: " + method };
            }
            if (!IsLoggedIn)
            {
                return new GraphResult { Error = "An active access token must be used to query information about the current user." };
            }
            var parts = query.Split('?');
            var args = new Dictionary<string, string>();
            foreach (var pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
            {
                var kv = pair.Split('=');
                args[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty;
            }
            if (parts[0] == "/me")
            {
                var values = new Dictionary<string, object> { ["id"] = s_User.id, ["first_name"] = s_User.firstName, ["last_name"] = s_User.lastName, ["name"] = s_User.firstName + " " + s_User.lastName };
                var answer = new Dictionary<string, object> { ["id"] = s_User.id };
                foreach (var field in args.TryGetValue("fields", out var fields) ? fields.Split(',') : new[] { "name" })
                {
                    if (values.ContainsKey(field)) answer[field] = values[field];
                }
                return new GraphResult { ResultDictionary = answer };
            }
            if (parts[0] == "/me/picture")
            {
                int width = args.TryGetValue("width", out var w) ? int.Parse(w) : 50;
                int height = args.TryGetValue("height", out var h) ? int.Parse(h) : width;
                var texture = (Texture2D)Engine.Placeholder(typeof(Texture2D), "facebook-picture-" + s_User.id, width, height);
                return new GraphResult { Texture = texture };
            }
            return new GraphResult { Error = "Unsupported query: " + query };
        }
    }
}

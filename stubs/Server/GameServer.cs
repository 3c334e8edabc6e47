// Stand-in for the game's server: a small working replacement that answers, on 127.0.0.1, each call that
// Template.Client.OAuthCalls makes at the uris named by the shipped ProjectSettingsInstaller. Users, passwords,
// the OAuth client and the org's settings are seeded from users.json; tokens, saves, progress, avatar settings,
// metadata and reports are kept in memory. JSON field names are the ones the client's classes read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace Server
{
    public sealed class GameServer : IDisposable
    {
        // The format of the client's DateTimeConverter
        const string DateFormat = "yyyy-MM-ddTHH:mm:sszzz";
        const string ContentPrefix = "/api/content/lesson/";
        static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly HttpListener listener = new HttpListener();
        readonly string basicAuthorization;
        readonly string clientSafeVersion;
        readonly JsonObject orgSettings;
        readonly List<User> users;
        // Issued token -> its user; a client-credentials token has no user (null)
        readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        readonly List<JsonObject> reports = new List<JsonObject>();

        sealed class User
        {
            public string password;
            public int avatarId;
            public JsonObject userDetails;
            public Posted saveJson;
            public Posted avatarSettings;
            public JsonNode progressData;

            public string Username => (string)userDetails["username"];
            public int UserId => (int)userDetails["userId"];
        }

        // A posted JSON text kept as the client sent it, as the dataText of a UserDataJson
        sealed class Posted
        {
            public string text;
            public string inserted;
            public string updated;
        }

        readonly struct Reply
        {
            public readonly int status;
            public readonly JsonNode body;

            public Reply(int status, JsonNode body)
            {
                this.status = status;
                this.body = body;
            }
        }

        public GameServer(int port, string usersFile)
        {
            JsonNode data = JsonNode.Parse(File.ReadAllText(usersFile), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });

            string clientId = (string)data["client"]["clientId"];
            string clientSecret = (string)data["client"]["clientSecret"];
            basicAuthorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + clientSecret));
            clientSafeVersion = (string)data["clientSafeVersion"];
            orgSettings = data["orgSettings"].AsObject();
            users = data["users"].AsArray().Select(item => new User
            {
                password = (string)item["password"],
                avatarId = (int)item["avatarId"],
                userDetails = item["userDetails"].AsObject(),
            }).ToList();

            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            Task.Run(Loop);
        }

        public void Dispose()
        {
            listener.Close();
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // The client went away
                }
            }
        }

        void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            Reply reply;
            try
            {
                // Requests are handled one at a time, so the stored data needs no lock
                reply = Route(request.HttpMethod, request.Url.AbsolutePath, request.Headers["Authorization"], body);
            }
            catch (Exception e)
            {
                // A body that is not the JSON the call takes (not JSON, null, wrong types) is the caller's fault
                bool badInput = e is JsonException || e is InvalidOperationException || e is FormatException || e is NullReferenceException;
                reply = badInput ? Error(400, "invalid_request", "The body is not the JSON this call takes") : Error(500, "server_error", e.Message);
            }

            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " " + reply.status);

            byte[] bytes = Encoding.UTF8.GetBytes(reply.body.ToJsonString(WriteOptions));
            HttpListenerResponse response = context.Response;
            response.StatusCode = reply.status;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        Reply Route(string method, string path, string authorization, string body)
        {
            string key = method + " " + (path.StartsWith(ContentPrefix) ? ContentPrefix + "{lessonId}" : path);

            switch (key)
            {
                case "GET /versionInfo.json":
                    return Ok(new JsonObject { ["clientSafeVersion"] = clientSafeVersion });
                case "POST /oauth/token":
                // OAuthCalls.GetAccessToken sends the client-credentials grant to the GET_UserDetails uri
                case "POST /api/user/details":
                    return Token(authorization, body);
            }

            Func<User, string, string, Reply> handler = key switch
            {
                "GET /api/user/details" => GetUserDetails,
                "GET /api/user/saveJson" => GetSaveJson,
                "POST /api/user/saveJson" => PostSaveJson,
                "GET /api/user/progress" => GetProgress,
                "POST /api/user/progress" => PostProgress,
                "GET /api/leaderboard" => GetLeaderboard,
                "GET /api/user/levelData" => GetLevelData,
                "GET /api/org/settings" => GetOrgSettings,
                "GET " + ContentPrefix + "{lessonId}" => GetLesson,
                "GET /api/user/avatarSettings" => GetAvatarSettings,
                "POST /api/user/avatarSettings" => PostAvatarSettings,
                "POST /api/user/metadata" => PostMetadata,
                "POST /api/report" => PostReport,
                "POST /api/user/classCode" => PostClassCode,
                _ => null,
            };
            if (handler == null)
            {
                return Error(404, "not_found", method + " " + path);
            }

            string bearer = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
            if (bearer == null || !tokens.TryGetValue(bearer, out User user))
            {
                return Error(401, "invalid_token", "Missing or unknown bearer token");
            }
            bool orgCall = key == "GET /api/org/settings" || key == "GET " + ContentPrefix + "{lessonId}";
            if (user == null && !orgCall)
            {
                return Error(403, "no_user", "The token belongs to no user");
            }

            return handler(user, path, body);
        }

        Reply Token(string authorization, string body)
        {
            if (authorization != basicAuthorization)
            {
                return Error(401, "invalid_client", "Bad client credentials");
            }

            Dictionary<string, string> form = ParseForm(body);
            form.TryGetValue("grant_type", out string grantType);

            if (grantType == "password")
            {
                form.TryGetValue("username", out string username);
                form.TryGetValue("password", out string password);
                User user = users.FirstOrDefault(u => u.Username == username && u.password == password);
                if (user == null)
                {
                    return Error(400, "invalid_grant", "Bad credentials");
                }
                return Ok(Issue(user, "user"));
            }
            if (grantType == "client_credentials")
            {
                return Ok(Issue(null, "client"));
            }
            return Error(400, "unsupported_grant_type", "grant_type " + grantType);
        }

        JsonObject Issue(User user, string scope)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            tokens[token] = user;
            return new JsonObject { ["access_token"] = token, ["scope"] = scope };
        }

        Reply GetUserDetails(User user, string path, string body)
        {
            return Ok(new JsonObject { ["userDetails"] = user.userDetails.DeepClone() });
        }

        Reply GetSaveJson(User user, string path, string body)
        {
            return Ok(UserDataJson(user, "userSaveJson", user.saveJson));
        }

        Reply PostSaveJson(User user, string path, string body)
        {
            JsonNode.Parse(body);
            user.saveJson = Store(user.saveJson, body);
            return Ok(UserDataJson(user, "userSaveJson", user.saveJson));
        }

        Reply GetProgress(User user, string path, string body)
        {
            return Ok(new JsonObject { ["progressData"] = user.progressData?.DeepClone() });
        }

        Reply PostProgress(User user, string path, string body)
        {
            user.progressData = JsonNode.Parse(body)["progressData"]?.DeepClone();
            return Ok(new JsonObject { ["progressData"] = user.progressData?.DeepClone() });
        }

        Reply GetLeaderboard(User user, string path, string body)
        {
            JsonArray entries = new JsonArray();
            foreach (var entry in users
                .Select(u => new { u.Username, save = SavedUserSaveJson(u), seedAvatarId = u.avatarId })
                .Select(e => new
                {
                    e.Username,
                    finalScore = (int?)e.save?["finalScore"] ?? 0,
                    avatarId = (int?)e.save?["avatarId"] ?? e.seedAvatarId,
                })
                .OrderByDescending(e => e.finalScore))
            {
                entries.Add(new JsonObject
                {
                    ["username"] = entry.Username,
                    ["finalScore"] = entry.finalScore,
                    ["avatarId"] = entry.avatarId,
                });
            }
            return Ok(new JsonObject { ["leaderboardData"] = new JsonObject { ["users"] = entries } });
        }

        Reply GetLevelData(User user, string path, string body)
        {
            int level = (int)user.userDetails["level"];
            string classCode = (string)user.userDetails["classCode"];
            List<int> nodeIds = orgSettings["levels"].AsArray()
                .FirstOrDefault(l => (int)l["levelId"] == level)?["nodes"].AsArray()
                .Select(n => (int)n["nodeId"]).ToList() ?? new List<int>();

            JsonArray nodes = new JsonArray();
            foreach (int nodeId in nodeIds)
            {
                JsonArray players = new JsonArray();
                foreach (User other in users.Where(u => (string)u.userDetails["classCode"] == classCode))
                {
                    // A player stands on the current node of the progress it posted, else on the first node
                    int? at = (int?)other.progressData?["currentNodeId"];
                    if ((at != null && nodeIds.Contains(at.Value) ? at.Value : nodeIds[0]) == nodeId)
                    {
                        players.Add(new JsonObject { ["userId"] = other.UserId, ["userAvatarSettings"] = AvatarSettings(other) });
                    }
                }
                nodes.Add(new JsonObject { ["nodeId"] = nodeId, ["players"] = players });
            }

            return Ok(new JsonObject
            {
                ["levelData"] = new JsonObject { ["level"] = level, ["classCode"] = classCode, ["nodes"] = nodes },
            });
        }

        Reply GetOrgSettings(User user, string path, string body)
        {
            return Ok(new JsonObject { ["orgSettings"] = orgSettings.DeepClone() });
        }

        Reply GetLesson(User user, string path, string body)
        {
            string id = path.Substring(ContentPrefix.Length);
            JsonNode lesson = orgSettings["levels"].AsArray()
                .SelectMany(l => l["nodes"].AsArray())
                .SelectMany(n => n["lessons"].AsArray())
                .FirstOrDefault(l => ((int)l["lessonId"]).ToString() == id);
            return lesson == null ? Error(404, "not_found", "No lesson " + id) : Ok(lesson.DeepClone());
        }

        Reply GetAvatarSettings(User user, string path, string body)
        {
            return Ok(AvatarSettings(user));
        }

        Reply PostAvatarSettings(User user, string path, string body)
        {
            JsonNode.Parse(body);
            user.avatarSettings = Store(user.avatarSettings, body);
            return Ok(UserDataJson(user, "userAvatarSettings", user.avatarSettings));
        }

        // Takes a RootUserMetadata or a bare UserMetadata, copies its fields onto the user's details (not the
        // ids and username, which the server owns) and answers in the shape it was sent
        Reply PostMetadata(User user, string path, string body)
        {
            JsonObject root = JsonNode.Parse(body).AsObject();
            JsonObject metadata = root.ContainsKey("userMetadata") ? root["userMetadata"] as JsonObject : root;
            if (metadata != null)
            {
                foreach (KeyValuePair<string, JsonNode> field in metadata.ToList())
                {
                    if (field.Key != "id" && field.Key != "userId" && field.Key != "username")
                    {
                        user.userDetails[field.Key] = field.Value?.DeepClone();
                    }
                }
                metadata["id"] = user.userDetails["id"]?.DeepClone();
                metadata["userId"] = user.UserId;
                metadata["username"] = user.Username;
            }
            return Ok(root);
        }

        Reply PostReport(User user, string path, string body)
        {
            JsonObject report = JsonNode.Parse(body)["report"]?.AsObject();
            if (report == null)
            {
                return Error(400, "invalid_request", "Missing report");
            }
            report.Remove("userId");
            report.Remove("reportId");
            report["userId"] = user.UserId;
            report["reportId"] = reports.Count + 1;
            reports.Add((JsonObject)report.DeepClone());
            return Ok(new JsonObject { ["report"] = report.DeepClone() });
        }

        // The client posts whatever it is given: an object with a classCode, a JSON string or plain text
        Reply PostClassCode(User user, string path, string body)
        {
            string classCode;
            try
            {
                JsonNode node = JsonNode.Parse(body);
                classCode = node is JsonObject obj ? (string)obj["classCode"] : (string)node;
            }
            catch (JsonException)
            {
                classCode = body;
            }
            classCode = classCode?.Trim();

            if (string.IsNullOrEmpty(classCode))
            {
                return Ok(new JsonObject { ["classCode"] = "", ["result"] = "error", ["message"] = "Missing class code" });
            }
            user.userDetails["classCode"] = classCode;
            return Ok(new JsonObject { ["classCode"] = classCode, ["result"] = "success", ["message"] = "Class code saved" });
        }

        JsonObject AvatarSettings(User user)
        {
            JsonNode posted = user.avatarSettings == null ? null : JsonNode.Parse(user.avatarSettings.text)["userAvatarSettings"];
            if (posted != null)
            {
                return (JsonObject)posted.DeepClone();
            }
            return new JsonObject
            {
                ["avatarId"] = (int?)SavedUserSaveJson(user)?["avatarId"] ?? user.avatarId,
                ["backColorId"] = 0,
            };
        }

        static JsonNode SavedUserSaveJson(User user)
        {
            return user.saveJson == null ? null : JsonNode.Parse(user.saveJson.text)?["userSaveJson"];
        }

        static Posted Store(Posted previous, string text)
        {
            string now = DateTimeOffset.Now.ToString(DateFormat);
            return new Posted { text = text, inserted = previous?.inserted ?? now, updated = now };
        }

        // Nothing stored gives an empty dataText, which the client takes as "no save on the server"
        static JsonObject UserDataJson(User user, string userDataType, Posted posted)
        {
            JsonObject json = new JsonObject
            {
                ["userId"] = user.UserId,
                ["username"] = user.Username,
                ["email"] = user.userDetails["email"]?.DeepClone(),
                ["userDataType"] = userDataType,
                ["dataText"] = posted?.text ?? "",
            };
            if (posted != null)
            {
                json["dateInserted"] = posted.inserted;
                json["dateUpdated"] = posted.updated;
            }
            return json;
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(equals < 0 ? pair : pair.Substring(0, equals));
                form[name] = equals < 0 ? "" : WebUtility.UrlDecode(pair.Substring(equals + 1));
            }
            return form;
        }

        static Reply Ok(JsonNode body)
        {
            return new Reply(200, body);
        }

        static Reply Error(int status, string error, string description)
        {
            return new Reply(status, new JsonObject { ["error"] = error, ["error_description"] = description });
        }
    }
}

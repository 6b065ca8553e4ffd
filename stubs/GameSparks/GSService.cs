// Stand-in for the GameSparks server: one device account, kept as JSON in persistentDataPath; its
// starting values and the virtual goods' prices come from stubs/GameSparks/gamesparks.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace GameSparks.Core
{
    internal class GSSettings
    {
        public string displayName;
        public long currency1;
        public Dictionary<string, long> virtualGoods = new Dictionary<string, long>();
    }

    internal class GSAccount
    {
        public string userId;
        public string displayName;
        public long currency1;
        public List<string> virtualGoods = new List<string>();
    }

    internal static class GSService
    {
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true };
        static GSSettings s_Settings;

        internal static GSSettings Settings
        {
            get
            {
                return s_Settings ?? (s_Settings = JsonSerializer.Deserialize<GSSettings>(
                    File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "stubs", "GameSparks", "gamesparks.json")), s_Json));
            }
        }

        // GAMESPARKS_UNREACHABLE=1 makes every request time out; otherwise the request is handled on the
        // device account (made from the settings on first use), which is then saved.
        internal static GSData Serve(Func<GSAccount, Dictionary<string, object>> handle)
        {
            if (Environment.GetEnvironmentVariable("GAMESPARKS_UNREACHABLE") == "1")
            {
                return new GSData(Error("error", "timeout"));
            }
            string path = Path.Combine(Application.persistentDataPath, "GameSparksAccount.json");
            GSAccount account = File.Exists(path)
                ? JsonSerializer.Deserialize<GSAccount>(File.ReadAllText(path), s_Json)
                : new GSAccount { userId = Guid.NewGuid().ToString("N").Substring(0, 24), displayName = Settings.displayName, currency1 = Settings.currency1 };
            Dictionary<string, object> answer = handle(account);
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, JsonSerializer.Serialize(account, s_Json));
            return new GSData(answer);
        }

        internal static Dictionary<string, object> Error(string key, string value)
        {
            return new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { [key] = value } };
        }

        internal static Dictionary<string, object> Authenticated(GSAccount account)
        {
            return new Dictionary<string, object> { ["userId"] = account.userId, ["displayName"] = account.displayName };
        }
    }
}

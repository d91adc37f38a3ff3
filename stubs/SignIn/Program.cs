// Stands in for the sign-in service that the add-in (001) signs in with through Microsoft.Identity.Client, whose
// sign-in window cannot run here: it signs a user in on this machine by leaving in the add-in's token cache what a
// sign-in leaves there, the user's account, a refresh token and an access token that this stand-in issues, for the
// scopes the add-in asks for (all of them unless others are given), valid for an hour. The add-in then gets the token
// silently from its cache, with no request to any server: its authority stays the default one, whose metadata the
// library knows without the network (it checks any other authority with the cloud's discovery service). The cache is
// the file the add-in reads, protected for the current user as the add-in protects it; ClearTeamsLoginCache deletes it.
//   SignIn [user [scope ...]]      prints the access token issued
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SignIn
{
    public static class Program
    {
        // The add-in's application registration and the scopes it asks for.
        const string ClientId = "YOUR_CLIENT_ID";
        static readonly string[] s_scopes = { "api://addin.example/YOUR_CLIENT_ID/access_as_user",
            "https://analysis.windows.net/powerbi/api/Dataset.ReadWrite.All",
            "ChannelMessage.Send", "Team.ReadBasic.All", "Files.ReadWrite.All", "Channel.ReadBasic.All" };
        // The sign-in service's host, as the add-in's authority names it.
        const string s_environment = "login.microsoftonline.com";

        /// <summary>The add-in's token cache file.</summary>
        public static string CachePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Software", ".msalcache.bin3"); }
        }

        static string Q(string s) { return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }

        public static int Main(string[] args)
        {
            Console.WriteLine(Issue(args.Length > 0 ? args[0] : Environment.UserName + "@example.org", args.Skip(1).ToArray()));
            return 0;
        }

        /// <summary>Writes the signed-in user's cache and gives the access token issued for the scopes (all the add-in
        /// asks for when none are given).</summary>
        public static string Issue(string user, params string[] scopes)
        {
            string target = string.Join(" ", scopes.Length > 0 ? scopes : s_scopes);
            // The user's object and tenant ids, the same for the same name.
            Guid uid = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(user.ToLowerInvariant())));
            string utid = "9188040d-6c67-4c5b-b112-36a304b66dad";
            string home = uid + "." + utid;
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string token = "standin." + Convert.ToBase64String(Encoding.UTF8.GetBytes(
                "{\"upn\":" + Q(user) + ",\"scp\":" + Q(target) + ",\"exp\":" + (now + 3600) + ",\"jti\":" + Q(Guid.NewGuid().ToString()) + "}"));
            string common = "\"home_account_id\":" + Q(home) + ",\"environment\":" + Q(s_environment);
            string cache = "{\"Account\":{" + Q(home + "-" + s_environment + "-" + utid) + ":{" + common + ",\"realm\":" + Q(utid) +
                ",\"local_account_id\":" + Q(uid.ToString()) + ",\"username\":" + Q(user) + ",\"authority_type\":\"MSSTS\"}}," +
                "\"RefreshToken\":{" + Q(home + "-" + s_environment + "-refreshtoken-" + ClientId + "--") + ":{" + common +
                ",\"client_id\":" + Q(ClientId) + ",\"credential_type\":\"RefreshToken\",\"secret\":" + Q(Guid.NewGuid().ToString()) + "}}," +
                "\"AccessToken\":{" + Q(home + "-" + s_environment + "-accesstoken-" + ClientId + "-" + utid + "-" + target) + ":{" + common +
                ",\"client_id\":" + Q(ClientId) + ",\"credential_type\":\"AccessToken\",\"secret\":" + Q(token) + ",\"realm\":" + Q(utid) +
                ",\"target\":" + Q(target) + ",\"cached_at\":" + Q(now.ToString()) + ",\"expires_on\":" + Q((now + 3600).ToString()) +
                ",\"extended_expires_on\":" + Q((now + 3600).ToString()) + "}},\"IdToken\":{},\"AppMetadata\":{}}";
            Directory.CreateDirectory(Path.GetDirectoryName(CachePath));
            File.WriteAllBytes(CachePath, ProtectedData.Protect(Encoding.UTF8.GetBytes(cache), null, DataProtectionScope.CurrentUser));
            return token;
        }
    }
}

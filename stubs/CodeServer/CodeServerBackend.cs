// Stand-in for the game's code server, a small web server of the game's maker that the redeem
// popup (EndlessCodePopup) posts a player's id and a hash of it to and that answers with that
// player's redeem code. It is played in-process, in memory, for the run: UnityWebRequest hands a
// request to its address to it and answers a frame later; nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace CodeServer.StandIn
{
    /// <summary>
    /// The code server: each player's code is made at random on the player's first request and
    /// given again to that player later. Its codes last for the run and start empty.
    /// </summary>
    public static class CodeServerBackend
    {
        private const string CodeCharacters = "abcdefghijklmnopqrstuvwxyz0123456789";

        private static readonly Dictionary<string, string> codesByPlayer = new Dictionary<string, string>();
        private static readonly System.Random random = new System.Random();

        /// <summary>The address it serves: the one the game posts to.</summary>
        public static string Address { get; set; } = "https://codes.example/rally_code_redeem.php";

        /// <summary>The secret shared with the game: a request's secret must be the SHA-256 (lower-case
        /// hex) of its player id followed by this.</summary>
        public static string SharedSecret { get; set; } = "_YOUR_SHARED_SECRET";

        /// <summary>
        /// Answers a request whose body is the URL-encoded form: JSON {"error":"OK","text":code}
        /// with the player's 16-character code, else an error and its message. A request with no
        /// player id or a wrong secret is refused.
        /// </summary>
        public static string Answer(byte[] body)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in Encoding.UTF8.GetString(body ?? new byte[0]).Split('&'))
            {
                var parts = pair.Split('=', 2);
                if (parts.Length == 2) form[Uri.UnescapeDataString(parts[0])] = Uri.UnescapeDataString(parts[1]);
            }
            form.TryGetValue("player_id", out var playerId);
            form.TryGetValue("secret", out var secret);

            if (string.IsNullOrEmpty(playerId)) return Result("NO_PLAYER", "No player id.");
            if (secret != Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(playerId + SharedSecret))).ToLowerInvariant())
            {
                return Result("BAD_SECRET", "The request is not signed.");
            }
            if (!codesByPlayer.TryGetValue(playerId, out var code))
            {
                do
                {
                    var letters = new char[16];
                    for (var i = 0; i < letters.Length; i++) letters[i] = CodeCharacters[random.Next(CodeCharacters.Length)];
                    code = new string(letters);
                }
                while (codesByPlayer.ContainsValue(code));
                codesByPlayer[playerId] = code;
            }
            return Result("OK", code);
        }

        private static string Result(string error, string text)
            => JsonConvert.SerializeObject(new { error, text });
    }
}

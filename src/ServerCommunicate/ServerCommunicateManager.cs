/*
 * Looks accounts up on the vendor's account server over HTTP GET and reads the JSON answers. The
 * server's base address is handed in; an account the server doesn't hold (404) comes back as null.
 */
using System;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorlaVex.Common.Enums;
using TorlaVex.ServerCommunicate.CommonModel;

namespace TorlaVex.ServerCommunicate
{
    class ServerCommunicateManager
    {
        public static string MchId;
        public static string AppId;
        public static string LenovoKey;

        string baseAddress;

        public ServerCommunicateManager(string baseAddress)
        {
            this.baseAddress = baseAddress.TrimEnd('/') + "/";
        }

        /// <summary>
        /// The Lenovo id that the server matched to the last token looked up.
        /// </summary>
        public string LenovoID { get; private set; }

        public ServerAccount GetTorlavexAccountById(string id, AccountCategory category)
        {
            var json = Get("account?id=" + Uri.EscapeDataString(id ?? "") + "&category=" + category);
            return json == null ? null : JsonConvert.DeserializeObject<ServerAccount>(json);
        }

        public ServerAccount GetLenovoAccountByToken(string token)
        {
            var json = Get("lenovo/token?token=" + Uri.EscapeDataString(token ?? ""));
            JObject j = json == null ? null : JObject.Parse(json);
            LenovoID = (string)j?["LenovoId"];
            return j?["Account"]?.ToObject<ServerAccount>();
        }

        public ServerAccount GetLenovoAccountById(string id)
        {
            var json = Get("lenovo/account?id=" + Uri.EscapeDataString(id ?? ""));
            return json == null ? null : JsonConvert.DeserializeObject<ServerAccount>(json);
        }

        string Get(string path)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    return client.DownloadString(baseAddress + path);
                }
                catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
            }
        }
    }
}

/*
 * Looks accounts up on the vendor's account server over HTTP GET and reads the JSON answers. The
 * server's base address is handed in; an account the server doesn't hold (404) comes back as null.
 */
using System;
using System.Net;
using System.Text;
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
            return Get("account?id=" + Uri.EscapeDataString(id ?? "") + "&category=" + category)?.ToObject<ServerAccount>();
        }

        public ServerAccount GetLenovoAccountByToken(string token)
        {
            JObject j = Get("lenovo/token?token=" + Uri.EscapeDataString(token ?? ""));
            LenovoID = (string)j?["LenovoId"];
            return j?["Account"]?.ToObject<ServerAccount>();
        }

        public ServerAccount GetLenovoAccountById(string id)
        {
            return Get("lenovo/account?id=" + Uri.EscapeDataString(id ?? ""))?.ToObject<ServerAccount>();
        }

        JObject Get(string path)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    return JObject.Parse(client.DownloadString(baseAddress + path));
                }
                catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
            }
        }
    }
}

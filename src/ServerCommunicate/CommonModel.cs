/*
 * Shapes that ServerCommunicateManager fills from the account server's JSON through Json.NET's
 * ToObject, so each property name has to match a JSON key, ignoring case, for its value to be
 * read. Keys with no matching property are dropped, and properties with no matching key keep their
 * defaults.
 */
using System;

namespace TorlaVex.ServerCommunicate.CommonModel
{
    /// <summary>
    /// An account as the vendor server returns it.
    /// </summary>
    class ServerAccount
    {
        public string Id { get; set; }
        public string LoginId { get; set; }
        public bool IsVip { get; set; }
        public DateTime Expired { get; set; }
        public string Token { get; set; }
        public ServerFunction[] Functions { get; set; }
    }

    /// <summary>
    /// Mirrors Function field for field.
    /// </summary>
    class ServerFunction
    {
        public DateTime DateExpired { get; set; }
        public string FunctionId { get; set; }
        public int PurchaseType { get; set; }
        public DateTime TimeStart { get; set; }
        public int UseNumber { get; set; }
    }
}

/*
 * The signed-in account that each login channel returns, with the functions the account holds.
 */
using System;
using TorlaVex.Common.Enums;

namespace TorlaVex.Account.Model
{
    class AccountInfo
    {
        public DateTime CacheTime { get; set; }
        public string Id { get; set; }
        public bool IsVip { get; set; }
        /// <summary>
        /// The channel that produced the account. The tests expect TorlaVex from the
        /// payment-provider web login and Microsoft from the store login.
        /// </summary>
        public AccountCategory LoginType { get; set; }
        public string UserName { get; set; }
        public DateTime VipExpired { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Can be null; Program.Print treats null as an empty list.
        /// </summary>
        public Function[] Functions { get; set; }
    }

    /// <summary>
    /// One function held by the account, with the same fields as the server's ServerFunction.
    /// </summary>
    class Function
    {
        public DateTime DateExpired { get; set; }
        public string FunctionId { get; set; }
        public int PurchaseType { get; set; }
        public DateTime TimeStart { get; set; }
        public int UseNumber { get; set; }
    }
}

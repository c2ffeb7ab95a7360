using TorlaVex.Account.Model;

namespace TorlaVex.Account.Interface
{
    /// <summary>
    /// A login channel that signs the user in and out.
    /// </summary>
    interface ILoginout
    {
        bool IsDebug { get; set; }
        AccountInfo Login();
        AccountInfo LoginById(string id);
        void Logout();
        string GetDeviceId();
    }
}

using System.Text;

namespace TorlaVex.Account.LenovoChannel
{
    /// <summary>
    /// Called by the SDK with the token once a login ends.
    /// </summary>
    delegate void LYSDK_LOGIN_CALLBACK(StringBuilder token);

    /// <summary>
    /// Called by the SDK with the error code once a logout ends.
    /// </summary>
    delegate void LYSDK_LOGOUT_CALLBACK(int error);
}

/*
 * Declares the entry points of a native login library that is loaded from a path relative to the
 * application. They initialise it with an app-info string and login and logout callbacks, close
 * it, read the login status, show the login window, log out and read a device identifier.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorlaVex.Account.LenovoChannel
{
    class LenovoSDK_x86
    {
        private const string SdkFileName = @"LYSDK\x86\LYSDK2.dll";

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidInit")]
        internal static extern int LYSDK_LidInit([In] StringBuilder appInfo, [In] LYSDK_LOGIN_CALLBACK login_listener,
            [In] LYSDK_LOGOUT_CALLBACK logout_listener);

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidClose")]
        internal static extern int LYSDK_LidClose();

        /// <summary>
        /// Writes the status into the caller's buffer, with bufLen giving the buffer's size.
        /// </summary>
        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidGetLoginStatus")]
        internal static extern int LYSDK_LidGetLoginStatus([Out] StringBuilder loginInfo, [In] int bufLen);

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidLogin")]
        internal static extern int LYSDK_LidLogin([In] IntPtr hwndParent = default(IntPtr));

        [DllImport(SdkFileName, EntryPoint = "LYSDK_LidLogout")]
        internal static extern int LYSDK_LidLogout();

        [DllImport(SdkFileName, EntryPoint = "LYSDK_GetDeviceID")]
        internal static extern int LYSDK_GetDeviceID([In] StringBuilder appInfo, [Out] StringBuilder cDeviceID, [In] int bufLen);

    }
}

/*
 * Signs in as the Windows store user. It finds the locally authenticated local Windows user, reads
 * that user's first and last name, and reads the app's store licence for that user. It marks the
 * account VIP when an add-on licence runs past today. Async Windows Runtime calls run on the
 * thread pool and are waited on synchronously. LoginById ignores the id and repeats Login, Logout
 * does nothing, and the device id is the machine UUID from WMI.
 */
using TorlaVex.Account.Model;
using System;
using System.Linq;
using System.Management;

namespace TorlaVex.Account.Login
{
    /// <summary>
    /// 微软应用商店账户
    /// </summary>
    class MicrosoftStoreLogin : Interface.ILoginout
    {
        public bool IsDebug { get; set; }

        private Windows.System.User microsoftUser { get; set; }

        private Windows.Services.Store.StoreContext microsoftStoreContext { get; set; }

        public AccountInfo Login()
        {
            #region 获取微软应用商店用户账户姓名
            string firstName = string.Empty;
            string lastName = string.Empty;

            System.Threading.Tasks.Task.Run(async () =>
            {
                var regUsers = (await Windows.System.User.FindAllAsync()).ToArray();
                // Takes the first user that is both LocallyAuthenticated and of type LocalUser.
                // With no such user the name stays empty.
                this.microsoftUser = regUsers.Where(p => p.AuthenticationStatus == Windows.System.UserAuthenticationStatus.LocallyAuthenticated && p.Type == Windows.System.UserType.LocalUser).FirstOrDefault();
                if (this.microsoftUser == null) return;
                firstName = (await this.microsoftUser.GetPropertyAsync("FirstName")) as string;
                lastName = (await this.microsoftUser.GetPropertyAsync("LastName")) as string;
            }).Wait();

            System.Threading.Tasks.Task.Delay(1000);

            AccountInfo acc = new AccountInfo();
            // A null name part joins as empty text, so a missing last name leaves the first name
            // followed by a space.
            acc.UserName = firstName + " " + lastName;
            #endregion
            #region 获取微软应用商店的订阅
            Windows.Services.Store.StoreAppLicense appLicense = null;
            this.microsoftStoreContext = Windows.Services.Store.StoreContext.GetForUser(this.microsoftUser);
            var licenses = new System.Collections.Generic.List<Windows.Services.Store.StoreLicense>();

            int num = 0;
            System.Threading.Tasks.Task.Run(
                async () =>
                {
                    appLicense = await this.microsoftStoreContext.GetAppLicenseAsync();
                }).Wait();

            // Sleeps one second, then stops if a licence is set. Otherwise it retries until num
            // passes 5, which is at most seven sleeps.
            while (true)
            {
                System.Threading.Thread.Sleep(1000);
                if (appLicense != null || num > 5) break;
                num++;
            }
            #endregion 获取微软应用商店的订阅

            #region 设置Vip
            // Keeps add-ons that have a licence, with the latest expiration first.
            var licensedAddOns = appLicense.AddOnLicenses.Where(v => v.Value != null).OrderByDescending(x => x.Value.ExpirationDate.DateTime);
            if (licensedAddOns != null && licensedAddOns.Count() > 0)
            {
                var maxDay = licensedAddOns.First().Value.ExpirationDate.DateTime;
                // 如果不论什么订阅的订阅日期<当前日期==》订阅过期
                // 如果有任一订阅的日期>当前日期==》 订阅未过期
                if (maxDay >= DateTime.Now.Date.AddDays(1))
                {
                    // The expiry must reach at least the start of tomorrow, so an add-on ending
                    // later today does not count.
                    acc.IsVip = true;
                    acc.VipExpired = licensedAddOns.First().Value.ExpirationDate.DateTime;
                }
            }

            else
            {
                // Only an empty add-on list sets false explicitly, and add-ons that have all
                // expired leave IsVip at its default.
                acc.IsVip = false;
            }

            #endregion

            acc.LoginType = Common.Enums.AccountCategory.Microsoft;
            return acc;
        }

        public AccountInfo LoginById(string Id)
        {
            return Login();
        }

        public void Logout()
        {
        }

        public string GetDeviceId()
        {
            try
            {
                using (ManagementObjectSearcher mgmt = new ManagementObjectSearcher("SELECT * FROM Win32_ComputerSystemProduct"))
                using (ManagementObjectCollection rows = mgmt.Get())
                foreach (ManagementObject obj in rows)
                {
                    // Returns the UUID of the first row, and no rows or a failed query give an
                    // empty string.
                    return obj["UUID"].ToString();
                }
            }
            catch (Exception ex)
            {
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// COM declaration of IInitializeWithWindow, through which a window handle can be passed to
        /// a Windows Runtime object.
        /// </summary>
        [System.Runtime.InteropServices.ComImport]
        [System.Runtime.InteropServices.Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
        [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]

        public interface IInitializeWithWindow
        {
            void Initialize(IntPtr hwnd);
        }
    }
}

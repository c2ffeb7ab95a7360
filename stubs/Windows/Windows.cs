/*
 * Stand-in for the Windows Runtime user and store types (Windows.System.User and
 * Windows.Services.Store), which this machine can't have. The user is this machine's current
 * account, named from its passwd entry; the store answers unpaid, with no add-on licences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Windows.System
{
    public enum UserAuthenticationStatus { Unauthenticated, LocallyAuthenticated, RemotelyAuthenticated }

    public enum UserType { LocalUser, RemoteUser, LocalGuest, RemoteGuest }

    public class User
    {
        static readonly User[] users = { new User() };

        public UserAuthenticationStatus AuthenticationStatus { get; set; } = UserAuthenticationStatus.LocallyAuthenticated;

        public UserType Type { get; } = UserType.LocalUser;

        public static Task<IReadOnlyList<User>> FindAllAsync()
        {
            return Task.FromResult<IReadOnlyList<User>>(users);
        }

        /// <summary>
        /// FirstName and LastName come from the full name in the user's passwd entry, split at
        /// the first space; a missing part is null.
        /// </summary>
        public Task<object> GetPropertyAsync(string value)
        {
            var entry = File.ReadLines("/etc/passwd").Select(l => l.Split(':'))
                .FirstOrDefault(f => f.Length > 4 && f[0] == Environment.UserName);
            var name = (entry?[4].Split(',')[0] ?? "").Split(new[] { ' ' }, 2);
            string part = value == "FirstName" ? name[0] : value == "LastName" && name.Length > 1 ? name[1] : null;
            return Task.FromResult<object>(string.IsNullOrEmpty(part) ? null : part);
        }
    }
}

namespace Windows.Services.Store
{
    public class StoreContext
    {
        static readonly StoreAppLicense appLicense = new StoreAppLicense();

        public static StoreContext GetForUser(Windows.System.User user)
        {
            return new StoreContext();
        }

        public Task<StoreAppLicense> GetAppLicenseAsync()
        {
            return Task.FromResult(appLicense);
        }
    }

    public class StoreAppLicense
    {
        /// <summary>
        /// Add-on id to licence; empty, as nothing here is paid for.
        /// </summary>
        public Dictionary<string, StoreLicense> AddOnLicenses { get; } = new Dictionary<string, StoreLicense>();
    }

    public class StoreLicense
    {
        public DateTimeOffset ExpirationDate { get; set; }
    }
}

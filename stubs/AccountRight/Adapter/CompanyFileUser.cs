// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System.Collections.Generic;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// A user of a company file: one entry of its "Users" list.
    /// </summary>
    public class CompanyFileUser
    {
        public string Name { get; set; }

        /// <summary>
        /// The user's password; empty (or absent) when the user has none.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// The role claims granted to the user.
        /// </summary>
        public List<string> Roles { get; set; }
    }
}

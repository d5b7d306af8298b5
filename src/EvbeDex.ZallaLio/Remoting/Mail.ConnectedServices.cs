using System;
using System.Linq;
using EvbeDex.ZallaLio.MailStore;
using global::ZallaLio.Common.Config.ConnectedServices;

namespace EvbeDex.ZallaLio.Remoting
{
    public partial class Mail
    {
        #region Connected Services

        public ConnectedServiceAccount[] GetUsersConnectedServiceAccounts(string sessionStr, string email)
        {
            CheckSession(sessionStr);
            return GetUser(email).Settings.connectedServiceAccounts.ToArray();
        }

        public void AddConnectedServiceAccount(string sessionStr, string email, ConnectedServiceAccount account)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.connectedServiceAccounts.Add(account);
            user.Save();
        }

        /// <summary>
        /// Removes the accounts whose ID is among the ids (any Guid format, any case).
        /// </summary>
        public void RemoveConnectedServiceAccounts(string sessionStr, string email, string[] ids)
        {
            CheckSession(sessionStr);
            User user = GetUser(email);
            user.Settings.connectedServiceAccounts.RemoveAll(a => ids.Any(id => { Guid g; return Guid.TryParse(id, out g) && g == a.ID; }));
            user.Save();
        }

        #endregion
    }
}

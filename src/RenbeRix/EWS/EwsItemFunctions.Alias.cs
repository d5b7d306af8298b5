using System;
using System.Collections.Generic;
using System.Linq;
using EvbeDex.Common.Text;
using RenbeRix.HelperClasses;

namespace RenbeRix.EWS
{
    public partial class EwsItemFunctions
    {
        /// <summary>
        /// Whether email is reached from targetAlias by following alias targets (as the invitation
        /// control does): only the local part of targetAlias is looked up, in the EWS user's
        /// domain; checkedNames (case-insensitive) stops loops between aliases.
        /// </summary>
        private bool IsInAlias(string email, string targetAlias, HashSet<string> checkedNames)
        {
            checkedNames = checkedNames ?? new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var alias = RemoteWrapper.GetAlias(_currentUser, _currentUser.Domain, targetAlias.Split('@')[0]);
            if (alias == null || checkedNames.Contains(targetAlias))
            {
                return false;
            }

            checkedNames.Add(targetAlias);
            return alias.aliasTargetList.Any(target => email.EqualsInvariant(target) || IsInAlias(email, target, checkedNames));
        }
    }
}

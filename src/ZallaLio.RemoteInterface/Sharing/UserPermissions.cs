/*
 * A serializable type with only an empty parameterless constructor and no fields or behaviour.
 */
using System;
using EvbeDex.Common;
using EvbeDex.ZallaLio;
using EvbeDex.ZallaLio.IO;
using EvbeDex.Standards.Rfc;

namespace ZallaLio.RemoteInterface.Sharing
{
    [Serializable]
	public class UserPermissions
	{
        #region Constructors

        public UserPermissions()
        {
            
        }

        #endregion

    }
}

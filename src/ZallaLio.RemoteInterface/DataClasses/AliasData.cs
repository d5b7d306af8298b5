using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// Alias information storage class.
    /// This class is meant to display a single instance of
    /// an alias in MailUser storage
    /// </summary>
    [Serializable]
    public class AliasData : IComparable
    {
        /// <summary>
        /// an AliasData object storing no useful data
        /// </summary>
        public static AliasData Empty = new AliasData("Empty", new String[0], false);

        /// <summary>
        /// whether it bypasses Grey Listing
        /// </summary>
        public bool bypassGreylist;

        /// <summary>
        /// The alias name.
        /// </summary>
        public String name;

        /// <summary>
        /// the targets as email addresses of the alias
        /// </summary>
        public String[] aliasTargetList;

        public String Name { get { return name; } set { name = value; } }

        public bool enableForXmpp;
        public bool hideFromGAL;
        public bool internalOnly;
        public bool includeAllDomainUsers;
        /// <summary>A disposable address: it ends at disposeExpireTime and delivers to disposeFolder.</summary>
        public bool isDisposable;
        public DateTime disposeExpireTime = DateTime.MinValue;
        public string disposeFolder = "";

        public bool BypassGreylist { get { return bypassGreylist; } set { bypassGreylist = value; } }
        public String[] AliasTargetList { get { return aliasTargetList; } set { aliasTargetList = value; } }
        public bool EnableForXmpp { get { return enableForXmpp; } set { enableForXmpp = value; } }
        public bool HideFromGAL { get { return hideFromGAL; } set { hideFromGAL = value; } }
        public bool InternalOnly { get { return internalOnly; } set { internalOnly = value; } }
        public bool IncludeAllDomainUsers { get { return includeAllDomainUsers; } set { includeAllDomainUsers = value; } }
        public bool IsDisposable { get { return isDisposable; } set { isDisposable = value; } }
        public DateTime DisposeExpireTime { get { return disposeExpireTime; } set { disposeExpireTime = value; } }
        public string DisposeFolder { get { return disposeFolder; } set { disposeFolder = value; } }

        /// <summary>
        /// An alias that may also be offered to chat clients.
        /// </summary>
        public AliasData(String name, String[] aliasTargetList, bool bypassGreylist, bool enableForXmpp)
            : this(name, aliasTargetList, bypassGreylist)
        {
            this.enableForXmpp = enableForXmpp;
        }

        /// <summary>
        /// An alias with all its flags; the last three describe a disposable address.
        /// </summary>
        public AliasData(String name, String[] aliasTargetList, bool bypassGreylist, bool enableForXmpp, bool hideFromGAL, bool internalOnly, bool includeAllDomainUsers, bool isDisposable, DateTime disposeExpireTime, string disposeFolder)
            : this(name, aliasTargetList, bypassGreylist, enableForXmpp)
        {
            this.hideFromGAL = hideFromGAL;
            this.internalOnly = internalOnly;
            this.includeAllDomainUsers = includeAllDomainUsers;
            this.isDisposable = isDisposable;
            this.disposeExpireTime = disposeExpireTime;
            this.disposeFolder = disposeFolder ?? "";
        }

        /// <summary>
        /// Initializes a new AliasData object with specified values
        /// </summary>
        /// <param name="name">the name of the alias</param>
        /// <param name="aliasTargetList">the alias targets</param>
        /// <param name="bypassGreylist">whether it bypasses greylist</param>
        public AliasData(String name, String[] aliasTargetList, bool bypassGreylist)
        {
            this.bypassGreylist = bypassGreylist;
            this.name = name;
            this.aliasTargetList = aliasTargetList;
        }

        /// <summary>
        /// The cast throws InvalidCastException for a non-AliasData argument rather than returning
        /// false; equality uses only the name, ignoring targets and the greylist flag.
        /// </summary>
        public override bool Equals(object obj)
        {
            AliasData data = (AliasData)obj;

            if (data == null)
            {
                return false;
            }

            if (data.name == name)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Throws if name is null; hashing the name alone keeps this consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return name.GetHashCode();
        }

        public static bool operator ==(AliasData lhs, AliasData rhs)
        {
            if ((object)rhs == (object)lhs)
            {
                return true;
            }

            // A null on either side with a non-null other side is not equal.
            if ((object)rhs == null || (object)lhs == null)
            {
                return false;
            }

            if (lhs.name == rhs.name)
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(AliasData lhs, AliasData rhs)
        {
            return !(lhs == rhs);
        }

        public override String ToString()
        {
            return name;
        }

        #region IComparable Members

        /// <summary>
        /// Orders by name through ToString, so obj must be non-null and its ToString must return
        /// the name to compare meaningfully.
        /// </summary>
        public int CompareTo(object obj)
        {
            return ToString().CompareTo(obj.ToString());
        }

        #endregion
    }
}

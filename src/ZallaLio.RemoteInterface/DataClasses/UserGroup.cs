using System;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// A domain's user group as it crosses the remoting boundary: its guid, name and the user
    /// names in it.
    /// </summary>
    [Serializable]
    public class UserGroup
    {
        public string guid = "";
        public string name = "";
        public string[] userNames = new string[0];
        public bool isProtected;

        public UserGroup()
        {
        }

        public UserGroup(string guid, string name, string[] userNames, bool isProtected)
        {
            this.guid = guid;
            this.name = name;
            this.userNames = userNames;
            this.isProtected = isProtected;
        }

    	public string Name { get { return name; } set { name = value; } }
    	public string[] UserNames { get { return userNames; } set { userNames = value; } }

    	public string Uid { get { return guid; } set { guid = value; } }
    	public bool IsProtected { get { return isProtected; } set { isProtected = value; } }

        /// <summary>Adds the user name unless the group holds it already (any case).</summary>
        public void AddUser(string userName)
        {
            if (Array.FindIndex(userNames, n => string.Equals(n, userName, StringComparison.OrdinalIgnoreCase)) < 0)
                userNames = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(userNames, new[] { userName }));
        }

        public void RemoveUser(string userName)
        {
            userNames = Array.FindAll(userNames, n => !string.Equals(n, userName, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Everyone and Administrator stand for the domain's users and its administrators; a
        /// Custom group holds userNames.
        /// </summary>
        public UserGroupType Type = UserGroupType.Custom;
    }
}

// Stand-in for RemoteIMInterface.IInstantMessenger, the remoting interface of the outside
// instant-messaging server (tcp://127.0.0.1:17002/InstantMessenger). Only the members the web
// interface's client (RemoteIM in src/EvbeDex.ZalsaNix.Remoting) calls; Server/InstantMessenger implements it.

namespace RemoteIMInterface
{
    /// <summary>
    /// The instant-messaging server's remote object: its session handshake, start/stop, and the
    /// domains, users and groups it serves. Every member but the handshake takes a session string.
    /// </summary>
    public interface IInstantMessenger
    {
        bool IsKeyValid(string key);
        bool IsSessionValid(string sessionStr);
        string InitializeSession();
        Credential GetCredentials();
        bool ChangeCredentials(string encryptedKey, byte[] currentName, byte[] currentPassword, byte[] newName, byte[] newPassword);

        void Start(string sessionStr);
        void Stop(string sessionStr);
        bool IsRunning(string sessionStr);

        Domain[] GetDomains(string sessionStr);
        Domain[] GetDomains(string sessionStr, string searchStr);
        Domain AddDomain(string sessionStr, Domain domain, DomainSettings domainSettings);
        void DeleteDomain(string sessionStr, string domainName);
        DomainSettings GetDomainSettings(string sessionStr, string domainName);
        void SetDomainSettings(string sessionStr, string domainName, DomainSettings settings);

        User[] GetUsers(string sessionStr, string domainName);
        Group[] GetGroups(string sessionStr, string domainName);

        User Login(string initializationStr, byte[] emailAddress, byte[] password);

        User GetUser(string sessionStr, string emailAddress);
        User AddUser(string sessionStr, User user);
        void UpdateUser(string sessionStr, User user);
        void DeleteUser(string sessionStr, string emailAddress);
        UserSettings GetUserSettings(string sessionStr, string emailAddress);
        void SetUserSettings(string sessionStr, string emailAddress, UserSettings settings);

        Group GetGroup(string sessionStr, string emailAddress);
        Group AddGroup(string sessionStr, Group group);
        void UpdateGroup(string sessionStr, Group group);
        void DeleteGroup(string sessionStr, string emailAddress);
    }
}

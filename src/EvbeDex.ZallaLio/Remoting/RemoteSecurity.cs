/*
 * Tracks live SecurityKey objects in two static hashtables, one keyed by the hash of the encrypted
 * key and one by the hash of the session string, so callers can validate either token. GetNewKey
 * creates and registers a key, and every 101st call sweeps out expired keys. IsValid and
 * IsSessionValid look a key up, drop it if it has expired, and otherwise extend its lifetime
 * through TimedOut. Removing a key clears it from both tables.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Principal;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.MailStore.Stats;
using EvbeDex.ZallaLio.Remoting.EmailReports;

namespace EvbeDex.ZallaLio.Remoting
{
    public class RemoteSecurity
    {
        static private Hashtable keyHash = new Hashtable();
        static private Hashtable sessionHash = new Hashtable();

        static int cacheCounter = 100;


        /// <summary>
        /// Expired keys are gathered under the lock and removed after it is released, because
        /// RemoveKey takes the locks itself and a Hashtable cannot change while it is being
        /// enumerated. It reads TimeOut, not TimedOut, so the sweep does not extend any key's
        /// lifetime.
        /// </summary>
        static private void CleanCache()
        {
            ArrayList al = new ArrayList();
            lock (keyHash.SyncRoot)
            {
                foreach (SecurityKey key in keyHash.Values)
                {
                    if (key.TimeOut < DateTime.Now)
                        al.Add(key);
                }
            }
            foreach (SecurityKey key in al)
            {
                RemoveKey(key);
            }
        }

        static public bool IsValid(string encryptedKey)
        {
            int keyHash2 = SecurityKey.GetHashCode(encryptedKey);

            SecurityKey key;
            lock (keyHash.SyncRoot)
            {
                if (RemoteSecurity.keyHash.Contains(keyHash2) == false)
                    return false;

                key = (SecurityKey)RemoteSecurity.keyHash[keyHash2];
            }
            // A key that has not expired gets its lifetime pushed 20 minutes ahead by this check,
            // so each successful validation slides the expiry.
            if (key.TimedOut)
            {
                RemoveKey(key);
                return false;
            }
            return true;
        }
        static public bool IsSessionValid(string sessionStr)
        {
            // A session string equal to passStr is accepted without any table lookup.
            if (sessionStr == EmailReports.RemoteWrapper.passStr)
                return true;

            int keyHash2 = sessionStr.GetHashCode();

            SecurityKey key;
            lock (sessionHash.SyncRoot)
            {
                if (RemoteSecurity.sessionHash.Contains(keyHash2) == false)
                    return false;

                key = (SecurityKey)RemoteSecurity.sessionHash[keyHash2];
            }
            if (key.TimedOut)
            {
                RemoveKey(key);
                return false;
            }
            return true;
        }

        static private void RemoveKey(SecurityKey key)
        {
            lock (RemoteSecurity.keyHash.SyncRoot)
            {
                RemoteSecurity.keyHash.Remove(key.GetHashCode());
            }


            lock (RemoteSecurity.sessionHash.SyncRoot)
            {
                RemoteSecurity.sessionHash.Remove(key.SessionStr.GetHashCode());
            }

        }

        /// <summary>
        /// Reads without a lock and without an expiry check, and returns null when no key has that
        /// hash.
        /// </summary>
        static public SecurityKey GetKey(string encryptedKey)
        {
            return (SecurityKey)keyHash[SecurityKey.GetHashCode(encryptedKey)];
        }

        static public SecurityKey GetNewKey()
        {
            SecurityKey key = new SecurityKey();
            lock (keyHash.SyncRoot)
            {
                lock (sessionHash.SyncRoot)
                {
                    // A new key is generated until its encrypted-key hash is absent from both
                    // tables.
                    while (keyHash.Contains(key.GetHashCode()) || sessionHash.Contains(key.GetHashCode()))
                    {
                        key = new SecurityKey();
                    }
                    keyHash.Add(key.GetHashCode(), key);
                    sessionHash.Add(key.SessionStr.GetHashCode(), key);
                }
            }

            // The counter starts at 100, so the sweep runs on the 101st call and then every 101
            // calls after it.
            cacheCounter--;
            if (cacheCounter < 0)
            {
                cacheCounter = 100;
                RemoteSecurity.CleanCache();
            }


            return key;
        }
    }
}

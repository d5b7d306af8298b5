/*
 * Lists spool files and hands out directories for new spool files, spreading them across numbered
 * SubSpool folders under the configured spool path. NextPath rotates through a cached array of
 * subspool paths and creates the folders when that array is first built. Setting SubSpools to a
 * new value clears the cache, so the next call rebuilds it. HeaderFiles and EmailFiles scan the
 * spool root and every SubSpool* folder on disk, not just the configured count.
 */
using System;
using System.Collections;
using System.Linq;
using System.IO;
using EvbeDex.ZallaLio.Common.Settings;

namespace EvbeDex.ZallaLio.MailStore
{
    public class SpoolManager
    {
        private static Mailman mailman { get { if (_mailman == null) _mailman = Mailman.Get(); return _mailman; } }
        private static Mailman _mailman = null;
        /// <summary>
        /// Read from settings on each access, so the listings see a changed spool path. Cached
        /// subspool paths keep the old root until they are rebuilt.
        /// </summary>
        private static string _path { get { return mailman.settings.PathSettings.spoolPath; } }
        public string Path { get { return mailman.settings.PathSettings.spoolPath; } }
        private static int _subspools = 10;
        /// <summary>
        /// Assigning the current value does nothing; any other value clears the cached paths under
        /// the lock.
        /// </summary>
        public static int SubSpools { get { return _subspools; } set { if (value == _subspools) return; lock (lockobj) { _subspools = value; _subspoolpaths = null; } } }
        private static int _tracker = 0;
        private static string[] _subspoolpaths = null;
        private static object lockobj = new object();
        public string[] HeaderFiles()
        {
            ArrayList alfiles = new ArrayList();
            string[] files = Directory.GetFiles(_path, "*.hdr");
            foreach (string file in files)
                alfiles.Add(file);

            string[] subdirs = Directory.GetDirectories(_path, "SubSpool*");
            // Stays -1 when there are no SubSpool folders, and then the interleave loop below is
            // skipped.
            int nummatchingfiles = -1;
            ArrayList alsubfiles = new ArrayList();
            foreach (string dir in subdirs)
            {
                string[] subfiles = Directory.GetFiles(dir, "*.hdr");
                if (subfiles.Length > nummatchingfiles) nummatchingfiles = subfiles.Length;
                alsubfiles.Add(subfiles);
            }

            // Root files come first, then subspool files taken round-robin, the j-th file of each
            // folder in turn. Example: folders A with 3 files and B with 1 give A1, B1, A2, A3.
            for (int j = 0; j < nummatchingfiles; j++)
                foreach (string[] subfiles in alsubfiles)
                {
                    if (j < subfiles.Length) alfiles.Add(subfiles[j]);
                }

            return (string[])alfiles.ToArray(typeof(string));
        }

        /// <summary>
        /// Unlike HeaderFiles, subspool files are appended folder by folder rather than
        /// interleaved.
        /// </summary>
        public string[] EmailFiles()
        {
            ArrayList alfiles = new ArrayList();
            string[] files = Directory.GetFiles(_path, "*.eml");
            foreach (string file in files)
                alfiles.Add(file);

            string[] subdirs = Directory.GetDirectories(_path, "SubSpool*");
            foreach (string dir in subdirs)
            {
                files = Directory.GetFiles(dir, "*.eml");
                foreach (string file in files)
                    alfiles.Add(file);
            }

            return (string[])alfiles.ToArray(typeof(string));
        }
        public string NextPath
        {
            get
            {
                // Any exception inside, such as a failure to create a folder, makes the getter
                // return the spool root.
                try
                {
                    // With fewer than two subspools, every file goes to the root path.
                    if (_subspools < 2) return _path;
                    string path = null;
                    lock (lockobj)
                    {
                        if (_subspoolpaths == null) GenerateArray();
                        // Because of the pre-increment, the very first call returns SubSpool1, not
                        // SubSpool0. The index wraps to 0 past the end.
                        if (++_tracker >= _subspoolpaths.Length) _tracker = 0;
                        path = _subspoolpaths[_tracker];
                    }
                    if (path != null) return path;
                    return _path;
                }
                catch { return _path; }
            }
        }
        /// <summary>
        /// Called from NextPath while it holds lockobj. Each path ends with a directory separator,
        /// and folders missing on disk are created.
        /// </summary>
        private void GenerateArray()
        {
            _subspoolpaths = new string[_subspools];
            for (int i = 0; i < _subspools; i++)
            {
                _subspoolpaths[i] = System.IO.Path.Combine(_path, String.Format("SubSpool{0}", i) + System.IO.Path.DirectorySeparatorChar);
                if (!System.IO.Directory.Exists(_subspoolpaths[i])) System.IO.Directory.CreateDirectory(_subspoolpaths[i]);
            }
        }
    }
}

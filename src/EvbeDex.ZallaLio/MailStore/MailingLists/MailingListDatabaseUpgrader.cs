/*
 * Creates or migrates a per-domain SQLite mailing-list database by running SQL scripts embedded as
 * manifest resources whose names contain the database file name, each optionally followed by a
 * supplement object keyed by the script's version number. The constructor fills a static
 * supplement map once per process. CreateOrUpdateDatabaseIfNecessary reads the stored version and
 * picks the scripts newer than it. An upgrade applies them to a temporary copy that then replaces
 * the original file, while a new database gets every script followed by a legacy list conversion.
 * The returned version equals the number of embedded scripts.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using EvbeDex.ZallaLio.MailStore.MailingLists.Data;

namespace EvbeDex.ZallaLio.MailStore.MailingLists
{
    /// <summary>
    /// The database upgrader for mailing list.
    /// </summary>
    public class MailingListDatabaseUpgrader
    {
        public const string MailingListDBFileName = @"mailinglist.db";
        public const string MailingListDBTempFileName = @"mailinglist-temp.db";
        private static readonly object supplementLock = new object();
        private readonly string domainPath;
        /// <summary>
        /// Keyed by each supplement's VersionNumber; two subclasses reporting the same version make
        /// Add throw while the map is built.
        /// </summary>
        private static Dictionary<int, MigrationSupplementBase> migrationSupplements;

        /// <summary>
        /// Initializes a new instance of the <see cref="MailingListDatabaseUpgrader" /> class.
        /// </summary>
        /// <param name="domainPath">The domain path.</param>
        public MailingListDatabaseUpgrader(string domainPath, Domain domain)
        {
            this.domainPath = domainPath;
            this.Domain = domain;

            // Double-checked locking: the outer test skips the lock once the map exists, and the
            // inner test keeps a thread that waited on the lock from rebuilding it. The map is
            // assigned only after it is fully built.
            if (migrationSupplements == null)
            {
                lock (supplementLock)
                {
                    if (migrationSupplements == null)
                    {
                        var supplements = new Dictionary<int, MigrationSupplementBase>();
                        // Only direct subclasses match, since BaseType is compared exactly; each
                        // must have a parameterless constructor for Activator.
                        var supplementTypes = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.BaseType == typeof(MigrationSupplementBase));
                        foreach (var supplementType in supplementTypes)
                        {
                            var instance = (MigrationSupplementBase)Activator.CreateInstance(supplementType);
                            supplements.Add(instance.VersionNumber, instance);
                        }
                        migrationSupplements = supplements;
                    }
                }
            }
        }

        public Domain Domain { get; set; }

        /// <summary>
        /// Gets the db file for mailing list.
        /// </summary>
        public string MailingListDbFile => Path.Combine(this.domainPath, MailingListDBFileName);

        /// <summary>
        /// Gets the temp db file for mailing list.
        /// </summary>
        public string MailingListTempDbFile => Path.Combine(this.domainPath, MailingListDBTempFileName);

        /// <summary>
        /// Returns true if the db file exists and has expected tables.
        /// </summary>
        /// <returns></returns>
        public bool DoesDBExistAndHaveTables()
        {
            // A missing file returns false before any repository is created for the domain path.
            if (!File.Exists(this.MailingListDbFile))
                return false;

            var dbMetadataRepository = new DBMetadataRepository(domainPath);
            var tableCount = dbMetadataRepository.GetTableCount();
            return tableCount > 0;
        }

        /// <summary>
        /// Creates or updates the database if necessary.
        /// </summary>
        public long CreateOrUpdateDatabaseIfNecessary()
        {
            long databaseVersion = 0;
            var createDatabase = false;
            var upgradeDatabase = false;

            if (File.Exists(this.MailingListDbFile))
            {
                var repo = new DBMetadataRepository(this.domainPath);
                var tableCount = repo.GetTableCount();
                // A file with no tables counts as version 0, so it is treated as a new database
                // and receives every script.
                databaseVersion = tableCount == 0 ? 0 : repo.GetDatabaseVersion();
            }

            var assembly = Assembly.GetAssembly(typeof(MailingListRepositoryBase<>));
            // Sorted by name, so scripts are added to scriptsToRun in name order; with equally
            // zero-padded numbers that is ascending version order.
            var manifests = assembly.GetManifestResourceNames().Where(res => res.ContainsInvariant(MailingListDBFileName)).OrderBy(s => s).ToList();
            var scriptsToRun = new Dictionary<string, MigrationSupplementBase>();

            // The stored version is compared with the script count, which relies on script numbers
            // running from 1 without gaps. With 5 scripts and stored version 5, the method returns
            // 5 without touching the file.
            if (databaseVersion >= manifests.Count)
            {
                return databaseVersion;
            }

            if (databaseVersion == 0)
            {
                foreach (var manifest in manifests)
                {
                    var version = this.GetParsedVersion(manifest);
                    // When no supplement has this version, FirstOrDefault yields a default pair
                    // whose Value is null, and the script later runs without a supplement.
                    var supplement = migrationSupplements.Where(m => m.Value.VersionNumber == version).FirstOrDefault();
                    scriptsToRun.Add(manifest, supplement.Value);
                }

                createDatabase = true;
            }
            else if (databaseVersion < manifests.Count)
            {
                upgradeDatabase = true;
                foreach (var manifest in manifests)
                {
                    var parsedVersion = this.GetParsedVersion(manifest);
                    if (databaseVersion < parsedVersion)
                    {
                        var supplement = migrationSupplements.Where(m => m.Value.VersionNumber == parsedVersion).FirstOrDefault();
                        scriptsToRun.Add(manifest, supplement.Value);
                    }
                }
            }

            // Upgrades write to the temporary file, while creation writes straight into the main
            // file.
            var connectionString = upgradeDatabase ? TempConnectionString : ConnectionString;

            if (upgradeDatabase)
            {
                // Working on a fresh copy means an exception from a script escapes before the move
                // below, leaving the original database file as it was.
                if (File.Exists(this.MailingListTempDbFile))
                    File.Delete(this.MailingListTempDbFile);
                File.Copy(this.MailingListDbFile, this.MailingListTempDbFile);
            }

            // Apply all resources
            foreach (var kvp in scriptsToRun)
            {
                // A missing resource stream skips both the script and its supplement.
                var stream = assembly.GetManifestResourceStream(kvp.Key);
                if (stream != null)
                {
                    string content = string.Empty;
                    using (var sr = new StreamReader(stream))
                    {
                        content = sr.ReadToEnd();
                    }
                    using (var c = new SQLiteConnection(connectionString))
                    using (var cmd = c.CreateCommand())
                    {
                        cmd.CommandText = content;

                        c.Open();
                        cmd.ExecuteNonQuery();
                        c.Close();
                    }

                    if (kvp.Value != null)
                    {
                        // The supplement runs after its own script and against the same connection
                        // string, which is the temporary file during an upgrade.
                        kvp.Value.Execute(domainPath, Domain.name, connectionString);
                    }
                }
            }

            // The upgraded copy replaces the original only after every script and supplement has
            // finished without throwing.
            if (upgradeDatabase)
            {
                if (File.Exists(this.MailingListDbFile))
                    File.Delete(this.MailingListDbFile);
                File.Move(this.MailingListTempDbFile, this.MailingListDbFile);
            }

            // Legacy conversion happens only when the database was created from version 0, not on
            // upgrades.
            if (createDatabase)
            {
                // Convert legacy lists
                var converter = new LegacyListConverter(domainPath);
                converter.DoLegacyConversion(domainPath);
            }

            // This is the script count, not the highest parsed version number.
            return manifests.Count;
        }

        /// <summary>
        /// Takes the text before the first '-', keeps what follows its last '.', strips leading
        /// zeros and parses it. For example, "Res.0012-mailinglist.db.sql" gives "Res.0012", then
        /// "0012", then "12", then 12.
        /// </summary>
        private int GetParsedVersion(string resource)
        {
            var split = resource.Split('-');
            var datePart = split[0];
            datePart = datePart.Substring(datePart.LastIndexOf('.') + 1).TrimStart('0');
            return int.Parse(datePart);
        }

        /// <summary>
        /// Gets the current database version.
        /// </summary>
        /// <returns></returns>
        public long GetCurrentVersion()
        {
            var assembly = Assembly.GetAssembly(typeof(MailingListRepositoryBase<>));
            // Uses the same resource filter as CreateOrUpdateDatabaseIfNecessary, so it matches
            // the version that method returns after a successful run.
            return assembly.GetManifestResourceNames().Where(res => res.ContainsInvariant(MailingListDBFileName)).Count();
        }

        protected string ConnectionString
        {
            get
            {
                var scsb = new SQLiteConnectionStringBuilder();
                scsb.DataSource = Path.Combine(this.domainPath, MailingListDBFileName);
                // DateTime values are stored as tick counts. The temporary connection string uses
                // the same settings, so data written during an upgrade reads back the same way
                // after the file is moved.
                scsb.DateTimeFormat = SQLiteDateFormats.Ticks;
                scsb.Version = 3; // set to use SQLite 3.
                return scsb.ToString();
            }
        }

        protected string TempConnectionString
        {
            get
            {
                var scsb = new SQLiteConnectionStringBuilder();
                // Identical to ConnectionString except that it points at the temporary copy used
                // during upgrades.
                scsb.DataSource = Path.Combine(this.domainPath, MailingListDBTempFileName);
                scsb.DateTimeFormat = SQLiteDateFormats.Ticks;
                scsb.Version = 3; // set to use SQLite 3.
                return scsb.ToString();
            }
        }
    }
}

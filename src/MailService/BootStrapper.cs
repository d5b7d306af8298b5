/*
 * Hooks assembly resolution before the service starts, so failed loads of the listed libraries
 * come from a subfolder matching the process bitness.
 */
using System;
using System.IO;
using System.Reflection;

namespace MailService
{

    public class BootStrapper
    {
        private static readonly string[] platformDependentAssemblies = new string[] { "asapcomlib", "system.data.sqlite" };

        public static void Main(string[] args)
        {
            // Register custom assembly resolution to get correct versions of asapcomlib and system.data.sqlite
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CustomResolve);
            // The handler is attached first so that loads during the run can use it.
            MailService.BeginRun();
        }

        private static Assembly CustomResolve(object sender, ResolveEventArgs args)
        {
            // An 8-byte pointer means a 64-bit process, giving "x64"; otherwise "x86".
            string architecture = IntPtr.Size == 8 ? "x64" : "x86";
            foreach (string assembly in platformDependentAssemblies)
            {
                // Matches by prefix of the lowercased full name, so "System.Data.SQLite,
                // Version=..." matches.
                if (args.Name.ToLowerInvariant().StartsWith(assembly))
                {
                    string currentFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    string assemblyPath = Path.Combine(currentFolder, @"platformdependent\" + architecture + @"\" + assembly + ".dll");
                    if (File.Exists(assemblyPath))
                    {
                        return Assembly.LoadFile(assemblyPath);
                    }
                }
            }

            // Null lets the load fail as it normally would.
            return null;
        }
    }
}

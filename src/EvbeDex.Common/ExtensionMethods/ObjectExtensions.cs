using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace EvbeDex.Common.ExtensionMethods
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Takes the object's monitor until the returned object is disposed:
        /// <c>using (obj.FullLock("name")) { ... }</c>. The wait is counted under the name in
        /// LockTrackerSummary while LockTracker.Enabled.
        /// </summary>
        public static IDisposable FullLock(this object lockObject, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            var releaser = new Releaser(lockObject);
            if (EvbeDex.Common.IO.Logging.LockTracker.Enabled)
                EvbeDex.Common.IO.Logging.LockTrackerSummary.Add(name, waited.Elapsed);
            return releaser;
        }

        /// <summary>
        /// The binary serialization of the object, as base64.
        /// </summary>
        public static string SerializeToBase64(this object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Reverses <see cref="SerializeToBase64"/>.
        /// </summary>
        public static T DeserializeFromBase64<T>(this string base64)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(base64)))
                return (T)new BinaryFormatter().Deserialize(stream);
        }

        private sealed class Releaser : IDisposable
        {
            private object lockObject;

            public Releaser(object lockObject)
            {
                Monitor.Enter(lockObject);
                this.lockObject = lockObject;
            }

            public void Dispose()
            {
                object o = Interlocked.Exchange(ref lockObject, null);
                if (o != null)
                    Monitor.Exit(o);
            }
        }
    }
}

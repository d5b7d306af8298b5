using System;

namespace ZallaLio.RemoteInterface.FileStorage
{
    /// <summary>
    ///     Provides an interface for reporting file progress
    /// </summary>
    public interface IFileProgress
    {
        /// <summary>
        ///     Updates the current progress of a file
        /// </summary>
        /// <param name="percent"> The percentage of the file that has been done </param>
        void Progress(int percent);

        /// <summary>
        ///     Provides the class a one way way of displaying file progress
        /// </summary>
        /// <param name="percent"> The percentage of the file that has been done </param>
        void OneWayProgress(int percent);

        /// <summary>
        ///     Raises the file progress complete event
        /// </summary>
        void Completed();
    }
}

/*
 * Hands out file content in portions of a requested size, and is disposed when done.
 */
using System;

namespace ZallaLio.RemoteInterface.FileStorage
{
    public interface IStorageFileSender : IDisposable
    {
        byte[] GetNextPortion(long portionSize);
    }
}

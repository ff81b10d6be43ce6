/*
 * Bit flags for file access options, where each value is a distinct power of two so several can be
 * combined with bitwise OR.
 */
using System;

namespace WWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWWW
{
    [Flags]
    internal enum FileAccessFlags : int
    {
        Read = 1,
        Write = 2,
        Create = 4,
        Append = 8,
        Lock = 16,
        Share = 32,
        Truncate = 64,
        Delete = 128,
        Temporary = 256,
    }
}

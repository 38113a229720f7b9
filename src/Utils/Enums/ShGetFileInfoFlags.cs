using System;

namespace Utils.Enums
{
    /// <summary>
    /// Flags of the shell's SHGetFileInfo call.
    /// </summary>
    [Flags]
    public enum ShGetFileInfoFlags : uint
    {
        ShgfiLargeicon = 0x000,
        ShgfiIcon = 0x100
    }
}

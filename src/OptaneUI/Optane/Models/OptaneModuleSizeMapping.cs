using System;
using System.Linq;

namespace OptaneUI.Optane.Models
{
    /// <summary>
    /// Disk sizes in decimal gigabytes, and the module size a cache module is sold as.
    /// </summary>
    public static class OptaneModuleSizeMapping
    {
        private const double BYTES_IN_GB = 1000d * 1000 * 1000;
        private static readonly int[] ModuleSizesInGB = { 16, 32, 64, 128, 256, 512 };

        public static double ConvertDiskSizeToGB(ulong sizeInBytes) => sizeInBytes / BYTES_IN_GB;

        /// <summary>
        /// A module reports less than its size; it counts as the smallest module size that holds it.
        /// </summary>
        public static int RoundSizeToExpectedSize(ulong sizeInBytes)
        {
            var sizeInGB = ConvertDiskSizeToGB(sizeInBytes);
            return ModuleSizesInGB.Where(size => size >= sizeInGB).DefaultIfEmpty((int)Math.Ceiling(sizeInGB)).First();
        }
    }
}

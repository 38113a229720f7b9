/*
 * Wraps a byte count and rounds its size in binary gigabytes to the given number of digits.
 */
using System;

namespace Utils
{
    /// <summary>
    /// Converts a byte count to larger units: DataSizeConverter.Bytes(n).ToGBytes(1).
    /// </summary>
    public class DataSizeConverter
    {
        private const double BYTES_IN_GB = 1024d * 1024 * 1024;
        private readonly ulong _bytes;

        private DataSizeConverter(ulong bytes)
        {
            _bytes = bytes;
        }

        public static DataSizeConverter Bytes(ulong bytes) => new DataSizeConverter(bytes);

        /// <summary>
        /// Example: 2684354560 bytes is 2.5, and ToGBytes(0) gives 2, because Math.Round rounds
        /// halves to even.
        /// </summary>
        public double ToGBytes(int digits) => Math.Round(_bytes / BYTES_IN_GB, digits);
    }
}

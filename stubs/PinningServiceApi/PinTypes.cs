// Stand-in for the file-pinning service: see README.md, Stand-ins.
using System;
using System.Collections.Generic;

namespace Intel.Optane.Pinning
{
    public enum PinState
    {
        NotPinned,
        PartiallyPinned,
        Pinned
    }

    public enum PinError
    {
        E_PIN_FILE_NOT_FOUND
    }

    public class PinException : Exception
    {
        public PinException(PinError internalError, string message)
            : base(message)
        {
            InternalError = internalError;
        }

        public PinError InternalError { get; }
    }

    public class PinFile
    {
        public PinFile(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class PinApplication
    {
        public PinApplication(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IPinnedFilesCollection : IEnumerable<PinFile>
    {
        int EstimatedCount { get; }
    }
}

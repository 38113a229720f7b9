// Stand-in for the file-pinning service: see README.md, Stand-ins.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Intel.Optane.Pinning
{
    /// <summary>
    /// Pins files, folders and applications to the accelerated volume's cache, for the life of the
    /// process.
    /// </summary>
    public class PinningApi
    {
        private readonly HashSet<string> _pinnedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _pinnedApplications = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Version Version => GetType().Assembly.GetName().Version;

        /// <summary>
        /// The accelerated volume: the one the program runs from.
        /// </summary>
        public string OptaneVolumePath => Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory);

        public IPinnedFilesCollection GetPinnedFilesDirectories()
        {
            lock (_pinnedPaths)
            {
                return new PinnedFilesCollection(_pinnedPaths.Select(path => new PinFile(path)).ToList());
            }
        }

        public void PinFilesDirectories(IEnumerable<string> paths)
        {
            Change(_pinnedPaths, paths, path => (File.Exists(path) || Directory.Exists(path)) && AddOrKeep(_pinnedPaths, path));
        }

        public void UnpinFilesDirectories(IEnumerable<string> paths)
        {
            Change(_pinnedPaths, paths, path => _pinnedPaths.Remove(path));
        }

        public List<PinApplication> GetPinnedApplications()
        {
            lock (_pinnedApplications)
            {
                return _pinnedApplications.Select(path => new PinApplication(path)).ToList();
            }
        }

        public void PinApplication(string exePath)
        {
            Change(_pinnedApplications, new[] { exePath }, path => File.Exists(path) && AddOrKeep(_pinnedApplications, path));
        }

        public void UnpinApplication(string exePath)
        {
            Change(_pinnedApplications, new[] { exePath }, path => path != null && _pinnedApplications.Remove(path));
        }

        /// <summary>
        /// Moves the pinned items into the cache; what no longer exists on the disk is unpinned.
        /// </summary>
        public void TriggerMigration()
        {
            lock (_pinnedPaths)
            {
                _pinnedPaths.RemoveWhere(path => !File.Exists(path) && !Directory.Exists(path));
            }
            lock (_pinnedApplications)
            {
                _pinnedApplications.RemoveWhere(path => !File.Exists(path));
            }
        }

        /// <summary>
        /// Changes every path it can, then reports those it could not find.
        /// </summary>
        private static void Change(HashSet<string> pins, IEnumerable<string> paths, Func<string, bool> change)
        {
            List<string> notFound;
            lock (pins)
            {
                notFound = paths.Where(path => !change(path)).ToList();
            }

            if (notFound.Count > 0)
            {
                throw new PinException(PinError.E_PIN_FILE_NOT_FOUND, "Not found: " + string.Join(", ", notFound));
            }
        }

        private static bool AddOrKeep(HashSet<string> pins, string path)
        {
            pins.Add(path);
            return true;
        }

        private class PinnedFilesCollection : IPinnedFilesCollection
        {
            private readonly List<PinFile> _files;

            public PinnedFilesCollection(List<PinFile> files)
            {
                _files = files;
            }

            public int EstimatedCount => _files.Count;

            public IEnumerator<PinFile> GetEnumerator() => _files.GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}

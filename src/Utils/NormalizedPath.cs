using System;
using System.IO;

namespace Utils
{
    /// <summary>
    /// A file system path compared without regard to case or a trailing separator.
    /// </summary>
    public class NormalizedPath : IEquatable<NormalizedPath>
    {
        private readonly string _path;

        public NormalizedPath(string path)
        {
            var root = Path.GetPathRoot(path);
            _path = path.Length > root.Length ? path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : path;
        }

        public static implicit operator NormalizedPath(string path) => path == null ? null : new NormalizedPath(path);

        /// <summary>
        /// The folder that holds this path; null for a root.
        /// </summary>
        public NormalizedPath Parent
        {
            get
            {
                var parent = Path.GetDirectoryName(_path);
                return string.IsNullOrEmpty(parent) ? null : new NormalizedPath(parent);
            }
        }

        /// <summary>
        /// A shortcut (.lnk) gives the path it points to; any other path is returned as it is.
        /// </summary>
        public static string ResolveLnk(string path)
        {
            if (!string.Equals(Path.GetExtension(path), ".lnk", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell", true));
            return shell.CreateShortcut(path).TargetPath;
        }

        public bool Equals(NormalizedPath other)
        {
            return !ReferenceEquals(other, null) && string.Equals(_path, other._path, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => Equals(obj as NormalizedPath);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(_path);

        public static bool operator ==(NormalizedPath left, NormalizedPath right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(NormalizedPath left, NormalizedPath right) => !(left == right);

        public override string ToString() => _path;
    }
}

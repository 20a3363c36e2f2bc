/*
 * Pairs a file's path on disk with the path it takes inside a bundle, and keeps a set of such
 * pairs in which the bundle path alone decides identity. AuxiliaryFileEntrySet wraps a HashSet
 * that uses a comparer reading only PathInBundle. Two entries with different disk paths but the
 * same bundle path therefore count as one, and adding the second replaces the first.
 */
using System.Collections;
using System.Collections.Generic;

namespace Umi.Core
{
    public class AuxiliaryFileEntry
    {
        public AuxiliaryFileEntry(string pathInBundle, string pathOnDisk) {
            // Only an empty string falls back to the disk file's name, so "C:\data\weather.epw"
            // becomes "weather.epw". A null pathInBundle is kept as null.
            if (pathInBundle == string.Empty) {
                pathInBundle = System.IO.Path.GetFileName(pathOnDisk);
            }

            this.PathInBundle = pathInBundle;
            this.PathOnDisk = pathOnDisk;
        }

        public string PathInBundle { get; }

        public string PathOnDisk { get; }
    }

    public class AuxiliaryFileEntrySet : ICollection<AuxiliaryFileEntry>
    {
        /// <summary>
        /// Membership is decided by the nested Comparer, so the set holds at most one entry per
        /// PathInBundle.
        /// </summary>
        private HashSet<AuxiliaryFileEntry> set = new HashSet<AuxiliaryFileEntry>(new Comparer());

        public int Count {
            get {
                return this.set.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return false;
            }
        }

        public void Add(AuxiliaryFileEntry item)
        {
            // HashSet.Add keeps the existing element when an equal one is present. Removing it
            // first lets the newer entry, with its own PathOnDisk, win.
            if (this.set.Contains(item)) {
                this.set.Remove(item);
            }
            this.set.Add(item);
        }

        public void Clear()
        {
            this.set.Clear();
        }

        public bool Contains(AuxiliaryFileEntry item)
        {
            return this.set.Contains(item);
        }

        public void CopyTo(AuxiliaryFileEntry[] array, int arrayIndex)
        {
            this.set.CopyTo(array, arrayIndex);
        }

        public bool Remove(AuxiliaryFileEntry item)
        {
            return this.set.Remove(item);
        }

        public IEnumerator<AuxiliaryFileEntry> GetEnumerator()
        {
            return this.set.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.set.GetEnumerator();
        }

        private class Comparer : IEqualityComparer<AuxiliaryFileEntry>
        {
            public bool Equals(AuxiliaryFileEntry x, AuxiliaryFileEntry y) {
                // The null-conditional lets two null entries compare equal instead of throwing.
                return x?.PathInBundle == y?.PathInBundle;
            }

            public int GetHashCode(AuxiliaryFileEntry obj) {
                // An entry whose PathInBundle is null throws NullReferenceException here when it
                // is added or looked up.
                return obj.PathInBundle.GetHashCode();
            }
        }
    }
}

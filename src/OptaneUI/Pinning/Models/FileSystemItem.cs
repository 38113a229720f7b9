using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils;
using EventArgs = OptaneUI.Pinning.EventArgs;
using Log4Net = Utils.Logging.Log4NetMediator;

namespace OptaneUI.Pinning.Models
{
    /// <summary>
    /// Node of the pinned-file tree keyed by normalized full path. Size and LeavesCount aggregate
    /// the whole subtree and are pushed up to every ancestor as children arrive.
    /// </summary>
    public class FileSystemItem
    {
        #region Members
        private readonly object _childCollectionLock = new object();
        /// <summary>
        /// Guarded by _childCollectionLock; callers get copies from GetChildItems, never the live
        /// dictionary.
        /// </summary>
        private readonly Dictionary<NormalizedPath, FileSystemItem> _childItems = new Dictionary<NormalizedPath, FileSystemItem>();
        private long _size = 0;
        private long _leavesCount = 0;
        #endregion

        #region Properties
        public NormalizedPath FullPath { get; }
        public FileSystemItem Parent { get; private set; }        
        public Intel.Optane.Pinning.PinState PinState { get; private set; }
        public bool IsDirectory { get; private set; }
        public long Size
        {
            get => _size;
            private set => _size = value;
        }
        public long LeavesCount
        {
            get => _leavesCount;
            private set => _leavesCount = value;
        }
        #endregion

        #region Events
        public event EventHandler<EventArgs.NewChildAddedEventArgs> NewChildAddedEvent;
        public event EventHandler<EventArgs.NewSizeEventArgs> SizeUpdatedEvent;
        #endregion
        
        #region Constructor
        public FileSystemItem(NormalizedPath fullPath, Intel.Optane.Pinning.PinState pinState,  bool isDirectory)
        {
            FullPath = fullPath;
            // A fresh node counts as one leaf; the first child added to it does not raise the
            // count, so a directory with one child still counts 1.
            LeavesCount = 1;
            PinState = pinState;
            IsDirectory = isDirectory;  
            // Directories start at 0 and grow only through children added below them.
            Size = isDirectory? 0 : GetFileSize(fullPath);
        }
        #endregion

        #region PublicMethods
        public List<FileSystemItem> GetChildItems()
        { 
            lock (_childCollectionLock)
            {
                return _childItems.Values.ToList();
            }                                    
        }      

        /// <summary>
        /// Subscribing and snapshotting under the same lock means a child is either in the returned
        /// list or raised through the handler, never missed and never both.
        /// </summary>
        public List<FileSystemItem> GetChildItemsAddNewChildCallback(EventHandler<EventArgs.NewChildAddedEventArgs> newChildHandler)
        {
            lock (_childCollectionLock)
            {
                NewChildAddedEvent += newChildHandler;
                return _childItems.Values.ToList();
            }
        }

        /// <summary>
        /// Returns child item in current node by provided path, if such child isn't available in current node it checks child nodes.
        /// </summary>
        /// <param name="fullPath">Full path to search</param>
        /// <param name="searchSubChilds">True, if subchilds should also be searched.</param>
        /// <returns>Founded node in a tree or null, if such node isn't present.</returns>
        public FileSystemItem GetChildByPath(NormalizedPath fullPath, bool searchSubChilds = false)
        {
            FileSystemItem nextItem = null;            
            lock (_childCollectionLock)
            {
                if (_childItems.ContainsKey(fullPath))
                {
                    return _childItems[fullPath];
                }
            
                if (searchSubChilds && _childItems.Count > 0)
                {
                    // Picks the direct child on the way to fullPath; the recursive step runs
                    // outside the lock so only one node's lock is held at a time.
                    nextItem = GetChildByPartialPath(fullPath);
                }
            }
            if (nextItem == null)
            {
                return null;
            }
            return nextItem.GetChildByPath(fullPath, true);
        }
        
        /// <summary>
        /// Returns item that's closes to provided path.
        /// </summary>
        /// <param name="fullPath">Full path to search tree for</param>
        /// <returns>The best matching item.</returns>
        public FileSystemItem GetBestMatchingChild(NormalizedPath fullPath)
        {
            // Walks down while a child lies on the path, returning the deepest existing ancestor,
            // or this node when none match.
            FileSystemItem item = this;
            FileSystemItem child = this;
            while (child != null)
            {
                item = child;
                child = item.GetChildByPartialPath(fullPath);
            }
            return item;
        }

        /// <summary>
        /// Traverses tree down and searches item that has a full path which is closest to a one provided.
        /// If child with such path is not available in current node  - null is returned.
        /// </summary>
        /// <param name="fullPath">Full path to be searched in a tree</param>
        /// <returns>Item that's closest to provided full path from a ultimately available branch. Can be null.</returns>
        private FileSystemItem GetChildByPartialPath(NormalizedPath fullPath)
        {
            // traverse full path back to search for the closest available leave.
            var nextPath = fullPath;
            var currentPath = fullPath?.Parent;
            // Climbs from fullPath until its parent is this node, giving the direct child path,
            // for example root C:, path C:\a\b\c gives C:\a. If the path is not under this node
            // the climb reaches null and the top-most path is looked up, which normally misses.
            while (currentPath != null && currentPath != FullPath)
            {
                nextPath = currentPath;
                currentPath = nextPath.Parent;                 
            }
            return GetChildByPath(nextPath, false);
        }

        public void AddNewItem(NormalizedPath path)
        {
            var currentNode = this;

            var child = currentNode.GetChildByPartialPath(path);
            // Descends to the deepest node already present on the path.
            while (child != null && currentNode.FullPath != path)
            {
                currentNode = child;
                child = currentNode.GetChildByPartialPath(path);
            }

            if (currentNode.FullPath == path)
            {
                // if all the data alreay available - don't do anything.                
                if (currentNode.PinState != Intel.Optane.Pinning.PinState.Pinned)
                {
                    currentNode.PinState = Intel.Optane.Pinning.PinState.Pinned;
                    // Passing zeros returns at once, so re-pinning an existing node changes no
                    // totals.
                    currentNode.IncreaseChildCountAndSize(0, 0);
                    return;
                }
            }
            else
            {
                
                // Builds the missing chain bottom-up, creating the new item and PartiallyPinned
                // directories up to, but not including, the deepest existing node; then attaches
                // the chain in one append.
                var newCurrentChildItem = new FileSystemItem(path, Intel.Optane.Pinning.PinState.Pinned, Directory.Exists(path.ToString()));
                var possibleParentPath = path.Parent;
                while (possibleParentPath != null && currentNode.FullPath != possibleParentPath)
                {                    
                    var parentItem = new FileSystemItem(possibleParentPath, Intel.Optane.Pinning.PinState.PartiallyPinned, true);
                    parentItem.AppendChildItem(newCurrentChildItem);
                    newCurrentChildItem = parentItem;                    
                    possibleParentPath = possibleParentPath.Parent;
                }
                currentNode.AppendChildItem(newCurrentChildItem);
            }
        }
        #endregion

        #region Helpers
        private void AppendChildItem(FileSystemItem item)
        {                        
            var skipAdding = true;
            FileSystemItem existingItem = null;
            lock (_childCollectionLock)
            {
                if (!_childItems.ContainsKey(item.FullPath))
                {
                    item.Parent = this;
                    skipAdding = false;
                    // First child keeps the leaf count unchanged because the parent itself stopped
                    // being a leaf; later children add one each. The size of the whole subtree is
                    // added along with it.
                    IncreaseChildCountAndSize((_childItems.Count > 0 ? 1 : 0), item.Size);
                    _childItems[item.FullPath] = item;                    
                } 
                else
                {
                    existingItem = _childItems[item.FullPath];
                }
            }                      
            if (skipAdding)
            {
                // Another thread already added this path; its children are merged in instead, and
                // no added event is raised for the duplicate.
                existingItem.MergeNode(item);
            }
            else
            {
                // Raised outside the lock so handlers can call back into this node without
                // deadlocking.
                NewChildAddedEvent?.Invoke(this, new EventArgs.NewChildAddedEventArgs(item));
            }
        }

        /// <summary>
        /// Merges two nodes; all the childs that aren't available in current node, will be appended. 
        /// This operation is a recursive one and goes deeper in to a tree if gather of nodes is available.
        /// </summary>
        /// <param name="newItem">Item that should be merged.</param>
        private void MergeNode(FileSystemItem newItem)
        {            
            foreach (FileSystemItem childItem in newItem.GetChildItems())
            {
                AppendChildItem(childItem);
            }
        }

        private void IncreaseChildCountAndSize(int childCount, long additionalSize)
        {
            // Negative sizes are dropped when the count is also zero.
            if (additionalSize <= 0 && childCount == 0)
            {
                return;
            }
            // Interlocked because sibling subtrees update the same ancestors from several crawling
            // threads.
            System.Threading.Interlocked.Add(ref _size, additionalSize);
            System.Threading.Interlocked.Add(ref _leavesCount, childCount);
            Parent?.IncreaseChildCountAndSize(childCount, additionalSize);
        }

        private long GetFileSize(NormalizedPath path)
        {
            try
            {
                FileInfo fi = new FileInfo(path.ToString());
                if (fi.Exists)
                {
                    return fi.Length;
                }
            }
            catch (Exception ex)
            {
                Log4Net.Logger.Warn($"Can't get size of the file specified {path}. ", ex);
            }
            // Missing or unreadable files count as size 0.
            return 0;
        }

        public override string ToString()
        {
            string parentString = Parent?.FullPath.ToString() ?? "no parent";
            return $"{FullPath}, {_childItems.Count}, {parentString}";
        }            

        #endregion
    }
}

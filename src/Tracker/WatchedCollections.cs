/*
 * Keeps two dictionaries keyed by collection id, one for each collection's data and one for its
 * set of URL strings. AddOrUpdate, Remove and Clear change both together, and Add goes through
 * AddOrUpdate with an empty set. The indexer hands out copies of URL sets, while collection data
 * objects are returned as stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tracklink.Tracker.Messages;
using Tracklink.Utilities;

namespace Tracklink.Tracker
{
    [Serializable]
    public class WatchedCollections : IWatchedCollections, IReadonlyWatchedCollections
    {
        /// <summary>
        /// An unknown id makes the dictionary indexer throw KeyNotFoundException, so callers can
        /// check Contains first.
        /// </summary>
        public HashSet<string> this[string collectionId]
        {
            // return a copy to avoid modifying data directly
            get { return new HashSet<string>(_urls[collectionId]); }
        }

        /// <summary>
        /// Only the URL dictionary is checked, which is enough because both dictionaries always
        /// hold the same ids.
        /// </summary>
        public bool Contains(string collectionId)
        {
            return _urls.ContainsKey(collectionId);
        }

        public ArtifactsCollectionData[] Collections
        {
            get { return _collectionsData.Values.ToArray(); }
        }

        public ArtifactsCollectionData GetCollectionData(string collectionId)
        {
            if (_collectionsData.ContainsKey(collectionId))
                return _collectionsData[collectionId];
            return null;
        }

        public bool Empty
        {
            get { return _collectionsData.Count == 0; }
        }

        /// <summary>
        /// Adding id "a" twice returns true, then false. The second call replaces both entries, and
        /// the given set is stored without copying.
        /// </summary>
        public bool AddOrUpdate(ArtifactsCollectionData collection, HashSet<string> urls)
        {
            if (_urls.ContainsKey(collection.Id))
            {
                _urls[collection.Id] = urls;
                _collectionsData[collection.Id] = collection;
                return false;
            }
            _urls.Add(collection.Id, urls);
            _collectionsData.Add(collection.Id, collection);
            return true;
        }

        public bool Add(ArtifactsCollectionData collection)
        {
            return AddOrUpdate(collection, new HashSet<string>());
        }

        /// <summary>
        /// An unknown id is ignored, because Dictionary.Remove returns false rather than throwing.
        /// A null id throws and is logged instead of rethrown.
        /// </summary>
        public void Remove(string collectionId)
        {
            try
            {
                _urls.Remove(collectionId);
                _collectionsData.Remove(collectionId);
            }
            catch (Exception e)
            {
                Util.log.Log("could not remove collection: " + e, LogMessageType.ERROR);
            }
        }

        public void Clear()
        {
            _urls.Clear();
            _collectionsData.Clear();
        }

        private readonly IDictionary<string, HashSet<string>> _urls =
            new Dictionary<string, HashSet<string>>();

        private readonly IDictionary<string, ArtifactsCollectionData> _collectionsData =
            new Dictionary<string, ArtifactsCollectionData>();
    }
}

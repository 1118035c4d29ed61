/*
 * Keeps a most-recent-first list of file paths in memory, loaded from one '|'-joined settings
 * string when constructed. Add and Remove change only that list, and the settings string is
 * rewritten only when Store is called.
 */
using JaldeVia.Core.Settings;

using System.Collections.Generic;

namespace JaldeVia.UI.Core.Services
{
    public class RecentFilesService : IRecentFilesService
    {
        private readonly IRecentFileSettings _settings;
        private readonly List<string> _recentFilenames;

        /// <summary>
        /// Only Add enforces this cap; Restore and later changes to this value leave the list
        /// untrimmed.
        /// </summary>
        public int MaxNumberOfFiles { get; set; } = 5;

        public RecentFilesService(IRecentFileSettings settings)
        {
            _recentFilenames = new List<string>();
            _settings = settings;
            // _settings must already be assigned here, since Restore reads it.
            Restore();
        }

        public void Restore()
        {
            _recentFilenames.Clear();
            if (!string.IsNullOrWhiteSpace(_settings.RecentFilenames))
            {
                _recentFilenames.AddRange(_settings.RecentFilenames.Split('|'));
            }
        }

        public void Store()
        {
            _settings.RecentFilenames = string.Join('|', RecentFilenames);
        }

        public void Add(string filename)
        {
            // An existing entry is moved to the front instead of being duplicated, so [a, b, c]
            // with Add(b) gives [b, a, c].
            if (_recentFilenames.Contains(filename))
            {
                var index = _recentFilenames.IndexOf(filename);
                _recentFilenames.RemoveAt(index);
                _recentFilenames.Insert(0, filename);
            }
            else
            {
                _recentFilenames.Insert(0, filename);
            }
            // Drops the oldest entries from the end: with a cap of 3, [a, b, c] plus d becomes [d,
            // a, b, c], then [d, a, b].
            while (_recentFilenames.Count > MaxNumberOfFiles)
            {
                _recentFilenames.RemoveAt(_recentFilenames.Count - 1);
            }
        }

        public void Remove(string filename)
        {
            var index = _recentFilenames.IndexOf(filename);
            // A name not in the list is ignored, and only its first occurrence is removed.
            if (index > -1)
            {
                _recentFilenames.RemoveAt(index);
            }
        }

        public IReadOnlyList<string> RecentFilenames => _recentFilenames;
    }

    public interface IRecentFilesService
    {
        IReadOnlyList<string> RecentFilenames { get; }
        int MaxNumberOfFiles { get; set; }
        void Restore();
        void Store();
        void Add(string filename);
        void Remove(string filename);
    }

}

/*
 * Creates a randomly named, empty folder under the system temp path on construction, and deletes
 * it with all its contents when disposed or finalized. Dispose and the finalizer share one guarded
 * cleanup routine, so the deletion runs at most once.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;

namespace JaldeVia.Core.IO
{
    public class TemporaryDirectory : IDisposable
    {
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Set after the first cleanup, so later Dispose calls and the finalizer do nothing.
        /// </summary>
        private bool disposedValue;

        public string Directory { get; private set; }

        public TemporaryDirectory(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;

            // GetRandomFileName supplies a random name, so separate instances are unlikely to
            // share a folder.
            Directory = _fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), _fileSystem.Path.GetRandomFileName());

            _ = _fileSystem.Directory.CreateDirectory(Directory);
        }

        [ExcludeFromCodeCoverage]
        public TemporaryDirectory() : this(new FileSystem())
        { }


        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                try
                {
                    // Recursive delete. Any failure, such as a file still open, is swallowed so
                    // Dispose does not throw, and the folder may then remain on disk.
                    _fileSystem.Directory.Delete(Directory, true);
                }
                catch { }
                // Directory is null after disposal, so callers must not use it afterwards.
                Directory = null;

                disposedValue = true;
            }
        }

        [ExcludeFromCodeCoverage]
        ~TemporaryDirectory()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Cleanup has already run, so the finalizer is skipped.
            GC.SuppressFinalize(this);
        }
    }
}

namespace Rbpac.Packaging
{
    /// <summary>
    /// Reads single entries out of a package without unpacking the whole stream.
    /// </summary>
    public interface IPackageReader
    {
        /// <summary>
        /// Returns null when the package has no spec entry.
        /// </summary>
        Task<Stream?> GetRbspecStreamAsync(Stream stream, CancellationToken token);
        /// <summary>
        /// Gets the Readme stream from an Rbpac package
        /// </summary>
        /// <returns>a stream for the Readme.md inside the package</returns>
        /// <exception cref="InvalidDataException">if the stream is not a package</exception>
        Task<Stream?> GetReadmeStreamAsync(Stream stream, CancellationToken token);
    }
}

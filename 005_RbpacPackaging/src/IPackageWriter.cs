namespace Rbpac.Packaging
{
    public interface IPackageWriter
    {
        /// <summary>
        /// Creates an RbPac package
        /// </summary>
        /// <param name="spec">A valid <see cref="Rbspec"/></param>
        /// <param name="contentPath">The content files to be included in the Rbpac package</param>
        /// <param name="outputStream">The Stream to write to</param>
        Task CreateAsync(Rbspec spec, string contentPath, Stream outputStream, Stream? readmeStream=null);
        /// <summary>
        /// Takes readme text directly rather than a stream.
        /// </summary>
        Task CreateAsync(Rbspec spec, string contentPath, string outputPath, string? readmeContent = null);
        /// <summary>
        /// Reads the spec and optional readme from files before building.
        /// </summary>
        Task CreateAsync(string rbspecFilename, string contentPath, string outputPath, string? readmeFilename = null);
    }
}

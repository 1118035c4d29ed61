/*
 * Reads and writes Rbspec JSON with Newtonsoft, from a file path or a caller-owned stream; the
 * path overloads open the file and delegate to the stream ones. Serialization runs inside
 * Task.Run, and any failure is rethrown as RbspecException.
 */
using System.IO.Abstractions;
using Newtonsoft.Json;

namespace Rbpac.Packaging;

public class RbspecSerializer
{
    private readonly IFileSystem _fs;

    public RbspecSerializer(IFileSystem fileSystem)
    {
        _fs = fileSystem;
    }
    
    public RbspecSerializer() : this(new FileSystem()) { }

    public async Task<Rbspec> ReadAsync(string filename)
    {
        filename = _fs.Path.GetFullPath(filename);

        if (!_fs.File.Exists(filename)) {
            throw new FileNotFoundException("rbspec file not found", filename);
        }

        await using var fs = _fs.FileStream.Create(filename, FileMode.Open, FileAccess.Read);

        return await ReadAsync(fs);
    }

    public async Task<Rbspec> ReadAsync(Stream stream)
    {
        var task = Task.Run(() => {
            Rbspec? spec = null;
        
            try {
                // Don't dispose
                stream.Position = 0;
                // Position is reset first, so reading starts at the beginning of a seekable
                // stream; leaving the reader undisposed keeps the caller's stream open.
                var textReader = new StreamReader(stream);
                var reader = new JsonTextReader(textReader);

                spec = JsonSerializer.Create(JsonSettings).Deserialize<Rbspec>(reader);
            }
            catch (Exception ex) {
                // Wraps any parse or I/O error, keeping its message and the original as inner
                // exception.
                throw new RbspecException(ex.Message, ex);
            }

            // Outside the try, so this exception is not wrapped a second time; it covers JSON that
            // deserializes to null.
            if(spec == null) {
                throw new RbspecException("Empty rbspec file");
            }

            return spec;
        });
        
        return await task;
    }

    public async Task WriteAsync(Rbspec rbspec, string outputPath)
    {
        outputPath = _fs.Path.GetFullPath(outputPath);

        // outputPath is a directory, created if absent; the file inside is named Id plus .rbspec
        // and overwritten if present.
        _fs.Directory.CreateDirectory(outputPath);

        var filename = _fs.Path.Combine(outputPath, rbspec.GetRbspecFilename());
        await using var fs = _fs.FileStream.Create(filename, FileMode.Create, FileAccess.Write);

        await WriteAsync(rbspec, fs);
    }

    public async Task WriteAsync(Rbspec rbspec, Stream stream)
    {
        var task = Task.Run(() => {
            try {
                // Don't dispose the stream
                var textWriter = new StreamWriter(stream);
                var writer = new JsonTextWriter(textWriter);

                var serializer = JsonSerializer.Create(JsonSettings);
                serializer.Serialize(writer, rbspec);
                // Flushing pushes the buffered JSON through the StreamWriter into the stream,
                // which is needed because neither writer is disposed.
                writer.Flush();
            } catch (Exception ex) {
                throw new RbspecException(ex.Message, ex);
            }
        });
        
        await task;
    }

    private JsonSerializerSettings JsonSettings { get; } = new()
    {
        Formatting = Formatting.Indented
    };
}

/*
 * Opens a .tar.gz file, decompresses the gzip stream and extracts its tar entries, with UTF-8
 * names, into outputDir after creating that directory. All three streams are disposed on return.
 */
using System.Text;
using ICSharpCode.SharpZipLib.Tar;
using System.IO;
using ICSharpCode.SharpZipLib.GZip;

namespace JaldeVia.Core.Util
{
    public static class Tarball
    {
        public static void ExtractTarGz(this string filename, string outputDir)
        {
            using var stream = new FileStream(filename, FileMode.Open, FileAccess.Read);
            using var gzip = new GZipInputStream(stream);
            using var tarArchive = TarArchive.CreateInputTarArchive(gzip, Encoding.UTF8);

            
            Directory.CreateDirectory(outputDir);
            tarArchive.ExtractContents(outputDir);
        }
    }
}

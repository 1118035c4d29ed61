/*
 * Splits a full path into a directory and a file name, and CompleteFileName joins them back.
 */
using System.IO;

namespace JaldeVia.UI.Core.ViewModels
{
    public class RecentFileViewModel
    {
        public static RecentFileViewModel FromFilename(string filename)
        {
            // For example, /home/u/a.txt gives Directory /home/u and FileName a.txt.
            return new RecentFileViewModel
            {
                Directory = Path.GetDirectoryName(filename),
                FileName = Path.GetFileName(filename),
            };
        }
        public string FileName { get; set; }
        public string Directory { get; set; }
        public string CompleteFileName { get => Path.Combine(Directory, FileName); }
    }
}

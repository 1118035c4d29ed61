/*
 * Reads the identification header at the top of a settings file: text lines of the form keyword:
 * value, up to the first blank line. Open is the only way to construct an instance; it opens the
 * file read-only, parses the header eagerly and closes the file before returning. Each line is
 * split on the separator and dispatched through a keyword table to a handler that fills
 * SettingsHeader fields. Unknown keywords are skipped and handler failures are only logged,
 * leaving the affected fields null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Newtonsoft.Json;
using NLog;

namespace JaldeVia.Core.IO
{
    public class SettingsFile
    {
        /// <summary>
        /// Compared by value over all five fields; == and != go through the default comparer, so
        /// two null headers are equal and null against non-null is not.
        /// </summary>
        public class SettingsHeader : IEquatable<SettingsHeader>
        {
            public string ProductFamily { get; set; }

            public string PartNumber { get; set; }

            public string HardwareRevision { get; set; }

            public string SemanticVersion { get; set; }

            public Version Version { get; set; }

            public override bool Equals(object obj)
            {
                return Equals(obj as SettingsHeader);
            }

            public bool Equals([AllowNull] SettingsHeader other)
            {
                if (other is null)
                {
                    return false;
                }

                return
                    ProductFamily == other.ProductFamily &&
                    PartNumber == other.PartNumber &&
                    HardwareRevision == other.HardwareRevision &&
                    SemanticVersion == other.SemanticVersion &&
                    EqualityComparer<Version>.Default.Equals(Version, other.Version);
            }

            public override int GetHashCode()
            {
                // Hashes the same five fields that Equals compares, so equal headers get equal
                // hash codes.
                return HashCode.Combine(ProductFamily, PartNumber, HardwareRevision, SemanticVersion, Version);
            }

            public static bool operator ==(SettingsHeader left, SettingsHeader right)
                => EqualityComparer<SettingsHeader>.Default.Equals(left, right);

            public static bool operator !=(SettingsHeader left, SettingsHeader right)
                => !(left == right);
        }


        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public string Filename { get; private set; }

        public SettingsHeader Header { get; private set; }


        private const string KeywordSeperator = ": ";

        private SettingsFile()
        {
        }

        /// <summary>
        /// A null fileSystem means the real disk. Failing to open the file throws, for example
        /// FileNotFoundException, but bad header lines never do.
        /// </summary>
        public static SettingsFile Open(string filename, IFileSystem fileSystem = null)
        {
            fileSystem ??= new FileSystem();

            var settings = new SettingsFile
            {
                Filename = filename,
                Header = ParseSettingsHeader(filename, fileSystem)
            };

            return settings;
        }

        private static SettingsHeader ParseSettingsHeader(string filename, IFileSystem fileSystem)
        {
            using (Stream stream = fileSystem.FileStream.Create(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (var reader = new StreamReader(stream))
                {
                    var header = new SettingsHeader();
                    string line = null;

                    while ((line = reader.ReadLine()) != null)
                    {
                        // A blank line ends the header, so the settings body after it is never
                        // read.
                        if (string.IsNullOrEmpty(line))
                        {
                            break;
                        }

                        ParseHeader(header, line);
                    }

                    return header;
                }
            }
        }

        /// <summary>
        /// Keyword matching is exact and case-sensitive, so "part#" is not recognized.
        /// </summary>
        private static readonly Dictionary<string, Action<SettingsHeader, string>> KeywordLookup = new Dictionary<string, Action<SettingsHeader, string>>()
        {
            { "Personality", HandlePersonalityKeyword },
            { "Part#", HandlePartNumberKeyword },
            { "Hardware", HandleHardwareRevisionKeyword },
        };

        private static void ParseHeader(SettingsHeader header, string line)
        {
            // The line is trimmed, then split on ": ": "Part#: 123" gives ["Part#", "123"], while
            // a value containing another ": " gives three parts and is logged as unexpected.
            string[] items = line.Trim().Split(KeywordSeperator, StringSplitOptions.RemoveEmptyEntries);


            if (items.Length == 2)
            {
                string keyword = items.First();

                // Lines with an unknown keyword are dropped without logging.
                if (KeywordLookup.TryGetValue(keyword, out var handler))
                {
                    string rawValue = items.Last();

                    try
                    {
                        handler(header, rawValue);
                    }
                    catch (Exception ex)
                    {
                        // A handler failure, such as an unparsable version, is logged at Debug
                        // only, and any fields the handler set before throwing stay set.
                        _logger.Debug(ex, $"Failed parsing line: {line}");
                    }
                }
            }
            else
            {
                _logger.Debug($"Unexpected settings header line {line}");
            }
        }

        internal static void HandlePersonalityKeyword(SettingsHeader header, string rawValue)
        {
            // Expects "<family> ... (<version>)": "Family (1.2.3+abc)" gives family "Family" and,
            // from the last token with its first and last characters removed, "1.2.3+abc".
            string[] personalityItems = rawValue.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            header.ProductFamily = personalityItems.First();
            header.SemanticVersion = personalityItems.Last()[1..^1];

            // Build metadata after '+' is cut off: "1.2.3+abc" becomes "1.2.3", which
            // Version.Parse accepts.
            if (header.SemanticVersion.Contains('+'))
            {
                header.SemanticVersion = header.SemanticVersion[..header.SemanticVersion.IndexOf('+')];
            }

            // Hack to set a valid version number in development settings files
            if (header.SemanticVersion.Contains("dev"))
            {
                // Every "dev" is removed before parsing, so "1.4.0dev" parses as 1.4.0 while
                // SemanticVersion keeps "1.4.0dev".
                string version = header.SemanticVersion.Replace("dev", string.Empty);

                header.Version = Version.Parse(version);

                return;
            }

            header.Version = Version.Parse(header.SemanticVersion);
        }

        internal static void HandlePartNumberKeyword(SettingsHeader header, string rawValue)
        {
            header.PartNumber = rawValue;
        }


        internal static void HandleHardwareRevisionKeyword(SettingsHeader header, string rawValue)
        {
            // The line is already trimmed, but the value is trimmed again to drop extra spaces
            // after the separator; Part# values keep them.
            header.HardwareRevision = rawValue.Trim();
        }
    }
}

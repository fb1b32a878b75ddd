using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace weldavia.SL.Core.Internal
{
    /// <summary>
    /// The strings of the obfuscated string decoders of all parts, read from the data file
    /// StringTable.txt (one entry a line: decoder, id, string; tab separated, C escapes).
    /// </summary>
    public static class StringTable
    {
        private static readonly Dictionary<string, string> entries = Load();

        private static Dictionary<string, string> Load()
        {
            var result = new Dictionary<string, string>();
            using (Stream stream = typeof(StringTable).Assembly.GetManifestResourceStream("StringTable.txt"))
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line[0] == '#')
                        continue;
                    string[] parts = line.Split(new[] { '\t' }, 3);
                    result[parts[0] + "/" + parts[1]] = Regex.Unescape(parts[2]);
                }
            }
            return result;
        }

        /// <summary>
        /// The string that the decoder names under the id its arguments make.
        /// </summary>
        public static string Lookup(string decoder, long id)
        {
            string result;
            if (!entries.TryGetValue(decoder + "/" + id, out result))
                throw new KeyNotFoundException("StringTable.txt has no entry " + decoder + " " + id);
            return result;
        }

        /// <summary>
        /// The entries of one decoder (id and string), sorted by id.
        /// </summary>
        public static KeyValuePair<long, string>[] EntriesOf(string decoder)
        {
            var result = new List<KeyValuePair<long, string>>();
            string prefix = decoder + "/";
            foreach (KeyValuePair<string, string> entry in entries)
            {
                long id;
                if (entry.Key.StartsWith(prefix, StringComparison.Ordinal)
                    && entry.Key.IndexOf('/', prefix.Length) < 0
                    && long.TryParse(entry.Key.Substring(prefix.Length), out id))
                    result.Add(new KeyValuePair<long, string>(id, entry.Value));
            }
            result.Sort((a, b) => a.Key.CompareTo(b.Key));
            return result.ToArray();
        }
    }
}

/*
 * Edits an INI file held in memory as a list of lines: the constructor reads the file or starts
 * empty when it is missing, Write changes one key, and nothing reaches the disk until Dispose
 * writes every line back.
 */
namespace AutoUpdate.Service
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// INI 設定檔 (%LOCALAPPDATA%\Quaneno\AutoUpdate\Profile.ini); Dispose 時存檔.
    /// </summary>
    public class Profile : IDisposable
    {
        private readonly string filePath;
        private readonly List<string> lines;

        public Profile()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quaneno", "AutoUpdate");
            Directory.CreateDirectory(folder);
            this.filePath = Path.Combine(folder, "Profile.ini");
            this.lines = File.Exists(this.filePath) ? File.ReadAllLines(this.filePath).ToList() : new List<string>();
        }

        public void Write(string section, string key, string value)
        {
            // Section headers match case-insensitively against trimmed lines, so " [Update] " is
            // found as section "update".
            var start = this.lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (start < 0)
            {
                // A missing section is appended at the end together with its single key.
                this.lines.Add("[" + section + "]");
                this.lines.Add(key + "=" + value);
                return;
            }

            // A section runs to the next line that starts with "[" or to the end; with lines
            // "[A]", "x=1", "[B]", Write("A", "y", "2") inserts "y=2" at index 2, before "[B]".
            var end = this.lines.FindIndex(start + 1, l => l.TrimStart().StartsWith("["));
            end = end < 0 ? this.lines.Count : end;
            for (var i = start + 1; i < end; i++)
            {
                // Only the text before the first "=" is the key, and a line with no "=" is
                // compared as a whole.
                var pair = this.lines[i].Split(new[] { '=' }, 2);
                if (string.Equals(pair[0].Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    this.lines[i] = key + "=" + value;
                    return;
                }
            }

            this.lines.Insert(end, key + "=" + value);
        }

        public void Dispose()
        {
            File.WriteAllLines(this.filePath, this.lines);
        }
    }
}

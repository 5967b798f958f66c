using System;
using System.Collections.Generic;
using System.IO;

namespace AxLDD2
{
    /// <summary>
    /// Reads and writes "[SECTION]" and "KEY=VALUE" lines in managed code only, with no kernel32
    /// calls, so it runs under Mono too. Names compare without case, as in Windows ini files.
    /// </summary>
    class IniFile
    {
        private string path = null;

        public IniFile(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// A missing file, section or key reads as "".
        /// </summary>
        public string Read(string key, string section)
        {
            List<string> lines = readLines();
            int index = findKey(lines, key, section);
            if (index < 0)
            {
                return "";
            }
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Replaces the key's line, or adds it right after the section header. The section and the
        /// file are created when missing.
        /// </summary>
        public void Write(string key, string value, string section)
        {
            List<string> lines = readLines();
            int index = findKey(lines, key, section);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else
            {
                int sectionIndex = lines.FindIndex(line => isSection(line, section));
                if (sectionIndex < 0)
                {
                    lines.Add("[" + section + "]");
                    sectionIndex = lines.Count - 1;
                }
                lines.Insert(sectionIndex + 1, key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        private List<string> readLines()
        {
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        private static bool isSection(string line, string section)
        {
            return line.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Index of the key's line inside the section, or -1.
        /// </summary>
        private static int findKey(List<string> lines, string key, string section)
        {
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("["))
                {
                    inSection = isSection(line, section);
                }
                else if (inSection && equals > 0
                    && line.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

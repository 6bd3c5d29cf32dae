/*
 * A plain INI file: "[Section]" lines and "key=value" lines under them (';' and '#' start a
 * comment). Open reads the file if it exists, WriteValue changes the copy in memory, and Close
 * writes the file back when something was written.
 */
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Each parser holds one file at a time. Open loads it, the read and write calls work on the copy
/// in memory, and Close writes it back and empties that copy.
/// </summary>
public class INIParser
{
    private string FilePath;
    private bool bChanged;
    /// <summary>
    /// Section name to key to value. Names and keys use the default string comparison, so "Main"
    /// and "main" are different entries.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, string>> SectionDictionary = new Dictionary<string, Dictionary<string, string>>();

    public void Open(string Path)
    {
        FilePath = Path;
        bChanged = false;
        // Reopening never merges with the last file. A missing file leaves the parser empty, and
        // Close can still create the file after a write.
        SectionDictionary.Clear();
        if (!File.Exists(Path))
        {
            return;
        }
        // Lines before the first section header are skipped, because CurSection is still null.
        Dictionary<string, string> CurSection = null;
        foreach (string RawLine in File.ReadAllLines(Path))
        {
            string Line = RawLine.Trim();
            if (Line.Length == 0 || Line[0] == ';' || Line[0] == '#')
            {
                continue;
            }
            if (Line[0] == '[' && Line[Line.Length - 1] == ']')
            {
                // A repeated section header returns the same dictionary. Its keys merge, and a
                // later value for a key replaces an earlier one.
                CurSection = GetSection(Line.Substring(1, Line.Length - 2).Trim());
                continue;
            }
            // Only the first '=' splits the line, so "a=b=c" gives key "a" and value "b=c". A line
            // with no '=', or one starting with '=', is dropped.
            int Index = Line.IndexOf('=');
            if (Index > 0 && CurSection != null)
            {
                CurSection[Line.Substring(0, Index).Trim()] = Line.Substring(Index + 1).Trim();
            }
        }
    }

    /// <summary>
    /// DefaultValue when the key is missing or not an unsigned number.
    /// </summary>
    public uint ReadUIntValue(string Section, string Key, uint DefaultValue)
    {
        Dictionary<string, string> CurSection;
        string Value;
        uint Result;
        // uint.TryParse rejects a sign and any fraction, so "-1" or "2.5" returns DefaultValue.
        if (SectionDictionary.TryGetValue(Section, out CurSection) && CurSection.TryGetValue(Key, out Value) && uint.TryParse(Value, out Result))
        {
            return Result;
        }
        return DefaultValue;
    }

    public void WriteValue(string Section, string Key, string Value)
    {
        GetSection(Section)[Key] = Value;
        bChanged = true;
    }

    public void Close()
    {
        // The whole file is rebuilt from memory, so comment lines, blank lines and skipped lines
        // from the original are not kept.
        if (bChanged && !string.IsNullOrEmpty(FilePath))
        {
            List<string> Lines = new List<string>();
            foreach (KeyValuePair<string, Dictionary<string, string>> Section in SectionDictionary)
            {
                Lines.Add("[" + Section.Key + "]");
                foreach (KeyValuePair<string, string> Pair in Section.Value)
                {
                    Lines.Add(Pair.Key + "=" + Pair.Value);
                }
            }
            string Folder = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(Folder))
            {
                Directory.CreateDirectory(Folder);
            }
            File.WriteAllLines(FilePath, Lines);
        }
        // Clearing happens even when nothing was written, so reads after Close return defaults
        // until Open is called again.
        bChanged = false;
        SectionDictionary.Clear();
    }

    private Dictionary<string, string> GetSection(string Section)
    {
        Dictionary<string, string> CurSection;
        if (!SectionDictionary.TryGetValue(Section, out CurSection))
        {
            CurSection = new Dictionary<string, string>();
            SectionDictionary.Add(Section, CurSection);
        }
        return CurSection;
    }
}

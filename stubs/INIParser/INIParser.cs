// Stand-in for INIParser (the INI reader ConfigManager uses), handed on to ini-parser-netstandard.
using System.Collections.Generic;
using System.Linq;
using IniParser.Model;
using IniParser.Parser;

public class INIParser
{
    private IniData _data = new IniData();

    public void OpenFromString(string str) { _data = new IniDataParser().Parse(str); }

    /// <summary>The section's keys and values; empty for a missing section.</summary>
    public Dictionary<string, string> GetSectionName(string sectionName)
    {
        KeyDataCollection keys = _data.Sections[sectionName];
        return keys == null ? new Dictionary<string, string>() : keys.ToDictionary(k => k.KeyName, k => k.Value);
    }
}

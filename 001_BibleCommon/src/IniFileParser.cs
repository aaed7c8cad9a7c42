/*
 * The constructor reads an INI-style text file in full into a list of named sections, each holding
 * a dictionary of key-value pairs. Callers can then fetch a section's pairs by name. Lines are
 * trimmed, blank lines are skipped, and key lines before the first section header are ignored.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;


namespace Bible.Common
{
    public class IniFileParser
    {
        public class IniSection
        {
            public string Name { get; set; }
            public Dictionary<string, string> Values { get; set; }
        }

        public Collection<IniSection> IniValues;
        

        public IniFileParser(string file)
        {
            this.IniValues = new Collection<IniSection>();
            IniSection currentSection = null;

            var lines = File.ReadLines(file);

            foreach (var line in lines)
            {
                var l = line.Trim();

                if (!string.IsNullOrEmpty(l))
                {
                    if (l.StartsWith("[") && l.EndsWith("]"))
                    {
                        // New section
                        currentSection = new IniSection();
                        currentSection.Values = new Dictionary<string, string>();
                        currentSection.Name = l.Substring(1, l.Length - 2);
                        IniValues.Add(currentSection);
                    }
                    else if (currentSection != null)
                    {
                        // Splits at the first '=', so "a=b=c" gives key "a" and value "b=c". The
                        // two parts are not trimmed again, so "a = b" gives key "a " and value "
                        // b".
                        var split = l.IndexOf('=');
                        if (split != -1)
                        {
                            var key = l.Substring(0, split);
                            var val = l.Substring(split + 1);

                            if (!string.IsNullOrEmpty(key))
                                currentSection.Values[key] = val;
                        }
                    }
                }
            }
        }


        public Dictionary<string, string> GetSectionKeysAndValues(string name)
        {
            // Matches names exactly and case-sensitively; with duplicate names only the first
            // section is returned, and null means no match.
            IniSection returnee = IniValues.FirstOrDefault(i => i.Name.Equals(name));
            if (returnee != null)
                return returnee.Values;

            return null;
        }
    }
}

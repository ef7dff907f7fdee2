/*
 * Stands in for two members of the ini-parser library that IniDataAcessor.cs calls and the
 * ini-parser-netstandard 2.5.3 package does not offer: SectionDataCollection.ChangeSectionName and
 * a public KeyDataCollection.KeyData. Both are C# 14 extension members built from the package's
 * public API, in the namespace IniDataAcessor.cs already imports.
 */
using System.Collections.Generic;
using System.Linq;

namespace IniParser.Model
{
    public static class IniParserAdapter
    {
        extension(SectionDataCollection sections)
        {
            /// <summary>Renames a section and keeps its keys; false when oldName is absent or newName is taken.</summary>
            public bool ChangeSectionName(string oldName, string newName)
            {
                if (!sections.ContainsSection(oldName) || sections.ContainsSection(newName))
                {
                    return false;
                }

                SectionData section = sections.GetSectionData(oldName);
                sections.RemoveSection(oldName);
                section.SectionName = newName;
                sections.Add(section);
                return true;
            }
        }

        extension(KeyDataCollection keys)
        {
            /// <summary>A snapshot of the keys by name, in the collection's own order.</summary>
            public Dictionary<string, IniParser.Model.KeyData> KeyData => keys.ToDictionary(k => k.KeyName);
        }
    }
}

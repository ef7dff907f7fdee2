/*
 * Wraps a parsed IniData and offers typed reads that fall back to a default, along with simple
 * edits of sections and keys. The constructor resolves include chains once, by copying inherited
 * keys into each section, so later reads see flattened sections and later edits are not
 * propagated. Getters check that the section and key exist and otherwise return the caller's
 * default. The numeric getters also accept a "low-high" range and return a random value within it.
 * List getters read numbered keys key_0, key_1 and so on up to the first gap, and Save writes the
 * current state back as plain sections.
 */
using IniParser.Model;
using IniParser.Parser;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class IniDataAcessor
{
    /// <summary>
    /// The parsed data is held by reference and returned by GetData, so every edit here changes the
    /// caller's object too.
    /// </summary>
    private IniData data;

    /// <summary>
    /// ProcessIncludes runs immediately, so inherited keys are real keys of the including section
    /// before any getter is called.
    /// </summary>
    public IniDataAcessor(IniData data)
    {
        this.data = data;
        ProcessIncludes();
    }

    /// <summary>
    /// Copies every key of includeSection into section unless section already has it or the key is
    /// include, then follows includeSection's own include. For A include=B and B include=C, A first
    /// receives B's keys, then those keys of C that neither A nor B supplied. A section's own keys
    /// therefore win over included ones, and nearer includes win over farther ones. An include that
    /// names no section, or one already in the chain, adds nothing.
    /// </summary>
    public void RecursiveProcessIncludes(SectionData section, string includeSection, HashSet<string> visited = null)
    {
        visited = visited ?? new HashSet<string> { section.SectionName };
        if (!data.Sections.ContainsSection(includeSection) || !visited.Add(includeSection))
        {
            return;
        }

        foreach (KeyData key in data[includeSection])
        {
            if (key.KeyName != "include" && !data[section.SectionName].ContainsKey(key.KeyName))
            {
                data[section.SectionName].AddKey(key.KeyName, key.Value);
            }
        }

        // Recursion ends at the first section in the chain that has no include key, or whose
        // include is already in the chain.
        if (data[includeSection].ContainsKey("include"))
        {
            RecursiveProcessIncludes(section, data[includeSection]["include"], visited);
        }
    }

    /// <summary>
    /// Each section that has an include key inherits from its whole chain. The order in which
    /// sections are processed does not change the result, because copies never overwrite existing
    /// keys.
    /// </summary>
    public void ProcessIncludes()
    {
        foreach (SectionData section in data.Sections)
        {
            if (section.Keys.ContainsKey("include"))
            {
                string sourceSection = data[section.SectionName]["include"];
                RecursiveProcessIncludes(section, sourceSection);
            }
        }
    }

    /// <summary>
    /// Yields lazily, in the order the sections are stored; SectionNamesToArray returns the same
    /// names as a snapshot array.
    /// </summary>
    public IEnumerable<string> GetSectionNames()
    {
        foreach (SectionData section in data.Sections)
        {
            yield return section.SectionName;
        }
    }

    public string[] SectionNamesToArray()
    {
        List<string> sections = new List<string>();

        foreach (SectionData section in data.Sections)
        {
            sections.Add(section.SectionName);
        }

        return sections.ToArray();
    }

    /// <summary>
    /// Returns the key names of the first section named section_name, or an empty array when no
    /// section matches.
    /// </summary>
    public string[] AllParamNamesToArray(string section_name)
    {
        List<string> params_list = new List<string>();

        foreach (SectionData section in data.Sections)
        {
            if (section.SectionName == section_name)
            {
                for (int i = 0; i < section.Keys.KeyData.Keys.Count; i++)
                {
                    string key = section.Keys.KeyData.Keys.ElementAt(i);
                    if (!params_list.Contains(key))
                    {
                        params_list.Add(key);
                    }
                }

                break;
            }
        }

        return params_list.ToArray();
    }

    /// <summary>
    /// Builds the union of key names over all sections, in first-seen order. For [a] x,y and [b]
    /// y,z the result is x, y, z.
    /// </summary>
    public string[] AllParamNamesToArray()
    {
        List<string> params_list = new List<string>();

        foreach (SectionData section in data.Sections)
        {
            for (int i = 0; i < section.Keys.KeyData.Keys.Count; i++)
            {
                string key = section.Keys.KeyData.Keys.ElementAt(i);
                if (!params_list.Contains(key))
                {
                    params_list.Add(key);
                }
            }
        }

        return params_list.ToArray();
    }

    /// <summary>
    /// Does nothing when the section is absent.
    /// </summary>
    public void ChangeSectionName(string section, string newName)
    {
        if (data.Sections.ContainsSection(section))
        {
            data.Sections.ChangeSectionName(section, newName);
        }
    }

    /// <summary>
    /// Adds an empty section only when the name is new, so a second call with the same name changes
    /// nothing.
    /// </summary>
    public void AddNewSection(string section)
    {
        if (!data.Sections.ContainsSection(section))
        {
            data.Sections.Add(new SectionData(section));
        }
    }

    /// <summary>
    /// Creates the section and the key as needed, and otherwise overwrites the stored value. For
    /// example, SetParam("S", "k", "1") on empty data yields [S] with k=1.
    /// </summary>
    public void SetParam(string section, string key, string param)
    {
        if (!data.Sections.ContainsSection(section))
        {
            data.Sections.Add(new SectionData(section));
        }

        if (!data[section].ContainsKey(key))
        {
            KeyData newKey = new KeyData(key);
            newKey.Value = param;
            data[section].AddKey(key, newKey);
        }
        else
        {
            data[section][key] = param;
        }
    }

    /// <summary>
    /// A missing section or key is ignored silently, so repeated calls have the same effect as one.
    /// </summary>
    public void RemoveKey(string section, string key)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return;
        }

        if (!data[section].ContainsKey(key))
        {
            return;
        }

        data[section].RemoveKey(key);
    }

    /// <summary>
    /// An absent section is ignored silently.
    /// </summary>
    public void RemoveSection(string section)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return;
        }

        data.Sections.RemoveSection(section);
    }

    /// <summary>
    /// Returns def when the section, key or value is missing. Otherwise it uses double.Parse with the
    /// invariant culture, so "1.5" reads the same on every machine, and throws FormatException on
    /// text it cannot read.
    /// </summary>
    public double GetDouble(string section, string key, double def = 0)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return def;
        }

        if (!data[section].ContainsKey(key))
        {
            return def;
        }

        string val = data[section][key];
        if (val == null)
        {
            return def;
        }

        return double.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
    }

    public float GetFloat(string section, string key, float def = 0)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return def;
        }

        if (!data[section].ContainsKey(key))
        {
            return def;
        }

        string val = data[section][key];
        if (val == null)
        {
            return def;
        }

        // Splitting on '-' with empty entries removed turns "1.5-3" into two bounds and returns
        // Random.Range(1.5, 3), where the float overload can return either end. A lone leading
        // minus, as in "-2", leaves one entry, so the value falls through to float.Parse and gives
        // -2.
        string[] bounds = val.Split(new string[] { "-" }, StringSplitOptions.RemoveEmptyEntries);

        if (bounds.Length == 2)
        {
            return UnityEngine.Random.Range(float.Parse(bounds[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(bounds[1], System.Globalization.CultureInfo.InvariantCulture));
        }

        return float.Parse(val, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Returns the stored text unchanged, even when it is empty. def is used only when the section,
    /// key or value is missing.
    /// </summary>
    public string GetString(string section, string key, string def = "")
    {
        if (!data.Sections.ContainsSection(section))
        {
            return def;
        }

        if (!data[section].ContainsKey(key))
        {
            return def;
        }

        string val = data[section][key];
        if (val == null)
        {
            return def;
        }

        return val;
    }

    public int GetInt(string section, string key, int def = 0)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return def;
        }

        if (!data[section].ContainsKey(key))
        {
            return def;
        }

        string val = data[section][key];
        if (val == null)
        {
            return def;
        }

        // A hyphen after the first character marks a range. "3-6" gives Random.Range(3, 6), whose
        // upper bound is exclusive for ints, so the result is 3, 4 or 5. A leading hyphen, as in
        // "-4", is read as a sign instead.
        if (val.Contains("-") && !val.StartsWith("-"))
        {
            string[] bounds = val.Split('-');
            return UnityEngine.Random.Range(int.Parse(bounds[0]), int.Parse(bounds[1]));
        }

        // The explicit NumberFormatInfo sets the negative sign to '-', so "-4" parses to -4
        // whatever the current culture.
        System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
        nfi.NegativeSign = "-";

        return int.Parse(val, nfi);
    }

    /// <summary>
    /// Unlike the other getters, an empty value also falls back to def. Otherwise bool.Parse
    /// accepts "true" or "false" in any letter case and throws on anything else.
    /// </summary>
    public bool GetBool(string section, string key, bool def = false)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return def;
        }

        if (!data[section].ContainsKey(key))
        {
            return def;
        }

        string val = data[section][key];

        if (string.IsNullOrEmpty(val))
        {
            return def;
        }

        return bool.Parse(val);
    }

    /// <summary>
    /// Collects key_0, key_1, and so on, stopping at the first index with no value, and reads at
    /// most 100 entries. With item_0=a, item_1=b and item_3=d the result is a, b, because item_2 is
    /// absent. A missing section gives an empty array.
    /// </summary>
    public string[] GetStringArray(string section, string key)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return new string[0];
        }

        List<string> list = new List<string>();

        for (int i = 0; i < 100; i++)
        {
            string val = data[section][key + "_" + i];

            if (val != null)
            {
                list.Add(val);
            }
            else
            {
                break;
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Walks the numbered keys the same way as GetStringArray, but a missing section returns null
    /// rather than an empty array. Each entry goes through GetInt, so an entry such as "2-5" yields
    /// a new random number on each call.
    /// </summary>
    public int[] GetIntArray(string section, string key)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return null;
        }

        List<int> list = new List<int>();

        for (int i = 0; i < 100; i++)
        {
            string val = data[section][key + "_" + i];

            if (val != null)
            {
                list.Add(GetInt(section, key + "_" + i));
            }
            else
            {
                break;
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Walks the numbered keys like GetIntArray, with a null result for a missing section. Each
    /// entry goes through GetFloat, so range entries are randomised.
    /// </summary>
    public float[] GetFloatArray(string section, string key)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return null;
        }

        List<float> list = new List<float>();

        for (int i = 0; i < 100; i++)
        {
            string val = data[section][key + "_" + i];

            if (val != null)
            {
                list.Add(GetFloat(section, key + "_" + i));
            }
            else
            {
                break;
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Reads a single "r,g,b" or "r,g,b,a" string with channels in 0-255 and divides each by 255.
    /// "255,128,0" becomes (1, 0.502, 0, 1), since a missing alpha means fully opaque. A missing
    /// key reads as "255,255,255", giving white.
    /// </summary>
    public Color GetOneStringColor(string section, string key, Color def = default(Color))
    {
        string str = GetString(section, key, "255,255,255");
        string[] split = str.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        return new Color(int.Parse(split[0]) / 255f, int.Parse(split[1]) / 255f, int.Parse(split[2]) / 255f, split.Length > 3 ? int.Parse(split[3]) / 255f : 1);
    }

    /// <summary>
    /// Walks the numbered keys like GetIntArray, but each entry is one "r,g,b[,a]" string. Returns
    /// null when the section is absent.
    /// </summary>
    public Color[] GetOneStringColorArray(string section, string key)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return null;
        }

        List<Color> list = new List<Color>();

        for (int i = 0; i < 100; i++)
        {
            string val = data[section][key + "_" + i];

            if (val != null)
            {
                list.Add(GetOneStringColor(section, key + "_" + i));
            }
            else
            {
                break;
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Returns null when no section has this name. Otherwise returns the keys in stored order, in
    /// an array sized from the section's key count.
    /// </summary>
    public string[] GetAllSectionKeys(string section)
    {
        string[] names = null;

        foreach (SectionData sectionData in data.Sections)
        {
            if (sectionData.SectionName == section)
            {
                int iName = 0;
                names = new string[sectionData.Keys.Count];

                foreach (KeyData keyData in sectionData.Keys)
                {
                    names[iName] = keyData.KeyName;
                    iName++;
                }
            }
        }

        return names;
    }

    /// <summary>
    /// Values come in the same order as GetAllSectionKeys, so index i of both arrays describes the
    /// same key.
    /// </summary>
    public string[] GetAllSectionVals(string section)
    {
        string[] vals = null;
        foreach (SectionData sectionData in data.Sections)
        {
            if (sectionData.SectionName == section)
            {
                int iVals = 0;
                vals = new string[sectionData.Keys.Count];

                foreach (KeyData keyData in sectionData.Keys)
                {
                    vals[iVals] = keyData.Value;
                    iVals++;
                }
            }
        }

        return vals;
    }

    /// <summary>
    /// Reads three separate numbered ints, key_0 to key_2, rather than one string. Fewer than three
    /// entries or a missing section return def, further entries are ignored, and alpha is always 1.
    /// For example, c_0=255, c_1=0 and c_2=128 give (1, 0, 0.502).
    /// </summary>
    public Color GetColor(string section, string key, Color def = default(Color))
    {
        int[] colors = GetIntArray(section, key);
        if (colors == null || colors.Length < 3)
        {
            return def;
        }

        return new Color(colors[0] / 255f, colors[1] / 255f, colors[2] / 255f);
    }

    public bool ContainsKey(string section, string key)
    {
        if (!data.Sections.ContainsSection(section))
        {
            return false;
        }

        if (!data[section].ContainsKey(key))
        {
            return false;
        }

        return true;
    }

    public IniData GetData()
    {
        return data;
    }

    /// <summary>
    /// Writes the sections in stored order, each as "[name]" followed by "key=value" lines,
    /// overwriting the file. Keys whose value is null, empty or a single space are dropped, and no
    /// comments are written. Because includes were merged at construction, inherited keys are saved
    /// as the section's own keys.
    /// </summary>
    public void Save(string file)
    {
        System.IO.StreamWriter sw = new System.IO.StreamWriter(file);

        foreach (SectionData section in data.Sections)
        {
            sw.WriteLine("[" + section.SectionName + "]");
            foreach (KeyData key in section.Keys)
            {
                string val = key.Value;
                if (val != string.Empty && val != null && val != " ")
                {
                    sw.WriteLine(key.KeyName + "=" + val);
                }
            }
        }

        sw.Close();
    }

    /// <summary>
    /// With no tag, every section name is returned, BaseSettings included. Otherwise each section
    /// other than BaseSettings is matched by an exact, case-sensitive comparison against each
    /// comma-separated entry of its tags key. Entries are not trimmed, so tags=a, b matches "a" but
    /// not "b", because the second entry is " b".
    /// </summary>
    public string[] GetAllSectionByTag(string tags)
    {
        List<string> list = new List<string>();
        if (string.IsNullOrEmpty(tags))
        {
            list.AddRange(SectionNamesToArray());
        }
        else
        {
            foreach (SectionData section in data.Sections)
            {
                if (section.SectionName == "BaseSettings")
                    continue;

                string strTags = GetString(section.SectionName, "tags", string.Empty);
                if (!string.IsNullOrEmpty(strTags))
                {
                    string[] splitTags = strTags.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < splitTags.Length; i ++)
                    {
                        if (splitTags[i] == tags)
                        {
                            list.Add(section.SectionName);
                            break;
                        }
                    }
                }
            }
        }
        return list.ToArray();
    }
}

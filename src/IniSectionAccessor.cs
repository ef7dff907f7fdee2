/*
 * Binds an IniDataAcessor to one section name, so callers can read keys through IStringStorage
 * without repeating the section. Most members forward to the accessor with that section, so
 * defaults, ranges and numbered-list rules are the accessor's own. Only the resource readers hold
 * their own logic. GetResources parses a comma list of amount-plus-letter entries, and
 * GetResourcesTMLib folds them into a count array indexed by type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GartaLin;

public class IniSectionAccessor : IStringStorage
{
    private readonly string _section;
    private readonly IniDataAcessor _accessor;

    public IniSectionAccessor(IniDataAcessor accessor, string section)
    {
        _section = section;
        _accessor = accessor;
    }

    public string[] GetKeys()
    {
        return _accessor.GetAllSectionKeys(_section);
    }

    /// <summary>
    /// A missing accessor, a missing section and a section with no keys all count as empty.
    /// </summary>
    public bool IsEmpty() => 
        _accessor == null
        || _accessor.GetAllSectionKeys(_section) == null
        || _accessor.GetAllSectionKeys(_section).Length == 0;

    public bool ContainsKey(string key) => _accessor.ContainsKey(_section, key);

    public bool IsKeyExists(string key) => ContainsKey(key);

    public float GetFloat(string key, float def = 0) => _accessor.GetFloat(_section, key, def);

    public string GetString(string key, string def = "") => _accessor.GetString(_section, key, def);

    public int[] GetResourcesTMLib(string key)
    {
        Resource[] resources = GetResources(key);
        // The array has a fixed size of 9 and is indexed by each resource type's integer value.
        // Entries of the same type add up, so "5g, 3g" puts 8 in the GOLD slot.
        int[] counts = new int[9];
        for (int i = 0; i < resources.Length; i++)
        {
            counts[((int)resources[i].Type)] += resources[i].Count;
        }
        return counts;
    }

    public Resource[] GetResources(string key)
    {
        // A missing key gives an empty string. Splitting it yields one empty entry, which is
        // skipped, so the result is an empty array.
        string resourcesLine = _accessor.GetString(_section, key, string.Empty);
        string[] arr = resourcesLine.Split(',');

        List<Resource> list = new List<Resource>();
        foreach (string str in arr)
        {
            string res = str.Trim();

            if (string.IsNullOrEmpty(res))
            {
                continue;
            }

            // The last character names the type, and everything before it is the amount. "25m"
            // gives 25 of MATERIALS. int.Parse throws when the amount part is not a whole number,
            // for example for a bare "m".
            string amountStr = res.Substring(0, res.Length - 1);
            string typeStr = res.Substring(res.Length - 1, 1);

            // An unrecognised or upper-case letter keeps the FOOD default, so "12x" counts as 12
            // food.
            Resource.eType type = Resource.eType.FOOD;
            switch (typeStr)
            {
                case "m":
                    type = Resource.eType.MATERIALS;
                    break;
                case "f":
                    type = Resource.eType.FOOD;
                    break;
                case "g":
                    type = Resource.eType.GOLD;
                    break;
                case "k":
                    type = Resource.eType.KEY;
                    break;
                case "w":
                    type = Resource.eType.WATER;
                    break;
                case "b":
                    type = Resource.eType.BUCKET;
                    break;
                case "p":
                    type = Resource.eType.PETROL;
                    break;
                case "d":
                    type = Resource.eType.DYNAMITE;
                    break;
                case "c":
                    type = Resource.eType.COIN;
                    break;
            }

            list.Add(new Resource(type, int.Parse(amountStr)));
        }

        return list.ToArray();
    }

    public int GetInt(string key, int def = 0) => _accessor.GetInt(_section, key, def);

    public bool GetBool(string key, bool def = false) => _accessor.GetBool(_section, key, def);

    public string[] GetStringArray(string key) => _accessor.GetStringArray(_section, key);

    public int[] GetIntArray(string key) => _accessor.GetIntArray(_section, key);

    public float[] GetFloatArray(string key) => _accessor.GetFloatArray(_section, key);

    public Color GetColor(string key, Color def = default(Color)) => _accessor.GetColor(_section, key, def);

    public Color GetOneStringColor(string key, Color def = default(Color)) => _accessor.GetOneStringColor(_section, key, def);

    public Color[] GetOneStringColorArray(string key) => _accessor.GetOneStringColorArray(_section, key);
}

/*
 * The game's config tables. GetProjectInstance creates the one database and sets instance, which
 * PromoService waits for. Each table is the INI file <data>/Config/<table>.ini, the data folder
 * being the parent of StreamingAssets. GetTable parses a table the first time it is asked for and
 * keeps its IniDataAcessor, so include chains are resolved once. A table with no file reads as
 * empty, so every getter returns the caller's default. GetSection binds one section of a table.
 */
using System.Collections.Generic;
using System.IO;
using IniParser.Model;
using IniParser.Parser;
using UnityEngine;

public class ConfigDatabase
{
    public static ConfigDatabase instance;

    private readonly Dictionary<string, IniDataAcessor> tables = new Dictionary<string, IniDataAcessor>();

    public static ConfigDatabase GetProjectInstance()
    {
        if (instance == null)
        {
            instance = new ConfigDatabase();
        }

        return instance;
    }

    public static string GetTablePath(string table)
    {
        return Path.GetFullPath(PathUtils.GetPath(Path.Combine("..", "Config", table + ".ini")));
    }

    public IniDataAcessor GetTable(string table)
    {
        IniDataAcessor accessor;
        if (!tables.TryGetValue(table, out accessor))
        {
            accessor = new IniDataAcessor(LoadTable(table));
            tables[table] = accessor;
        }

        return accessor;
    }

    public IniSectionAccessor GetSection(string table, string section)
    {
        return new IniSectionAccessor(GetTable(table), section);
    }

    private static IniData LoadTable(string table)
    {
        string path = GetTablePath(table);
        if (!File.Exists(path))
        {
            Debug.Log("ConfigDatabase: no table " + path);
            return new IniData();
        }

        return new IniDataParser().Parse(File.ReadAllText(path));
    }
}

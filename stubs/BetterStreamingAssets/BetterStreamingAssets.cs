// Stand-in for the BetterStreamingAssets asset: reads files under Application.streamingAssetsPath by relative path.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class BetterStreamingAssets
{
    // The folder is read on every call, so a changed data-folder setting (as in tests) is followed.
    static string Root { get { return Path.GetFullPath(Application.streamingAssetsPath); } }

    public static void Initialize() { }

    // "/splash/", "splash", "splash/x.png" and "\\splash\\x.png" all name paths relative to the streaming assets folder.
    static string Normalize(string path)
    {
        return (path ?? "").Replace('\\', '/').Trim('/');
    }

    static string FullPath(string path)
    {
        string rel = Normalize(path);
        return rel.Length == 0 ? Root : Path.Combine(Root, rel);
    }

    public static bool FileExists(string path) { return Normalize(path).Length > 0 && File.Exists(FullPath(path)); }

    // Paths come back relative to the streaming assets folder with '/' separators, sorted, as ReadAllBytes takes them.
    public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
    {
        string dir = FullPath(path);
        if (!Directory.Exists(dir)) return new string[0];
        return Directory.GetFiles(dir, string.IsNullOrEmpty(searchPattern) ? "*" : searchPattern, searchOption)
            .Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
            .OrderBy(f => f, StringComparer.Ordinal)
            .ToArray();
    }

    public static byte[] ReadAllBytes(string path)
    {
        string full = FullPath(path);
        if (!File.Exists(full)) throw new FileNotFoundException("File not found in streaming assets: " + Normalize(path), Normalize(path));
        return File.ReadAllBytes(full);
    }
}

/*
 * Builds paths under Unity's StreamingAssets folder and returns the folder above the Assets data
 * path.
 */
using System.IO;
using UnityEngine;


public class PathUtils {
    public PathUtils() {
    }

    public static string GetPath(string path) {
        return Path.Combine(Application.streamingAssetsPath, path);
    }

    public static string GetRootPath() {
        return Application.dataPath + "/../";
    }
}

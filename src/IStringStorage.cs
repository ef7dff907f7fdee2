/*
 * Typed reads of one key-value store by key name. IniSectionAccessor implements it over one
 * section of a config table; the defaults and the numbered-list rules are the implementer's.
 */
public interface IStringStorage
{
    string[] GetKeys();

    bool IsEmpty();

    bool ContainsKey(string key);

    bool IsKeyExists(string key);

    string GetString(string key, string def = "");

    int GetInt(string key, int def = 0);

    float GetFloat(string key, float def = 0);

    bool GetBool(string key, bool def = false);

    string[] GetStringArray(string key);

    int[] GetIntArray(string key);

    float[] GetFloatArray(string key);
}

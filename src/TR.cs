/// <summary>
/// Translation shortcuts that forward a key to TranslationsDataBase.GetString; emptydefault also
/// passes an empty string as its second argument.
/// </summary>
public class TR {
    public TR() {
    }
    public static string _(string key) {
        return TranslationsDataBase.GetString(key, true);
    }
    public static string emptydefault(string key) {
        return TranslationsDataBase.GetString(key, string.Empty, true);
    }
}

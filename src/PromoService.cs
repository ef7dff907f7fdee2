/*
 * Fetches a remote promo XML that lists other games and builds banner entries for the configured
 * language. Each banner image comes from a disk cache, else a JPEG URL, else the PNG URL. One
 * coroutine started in Start does all the work, and Awake keeps a static instance that survives
 * scene changes. Images fetched over the network are saved to a cache folder under an MD5 key for
 * each entry, and the folder is wiped whenever the XML's date attribute changes. When at least one
 * entry has an image, the service fills gameDefinitions, sets isReady, publishes PromoLoadedEvent
 * and sends PromoInit to a MoreGamesButton in the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Linq;
using GartaLin.Components;
using System.Security.Cryptography;
using System.Text;
using uFrame.Kernel;

/// <summary>
/// Carries no data; it only signals that the banners are ready.
/// </summary>
public class PromoLoadedEvent
{
	
}

public class PromoService : MonoBehaviour
{
	/// <summary>
	/// Overwritten by every Awake; the last instance created wins.
	/// </summary>
	public static PromoService instance;
	/// <summary>
	/// isReady and gameDefinitions are set only when loading succeeds and at least one image is
	/// found; otherwise they stay at their defaults.
	/// </summary>
	public bool isReady = false;
    public GameDefinition[] gameDefinitions;

	private void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

    /// <summary>
    /// Formats each hash byte as two lowercase hex digits, so a 16-byte MD5 gives a 32-character
    /// key.
    /// </summary>
    private static string GetMd5Hash(MD5 md5Hash, string input)
    {

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();

    }

    private void Start()
    {
        StartCoroutine(Load("http://promo.tellaria.com/promo_mobile.xml"));

    }

    /// <summary>
    /// A struct, so Load must copy an entry out of the list, set loadedTexture, and store the copy
    /// back.
    /// </summary>
    public struct GameDefinition
    {
        public string jpegUrl;
        public string pngUrl;
        public string link;
        public string name;
        public Texture2D loadedTexture;

        public string GetMD5Hash()
        {
            using (MD5 md5Hash = MD5.Create())
            {
                // Joins name, link and pngUrl with no separator, so changing any of them gives a
                // new cache file name.
                return GetMd5Hash(md5Hash, name + link + pngUrl);
            }
        }
    };

    public static byte[] LoadBytes(string path)
    {
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
        System.IO.FileStream readStream = System.IO.File.OpenRead(path);
        System.IO.BinaryReader binReader = new System.IO.BinaryReader(readStream);

        // Reads the whole file in one call, with its length cast to int.
        byte[] bytes = binReader.ReadBytes((int)fileInfo.Length);


        binReader.Close();

        return bytes;
    }

    public static Texture2D LoadTexturePNG(string path, TextureFormat format = TextureFormat.ARGB32, bool isRepeat = true, bool isMipMap = false, bool compressed = false, int maxsize = -1)
    {
        byte[] bytes = LoadBytes(path);

        // A 1x1 placeholder; LoadImage resizes it to the decoded image's dimensions.
        Texture2D tex = new Texture2D(1, 1, format, isMipMap);
        tex.wrapMode = isRepeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        tex.LoadImage(bytes);
        return tex;
    }

    IEnumerator Load(string url)
    {
        while (!Caching.ready) yield return null;
        Debug.Log("Attempt to load promo..");
        WWW xml = new WWW(url);
        yield return xml;
        // Only a successful download continues. On failure the coroutine just ends and isReady
        // stays false.
        if (String.IsNullOrEmpty(xml.error))
        {
            Debug.Log("Promo loaded!");
            while (ConfigDatabase.instance == null) yield return null;
            string promoLang = ConfigDatabase.GetProjectInstance().GetTable("promo").GetString("global", "lang", "en");
            string portal = "google_free_hd";
            string gameName = ConfigDatabase.GetProjectInstance().GetTable("promo").GetString("global", "game_name", "unknown");
            // - Get games data
            XmlDocument xmlDoc = new XmlDocument();
            // A null resolver stops the document from fetching external resources while it is
            // parsed.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xml.text);
            XmlNode promoNode = xmlDoc.SelectSingleNode("/promo");

            // -- Check for expire / update cache
            if (promoNode.Attributes["date"] != null)
            {
                string date = promoNode.Attributes["date"].InnerText;
                // A changed date is stored and the whole image cache is deleted, so every banner
                // is fetched again.
                if (date != PlayerPrefs.GetString("promo_date"))
                {
                    PlayerPrefs.SetString("promo_date", date);
                    ResetCache();
                }
            }
            Debug.Log("Fetching from xml:" + String.Format("/promo/publishers/{0}/{1}/game", portal, promoLang));
                // With language "en" this selects every game node under
                // /promo/publishers/<portal>/en.
                XmlNodeList gameNodes = xmlDoc.SelectNodes(String.Format("/promo/publishers/{0}/{1}/game", portal, promoLang));
            List<GameDefinition> definitions = new List<GameDefinition>();
            foreach (XmlNode node in gameNodes)
            {
                // An entry needs all three attributes to be non-empty. One whose name matches this
                // game's name, ignoring case and outer spaces, is skipped so the game never
                // promotes itself.
                if (node.Attributes["name"] != null && node.Attributes["image"] != null && node.Attributes["link"] != null)
                {
                    string name = node.Attributes["name"].InnerText;
                    string png = node.Attributes["image"].InnerText;
                    string link = node.Attributes["link"].InnerText;
                    if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(png) && !String.IsNullOrEmpty(link))
                    {
                        if(name.ToLower().Trim() != gameName.ToLower().Trim())
                        {
	                        // Swaps ".png" for ".jpg", for example b.png becomes b.jpg. A URL with
	                        // no ".png" stays the same.
	                        string jpeg = png.Replace(".png", ".jpg");
	                        GameDefinition definition = new GameDefinition()
	                        {
	                            name = name,
	                            jpegUrl = jpeg,
	                            pngUrl = png,
	                            link = link,
	                            loadedTexture = null
	                        };

	                        definitions.Add(definition);
	                    }
                    }
                    
                }
            }
            Debug.Log("Defs: " + definitions.Count);
            // - Cache check
            if (definitions.Count > 0)
            {
                for (int i = 0; i < definitions.Count; i++)
                {
                    // An entry whose key already has a cache file gets its texture from disk and
                    // makes no network request.
                    String key = definitions[i].GetMD5Hash();
                    if (CheckTextureCache(key))
                    {
                        GameDefinition cached = definitions[i];
                        cached.loadedTexture = LoadTexturePNG(GetCachePath(key));
                        definitions[i] = cached;
                    }
                }

                // - Load jpegs
                List<WWW> asyncLoadersJpeg = new List<WWW>();
                // One slot per entry, null where the texture is already loaded, so index i lines
                // up with definitions in the loops below.
                foreach (GameDefinition definition in definitions)
                {
                    if (definition.loadedTexture == null)
                    {
                        asyncLoadersJpeg.Add(new WWW(definition.jpegUrl));
                    }
                    else
                    {
                        asyncLoadersJpeg.Add(null);
                    }
                }

                // All requests start when they are created; yielding on each in turn just waits
                // until every one has finished.
                foreach (WWW asyncLoader in asyncLoadersJpeg)
                {
                    if (asyncLoader != null)
                    {
                        yield return asyncLoader;
                    }
                }

                // -- Try to load jpegs
                for (int i = 0; i < definitions.Count; i++)
                {
                    // A failed or skipped JPEG leaves loadedTexture null, which sends that entry
                    // on to the PNG attempt.
                    if (asyncLoadersJpeg[i] != null && String.IsNullOrEmpty(asyncLoadersJpeg[i].error))
                    {
                        GameDefinition loaded = definitions[i];
                        loaded.loadedTexture = asyncLoadersJpeg[i].texture;
                        definitions[i] = loaded;
                    }
                }

                // - Load pngs
                List<WWW> asyncLoadersPng = new List<WWW>();
                foreach (GameDefinition definition in definitions)
                {
                    if (definition.loadedTexture == null)
                    {
                        asyncLoadersPng.Add(new WWW(definition.pngUrl));
                    }
                    else
                    {
                        asyncLoadersPng.Add(null);
                    }
                }

                foreach (WWW asyncLoader in asyncLoadersPng)
                {
                    if (asyncLoader != null)
                    {
                        yield return asyncLoader;
                    }
                }

                // -- Try to load pngs
                for (int i = 0; i < definitions.Count; i++)
                {
                    if (asyncLoadersPng[i] != null && String.IsNullOrEmpty(asyncLoadersPng[i].error))
                    {
                        GameDefinition loaded = definitions[i];
                        loaded.loadedTexture = asyncLoadersPng[i].texture;
                        definitions[i] = loaded;
                    }
                }
                // Only textures not already in the cache are written, re-encoded as PNG under the
                // entry's hash.
                for (int i = 0; i < definitions.Count; i++)
                {
                    if (definitions[i].loadedTexture != null)
                    {
                        if (!CheckTextureCache(definitions[i].GetMD5Hash()))
                        {
                            UpdateTextureCache(definitions[i].GetMD5Hash(), definitions[i].loadedTexture);
                        }
                    }
                }

                // Remove definitions without images
                List<GameDefinition> finalDefinitions = definitions.Where(x => x.loadedTexture != null).ToList();
                // Entries with no image from any source are left out.
                gameDefinitions = finalDefinitions.ToArray();
                Debug.Log("Game definitions: " + gameDefinitions.Length);

                // - Setup GameDefinition with images
                // - Ready!
                if (gameDefinitions.Length > 0)
                {
                    isReady = true;
                    // The event is published only if a kernel exists; the button is notified
                    // separately by SendMessage.
                    if (uFrameKernel.Instance != null)
                        uFrameKernel.Instance.Publish(new PromoLoadedEvent());

                    MoreGamesButton moreGamesButton = FindObjectOfType<MoreGamesButton>();
                    if (moreGamesButton != null)
                        moreGamesButton.SendMessage("PromoInit");
                }
            }
        }
    }
    private string GetAssetPath()
    {
        // The cache folder sits inside Application.temporaryCachePath.
        return System.IO.Path.Combine(Application.temporaryCachePath, "promo");
    }

    private void ResetCache()
    {
        // Deletes the folder and everything in it.
        if (System.IO.Directory.Exists(GetAssetPath()))
            System.IO.Directory.Delete(GetAssetPath(), true);
    }

    private bool CheckTextureCache(string key)
    {
        return System.IO.File.Exists(GetCachePath(key));
    }

    private void UpdateTextureCache(string key, Texture2D texture)
    {
        if (!System.IO.Directory.Exists(GetAssetPath()))
            System.IO.Directory.CreateDirectory(GetAssetPath());
        byte[] png = texture.EncodeToPNG();
        System.IO.File.WriteAllBytes(GetCachePath(key), png);
    }

    private string GetCachePath(string key)
    {
        return System.IO.Path.Combine(GetAssetPath(), key);
    }
}

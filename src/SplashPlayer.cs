/*
 * Splash screen that plays every PNG found under /splash/ in streaming assets, one after another.
 * Each image fades in over a second, holds for three seconds and fades out over a second, and the
 * init scene loads after the last. Images are decoded at runtime into textures and sprites rather
 * than loaded as imported assets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class SplashPlayer : MonoBehaviour {

    string[] files;

    public void Awake() {
        // Analytics
        Analytics.CustomEvent("EnterSplashScreen");
        BetterStreamingAssets.Initialize();

        Debug.Log("Get files from /splash/");
        // Subfolders are searched too; the order of the returned list decides the playback order.
        files = BetterStreamingAssets.GetFiles("/splash/", "*.png", System.IO.SearchOption.AllDirectories);
    }

    IEnumerator Start() {
        for (int i = 0; i < files.Length; i++) {
            string fileName = files[i];
            Sprite splashSprite = GetSprite(fileName);
            Image image = GameObject.Find("splash").GetComponent<Image>();
            image.sprite = splashSprite;
            image.color = Color.white;
            // The image's bottom-left pixel color fills the camera background around it.
            Camera.main.backgroundColor = splashSprite.texture.GetPixel(0, 0);
            // Alpha is forced to 0 at once and one frame passes, so the fade-in starts from fully
            // transparent.
            image.CrossFadeAlpha(0, 0, true);
            yield return null;
            image.CrossFadeAlpha(1, 1, true);
            yield return new WaitForSeconds(3);
            image.CrossFadeAlpha(0, 1, true);
            yield return new WaitForSeconds(1);
        }
        yield return null;
        Application.LoadLevel("init");
    }

    public static Sprite GetSprite(string filename) {
        Texture2D texture = LoadTexturePNG(filename, TextureFormat.ARGB32, true);
        if (texture == null) return null;
        // Pivot at the bottom-left corner, 100 pixels per unit.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero, 100);
    }

    public static byte[] LoadBytes(string path) {
        System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
        System.IO.FileStream fileStream = System.IO.File.OpenRead(path);
        System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(fileStream);
        // Reads the whole file in one call using its length; closing the reader also closes the
        // stream.
        byte[] bytes = binaryReader.ReadBytes((int) fileInfo.Length);
        binaryReader.Close();
        return bytes;
    }

    public static Texture2D LoadTexturePNG(string path, TextureFormat format = TextureFormat.ARGB32, bool isRepeat = true, bool isMipMap = false, bool compressed = false, int maxsize = -1) {
        Debug.Log("Load Splash Texture: " + path);
        byte[] bytes = BetterStreamingAssets.ReadAllBytes(path);
        Texture2D texture = new Texture2D(1, 1, format, isMipMap);
        texture.wrapMode = isRepeat ? TextureWrapMode.Repeat : TextureWrapMode.Clamp;
        // LoadImage replaces the 1x1 size with the PNG's own dimensions.
        texture.LoadImage(bytes);
        return texture;
    }
}

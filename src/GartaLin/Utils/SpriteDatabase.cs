/*
 * Loads sprites from Resources by path and caches each result, including null misses, so repeated
 * requests return the cached entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GartaLin.Utils {
    public static class SpriteDatabase {
        private static Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();
        public static Sprite GetSprite(string path) {
            if (cache.ContainsKey(path)) {
                return cache[path];
            }
			// A path holding sprite assets yields its first sprite.
			Sprite []sprites = Resources.LoadAll<Sprite>(path);
			if (sprites.Length > 0) {
				cache.Add(path, sprites[0]);
				return sprites[0];
			}

			Texture2D texture = Resources.Load(path) as Texture2D;
			Sprite sprite = null;
			if (texture != null) {
				// Otherwise a plain texture is wrapped in a full-size sprite with a centered
				// pivot.
				sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
			}
			
			// Null is cached too, so a missing asset is not looked up again.
			cache.Add(path, sprite);
            return sprite;
        }
    }
}

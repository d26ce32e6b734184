/*
 * Keeps one process-wide Sprite per url string in a static dictionary created on first use, for
 * lookup before loading and storing after.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite缓存管理器
/// </summary>
public class SpriteCacheManager
{
    static Dictionary<string, Sprite> cache;

    public static bool GetSprite(string url,out Sprite sprite)
    {
        if (cache == null)
            cache = new Dictionary<string, Sprite>();

        if (cache.ContainsKey(url))
        {
            sprite = cache.TryGet(url);
            return true;
        }

        sprite = null;
        return false;
    }

    public static void AddSprite(string url, Sprite sprite)
    {
        if (cache == null)
            cache = new Dictionary<string, Sprite>();

        // The first sprite stored for a url is kept; later adds for it are ignored.
        if (!cache.ContainsKey(url))
            cache.Add(url, sprite);
    }
}

/*
 * Resolves a background sprite for a location id, using the default location whenever the id is
 * not valid. Lookup goes in a fixed order: a static in-memory texture cache, then a downloaded
 * file tracked by the download manager, then a texture under Resources. A texture found on disk or
 * in Resources is cached under the id, so later calls for that location read only from memory.
 * Every successful call builds a new sprite from the shared cached texture. When all three sources
 * fail, the same search runs for the default location, and the result is null if that fails as
 * well.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using QuameVio.ServerService;

public static class BackgroundTextureDatabase
{
    public static Sprite GetSpriteForLocation(string locationId)
    {
        // Swapping an unknown id for the default id before any lookup means that cache keys are
        // only ever valid ids or the default id.
        if (!LocationDatabase.instance.IsValidLocationId(locationId))
        {
            locationId = LocationDatabase.instance.defaultLocationId;
        }
        Texture2D bgTexture = null;
        // A cache hit still creates a new Sprite on each call, but the Texture2D underneath is
        // shared by all sprites for that location.
        if (m_backgrounds.TryGetValue(locationId, out bgTexture))
        {
            LogIt.Log("Loaded background from dictionary.");
            return CreateSpriteWithTexture(bgTexture);
        }
        else if (TryGetFromDisk(locationId, out bgTexture))
        {
            Debug.LogWarning("Want to make this work asynchronously");
            LogIt.Log("Loaded background from disk.");
            // Caching the decoded texture here means that later calls for this location skip the
            // file read and the image decode.
            m_backgrounds[locationId] = bgTexture;
            return CreateSpriteWithTexture(bgTexture);
        }
        else if (TryGetFromResources(locationId, out bgTexture))
        {
            m_backgrounds[locationId] = bgTexture;
            return CreateSpriteWithTexture(bgTexture);
        }
        LogIt.Warn("BackgroundTextureDatabase", "Unable to find bgTexture");
        // If locationId was already the default id, this repeats the same failed search and
        // returns null.
        return GetDefaultBackgroundSprite();
    }

    private static Sprite GetDefaultBackgroundSprite()
    {
        string locationId = LocationDatabase.instance.defaultLocationId;
        Texture2D bgTexture = null;

        if (m_backgrounds.TryGetValue(locationId, out bgTexture))
        {
            return CreateSpriteWithTexture(bgTexture);
        }
        else if (TryGetFromDisk(locationId, out bgTexture))
        {
            m_backgrounds[locationId] = bgTexture;
            return CreateSpriteWithTexture(bgTexture);
        }
        else if (TryGetFromResources(locationId, out bgTexture))
        {
            m_backgrounds[locationId] = bgTexture;
            return CreateSpriteWithTexture(bgTexture);
        }
        LogIt.Warn("BackgroundTextureDatabase", "Unable to find bgTexture");
        return null;
    }

    static Sprite CreateSpriteWithTexture(Texture2D bgTexture)
    {
        // The rectangle covers the whole texture, so a 1024x768 image gives Rect(0, 0, 1024, 768);
        // a pivot of (0.5, 0.5) puts the sprite origin at its centre.
        Rect sourceRect = new Rect(0, 0, bgTexture.width, bgTexture.height);
        Vector2 pivot = new Vector2(0.5f, 0.5f);
        Sprite bgSprite = Sprite.Create(bgTexture, sourceRect, pivot);
        bgSprite.name = bgTexture.name;
        return bgSprite;
    }

    public static void RemoveAllTexturesFromMemory()
    {
        Debug.LogError("NotImplemented");
    }

    /// <summary>
    /// Entries are added only by the lookups in this class and are kept for as long as the static
    /// class lives.
    /// </summary>
    private static Dictionary<string, Texture2D> m_backgrounds = new Dictionary<string, Texture2D>();

    static bool TryGetFromResources(string locationId, out Texture2D bgTexture)
    {
        string resourceFilePath = LocationDatabase.instance.GetResourcesPath(locationId);
        bgTexture = Resources.Load<Texture2D>(resourceFilePath);

        if (bgTexture != null)
        {
            return true;
        }
        return false;
    }

    static bool TryGetFromDisk(string locationId, out Texture2D tex)
    {
        string serverFilePath = LocationDatabase.instance.GetServerFileName(locationId);
        // Only files that the download manager knows about, and whose state is READY or
        // UNVERIFIED_LOCAL, are read; any other state falls through to Resources.
        if (downloadManager.HasFileInfo(serverFilePath))
        {
            IFileInfo info = downloadManager.GetFileInfo(serverFilePath);
            if (info.FileState == FileStateEnum.READY || info.FileState == FileStateEnum.UNVERIFIED_LOCAL)
            {
                if (!File.Exists(info.LocalPath))
                {
                    LogIt.Error("LevelDatabase", "File should be ready but it does not exist");
                    tex = null;
                    return false;
                }
                byte[] fileData = File.ReadAllBytes(info.LocalPath);
                // The 4x4 size is a placeholder, because Texture2D.LoadImage resizes the texture
                // to the decoded image.
                Texture2D tex2D = new Texture2D(4, 4, TextureFormat.RGBA32, false);
                tex2D.LoadImage(fileData);
                // Every texture loaded from disk gets this same name, and CreateSpriteWithTexture
                // copies it onto the sprite.
                tex2D.name = "downloadedTexture";
                tex = tex2D;
                return true;
            }
        }
    
        tex = null;
        return false;
    }

    /// <summary>
    /// The singleton is read again on every access rather than being stored in a field.
    /// </summary>
    static BaseDownloadManager downloadManager { get { return BaseDownloadManager.Instance; } }
}

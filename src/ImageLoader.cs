/*
 * Downloads images into a per-component cache keyed by URL and assigns them to UITexture widgets.
 * Each entry goes from requested to responsed. Load fetches every entry not yet requested, one
 * after another, and then runs onLoad. LoadTexture uses a finished entry, waits for a download
 * already in progress, or starts a new one. An optional prefix is put before each URL, and the
 * result goes through CommonURL.Filter before the request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class ImageLoader : MonoBehaviour
{
    /// <summary>
    /// Null or empty means URLs are requested as given.
    /// </summary>
    private string urlPrefix = null;
    [HideInInspector]
    public List<EventDelegate> onLoad = new List<EventDelegate>();

    /// <summary>
    /// A cache entry. isRequested is set when a download starts and isResponsed when it ends, and
    /// texture stays null if the request failed.
    /// </summary>
    private class Texture
    {
        public string url;
        public bool isRequested;
        public bool isResponsed;
        public Texture2D texture;

        public Texture(string url)
        {
            this.url = url;
            this.isRequested = false;
            this.isResponsed = false;
            this.texture = null;
        }
    }
    [HideInInspector]
    private List<Texture> textures = new List<Texture>();

    public void SetUrlPrefix(string prefix)
    {
        this.urlPrefix = prefix;
    }

    /// <summary>
    /// Drops all entries. Running coroutines keep their own entry references and still write to
    /// them.
    /// </summary>
    public void Clear()
    {
        this.textures.Clear();
    }

    /// <summary>
    /// Duplicate URLs are ignored, so each URL has at most one entry.
    /// </summary>
    public void Add(string url)
    {
        var t = this.textures.FirstOrDefault(x => x.url.Equals(url));
        if (t != null)
        {
            return;
        }
        this.textures.Add(new Texture(url));
    }

    public void Add(IEnumerable<string> urls)
    {
        foreach (var url in urls)
        {
            this.Add(url);
        }
    }

    public Coroutine Load()
    {
        return this.StartCoroutine(this.CoLoad());
    }

    private IEnumerator CoLoad()
    {
        // ToList takes a snapshot, so entries added during the downloads don't disturb the loop.
        // Entries already requested, including failed ones, are not fetched again.
        foreach (var texture in this.textures.Where(t => !t.isRequested).ToList())
        {
            // Each yield waits for one request to finish, so the downloads run one at a time.
            yield return this.StartCoroutine(this.CoLoadSingle(texture.url));
        }
        EventDelegate.Execute(this.onLoad);
    }

    private IEnumerator CoLoadSingle(string url)
    {
        // Reuses the existing entry so a URL never gets a second one.
        var tex = this.textures.FirstOrDefault(t => t.url.Equals(url));
        if (tex == null)
        {
            tex = new Texture(url);
            this.textures.Add(tex);
        }
        tex.isRequested = true;

        // For example, prefix "img/" and url "a.png" give "img/a.png".
        var fullUrl = !string.IsNullOrEmpty(this.urlPrefix) ? this.urlPrefix + url : url;
        fullUrl = CommonURL.Filter(fullUrl);
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(fullUrl))
        {
            yield return www.SendWebRequest();
            // On error, texture stays null but isResponsed is still set, so waiters stop and
            // assign nothing.
            if (!www.isNetworkError && !www.isHttpError)
            {
                var texture = ImageLoader.GetTexture2DFromBytes(www.downloadHandler.data);
                tex.texture = texture;
            }
            tex.isResponsed = true;
        }
    }

    /// <summary>
    /// Returns null without starting a coroutine when the entry has already finished. In that case
    /// a failed download assigns a null texture.
    /// </summary>
    public Coroutine LoadTexture(UITexture texture, string url, bool resize = false)
    {
        var t = this.textures.FirstOrDefault(x => x.url.Equals(url));
        if (t != null)
        {
            if (t.isResponsed)
            {
                texture.mainTexture = t.texture;
                if (resize)
                {
                    texture.MakePixelPerfect();
                }
                return null;
            }
            else if (t.isRequested)
            {
                return this.StartCoroutine(GetImageWaitingResponse(texture, url, resize));
            }
        }

        return this.StartCoroutine(this.CoLoadTexture(texture, url, resize));
    }

    private IEnumerator CoLoadTexture(UITexture texture, string url, bool resize)
    {
        yield return this.StartCoroutine(this.CoLoadSingle(url));
        yield return this.StartCoroutine(GetImageWaitingResponse(texture, url, resize));
    }

    private IEnumerator GetImageWaitingResponse(UITexture texture, string url, bool resize)
    {
        var tex = this.textures.FirstOrDefault(t => t.url.Equals(url));
        if (tex != null)
        {
            // Polls once per frame until the shared entry's download ends.
            while (tex.isRequested && !tex.isResponsed)
            {
                yield return null;
            }
            if (tex.isResponsed && tex.texture != null)
            {
                texture.mainTexture = tex.texture;
                if (resize)
                {
                    texture.MakePixelPerfect();
                }
            }
        }
    }

    /// <summary>
    /// Reads two big-endian 4-byte values at offsets 16 and 20 as width and height to size the
    /// texture before decoding. For example, bytes 00 00 01 00 give 256. Shorter data, zero values
    /// or sizes above SystemInfo.maxTextureSize fall back to 2 by 2.
    /// </summary>
    internal static Texture2D GetTexture2DFromBytes(byte[] bytes)
    {
        int width = 2;
        int height = 2;
        if (bytes.Length >= 24)
        {
            var index = 16;
            long w = 0;
            for (int i = 0; i < 4; i++)
            {
                w = w * 0x100 + bytes[index++];
            }
            long h = 0;
            for (int i = 0; i < 4; i++)
            {
                h = h * 0x100 + bytes[index++];
            }
            var maxSize = SystemInfo.maxTextureSize;
            if (w > 0 && h > 0 && w <= maxSize && h <= maxSize)
            {
                width = (int)w;
                height = (int)h;
            }
        }
        var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        // LoadImage resizes the texture to the decoded image.
        texture.LoadImage(bytes);
        return texture;
    }
}

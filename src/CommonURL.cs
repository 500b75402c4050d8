/// <summary>
/// Rewrites the http or ws scheme text in the URL to https or wss; other URLs are returned
/// unchanged.
/// </summary>
public class CommonURL
{
    public static string Filter(string url)
    {
        if (url.StartsWith("http://"))
        {
            url = url.Replace("http://", "https://");
        }
        else if (url.StartsWith("ws://"))
        {
            url = url.Replace("ws://", "wss://");
        }
        return url;
    }
}

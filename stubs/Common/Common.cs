// Stand-in for the native CDN updater (Common): asks the CDN address over HTTP; nothing is ever downloaded.
using System;
using System.Net.Http;

public static class Common
{
    public delegate void packet_update_progress(string file_path, int handle_size, int total_size);

    static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

    // Returns below 0 when the CDN does not answer (the callback hears of it as an unanswered try),
    // 0 when it answers: nothing to download, so no update runs.
    public static int packet_update(string url, string localDataFolder, packet_update_progress cb)
    {
        try
        {
            using (HttpResponseMessage resp = s_http.GetAsync(url).GetAwaiter().GetResult())
            {
                if (resp.IsSuccessStatusCode) return 0;
            }
        }
        catch (Exception)
        {
        }
        cb(url, -1, 1);
        return -1;
    }

    // No download is ever started, so there is none to finish or stop.
    public static bool packet_update_complete(bool wait)
    {
        return true;
    }

    public static void packet_update_stop()
    {
    }
}

// Stand-in for the game server: game data (GameInfoDTO), the asset server's bundle list, splash
// pictures and news.
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class GameInfoApi
    {
        public static object GetGameInfo(Call c)
        {
            return c.State.Catalogue.GameInfo;
        }

        public static object GetAssetBundles(Call c)
        {
            return c.State.BundleList();
        }

        // The pictures of the smallest catalogue width that covers the screen (else the widest).
        public static object GetSplashPictures(Call c)
        {
            JObject root = c.State.Catalogue.Root;
            int width = c.Int("resolutionWidth");
            var widths = root["SplashWidths"].Select(w => (int)w).OrderBy(w => w).ToList();
            int chosen = widths.Where(w => w >= width).DefaultIfEmpty(widths.Last()).First();
            var list = new JArray();
            foreach (JObject splash in root["Splash"])
            {
                var copy = (JObject)splash.DeepClone();
                copy["URL"] = string.Format((string)splash["URL"], chosen);
                list.Add(copy);
            }
            return list;
        }

        // The news page's address, as a JSON string.
        public static object GetNewsInfo(Call c)
        {
            return c.State.Catalogue.Root["NewsURL"];
        }
    }
}

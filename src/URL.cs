namespace WebFlashHub
{
    public class URL
    {
        public const string DOMAIN = "https://flash.games-hub.example/";
        public readonly static string CHECK_UPDATE_VERSION = $"{DOMAIN}checkupdate.json";
    }
}

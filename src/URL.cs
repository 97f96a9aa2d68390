/*
 * Builds the update-check URL from the configured domain, which needs a trailing slash.
 */
namespace WebFlashHub
{
    public class URL
    {
        public readonly static string DOMAIN = Properties.Settings.Default.Domain;
        public readonly static string CHECK_UPDATE_VERSION = $"{DOMAIN}checkupdate.json";
    }
}

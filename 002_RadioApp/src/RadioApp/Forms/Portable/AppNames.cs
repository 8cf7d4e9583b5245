/*
 * Holds the app-name strings used as AppInfo.AppName values and as AppColorMap keys.
 */
namespace RadioApp.Forms.Portable
{
    public class AppNames
    {
        public static string AmharicRadio = "Amharic Radio";
        public static string TigrinyaRadio = "Tigrigna Radio";
        public static string OromifaRadio = "Afaan Oromo Radio";
        public static string WengelRadio = "Wengel Radio";
    }
}

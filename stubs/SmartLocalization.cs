// Stand-in for SmartLocalization: the loaded culture is the system's UI language (LANG=ru_RU.UTF-8 gives "ru").
using System.Globalization;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        public SmartCultureInfo CurrentlyLoadedCulture => new SmartCultureInfo { languageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName };
    }

    public class SmartCultureInfo
    {
        public string languageCode;
    }
}

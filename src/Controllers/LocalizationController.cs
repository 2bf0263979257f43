/*
 * Reads the language code of the culture that SmartLocalization's LanguageManager currently has
 * loaded.
 */
using SmartLocalization;

namespace Project.Controllers
{
    public static class LocalizationController
    {
        public enum LanguageCode { en, ru }

        public static string GetCurrentLanguageCode()
        {
            return LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
        }
    }
}

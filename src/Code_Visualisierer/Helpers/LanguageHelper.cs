using Microsoft.Win32;
using System;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;

namespace Code_Visualisierer.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>
        /// Holds the code chosen by the last ApplyLanguageFromRegistry call; ApplyCulture does not
        /// update it.
        /// </summary>
        public static string ActiveLanguageCode { get; private set; } = "de";

        // Liest die Sprache aus der DALTARIA-Registry oder gibt Standard zurück
        public static void ApplyLanguageFromRegistry(string defaultLang = "de")
        {
            string langCode = defaultLang;
            bool fromRegistry = false;

            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                // The registry key is tied to this assembly's major.minor.build version.
                string versionString = version == null ? "1.3.0" : $"{version.Major}.{version.Minor}.{version.Build}";

                string registryPath = @"Software\EVNOVIK\DALTARIA\" + versionString + @"\lang";
                string lngFileValue = Registry.GetValue(@"HKEY_CURRENT_USER\" + registryPath, "LngFile", null) as string;

                if (!string.IsNullOrEmpty(lngFileValue))
                {
                    string fileNameOnly = Path.GetFileNameWithoutExtension(lngFileValue);
                    int index = fileNameOnly.LastIndexOf('_');
                    // Requires a non-empty suffix after the last underscore; for example "text_en"
                    // yields "en".
                    if (index >= 0 && index < fileNameOnly.Length - 1)
                    {
                        string extractedLang = fileNameOnly[(index + 1)..].ToLower();
                        // Only a language with its own resources is accepted; otherwise the
                        // default stays.
                        if (HasTranslation(extractedLang))
                        {
                            langCode = extractedLang;
                            fromRegistry = true;
                        }
                    }
                }
            }
            catch
            {
                // ignore, defaultLang will be used
            }

            // Falls Registry nichts sinnvolles liefert, benutze Systemsprache, falls verfügbar
            if (!fromRegistry)
            {
                string currentCulture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLower();
                if (HasTranslation(currentCulture))
                {
                    langCode = currentCulture;
                }
            }

            ActiveLanguageCode = langCode;

            // Thread-Culture setzen
            Thread.CurrentThread.CurrentCulture = new CultureInfo(langCode);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(langCode);
        }

        // Prüft ob die .resx für diese Sprache existiert (simple Variante)
        private static bool HasTranslation(string langCode)
        {
            try
            {
                var resourceManager = new ResourceManager(
                    "Code_Visualisierer.Resources.Strings",
                    Assembly.GetExecutingAssembly());

                // Testweise einen bekannten Text für die Sprache laden, Exceptions abfangen
                CultureInfo culture = new CultureInfo(langCode);
                // Fallback lookup returns the neutral text for unknown cultures, so this is only a
                // rough check.
                var text = resourceManager.GetString("OpenProjectBtn", culture);

                return !string.IsNullOrWhiteSpace(text);
            }
            catch
            {
                return false;
            }
        }
        // CultureOverride
        public static void ApplyCulture(string langCode)
        {
            // An invalid code leaves both thread cultures unchanged.
            try
            {
                var culture = new CultureInfo(langCode);
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            catch (CultureNotFoundException)
            {
                // Wenn Sprache nicht geladen werden kann, bisherige Sprache beibehalten
            }
        }

        // Methode zum Abrufen der Übersetzung basierend auf der aktuellen Kultur
        public static string GetStringFromTranslation(string key)
        {
            // Verwende die ResourceManager-Instanz, um auf die Übersetzung zuzugreifen
            var resourceManager = new ResourceManager(
            "Code_Visualisierer.Resources.Strings", // Der Name des Resource-Pakets
            Assembly.GetExecutingAssembly());

            // Abrufen der Übersetzung basierend auf der aktuellen Kultur
            var culture = Thread.CurrentThread.CurrentCulture;
            // Looks up by CurrentCulture, not CurrentUICulture; ApplyCulture and
            // ApplyLanguageFromRegistry keep both equal. Returns null for unknown keys.
            return resourceManager.GetString(key, culture);
        }
    }
}

using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;

namespace GarvoVio.Helpers;

/// <summary>
/// The program's own texts: one ResourceDictionary file per culture, merged into the
/// application's resources so that {DynamicResource AppName} and Value("AppName") resolve.
/// </summary>
public static class LanguageResource
{
    /// <summary>
    /// Loads &lt;program folder&gt;/&lt;folder&gt;/&lt;baseFile&gt;.&lt;culture&gt;.xaml and puts it at
    /// <paramref name="index"/> of the merged dictionaries. Culture "" means the current UI
    /// culture, then its two-letter name, then <paramref name="defaultCulture"/>.
    /// </summary>
    public static void Setup(string culture, string folder, string baseFile, string defaultCulture = "en", int index = 0)
    {
        string FilePath(string name) => Path.Combine(AppContext.BaseDirectory, folder, baseFile + "." + name + ".xaml");

        if (culture == "")
        {
            var uiCulture = CultureInfo.CurrentUICulture;
            culture = File.Exists(FilePath(uiCulture.Name)) ? uiCulture.Name
                : File.Exists(FilePath(uiCulture.TwoLetterISOLanguageName)) ? uiCulture.TwoLetterISOLanguageName
                : defaultCulture;
        }

        using var stream = File.OpenRead(FilePath(culture));
        var dictionary = (ResourceDictionary)XamlReader.Load(stream);

        var merged = Application.Current.Resources.MergedDictionaries;
        if (index < merged.Count)
            merged[index] = dictionary;
        else
            merged.Add(dictionary);
    }

    /// <summary>The text under <paramref name="key"/>, or the key itself where there is none.</summary>
    public static string Value(string key) => Application.Current.TryFindResource(key) as string ?? key;

    public static string Format(string key, params object[] args) => string.Format(Value(key), args);
}

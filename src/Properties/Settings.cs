/*
 * Exposes the user-scoped settings as typed properties over ApplicationSettingsBase's store, each
 * reading and writing the entry named after itself through nameof, so renaming a property changes
 * the stored key. A value comes from the user's config file, or else from its DefaultSettingValue
 * text converted to the property's type. Changes stay in memory until Save, which FolderHistory
 * calls after every change.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace GarvoVio.Properties;

/// <summary>
/// The user's settings, kept in the user's config file between runs.
/// </summary>
public sealed class Settings : ApplicationSettingsBase
{
    /// <summary>
    /// One shared instance, wrapped by SettingsBase.Synchronized; FolderHistory and
    /// CultureResources read this same object.
    /// </summary>
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    [UserScopedSetting, DefaultSettingValue("")]
    public string lastBaseFolder { get => (string)this[nameof(lastBaseFolder)]; set => this[nameof(lastBaseFolder)] = value; }

    /// <summary>
    /// Its default matches the Language.&lt;culture&gt;.xaml naming that LoadFolder's pattern
    /// expects.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("Language")]
    public string lastBaseFile { get => (string)this[nameof(lastBaseFile)]; set => this[nameof(lastBaseFile)] = value; }

    [UserScopedSetting, DefaultSettingValue("")]
    public string GasUrl { get => (string)this[nameof(GasUrl)]; set => this[nameof(GasUrl)] = value; }

    [UserScopedSetting, DefaultSettingValue("http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
    public string xmlns { get => (string)this[nameof(xmlns)]; set => this[nameof(xmlns)] = value; }

    /// <summary>
    /// The namespace LoadFolder reads each String element's Key attribute from, so by default it
    /// finds x:Key.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("http://schemas.microsoft.com/winfx/2006/xaml")]
    public string xmlns_Key { get => (string)this[nameof(xmlns_Key)]; set => this[nameof(xmlns_Key)] = value; }

    [UserScopedSetting, DefaultSettingValue("clr-namespace:System;assembly=mscorlib")]
    public string xmlns_String { get => (string)this[nameof(xmlns_String)]; set => this[nameof(xmlns_String)] = value; }

    /// <summary>
    /// This has no default value, so it can read as null until a collection is assigned; the tests
    /// assign an empty one before calling FolderHistory.
    /// </summary>
    [UserScopedSetting]
    public StringCollection FolderHistory { get => (StringCollection)this[nameof(FolderHistory)]; set => this[nameof(FolderHistory)] = value; }

    [UserScopedSetting]
    public StringCollection Untrans { get => (StringCollection)this[nameof(Untrans)]; set => this[nameof(Untrans)] = value; }

    /// <summary>
    /// The default is an XML-serialized StringCollection of three patterns with {0} for a key.
    /// Under string.Format the doubled braces become single ones, so key Hello gives
    /// {DynamicResource Hello}.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?><ArrayOfString><string>{0}</string><string>{{DynamicResource {0}}}</string><string>{{StaticResource {0}}}</string></ArrayOfString>")]
    public StringCollection CopyFormats { get => (StringCollection)this[nameof(CopyFormats)]; set => this[nameof(CopyFormats)] = value; }

    /// <summary>
    /// FolderHistory.AddFolder trims the history to this count, dropping the oldest entries.
    /// </summary>
    [UserScopedSetting, DefaultSettingValue("10")]
    public int MaxHistory { get => (int)this[nameof(MaxHistory)]; set => this[nameof(MaxHistory)] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool DeleteFromFolderHistory { get => (bool)this[nameof(DeleteFromFolderHistory)]; set => this[nameof(DeleteFromFolderHistory)] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool CultureFileDelete { get => (bool)this[nameof(CultureFileDelete)]; set => this[nameof(CultureFileDelete)] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool GasTypeGet { get => (bool)this[nameof(GasTypeGet)]; set => this[nameof(GasTypeGet)] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool UseUntrans { get => (bool)this[nameof(UseUntrans)]; set => this[nameof(UseUntrans)] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool AddUnsupportCultureList { get => (bool)this[nameof(AddUnsupportCultureList)]; set => this[nameof(AddUnsupportCultureList)] = value; }

    [UserScopedSetting, DefaultSettingValue("True")]
    public bool SearchFromKey { get => (bool)this[nameof(SearchFromKey)]; set => this[nameof(SearchFromKey)] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool FormatLetterCase { get => (bool)this[nameof(FormatLetterCase)]; set => this[nameof(FormatLetterCase)] = value; }

    [UserScopedSetting, DefaultSettingValue("False")]
    public bool ExactMatch { get => (bool)this[nameof(ExactMatch)]; set => this[nameof(ExactMatch)] = value; }
}

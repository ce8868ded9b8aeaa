// Stand-in for Valredex.License, the maker's licence library, which can't be had: it always answers
// as an unregistered copy, and no key, setting or date makes it registered.
namespace Valredex.License;

public static class AppLicense
{
    /// <summary>How many keys an unregistered copy may hold.</summary>
    public static int MaxContent { get; } = 100;

    /// <summary>The real library reads the registration here; this copy has none to read.</summary>
    public static void Setup()
    {
    }

    /// <summary>True while <paramref name="count"/> keys leave room for one more.</summary>
    public static bool ContentCheck(int count) => count < MaxContent;
}

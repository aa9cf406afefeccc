using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class KeyboardInfo {
  /// <summary>
  /// Eight hex digits of the layout id plus the terminating null.
  /// </summary>
  private const int KL_NAMELENGTH = 9;
  [DllImport("user32.dll")]
  private static extern bool GetKeyboardLayoutName(StringBuilder pwszKLID);

  /// <summary>
  /// The keyboard table is checked before the language table; unmatched codes or no layout give
  /// "english".
  /// </summary>
  public static string GetKeyboardLanguage() {
    CultureInfo culture = CultureOfCurrentLayout();
    if (culture == null)
      return "english";
    string? lang = culture.Name;
    if (LanguageUtils.KeyboardsByCode.ContainsKey(lang))
      return LanguageUtils.KeyboardsByCode[lang];
    else if (LanguageUtils.LanguagesByCode.ContainsKey(lang))
      return LanguageUtils.LanguagesByCode[lang];
    else
      return "english";
  }

  public static CultureInfo CultureOfCurrentLayout() {
    StringBuilder name = new StringBuilder(KL_NAMELENGTH);
    // Getting name of current keyboard layout
    if (GetKeyboardLayoutName(name)) {
      // Parsing the hexadecimal layout id
      // The low word is the language id, so select it and return culture
      return new CultureInfo(int.Parse(name.ToString().Substring(0, 8),
          NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture) & 0xFFFF, false);
    }
    // Only reached when the Windows call fails.
    return null;
  }
}

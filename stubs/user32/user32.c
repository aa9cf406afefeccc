/*
 * Plain stand-in for Windows' user32 GetKeyboardLayoutName, for Linux; not Microsoft's code.
 *
 * The game (src/KeyboardInfo.cs) declares
 *     [DllImport("user32.dll")] static extern bool GetKeyboardLayoutName(StringBuilder pwszKLID);
 * with a KL_NAMELENGTH (9) buffer and reads back an 8-hex-digit keyboard layout id such as
 * "00000409" (US English) or "0000040C" (French), whose low word it takes as a culture LCID.
 *
 * There is no keyboard layout to ask on Linux, so the layout is a setting: the environment
 * variable OCTAFIGHT_KEYBOARD_LAYOUT, 8 hex digits (e.g. OCTAFIGHT_KEYBOARD_LAYOUT=0000040C).
 * When it is unset or not exactly 8 hex digits the answer is "00000409" (US English).
 * The answer is written upper-case, like Windows does, as at most 8 chars + NUL.
 *
 * Returns 1 (Win32 TRUE) on success, 0 (FALSE) when the buffer pointer is null.
 * Built by an MSBuild target in stubs/Stubs.csproj into a file .NET's DllImport probing finds
 * for "user32.dll" on Linux.
 */

#include <stdlib.h>

#define KL_NAMELENGTH 9
#define DEFAULT_LAYOUT "00000409"
#define LAYOUT_VARIABLE "OCTAFIGHT_KEYBOARD_LAYOUT"

#if defined(__GNUC__)
#define USER32_EXPORT __attribute__((visibility("default")))
#else
#define USER32_EXPORT
#endif

static int is_hex_digit(char c)
{
    return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
}

static char to_upper_hex(char c)
{
    return (c >= 'a' && c <= 'f') ? (char)(c - 'a' + 'A') : c;
}

/* Whether the text is exactly KL_NAMELENGTH - 1 hex digits. */
static int is_layout_id(const char *text)
{
    int i;

    if (text == NULL)
    {
        return 0;
    }
    for (i = 0; i < KL_NAMELENGTH - 1; i++)
    {
        if (!is_hex_digit(text[i]))
        {
            return 0;
        }
    }
    return text[KL_NAMELENGTH - 1] == '\0';
}

USER32_EXPORT int GetKeyboardLayoutName(char *pwszKLID)
{
    const char *layout;
    int i;

    if (pwszKLID == NULL)
    {
        return 0;
    }

    layout = getenv(LAYOUT_VARIABLE);
    if (!is_layout_id(layout))
    {
        layout = DEFAULT_LAYOUT;
    }

    for (i = 0; i < KL_NAMELENGTH - 1; i++)
    {
        pwszKLID[i] = to_upper_hex(layout[i]);
    }
    pwszKLID[KL_NAMELENGTH - 1] = '\0';
    return 1;
}

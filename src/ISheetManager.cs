/*
 * Reads nested lists of values for a range string, and names the cell ranges for languages, ids
 * and values.
 */
using System.Collections.Generic;

public interface ISheetManager
{
    IList<IList<object>> GetValues(string range);

    string LanguagesCells { get; }
    string IdsCells { get; }
    string ValuesCells { get; }
}

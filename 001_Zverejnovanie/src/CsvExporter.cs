using System.Globalization;
using System.Text;

namespace Zverejnovanie;

/// <summary>
/// Provides utility methods for exporting data to CSV format.
/// </summary>
/// <remarks>This class contains static methods to facilitate the conversion of collections of objects into CSV
/// format strings. It is designed to handle properties with public accessors and ensures proper formatting and
/// escaping of values for CSV compatibility.</remarks>
public static class CsvExporter
{
    private static readonly char[] SpecialCharacters = [ ',', '"', '\r', '\n' ];

    /// <summary>
    /// Converts a collection of items to a CSV formatted string.
    /// </summary>
    /// <remarks>The method generates a CSV string where each property of the items in the collection is
    /// represented as a column. The first row contains the headers, and subsequent rows contain the data. Only public,
    /// readable, non-indexed properties are included.</remarks>
    /// <typeparam name="T">The type of the items in the collection.</typeparam>
    /// <param name="items">The collection of items to be converted. Each item is processed based on its public, readable, non-indexed
    /// properties.</param>
    /// <returns>A string containing the CSV representation of the items, with properties as columns and items as rows.</returns>
    public static string ConvertListToCsv<T>(IEnumerable<T> items)
    {
        var csv = new StringBuilder();
        // The header row below is fixed text, so T must expose exactly these 17 columns in this
        // order. Reflection does not guarantee property order.
        var props = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
						.Where(p => p.GetGetMethod() != null && p.GetIndexParameters().Length == 0)
						.ToArray();

        //column headers
        csv.AppendLine("\"Kontrola\";\"Dátum a čas vloženia\";\"Súhlas so spracovaním osobných údajov\";\"Súhlas so zasielaním e-mailov\";\"Názov organizácie\";\"IČO organizácie\";\"DIČ organizácie\";\"Adresa\";\"PSČ\";\"Obec\";\"Štatutár (meno, priezvisko, funkcia)\";\"Máte záujem o automatické prijímanie/odosielanie elektronických faktúr cez CYVATRO?\";\"Koľko faktúr ste prijali v minulom roku?\";\"Počet obyvateľov (vyplnia len obce a mestá)\";\"Vyplnil (meno a priezvisko):\";\"Email\";\"Telefón\"");

        // Null items are skipped without writing a row. An empty sequence yields the header line
        // only.
        foreach(var item in items)
            if (item is not null)
            {
                // The invariant culture makes decimals and dates come out the same on every
                // machine. A null property becomes an empty quoted field.
                var values = props.Select(p => Escape(Convert.ToString(p.GetValue(item), CultureInfo.InvariantCulture)));
                csv.AppendLine(string.Join(";", values));
            }

        return csv.ToString();
    }

    /// <summary>
    /// Every field is quoted, so semicolons and line breaks inside a value stay in one cell. For
    /// example, ab"c becomes "ab""c".
    /// </summary>
    internal static string Escape(string? value) 
    {
        if (string.IsNullOrEmpty(value))
            return "\"\"";

        //escape double quotes by doubling them
        return $"\"{value.Replace("\"", "\"\"")}\"";
    }
}

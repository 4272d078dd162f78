/*
 * Reads one query-string value from the current address and converts it to int, string, decimal or
 * DateTime, reporting success through the return value.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.WebUtilities;

namespace PWA.Client.Utilities;

public static class NavigationManagerExtensions
{
    public static bool TryGetQueryString<T>(this NavigationManager navManager, string key, out T value)
    {
        var uri = navManager.ToAbsoluteUri(navManager.Uri);

        // A missing key, a failed parse or any other type ends at the default value and false; for
        // example ?page=abc read as int gives 0 and false.
        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue(key, out var valueFromQueryString))
        {
            if (typeof(T) == typeof(int) && int.TryParse(valueFromQueryString, out var valueAsInt))
            {
                // Boxing through object is needed to cast a concrete value to the generic T.
                value = (T)(object)valueAsInt;
                return true;
            }

            if (typeof(T) == typeof(string))
            {
                // When one key has several values, ToString joins them with commas.
                value = (T)(object)valueFromQueryString.ToString();
                return true;
            }

            if (typeof(T) == typeof(decimal) && decimal.TryParse(valueFromQueryString, out var valueAsDecimal))
            {
                value = (T)(object)valueAsDecimal;
                return true;
            }

            if (typeof(T) == typeof(DateTime) && DateTime.TryParse(valueFromQueryString, out var valueAsDateTime))
            {
                value = (T)(object)valueAsDateTime;
                return true;
            }
        }

        value = default;
        return false;
    }
}

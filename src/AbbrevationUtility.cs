/*
 * Shortens a float by dividing it by the largest listed threshold its magnitude reaches and
 * appending that suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AbbrevationUtility {
    private static readonly SortedDictionary<int, string> abbrevations = new SortedDictionary<int, string> {
        {1000000, "M"},
        {1000000000, "B"},
    };

    public static string AbbreviateNumber(float number)  {
        // Keys iterate ascending, so walking backwards picks the largest match first; e.g.
        // -2,500,000 gives "-2.5M".
        for (int i = abbrevations.Count - 1; i >= 0; i--) {
            var pair = abbrevations.ElementAt(i);
            if (Mathf.Abs(number) >= pair.Key) {
                return (Math.Round(number / pair.Key, 2)).ToString() + pair.Value;
            }
        }

        return number.ToString();
    }
}

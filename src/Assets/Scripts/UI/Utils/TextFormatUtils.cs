/*
 * Extension that turns an int into a grouped display string, optionally shortened with a K suffix
 * for large values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Utils
{
  public static class TextFormatUtils
  {
    /// <SUMMARY>
    /// Formats the number.
    /// </SUMMARY>
    public static string FormatNumber(this int value, bool useShortVersion = false,
                                         int shortMinValue = 1000000, int shortValue = 1000)
    {
      // Values below ten, including negatives, are returned unformatted.
      if (value < 10)
        return value.ToString();

      if (useShortVersion && value >= shortMinValue)
      {
        // Integer division already truncates. With the defaults, 2500000 gives 2500, shown as
        // 2,500K in a culture that groups with commas.
        var dividedValue = value / shortValue;
        var valueString = String.Format("{0:0,#}", Mathf.Floor(dividedValue)) + "K";
        return valueString;
      }

      return String.Format("{0:0,#}", value);
    }

  }
}

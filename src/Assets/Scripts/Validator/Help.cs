/*
 * Extension helpers that collect validation findings as lists of ValItem, each holding a level and
 * a message. Checks on lists and dictionaries call an item validator per entry. AppendContext
 * prefixes that entry's findings with its index or key, and AppentdTo gathers them, so nested
 * checks build paths such as [0][3]. Messages from ValidateList and ValidateNotNull start with '
 * == null' or '.Count', so a name prefixed through AppendContext reads as a full statement.
 * ToStringDump joins the messages for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Validator
{
  /// <summary>
  /// One finding: the message text and its ValidatorLogLevel.
  /// </summary>
  public class ValItem
  {
    public ValItem()
    {
    }

    public string Message { get; set; }
    public ValidatorLogLevel LogLevel { get; set; }
  }

  public static class Help
  {

    /// <summary>
    /// War, Err and Deb add a finding with a fixed message. The F variants below pass the message
    /// through string.Format, so any literal brace there must be doubled.
    /// </summary>
    public static void War(this List<ValItem> r, String message)
    {
      r.Add(new ValItem
      {
        LogLevel = ValidatorLogLevel.Warning,
        Message = message
      });
    }

    public static void Err(this List<ValItem> r, String message)
    {
      r.Add(new ValItem
      {
        LogLevel = ValidatorLogLevel.Error,
        Message = message
      });
    }

    public static void Deb(this List<ValItem> r, String message)
    {
      r.Add(new ValItem
      {
        LogLevel = ValidatorLogLevel.Debug,
        Message = message
      });
    }

    public static void WarF(this List<ValItem> r, String message, params object[] objects)
    {
      r.Add(new ValItem
      {
        LogLevel = ValidatorLogLevel.Warning,
        Message = string.Format(message, objects)
      });
    }

    public static void ErrF(this List<ValItem> r, String message, params object[] objects)
    {
      r.Add(new ValItem
      {
        LogLevel = ValidatorLogLevel.Error,
        Message = string.Format(message, objects)
      });
    }

    public static void DebF(this List<ValItem> r, String message, params object[] objects)
    {
      r.Add(new ValItem
      {
        LogLevel = ValidatorLogLevel.Debug,
        Message = string.Format(message, objects)
      });
    }





    /// <summary>
    /// Prefixes every message in place and returns the same list. Null or empty input comes back
    /// unchanged, so a null result from a validator passes through. Example: context [2] on 'name
    /// == 0' gives '[2]name == 0'.
    /// </summary>
    public static List<ValItem> AppendContext(this List<ValItem> list, string context)
    {
      if (list == null || list.Count == 0)
        return list;

      for (var index = 0; index < list.Count; index++)
      {
        list[index].Message = string.Format("{0}{1}", context, list[index].Message);
      }

      return list;
    }

    /// <summary>
    /// Does nothing for a null or empty source, which lets a validator return null when it has no
    /// findings. Otherwise destination must be non-null.
    /// </summary>
    public static void AppentdTo(this List<ValItem> list, List<ValItem> destination)
    {
      if (list == null || list.Count == 0)
        return;

      destination.AddRange(list);
    }

    /// <summary>
    /// Builds the expected text from the allowed values and uses validValues.Contains as the match.
    /// For example, 1, 2, 3 gives 'one from 1,2,3'.
    /// </summary>
    public static List<ValItem> ValidateListFieldOneOfSet<T, TValue>(this IList<T> list,
      string filedName, List<TValue> validValues, Func<T, TValue> getterFunc)
    {
      var replTo = validValues.JoinGeneric<TValue>();
      return ValidateListField<T, TValue>(list,
        filedName, string.Format("one from {0}", replTo), getterFunc,
        validValues.Contains);
    }

    /// <summary>
    /// Dictionary form of the same check; each key/value pair goes to the getter.
    /// </summary>
    public static List<ValItem> ValidateListStringFieldOneOfSet<TK, TV, TValue>(this IDictionary<TK, TV> list,
      string filedName, List<TValue> validValues, Func<KeyValuePair<TK, TV>, TValue> getterFunc)
    {
      var replTo = validValues.JoinGeneric<TValue>();
      return ValidateListField<TK, TV, TValue>(list,
        filedName, string.Format("one from {0}", replTo), getterFunc,
        validValues.Contains);
    }

    /// <summary>
    /// Null items are skipped. A failing item gives one error, which ValidateListItem prefixes with
    /// its index, e.g. '[4]Kind == 7 but expexted 'one from 1,2''. Passing items return null, which
    /// adds nothing.
    /// </summary>
    public static List<ValItem> ValidateListField<T, TValue>(this IList<T> list, string filedName,
        string expected, Func<T, TValue> getterFunc, Func<TValue, bool> matchFunc)
    {
      return list.ValidateListItem(true, item =>
      {
        TValue getterFuncValue = getterFunc(item);
        if (!matchFunc(getterFuncValue))
        {
          var res = new List<ValItem>();
          res.ErrF("{0} == {1} but expexted '{2}'", filedName, getterFuncValue, expected);
          return res;
        }

        return null;
      });
    }

    /// <summary>
    /// In this variant the getter, the match and the expected text also receive the item and its
    /// index, so the expected value can differ per item.
    /// </summary>
    public static List<ValItem> ValidateListField<T, TValue>(this IList<T> list, string filedName,
      Func<T, TValue, int, string> expected, Func<T, int, TValue> getterFunc, Func<T, TValue, int, bool> matchFunc)
    {
      return list.ValidateListItem(true, (item, index) =>
      {
        TValue getterFuncValue = getterFunc(item, index);
        if (!matchFunc(item, getterFuncValue, index))
        {
          var res = new List<ValItem>();
          res.ErrF("{0} == {1} but expexted '{2}'", filedName, getterFuncValue, expected(item, getterFuncValue, index));
          return res;
        }

        return null;
      });
    }



    /// <summary>
    /// Same as the list form, but the error prefix is the dictionary key.
    /// </summary>
    public static List<ValItem> ValidateListField<TK, TV, TValue>(this IDictionary<TK, TV> list, string filedName,
        string expected, Func<KeyValuePair<TK, TV>, TValue> getterFunc, Func<TValue, bool> matchFunc)
    {
      return list.ValidateListItem(true, item =>
      {
        TValue getterFuncValue = getterFunc(item);
        if (!matchFunc(getterFuncValue))
        {
          var res = new List<ValItem>();
          res.ErrF("{0} == {1} but expexted '{2}'", filedName, getterFuncValue, expected);
          return res;
        }

        return null;
      });
    }


    /// <summary>
    /// Runs the validator on each item and collects its prefixed findings. A null or empty list
    /// yields an empty result, never null. With skipNull false, null items are passed to the
    /// validator.
    /// </summary>
    public static List<ValItem> ValidateListItem<T>(this IList<T> list, bool skipNull, Func<T, List<ValItem>> innerValidationFunc)
    {
      var res = new List<ValItem>();

      if (list != null && list.Count > 0)
      {
        for (int i = 0; i < list.Count; i++)
        {
          T item = list[i];
          if (item == null && skipNull)
            continue;

          innerValidationFunc(item).AppendContext(string.Format("[{0}]", i)).AppentdTo(res);
        }
      }

      return res;
    }

    /// <summary>
    /// Index-aware form: the validator also receives the position used for its prefix.
    /// </summary>
    public static List<ValItem> ValidateListItem<T>(this IList<T> list, bool skipNull, Func<T, int, List<ValItem>> innerValidationFunc)
    {
      var res = new List<ValItem>();

      if (list != null && list.Count > 0)
      {
        for (int i = 0; i < list.Count; i++)
        {
          T item = list[i];
          if (item == null && skipNull)
            continue;

          innerValidationFunc(item, i).AppendContext(string.Format("[{0}]", i)).AppentdTo(res);
        }
      }

      return res;
    }

    /// <summary>
    /// Skips entries by null value, not by key, and prefixes findings with the key; order follows
    /// the dictionary's enumeration.
    /// </summary>
    public static List<ValItem> ValidateListItem<TK, TV>(this IDictionary<TK, TV> list, bool skipNull, Func<KeyValuePair<TK, TV>, List<ValItem>> innerValidationFunc)
    {
      var res = new List<ValItem>();

      if (list != null && list.Count > 0)
      {
        foreach (KeyValuePair<TK, TV> item in list)
        {
          TV itemVal = item.Value;
          if (itemVal == null && skipNull)
            continue;

          innerValidationFunc(item).AppendContext(string.Format("[{0}]", item.Key)).AppentdTo(res);
        }
      }

      return res;
    }



    /// <summary>
    /// Checks that every value in setNeedValues appears in the field across the list. A working
    /// copy loses one occurrence per match, so a value repeated in setNeedValues needs that many
    /// matches. Example: set [A,B], items A, A, C with noDublicates. The second A finds no A left
    /// and gives '[1].f == A expect 'no dublicate''. C is ignored as outside the set. The leftover
    /// B gives one '[*].f not founds 'any from B''.
    /// </summary>
    public static List<ValItem> ValidateListFieldHasSet<T, TValue>(this IList<T> list,
      string filedName, Func<T, TValue> getterFunc, List<TValue> setNeedValues, bool noDublicates)
    {
      var res = new List<ValItem>();

      var philledValues = new List<TValue>(setNeedValues);

      if (list != null && list.Count > 0)
      {
        for (int i = 0; i < list.Count; i++)
        {
          T item = list[i];
          // Null items are neither matched nor reported.
          if (item == null)
            continue;

          var fieldValue = getterFunc(item);

          if (!setNeedValues.Contains(fieldValue))
            continue;


          // The value is in the set but every occurrence is already taken, so this is a repeat.
          if (!philledValues.Contains(fieldValue))
          {
            if (noDublicates)
            {
              res.ErrF("[{0}].{1} == {2} expect 'no dublicate'", i, filedName, fieldValue);
            }

            continue;
          }
          else
          {
            // List.Remove drops only the first equal entry.
            philledValues.Remove(fieldValue);
          }
        }
      }

      // All unmatched values are reported together in a single error.
      if (philledValues.Count > 0)
      {
        var exps = philledValues.JoinGeneric<TValue>();

        res.ErrF("[*].{0} not founds 'any from {1}'", filedName, exps);
      }

      return res;
    }

    /// <summary>
    /// Dictionary form. Unlike the list form it does not skip null values, so the getter sees every
    /// pair, and errors name the key.
    /// </summary>
    public static List<ValItem> ValidateListFieldHasSet<TK, TV, TValue>(this IDictionary<TK, TV> list,
      string filedName, Func<KeyValuePair<TK, TV>, TValue> getterFunc, List<TValue> setNeedValues, bool noDublicates)
    {
      var res = new List<ValItem>();

      var philledValues = new List<TValue>(setNeedValues);

      if (list != null && list.Count > 0)
      {
        foreach (KeyValuePair<TK, TV> item in list)
        {
          var fieldValue = getterFunc(item);

          if (!setNeedValues.Contains(fieldValue))
            continue;


          if (!philledValues.Contains(fieldValue))
          {
            if (noDublicates)
            {
              res.ErrF("[{0}].{1} == {2} expect 'no dublicate'", item.Key, filedName, fieldValue);
            }

            continue;
          }
          else
          {
            philledValues.Remove(fieldValue);
          }
        }
      }

      if (philledValues.Count > 0)
      {
        var exps = philledValues.JoinGeneric<TValue>();

        res.ErrF("[*].{0} not founds 'any from {1}'", filedName, exps);
      }

      return res;
    }






    /// <summary>
    /// A null list or an empty list yields at most one warning and returns early. Otherwise each
    /// null item gives an error. Each flag only turns off its own finding, not the early return.
    /// </summary>
    public static List<ValItem> ValidateList<T>(this IList<T> list, bool notNull = true, bool notEmpty = true, bool notNullItem = true)
    {
      var res = new List<ValItem>();

      if (list == null)
      {
        if (notNull)
        {
          res.WarF(" == null but expexted 'not null'");
        }

        return res;
      }

      if (list.Count == 0)
      {
        if (notEmpty)
        {
          res.WarF(".Count == 0");
        }

        return res;
      }
      else
      {
        for (int i = 0; i < list.Count; i++)
        {
          if (list[i] == null)
          {
            if (notNullItem)
            {
              res.ErrF("[{0}] == null but expexted 'not null'", i);
            }
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Same rules for a dictionary, checking values and naming the key in each error.
    /// </summary>
    public static List<ValItem> ValidateList<TK, TV>(this IDictionary<TK, TV> list, bool notNull = true, bool notEmpty = true, bool notNullItem = true)
    {
      var res = new List<ValItem>();

      if (list == null)
      {
        if (notNull)
        {
          res.WarF(" == null but expexted 'not null'");
        }

        return res;
      }

      if (list.Count == 0)
      {
        if (notEmpty)
        {
          res.WarF(".Count == 0");
        }

        return res;
      }
      else
      {
        foreach (var kvp in list)
        {
          if (kvp.Value == null)
          {
            if (notNullItem)
            {
              res.ErrF("[{0}] == null but expexted 'not null'", kvp.Key);
            }
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Gives a single warning when obj is null, else an empty list.
    /// </summary>
    public static List<ValItem> ValidateNotNull(this object obj)
    {
      var res = new List<ValItem>();

      if (obj == null)
      {
        res.WarF(" == null but expexted 'not null'");
      }

      return res;
    }

    /// <summary>
    /// Joins the messages one per line without their levels; null or empty input gives the text no
    /// errors.
    /// </summary>
    public static String ToStringDump(this List<ValItem> items)
    {
      if (items == null || items.Count == 0)
        return "no errors";

      var res = new StringBuilder();

      for (int i = 0; i < items.Count; i++)
      {
        res.AppendLine(items[i].Message);
      }

      return res.ToString();
    }


    /// <summary>
    /// Returns consecutive values starting at from, e.g. (5, 3) gives 5, 6, 7. A negative count
    /// throws from the List capacity argument.
    /// </summary>
    public static List<int> GenerateIntegers(int from, int count)
    {
      var result = new List<int>(count);

      for (int i = 0; i < count; i++)
      {
        result.Add(from + i);
      }

      return result;
    }
    /// <summary>
    /// Joins with commas and no spaces, e.g. [1,2,3] gives 1,2,3. An empty list gives an empty
    /// string, and a null one throws.
    /// </summary>
    public static String JoinGeneric<TValue>(this List<TValue> validValues)
    {
      var bui = new StringBuilder();

      for (int i = 0; i < validValues.Count; i++)
      {
        bui.Append(validValues[i]);
        if (i < validValues.Count - 1)
          bui.Append(",");
      }
      return bui.ToString();
    }

  }
}

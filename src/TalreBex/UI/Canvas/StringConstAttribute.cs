/*
 * Defines a class attribute that stores one name string, exposed through the Name property.
 */
using System;

namespace TalreBex.UI.Canvas
{
  /// <summary>
  /// One class may carry several of these, and derived classes inherit them.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public class StringConstAttribute : Attribute
  {
    public StringConstAttribute(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }
  }
}

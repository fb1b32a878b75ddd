using System;
using weldavia.Core;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Xml.Linq;
using System.Globalization;
using System.Windows.Controls;

namespace weldavia.SL.Controls
{
  public static class RemanentExtensions
  {
    #region Private Methods

    /// <summary>
    /// Saves value for an element into a <see cref="XElement"/>.
    /// </summary>
    /// 
    /// <param name="element">The element where to save value.</param>
    /// <param name="value">The value to save.</param>
    /// 
    /// <exception cref="ArgumentNullException"><i>element</i> is a null reference (<b>Nothing</b> in Basic).</exception>
    private static void Save(XElement element, string value)
    {
      if (element is null)
        throw new ArgumentNullException(nameof(element));

      element.Add(new XAttribute("value", value));
    }

    /// <summary>
    /// Loads value for an element from a <see cref="XContainer"/>.
    /// </summary>
    /// 
    /// <param name="element">The element from where to load value.</param>
    /// 
    /// <returns>Loaded value for the element.</returns>
    /// 
    /// <remarks>
    /// Used internal by all methods, loading element data. 
    /// </remarks>
    /// 
    /// <exception cref="ArgumentNullException"><i>element</i> is a null reference (<b>Nothing</b> in Basic).</exception>
    private static string Load(XElement element)
    {
      if (element is null)
        throw new ArgumentNullException(nameof(element));

      XAttribute value = element.Attribute("value");
      if (value is null)
        throw new ArgumentOutOfRangeException(nameof(element));

      return value.Value;
    }

    #endregion
    #region Public Methods

    /// <summary>
    /// Loads all <see cref="RemanentBase"/> objects used by associated object.
    /// </summary>
    /// 
    /// <param name="value">Value whose <see cref="RemanentBase"/> objects are loaded.</param>
    /// <param name="propertiesElement">The element from where to load values.</param>
    public static void LoadProperties(this object value, XElement propertiesElement)
    {
      foreach (var item in value.GetRemanentProperties().OrderBy(item => item.LoadPosition))
        item.LoadFrom(propertiesElement);
    }

    /// <summary>
    /// Saves all <see cref="RemanentBase"/> objects used by associated object.
    /// </summary>
    /// 
    /// <param name="value">Value whose <see cref="RemanentBase"/> objects are saved.</param>
    /// <param name="propertiesElement">The element where to save values.</param>
    public static void SaveProperties(this object value, XElement propertiesElement)
    {
      foreach (var item in value.GetRemanentProperties())
        item.SaveTo(propertiesElement);
    }

    #endregion
    #region Internal Methods

    /// <summary>
    /// Returns all <see cref="RemanentBase"/> objects used by associated object.
    /// </summary>
    /// 
    /// <param name="value">Value from where to get <see cref="RemanentBase"/> objects.</param>
    /// 
    /// <returns>Enumeration of <see cref="RemanentBase"/> objects.</returns>
    internal static IEnumerable<RemanentBase> GetRemanentProperties(this object value)
    {
      var properties = value.GetType().GetProperties(BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
      return properties.Where(remanentProperty => remanentProperty.PropertyType.IsSubclassOf(typeof(RemanentBase))).
        Select(remanentProperty => remanentProperty.GetValue(value, null) as RemanentBase);
    }

    /// <summary>
    /// Used internaly from <see cref="DialogBoxBase"/> class at Start
    /// </summary>
    internal static void DialogStart(this object value)
    {
      foreach (var item in value.GetRemanentProperties())
        item.DialogStart();
    }

    /// <summary>
    /// Used internaly from <see cref="DialogBoxBase"/> class at OK
    /// </summary>
    internal static void DialogOK(this object value)
    {
      foreach (var item in value.GetRemanentProperties())
        item.DialogOK();
    }

    /// <summary>
    /// Used internaly from <see cref="DialogBoxBase"/> class at Cancel
    /// </summary>
    internal static void DialogCancel(this object value)
    {
      foreach (var item in value.GetRemanentProperties())
        item.DialogCancel();
    }

    internal static void SaveEnumTo<T>(this T value, XElement element)
    {
      Save(element, value.ToString());
    }
    internal static T LoadEnumFrom<T>(this T value, XElement element)
    {
      return (T)Enum.Parse(typeof(T), Load(element), false);
    }

    internal static void SaveTo(this int value, XElement element)
    {
      Save(element, value.ToString(CultureInfo));
    }
    internal static int LoadFrom(this int value, XElement element)
    {
      return Int32.Parse(Load(element), CultureInfo);
    }

    internal static void SaveTo(this bool value, XElement element)
    {
      Save(element, value.ToString(CultureInfo));
    }
    internal static bool LoadFrom(this bool value, XElement element)
    {
      return Convert.ToBoolean(Load(element), CultureInfo);
    }

    internal static void SaveTo(this double value, XElement element)
    {
      Save(element, value.ToString(CultureInfo));
    }
    internal static double LoadFrom(this double value, XElement element)
    {
      return Double.Parse(Load(element), CultureInfo);
    }

    internal static void SaveTo(this string value, XElement element)
    {
      if (value is null)
        return;

      Save(element, value);
    }
    internal static string LoadFrom(this string value, XElement element)
    {
      return Load(element);
    }

    internal static void SaveTo(this Uri value, XElement element)
    {
      if (value is null)
        return;

      Save(element, value.ToString());
    }
    internal static Uri LoadFrom(this Uri value, XElement element)
    {
      return new Uri(Load(element));
    }
    #endregion

    #region readonly, const fields
    /// <summary>
    /// Use it when writing the value into stream.
    /// </summary>
    private static readonly CultureInfo CultureInfo = CultureInfo.InvariantCulture;

    #endregion
  

    /// <summary>
    /// The name of the member that the expression reads.
    /// </summary>
    internal static string GetRemanentName<T>(System.Linq.Expressions.Expression<Func<T>> property)
    {
      return ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name;
    }
}
}

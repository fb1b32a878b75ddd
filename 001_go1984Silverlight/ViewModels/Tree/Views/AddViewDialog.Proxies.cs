/*
 * Static helpers that each pass straight to one platform member: creating an isolated-storage
 * directory, reading a web exception's response, a subclass test, the storage quota, and setting a
 * theme's URI. A nested filter compares a list's count with a stored number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Controls.Theming;
using weldavia.SL.Controls;
using weldavia.SL.Core;
using go1984Silverlight;

namespace go1984Silverlight.ViewModels.Tree.Views
{
 public sealed partial class AddViewDialog : FocusUserControl
 {
  internal static void EnsureDirectory<T0, T1>(IsolatedStorageFile store, T1 path, int check1, short check2) where T1 : class
  {
   // The path arrives as a generic reference and is cast to string, so passing anything other than
   // a string throws InvalidCastException.
   store.CreateDirectory((string)(object)path);
  }

  internal static WebResponse GetWebResponse<T0>(T0 exception, char check1, short check2) where T0 : WebException
  {
   return exception.Response;
  }

  internal static bool IsSubclassOfType<T0, T1>(T0 type, T1 baseType, int check1, short check2) where T0 : Type where T1 : Type
  {
   return type.IsSubclassOf(baseType);
  }

  internal static long GetStorageQuota<T0>(IsolatedStorageFile store, short check1, short check2)
  {
   return store.Quota;
  }

  internal static void ApplyTheme<T0, T1>(T0 theme, T1 themeUri, int check1, int check2) where T0 : Theme where T1 : Uri
  {
   theme.ThemeUri = themeUri;
  }

  private sealed class GridCountFilter
  {
   public int ExpectedCount;

   public bool Matches(List<GridRect> rects)
   {
    // True only when the list holds exactly ExpectedCount items; with the field left at its
    // default of zero, only an empty list matches.
    return rects.Count == ExpectedCount;
   }
  }
 }
}

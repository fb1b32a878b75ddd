/*
 * Static extension helpers for Silverlight view code. Reflection finds the DelegateCommand objects
 * an object exposes, either directly or through a RemanentBase property, so that
 * UpdateDelegateCommands can call CanExecute on each of them with one argument. The other methods
 * are independent helpers for focus text selection, canvas placement, walking up parent links,
 * null-tolerant strings and relative image URIs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Reflection;
using weldavia.SL.Core;
using Microsoft.CSharp.RuntimeBinder;

namespace weldavia.SL.Controls
{
    public static class Extensions
    {
        public static IEnumerable<DelegateCommand> GetDelegateCommands(this object value)
        {
            // The null check runs as soon as the method is called, not when the result is
            // enumerated, because the method returns a query rather than yielding items.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Non-public instance properties are included. The type tests below use exact
            // equality, so properties declared as a subclass of DelegateCommand or RemanentBase
            // are not matched.
            var propertyes = value.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty);

            // The query is lazy, so property getters run only when the result is enumerated. Null
            // values are dropped, as are RemanentBase values with no DelegateCommand.
            return propertyes.Where(a => a.PropertyType == typeof(DelegateCommand)).Select(a => a.GetValue(value, null) as DelegateCommand).Where(a => a != null)
                .Concat(propertyes.Where(a => a.PropertyType == typeof(RemanentBase)).Select(a => a.GetValue(value, null) as RemanentBase).Where(a => a != null && a.DelegateCommand != null).Select(a => a.DelegateCommand));
        }

        public static void UpdateDelegateCommands(this object value, object param = null)
        {
            foreach (var item in value.GetDelegateCommands())
            {
                // The bool result is discarded, so any effect comes from CanExecute itself.
                item.CanExecute(param);
            }
        }

        public static void BeforeFocus(this Control focusControl)
        {
            // Selecting all the text makes the next keystroke replace the content.
            if (focusControl is TextBox)
            {
                (focusControl as TextBox).SelectAll();
            }
            else if (focusControl is PasswordBox)
            {
                (focusControl as PasswordBox).SelectAll();
            }
        }

        public static void AfterFocus(this Control focusControl)
        {
        }
    

        /// <summary>
        /// Moves the element so that its centre stands on the point.
        /// </summary>
        public static void CenterOn(this FrameworkElement element, Point center)
        {
            // For example, a width of 100 and center.X of 300 give Left 250. ActualWidth and
            // ActualHeight are zero until layout has run, so before that the top-left corner lands
            // on the point.
            Canvas.SetLeft(element, center.X - element.ActualWidth / 2);
            Canvas.SetTop(element, center.Y - element.ActualHeight / 2);
        }

        /// <summary>
        /// The nearest element above this one that is a T, null when there is none.
        /// </summary>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            // The loop follows FrameworkElement.Parent and stops at the first link that is not a
            // FrameworkElement. The starting element itself is never tested.
            for (var parent = (element as FrameworkElement)?.Parent; parent != null; parent = (parent as FrameworkElement)?.Parent)
            {
                if (parent is T)
                    return (T)parent;
            }
            return null;
        }

        public static string ToStringEx(this object value)
        {
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// The image at this path of the application's resources.
        /// </summary>
        public static System.Windows.Media.ImageSource ToImageSource(this string value)
        {
            // The relative URI resolves against the application package. A null string makes the
            // Uri constructor throw.
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(value, UriKind.Relative));
        }
}
}

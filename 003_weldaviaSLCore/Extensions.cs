/*
 * Static extension helpers for UI code. They cover delays, tolerance checks and grid snapping,
 * modifier-key tests, visual-state lookup, stream/string conversion, unique-name generation and
 * XML list persistence. Most helpers stand alone, but the trailing-number helpers form a chain:
 * IsNumber feeds EndsWithNumber, which guards StartPosOfEndingNumber and EndingNumber, and
 * MakeUnique relies on all of them. The key checks read the shared Global.Instance.IsMac flag.
 * SaveItems and LoadItems share the "Items"/"Item" element layout, so changing one means changing
 * the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.IO;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace weldavia.SL.Core
{
    public static class Extensions
    {
        public static DoubleClickManager RegisterDoubleClick(this FrameworkElement value, 
            Action<FrameworkElement, Point, MouseButtonEventArgs> doubleClick, 
            Action<FrameworkElement, Point, MouseButtonEventArgs> oneClick = null)
        {
            // Only constructs the manager; the caller receives the instance and decides how long
            // to keep it.
            return new DoubleClickManager(value, doubleClick, oneClick);
        }

        public static void Nop(this Object value)
        {
            
        }

        public static T As<T>(this Object value) where T : class
        {
            // Yields null both for a null input and for an object that is not a T.
            return value as T;
        }

        public static async Task SleepAsync(this Object value, Int32 millis, CancellationTokenSource cts = null)
        {
            // Zero or negative durations complete at once without starting any task.
            if (millis > 0)
            {
                if (cts == null)
                {
                    // The blocking sleep runs on a worker thread, so the awaiting caller is not
                    // blocked.
                    await Task.Factory.StartNew(() => System.Threading.Thread.Sleep(millis));
                }
                else
                {
                    CancellationToken ct = cts.Token;
                    // If the token is already cancelled before the task starts, StartNew produces
                    // a cancelled task and the await throws. Cancelling during the wait only ends
                    // it early, and the task then completes normally.
                    Task ret = Task.Factory.StartNew(() =>
                              {
                                  //Returns early when Cancellation Was Requested
                                  ct.WaitHandle.WaitOne(millis);
                              }, ct);

                    await ret;
                }
            }
        }

        public static String Encrypt(this String value, String key)
        {
            // A null or empty key is rejected here, before CoreHelper is called.
            if (String.IsNullOrEmpty(key) == true)
            {
                throw new ArgumentNullException("Key is Null or Empty!");
            }

            return Helpers.CoreHelper.Encrypt(value, key);
        }

        public static String Decrypt(this String value, String key)
        {
            if (String.IsNullOrEmpty(key) == true)
            {
                throw new ArgumentNullException("Key is Null or Empty!");
            }

            return Helpers.CoreHelper.Decrypt(value, key);
        }

        public static Boolean IsNearlyEqual(this Double value, Double compareTo, Double nearlyComparer)
        {
            // The comparison is strict. For example, 1.0 and 1.05 with a tolerance of 0.1 are
            // nearly equal, but a difference exactly equal to the tolerance is not.
            if ((Math.Abs(value - compareTo)) < nearlyComparer)
            {
                //Nearly Equal..
                return true;
            }
            return false;
        }

        public static Double Abs(this Double value)
        {
            return Math.Abs(value);
        }

        /// <summary>
        /// The value as a time span of seconds.
        /// </summary>
        public static TimeSpan _s(this Double value)
        {
            return TimeSpan.FromSeconds(value);
        }

        public static Boolean IsNullOrWhiteSpace(this String value)
        {
            return String.IsNullOrWhiteSpace(value);
        }

        public static Double DistanceTo(this Point p1, Point p2)
        {
            return Math.Sqrt((p1.X - p2.X) * (p1.X - p2.X) + (p1.Y - p2.Y) * (p1.Y - p2.Y));
        }

        public static Boolean IsCtrlOnWinOrIsAltOnMac(this FrameworkElement fe)
        {
            Boolean ret = false;
            // The element argument is never read; the result depends only on the global keyboard
            // state.
            ModifierKeys keys = Keyboard.Modifiers;
            // On Mac the Alt modifier plays the role that Control plays elsewhere.
            if (Global.Instance.IsMac == false)
            {
                ret = ((keys & ModifierKeys.Control) != 0);
                return ret;
            }
            else
            {
                ret = ((keys & ModifierKeys.Alt) != 0);
                return ret;
            }
        }

        public static Boolean IsShiftKey(this FrameworkElement fe)
        {
            ModifierKeys keys = Keyboard.Modifiers;
            return ((keys & ModifierKeys.Shift) != 0);
        }

        public static Boolean IsAppleKey(this FrameworkElement fe)
        {
            Boolean ret = false;
            ModifierKeys keys = Keyboard.Modifiers;
            // Off Mac this always returns false; on Mac it tests the Windows modifier flag.
            if (Global.Instance.IsMac == false)
            {
                return false;
            }
            else
            {
                ret = ((keys & ModifierKeys.Windows) != 0);
                return ret;
            }
        }

        public static Storyboard FindStoryboard(this FrameworkElement parent, String groupName, String stateName)
        {
            VisualStateGroup states = null;
            // Groups are searched in order. A group whose name matches but lacks the state does
            // not stop the search, so a later group with the same name can still match.
            foreach (var item in VisualStateManager.GetVisualStateGroups(parent))
            {
                states = (VisualStateGroup)item;
                if (states.Name == groupName)
                {
                    foreach (var item2 in states.States)
                    {
                        VisualState vs = (VisualState)item2;
                        if (vs.Name != stateName)
                        {
                            continue;
                        }
                        // Returns the first matching state's Storyboard, which may itself be null.
                        // Null is also the result when no group or state matches.
                        return vs.Storyboard;
                    }
                }
            }
            return null;
        }

        public static String AsString(this Stream stream)
        {
            if (stream == null)
            {
                return String.Empty;
            }
            // Disposing the reader also closes the passed stream, so the caller cannot reuse it
            // afterwards.
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static Stream AsStream(this String value)
        {
            if (String.IsNullOrEmpty(value) == true)
            {
                return new MemoryStream();
            }
            // The default UTF8Encoding writes no byte-order mark, and the new MemoryStream starts
            // at position 0.
            UTF8Encoding encoding = new UTF8Encoding();
            return new MemoryStream(encoding.GetBytes(value));
        }

        public static Boolean IsNumber(this Char value)
        {
            // Only the ASCII digits 0–9 count as numbers, unlike Char.IsDigit, which also accepts
            // other Unicode digits.
            switch (value)
            {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return true;
                default:
                    return false;
            }
        }

        public static Boolean EndsWithNumber(this String value)
        {
            if (String.IsNullOrEmpty(value) == true)
            {
                return false;
            }
            Char c = value.Last();
            return c.IsNumber();
        }

        public static String RemoveLastChar(this String value)
        {
            if (String.IsNullOrEmpty(value) == true)
            {
                return value;
            }
            return value.Remove((value.Length - 1), 1);
        }

        public static Int32 StartPosOfEndingNumber(this String value)
        {
            Int32 ret = 0;
            // Null, empty and non-digit-ending strings all throw here.
            if (value.EndsWithNumber() == false)
            {
                throw new InvalidOperationException(value + " Must Ends With Number.");
            }
            else
            {
                Int32 i = value.Length - 1;

                // Scans backwards to the first non-digit. For "Item12", index 3 holds 'm', so the
                // result is 4. A string made only of digits never breaks out of the loop and
                // returns 0.
                for (; i >= 0; --i)
                {
                    Char f = value.ElementAt(i);
                    if (f.IsNumber() == false)
                    {
                        ret = i + 1;
                        break;
                    }
                }
            }
            return ret;
        }

        public static Int32 EndingNumber(this String value)
        {
            if (value.EndsWithNumber() == false)
            {
                throw new InvalidOperationException(value + " Must Ends With Number.");
            }
            else
            {
                Int32 pos = value.StartPosOfEndingNumber();
                String num = value.Substring(pos);
                // For "Item12" the substring is "12", which gives 12. A digit run too long for
                // Int32 makes Convert throw OverflowException.
                return Convert.ToInt32(num);
            }
        }

        public static String MakeUnique(this String value, IEnumerable<String> existingValues)
        {
            if (existingValues == null)
            {
                return value;
            }

            // Membership checks use this snapshot, so the sequence is enumerated only once.
            String[] existing = existingValues.ToArray();
            if (existing.Contains(value) == false)
            {
                return value;
            }

            String ret = value;
            if (ret.EndsWithNumber() == false)
            {
                // A value without a trailing number is given "_1" as its first candidate.
                ret = ret + "_1";
            }

            while (existing.Contains(ret) == true)
            {
                Int32 number = ret.EndingNumber() + 1;
                Int32 pos = ret.StartPosOfEndingNumber();

                // Replaces the trailing number with the next one and normalises the separator to
                // one underscore. For example, "Item" with existing {"Item","Item_1"} becomes
                // "Item_1" and then "Item_2". Likewise, "Box 3" becomes "Box_4" and "A_09" becomes
                // "A_10".
                ret = ret.Substring(0, pos).TrimEnd(new[] { ' ', '_' }) + "_" + number;
            }
            return ret;
        }

        public static Double SnapToRaster(this Double value, Double raster, Boolean snap = true)
        {
            if (snap == false)
            {
                return value;
            }

            // Rounds the magnitude to the nearest multiple, with halves rounding away from zero.
            // For example, 7 on a raster of 5 gives floor(9.5/5)=1, so 5. Likewise, -7.5 gives
            // floor(10/5)=2, so 10, and the sign is then restored to give -10.
            Double factor = Math.Floor((Math.Abs(value) + raster / 2.0d) / raster);
            Double ret = factor * raster;

            if (value < 0.0d)
            {
                ret = -ret;
            }

            return ret;
        }

        public static Point SnapToRaster(this Point value, Double raster, Boolean snap)
        {
            if (snap == false)
            {
                return value;
            }
            // Each axis is snapped independently on the same raster.
            return new Point(value.X.SnapToRaster(raster, true), value.Y.SnapToRaster(raster, true));
        }

        public static void SaveItems<T>(this ILoadSave value, XElement element
            , IEnumerable<T> items) where T : ILoadSave
        {
            // Writes one "Items" child holding one "Item" element per entry, and each item
            // serialises itself into its own element. LoadItems reads back exactly this shape.
            XElement list = new XElement("Items");
            foreach (var item in items)
            {
                XElement itemElement = new XElement("Item");
                item.SaveTo(itemElement);
                list.Add(itemElement);
            }
            element.Add(list);
        }

        public static void LoadItems<T>(this ILoadSave value, XElement element
            , IList<T> items, Action<T> initAction = null) where T : ILoadSave, new()
        {
            // A null list or a missing "Items" element leaves the target unchanged and raises no
            // error.
            if (items == null)
            {
                return;
            }

            XElement list = element.Element("Items");
            if (list == null)
            {
                return;
            }

            foreach (var item in list.Elements("Item"))
            {
                // Each item is created fresh, and initAction runs before LoadFrom, so anything it
                // sets is already in place while the item loads.
                T t = new T();
                if (initAction != null)
                {
                    initAction(t);
                }
                t.LoadFrom(item);

                // Loaded items are appended, and any items already in the list stay.
                items.Add(t);
            }
        }

        [System.Security.SecuritySafeCritical]
        internal static String ToLower<T0>(T0 value, int key1, int key2) where T0 : class
        {
            // Returns the lowercase string only when key1 XOR key2 equals 36; otherwise it returns
            // null.
            return (key1 ^ key2) == 36 ? (value as String).ToLower() : null;
        }
    }
}

/*
 * Builds the tree-view control for a month node on the generic node control. It holds a slide
 * animation, a thumbnail control and a struct wrapping one node command, plus static string
 * helpers that act only when two keys XOR to a set value and otherwise return null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using go1984Silverlight.Pages;
using go1984Silverlight.ViewModels.NodeBase;
using go1984Silverlight.ViewModels.Tree.Servers;
using go1984Silverlight.UserControls;

namespace go1984Silverlight.ViewModels.Tree.Servers.Server.Cameras.Camera.Month
    {
    public class MonthNodeControl : NodeControl<MonthNode>
        {
        internal DoubleAnimation VerticalSlideAnimation;
        internal ThumbControl Thumb;
        
        public MonthNodeControl()
            {
            }

        internal struct MonthNodeCommands
            {
            internal NodeDelegateCommand Command;
            }

        [System.Security.SecuritySafeCritical]
        internal static string NormalizeName(string value, int key1, int key2)
            {
            // For example, key1 16 and key2 10 XOR to 26, so the lowercased value is returned; any
            // other pair gives null.
            return (key1 ^ key2) == 26 ? value.ToLower() : null;
            }
        [System.Security.SecuritySafeCritical]
        internal static string NormalizeName<T>(T value, int key1, int key2)
            {
            return (key1 ^ key2) == 26 ? (value as string).ToLower() : null;
            }
        [System.Security.SecuritySafeCritical]
        internal static string ResolveType<T>(T value, int key1, int key2)
            {
            // Gives the runtime type of value, which can differ from T, when the keys XOR to 46.
            return (key1 ^ key2) == 46 ? value.GetType().ToString() : null;
            }
        }
    }

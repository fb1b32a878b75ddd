using System.Windows.Controls;
using System.Windows.Media;
using weldavia.Core;
namespace weldavia.SL.Controls
{
    /// <summary>
    /// Implements a button that edits a property shown in a property grid.
    /// </summary>
    public sealed class PropertyEditorButton : Button
    {
        #region Internal properties

        /// <summary>
        /// Set only from within this assembly; all four properties are null or default until
        /// assigned.
        /// </summary>
        internal PropertyGrid PropertyGrid { get; set; }

        internal RemanentBase Property { get; set; }

        internal Matrix OverlayMatrix { get; set; }

        internal ContentControl ContentControl { get; set; }

        #endregion
    }
}

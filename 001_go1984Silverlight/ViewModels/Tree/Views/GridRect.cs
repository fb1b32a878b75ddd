namespace go1984Silverlight.ViewModels.Tree.Views {
    /// <summary>
    /// Mutable value type with four public int fields; assignment copies them all.
    /// </summary>
    public struct GridRect {
        public int x;
        public int y;
        public int w;
        public int h;

        public override string ToString() {
            // Example: x=1, y=2, w=3, h=4 gives "x = 1 y = 2 w = 3 h = 4".
            return "x = " + this.x + " y = " + this.y + " w = " + this.w + " h = " + this.h;
        }
    }
}

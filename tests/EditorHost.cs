// Test helper: hosts KTextViewEdit in a Form as the example host does and drives it through its own input paths.
using System;
using System.Drawing;
using System.Windows.Forms;
using AldaVex;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AldaVex.Tests
{
    /// <summary>
    /// Subclasses the editor control so the tests can call its protected OnKeyPress,
    /// ProcessDialogKey and mouse handlers directly. The control is docked into a Form that is
    /// never shown.
    /// </summary>
    public class EditorHost : KTextViewEdit
    {
        /// <summary>
        /// Handed to LoadLanguageInfo. The first eight entries are colour names, and their order
        /// matches the combo indices the tests pick (1 Green, 2 Blue, 3 Yellow).
        /// </summary>
        public static readonly string[] LangInfo = new string[] {
            "Red", "Green", "Blue", "Yellow", "Cyan", "Pink", "Wheat", "Black",
            "Options", "Word spacing", "Screen", "Line spacing", "Screens=", "Characters=", "Made by",
            "t15", "t16", "t17", "t18", "t19", "t20", "t21", "t22", "t23", "t24", "t25", "t26", "t27",
            "t28", "t29", "t30", "t31", "t32", "t33" };
        /// <summary>
        /// Selected in SysFontNameCmb by the constructor. The format and clipboard tests expect
        /// unformatted characters to carry this font name.
        /// </summary>
        public const string TestFont = "WenQuanYi Zen Hei";
        public readonly Form HostForm = new Form();
        public readonly DrawObj Obj;
        /// <summary>
        /// Holds the newest bitmap from StrInfoChange. It stays null until the first event.
        /// </summary>
        public Bitmap Screen;
        public int ScreenCount;

        /// <summary>
        /// The default host edits a multi-row object.
        /// </summary>
        public EditorHost() : this(NewObj(true)) { }

        public EditorHost(DrawObj EditObj)
        {
            // The handler is attached before LoadLanguageInfo and LoadViewObj, so screens produced
            // while loading are recorded too.
            Obj = EditObj;
            HostForm.ClientSize = new Size(560, 300);
            Dock = DockStyle.Fill;
            HostForm.Controls.Add(this);
            // Each event replaces Screen and adds one to ScreenCount.
            StrInfoChange += delegate (Bitmap ScrBmp) { Screen = ScrBmp; ScreenCount++; };
            LoadLanguageInfo(LangInfo);
            Combo("SysFontNameCmb").SelectedItem = TestFont;
            LoadViewObj(Obj);
        }

        /// <summary>
        /// Every host gets ColType 2 and a 256×64 output screen. That 256 is the line width
        /// AssertLaidOut and the pixel checks rely on.
        /// </summary>
        public static DrawObj NewObj(bool MulLine)
        {
            DrawObj EditObj = new DrawObj();
            EditObj.MulLine = MulLine;
            EditObj.ColType = 2;
            EditObj.OutScrBmpW = 256;
            EditObj.OutScrBmpH = 64;
            return EditObj;
        }

        public ToolStripItem Item(string Name)
        {
            // Looks only at direct child ToolStrips and returns the first match. An unknown name
            // throws ArgumentException carrying the name, so a renamed item fails the test at
            // once.
            foreach (Control c in Controls)
            {
                ToolStrip strip = c as ToolStrip;
                if (strip != null && strip.Items.ContainsKey(Name))
                    return strip.Items[Name];
            }
            throw new ArgumentException(Name);
        }

        public ToolStripComboBox Combo(string Name) { return (ToolStripComboBox)Item(Name); }

        public void Type(string Text)
        {
            foreach (char c in Text)
                OnKeyPress(new KeyPressEventArgs(c));
        }

        /// <summary>
        /// Used for keys that produce no character, such as the arrows and Delete.
        /// </summary>
        public void Key(Keys KeyData) { ProcessDialogKey(KeyData); }

        // Top-left of the editing area, in control coordinates
        public Point Origin { get { return new Point(0, Controls["toolStrip2"].Bottom); } }

        // A point in the middle of a character's box
        public Point CharPoint(int Row, int Col)
        {
            // The x comes from the character's BackRect, which is relative to its row. The y is
            // the row's LinPos plus half its height. Both are shifted by Origin, below the second
            // toolbar: a box at X 40, width 30, on a row at Y 0 with height 50, gives
            // (Origin.X+55, Origin.Y+25).
            DrawObj.CharStruct[] Info = (DrawObj.CharStruct[])Obj.CharInfo[Row];
            Rectangle r = Info[Col].BackRect;
            return new Point(Origin.X + r.X + r.Width / 2, Origin.Y + Obj.LinPos[Row].Y + Obj.LinSize[Row].Height / 2);
        }

        // A point at the left edge of a character's box (the caret goes before it)
        public Point BeforeChar(int Row, int Col)
        {
            Point p = CharPoint(Row, Col);
            DrawObj.CharStruct[] Info = (DrawObj.CharStruct[])Obj.CharInfo[Row];
            // One pixel inside the box's left edge, so the caret goes before the character, not
            // after it.
            return new Point(Origin.X + Info[Col].BackRect.X + 1, p.Y);
        }

        public void Click(Point At)
        {
            // Down and up at the same point with no move in between, so only a caret position
            // results.
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, At.X, At.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, At.X, At.Y, 0));
        }

        public void Drag(Point From, Point To)
        {
            // The move in between, with the button held, is what makes the control see a selection
            // from From to To.
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, From.X, From.Y, 0));
            OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, To.X, To.Y, 0));
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, To.X, To.Y, 0));
        }

        /// <summary>
        /// The wheel event is always at point (10, 100). In the tests, a positive Delta scrolls up
        /// and a negative one scrolls down.
        /// </summary>
        public void Wheel(int Delta) { OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 10, 100, Delta)); }

        public string Text0 { get { return string.Join("|", Obj.CharStr); } }

        public DrawObj.CharStruct[] Row(int r) { return (DrawObj.CharStruct[])Obj.CharInfo[r]; }

        // The rules of Rest_RangeCharInfo: rows end at a '\r' or where the next character would pass the
        // line width (256, the screen width), characters stand side by side from x 0, rows one under another.
        public void AssertLaidOut()
        {
            // The four per-row collections must stay parallel: one string, one CharStruct array,
            // one position and one size for each row.
            int n = Obj.CharStr.Length;
            Xunit.Assert.Equal(n, Obj.CharInfo.Count);
            Xunit.Assert.Equal(n, Obj.LinPos.Length);
            Xunit.Assert.Equal(n, Obj.LinSize.Length);
            for (int r = 0; r < n; r++)
            {
                string s = Obj.CharStr[r];
                DrawObj.CharStruct[] Info = Row(r);
                Xunit.Assert.Equal(s.Length, Info.Length);
                // A '\r' may appear only as the row's last character.
                Xunit.Assert.True(s.IndexOf('\r') < 0 || s.IndexOf('\r') == s.Length - 1, "break inside row " + r);
                int x = 0, h = 0;
                foreach (DrawObj.CharStruct c in Info)
                {
                    // Each character's boxes and draw position start where the previous BackRect
                    // ended, at y 0. So widths 30 and 40 put the second character at x 30 and give
                    // a row width of 70.
                    Xunit.Assert.Equal(new Point(x, 0), c.BackRect.Location);
                    Xunit.Assert.Equal(new Point(x, 0), c.RingRect.Location);
                    Xunit.Assert.Equal(new Point(x, 0), c.DrawPos);
                    x += c.BackRect.Width;
                    h = Math.Max(h, c.BackRect.Height);
                }
                Xunit.Assert.Equal(x, Obj.LinSize[r].Width);
                // An empty row has no character to measure, so its height is left unchecked.
                if (Info.Length > 0)
                    Xunit.Assert.Equal(h, Obj.LinSize[r].Height);
                // A single character wider than the line is allowed alone on its row.
                Xunit.Assert.True(x <= 256 || Info.Length == 1, "row " + r + " too wide");
                // Rows stack with LineSpac between them. For example, a first row 50 high with
                // spacing 10 puts row 1 at y 60.
                int y = r == 0 ? 0 : Obj.LinPos[r - 1].Y + Obj.LinSize[r - 1].Height + Obj.LineSpac;
                Xunit.Assert.Equal(new Point(0, y), Obj.LinPos[r]);
                // A row without '\r' was wrapped, so the next character must not have fitted: x
                // 240 plus a 30-pixel character passes 256.
                if (r < n - 1 && !s.EndsWith("\r"))
                    Xunit.Assert.True(Row(r + 1).Length > 0 && x + Row(r + 1)[0].BackRect.Width > 256, "row " + r + " could hold more");
            }
            // An empty last row is accepted only after a '\r', or when it is the only row.
            Xunit.Assert.True(n == 1 || Obj.CharStr[n - 2].EndsWith("\r") || Obj.CharStr[n - 1] != "", "empty last row after a wrapped row");
        }
    }

    public static class Pixels
    {
        // Number of pixels in the rectangle (clipped to the bitmap) that are near the colour
        public static int Count(Bitmap Bmp, Rectangle Area, Color Col)
        {
            int n = 0;
            // Area is a copy, so clipping it to the bitmap keeps GetPixel inside the bounds
            // without touching the caller's rectangle.
            Area.Intersect(new Rectangle(0, 0, Bmp.Width, Bmp.Height));
            for (int y = Area.Top; y < Area.Bottom; y++)
                for (int x = Area.Left; x < Area.Right; x++)
                {
                    Color p = Bmp.GetPixel(x, y);
                    // "Near" means the summed absolute R, G and B differences are below 90. For
                    // (200,20,20) against pure red that sum is 55+20+20 = 95, so the pixel is not
                    // counted.
                    if (Math.Abs(p.R - Col.R) + Math.Abs(p.G - Col.G) + Math.Abs(p.B - Col.B) < 90)
                        n++;
                }
            return n;
        }

        // Number of pixels that are not black
        public static int Lit(Bitmap Bmp, Rectangle Area)
        {
            // The area is clipped first, so the product matches the pixels Count visits.
            // Everything not near black counts as lit.
            Area.Intersect(new Rectangle(0, 0, Bmp.Width, Bmp.Height));
            return Area.Width * Area.Height - Count(Bmp, Area, Color.Black);
        }
    }
}

/*
 * Builds hosts with chosen DrawObj output settings (single or multi-row, separate screens,
 * direction, font size) and types text into them. It then asks DrawObj for the whole picture with
 * GetAllBmpInfo and for single screens with GetScrBmpInfo. Sizes, page counts, per-screen
 * character rectangles and lit pixels are checked. Every single screen is compared with its region
 * of the whole picture through SameAs. The last test confirms that rendering does not change the
 * rows the editor laid out.
 */
using System.Collections;
using System.Drawing;
using Xunit;

namespace AldaVex.Tests
{
    // DrawObj lays the typed rows out for the sign and renders them in each mode
    public class RenderTests
    {
        /// <summary>
        /// The settings are put on the object before the host loads it. A null Size keeps the
        /// default; otherwise the size is set before typing, so every character gets it.
        /// </summary>
        static EditorHost Typed(bool MulLine, bool Separ, int Direct, string Size, string Text)
        {
            DrawObj Obj = EditorHost.NewObj(MulLine);
            Obj.OutSeparScr = Separ;
            Obj.OutDirect = Direct;
            EditorHost e = new EditorHost(Obj);
            if (Size != null)
                e.Combo("SelFontSize").SelectedItem = Size;
            e.Type(Text);
            return e;
        }

        static int[] Widths(DrawObj Obj)
        {
            // BackRect widths are collected row by row in text order, including those of '\r'
            // characters.
            ArrayList w = new ArrayList();
            for (int r = 0; r < Obj.CharStr.Length; r++)
                foreach (DrawObj.CharStruct c in (DrawObj.CharStruct[])Obj.CharInfo[r])
                    w.Add(c.BackRect.Width);
            return (int[])w.ToArray(typeof(int));
        }

        static void SameAs(Bitmap Screen, Bitmap All, Point From)
        {
            // Samples every third pixel in each direction. Pixels beyond All count as black, and
            // OR-ing in 0xff000000 compares only the RGB parts.
            for (int y = 0; y < Screen.Height; y += 3)
                for (int x = 0; x < Screen.Width; x += 3)
                {
                    Color a = From.X + x < All.Width && From.Y + y < All.Height ? All.GetPixel(From.X + x, From.Y + y) : Color.Black;
                    Assert.Equal(a.ToArgb() | unchecked((int)0xff000000), Screen.GetPixel(x, y).ToArgb() | unchecked((int)0xff000000));
                }
        }

        [Fact]
        public void SingleRowScrollingLeft_IsOneRowAsWideAsTheText()
        {
            // Thirteen 36-point characters in one row must be wider than two screens.
            EditorHost e = Typed(false, false, 0, null, "一二三四五六七八九十一二三");
            int Width = 0;
            foreach (int w in Widths(e.Obj)) Width += w;
            Assert.True(Width > 2 * 256);
            Bitmap All = null, Scr = null;
            ArrayList Pos = new ArrayList();
            Assert.True(e.Obj.GetAllBmpInfo(ref All, ref Pos));
            Assert.Equal(new Size(Width, 64), All.Size);
            Assert.NotEqual(0, Width % 256);
            // The width is not a multiple of 256, so a width of 700 gives 700 / 256 + 1 = 3 pages.
            Assert.Equal(Width / 256 + 1, e.Obj.AllPageN);      // the last, partial screen counts too
            Assert.Equal(13, e.Obj.AllStrNum);
            // Screen 1 must match All from x 256. The last screen, index Width / 256, holds only
            // the remainder: for 700 that is screen 2, from x 512, with 188 columns of text.
            e.Obj.GetScrBmpInfo(ref Scr, 1);
            Assert.Equal(new Size(256, 64), Scr.Size);
            Assert.True(Pixels.Lit(Scr, new Rectangle(0, 0, 256, 64)) > 100);
            SameAs(Scr, All, new Point(256, 0));
            e.Obj.GetScrBmpInfo(ref Scr, Width / 256);
            Assert.True(Pixels.Lit(Scr, new Rectangle(0, 0, Width % 256, 64)) > 50);
            SameAs(Scr, All, new Point(Width / 256 * 256, 0));
        }

        [Fact]
        public void SingleRowScrollingUp_GivesAScreenForEachScreenWidePiece()
        {
            EditorHost e = Typed(false, false, 1, null, "一二三四五六七八九十a");
            // greedy pieces no wider than the screen
            ArrayList Pieces = new ArrayList();
            // Greedy split: a piece ends when the next width would pass 256, but a piece is never
            // left empty. Widths 100, 100, 100 give pieces of 2 and 1.
            int n = 0, x = 0;
            foreach (int w in Widths(e.Obj))
            {
                if (n > 0 && x + w > 256) { Pieces.Add(n); n = 0; x = 0; }
                n++; x += w;
            }
            Pieces.Add(n);
            Assert.True(Pieces.Count >= 3);
            Bitmap All = null, Scr = null;
            ArrayList Pos = new ArrayList();
            Assert.True(e.Obj.GetAllBmpInfo(ref All, ref Pos));
            Assert.Equal(Pieces.Count, e.Obj.AllPageN);
            // Scrolling up stacks the pieces vertically, 64 pixels each. Pos holds one rectangle
            // array per screen, with one rectangle per character.
            Assert.Equal(new Size(256, 64 * Pieces.Count), All.Size);
            Assert.Equal(Pieces.Count, Pos.Count);
            for (int i = 0; i < Pieces.Count; i++)
            {
                Assert.Equal((int)Pieces[i], ((Rectangle[])Pos[i]).Length);
                e.Obj.GetScrBmpInfo(ref Scr, i);
                Assert.True(Pixels.Lit(Scr, new Rectangle(0, 0, 256, 64)) > 50);
                SameAs(Scr, All, new Point(0, 64 * i));
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SeparateScreens_GroupRowsByScreenHeight(int Direct)
        {
            // At 18 points two rows fit in 64 pixels but three do not, so the three rows make two
            // screens. Direct 0 places the screens side by side, and 1 stacks them.
            EditorHost e = Typed(true, true, Direct, "18", "一二\r三\r四五六\r");
            int h = e.Obj.LinSize[0].Height;
            Assert.True(2 * h <= 64 && 3 * h > 64);
            Bitmap All = null;
            ArrayList Pos = new ArrayList();
            Assert.True(e.Obj.GetAllBmpInfo(ref All, ref Pos));
            Assert.Equal(2, e.Obj.AllPageN);
            Assert.Equal(Direct == 0 ? new Size(512, 64) : new Size(256, 128), All.Size);
            Assert.Equal(2, Pos.Count);
            Assert.Equal(3, ((Rectangle[])Pos[0]).Length);      // 一二 and 三, line breaks left out
            Assert.Equal(3, ((Rectangle[])Pos[1]).Length);      // 四五六
            for (int k = 0; k < 2; k++)
            {
                Point Scr = Direct == 0 ? new Point(256 * k, 0) : new Point(0, 64 * k);
                foreach (Rectangle r in (Rectangle[])Pos[k])
                {
                    // Each rectangle lies within its own 256×64 screen. Offsetting it by the
                    // screen's place in All must land on lit pixels.
                    Assert.True(new Rectangle(0, 0, 256, 64).Contains(r), r.ToString());
                    Rectangle OnAll = r;
                    OnAll.Offset(Scr);
                    Assert.True(Pixels.Lit(All, OnAll) > 10, OnAll.ToString());
                }
            }
            Bitmap Second = null;
            e.Obj.GetScrBmpInfo(ref Second, 1);
            SameAs(Second, All, Direct == 0 ? new Point(256, 0) : new Point(0, 64));
        }

        [Fact]
        public void ContinuousPicture_IsAsHighAsTheRows_AndAlignmentMovesTheText()
        {
            EditorHost e = Typed(true, false, 0, "12", "一二三四五六七八九十一二三四五六七八九十\r一\r二");
            int Last = e.Obj.CharStr.Length - 1;
            Bitmap All = null;
            e.Obj.GetAllBmpInfo(ref All);
            // the wide paragraph wraps at the screen width into two rows, then the short ones
            Assert.Equal(4, e.Obj.LinPos.Length);
            // The last row's bottom lies past 64, so the picture needs a second page.
            Assert.True(e.Obj.LinPos[Last].Y + e.Obj.LinSize[Last].Height > 64);
            Assert.Equal(e.Obj.LinPos[Last].Y + e.Obj.LinSize[Last].Height, All.Height);
            Assert.Equal(256, All.Width);
            Assert.Equal(2, e.Obj.AllPageN);                    // the rows below the first screen get a second
            Bitmap Second = null;
            e.Obj.GetScrBmpInfo(ref Second, 1);
            SameAs(Second, All, new Point(0, 64));
            Rectangle LastRow = new Rectangle(0, e.Obj.LinPos[Last].Y, 256, e.Obj.LinSize[Last].Height);
            int w = e.Obj.LinSize[Last].Width;
            Assert.True(Pixels.Lit(All, new Rectangle(0, LastRow.Y, w, LastRow.Height)) > 10);
            // LinSat 2 right-aligns the rows. The last row must then be dark left of its text and
            // lit in its rightmost w columns.
            e.Obj.LinSat = 2;
            e.Obj.GetAllBmpInfo(ref All);
            Assert.Equal(0, Pixels.Lit(All, new Rectangle(0, LastRow.Y, 256 - w, LastRow.Height)));
            Assert.True(Pixels.Lit(All, new Rectangle(256 - w, LastRow.Y, w, LastRow.Height)) > 10);

            // one row alone is placed on the screen by RowScrSat
            EditorHost One = Typed(true, false, 0, "12", "一");
            int h = One.Obj.LinSize[0].Height;
            // RowScrSat 0 puts a lone row at the top, leaving the area below h black. RowScrSat 2
            // puts it at the bottom.
            One.Obj.RowScrSat = 0;
            One.Obj.GetAllBmpInfo(ref All);
            Assert.Equal(0, Pixels.Lit(All, new Rectangle(0, h, 256, 64 - h)));
            One.Obj.RowScrSat = 2;
            One.Obj.GetAllBmpInfo(ref All);
            Assert.Equal(0, Pixels.Lit(All, new Rectangle(0, 0, 256, 64 - h)));
        }

        [Fact]
        public void EmptyObject_AndOnlyLineBreaks_GiveOneBlackScreen()
        {
            // An empty host and one holding only breaks both count zero characters and render a
            // single black 256×64 screen.
            EditorHost Empty = new EditorHost();
            EditorHost Breaks = Typed(true, false, 0, null, "\r\r");
            foreach (DrawObj Obj in new DrawObj[] { Empty.Obj, Breaks.Obj })
            {
                Bitmap All = null;
                ArrayList Pos = new ArrayList();
                Assert.True(Obj.GetAllBmpInfo(ref All, ref Pos));
                Assert.Equal(0, Obj.AllStrNum);
                Assert.Equal(new Size(256, 64), All.Size);
                Assert.Equal(0, Pixels.Lit(All, new Rectangle(0, 0, 256, 64)));
                Obj.RefreshScrInfo();
                Assert.Equal(1, Obj.AllPageN);
            }
        }

        [Fact]
        public void Rendering_LeavesTheEditedRowsAsTheyWere()
        {
            EditorHost e = Typed(true, true, 1, null, "一二三四五六七\r\r八");
            string Text = e.Text0;
            // These copies keep the values from before rendering for the comparison after it.
            Point[] Pos = (Point[])e.Obj.LinPos.Clone();
            Size[] Sizes = (Size[])e.Obj.LinSize.Clone();
            Rectangle First = ((DrawObj.CharStruct[])e.Obj.CharInfo[1])[0].BackRect;
            Bitmap All = null;
            ArrayList PosInfo = new ArrayList();
            e.Obj.GetAllBmpInfo(ref All, ref PosInfo);
            // The screen bitmap is fetched into the same variable, which is simply overwritten.
            e.Obj.GetScrBmpInfo(ref All, 1);
            e.Obj.RefreshScrInfo();
            Assert.Equal(Text, e.Text0);
            Assert.Equal(Pos, e.Obj.LinPos);
            Assert.Equal(Sizes, e.Obj.LinSize);
            Assert.Equal(First, ((DrawObj.CharStruct[])e.Obj.CharInfo[1])[0].BackRect);
        }
    }
}

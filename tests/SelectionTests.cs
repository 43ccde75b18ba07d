/*
 * Selects text with simulated drags and clicks, then reads each character's SelSat through the
 * Selected helper, where 1 marks a selected character. The tests check that a new click or drag
 * replaces the old selection rather than adding to it, and that selected characters are drawn with
 * a white background. Ctrl+C, Ctrl+V and Ctrl+X are sent as control characters through Type.
 * Clipboard is used directly to put plain text on the clipboard or clear it.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace AldaVex.Tests
{
    // Selecting with the mouse, and the clipboard
    public class SelectionTests
    {
        static int[] Selected(EditorHost e, int Row)
        {
            DrawObj.CharStruct[] Info = e.Row(Row);
            // Returns one SelSat value per character of the row, in column order.
            int[] s = new int[Info.Length];
            for (int i = 0; i < Info.Length; i++)
                s[i] = Info[i].SelSat;
            return s;
        }

        [Fact]
        public void Drag_SelectsTheCharacters_ShownInverted()
        {
            EditorHost e = new EditorHost();
            e.Type("abcdef");
            e.Drag(e.BeforeChar(0, 1), e.BeforeChar(0, 4));
            // From before index 1 to before index 4 selects indices 1 to 3.
            Assert.Equal(new int[] { 0, 1, 1, 1, 0, 0 }, Selected(e, 0));
            Bitmap Shot = new Bitmap(e.Width, e.Height);
            // The whole control is captured with DrawToBitmap, so the check covers what the
            // editing area shows, not the output screen.
            e.DrawToBitmap(Shot, new Rectangle(0, 0, e.Width, e.Height));
            DrawObj.CharStruct[] Info = e.Row(0);
            Rectangle Sel = new Rectangle(e.Origin.X + Info[2].BackRect.X, e.Origin.Y, Info[2].BackRect.Width, e.Obj.LinSize[0].Height);
            Rectangle Plain = new Rectangle(e.Origin.X + Info[5].BackRect.X, e.Origin.Y, Info[5].BackRect.Width, e.Obj.LinSize[0].Height);
            // More than half of the selected box must be white. The unselected box keeps red text
            // and has no white at all.
            Assert.True(Pixels.Count(Shot, Sel, Color.White) > Sel.Width * Sel.Height / 2);
            Assert.True(Pixels.Count(Shot, Plain, Color.Red) > 20);
            Assert.Equal(0, Pixels.Count(Shot, Plain, Color.White));
        }

        [Fact]
        public void ANewClickOrDrag_ClearsTheOldSelection()
        {
            EditorHost One = new EditorHost();
            One.Type("abcdef");
            One.Drag(One.BeforeChar(0, 1), One.BeforeChar(0, 4));
            One.Click(One.BeforeChar(0, 5));
            Assert.DoesNotContain(1, Selected(One, 0));

            EditorHost e = new EditorHost();
            e.Type("ab\rcd\ref");
            e.Drag(e.BeforeChar(0, 1), e.BeforeChar(2, 1));
            // Across rows, the selection takes row 0 from 'b' on, including its '\r', all of row
            // 1, and only 'e' on row 2.
            Assert.Equal(new int[] { 0, 1, 1 }, Selected(e, 0));
            Assert.Equal(new int[] { 1, 1, 1 }, Selected(e, 1));
            Assert.Equal(new int[] { 1, 0 }, Selected(e, 2));
            e.Click(e.BeforeChar(1, 1));
            for (int r = 0; r < 3; r++)
                Assert.DoesNotContain(1, Selected(e, r));
            // The second drag replaces the first, so only 'a' remains selected.
            e.Drag(e.BeforeChar(2, 1), e.BeforeChar(1, 1));
            e.Drag(e.BeforeChar(0, 0), e.BeforeChar(0, 1));
            Assert.Equal(new int[] { 1, 0, 0 }, Selected(e, 0));
            Assert.DoesNotContain(1, Selected(e, 1));
            Assert.DoesNotContain(1, Selected(e, 2));
        }

        [Fact]
        public void CopyThenPaste_DuplicatesTheSelectionWithItsColoursAndFonts_CutRemovesIt()
        {
            EditorHost e = new EditorHost();
            e.Type("ab");
            e.Combo("SelFontCol").SelectedIndex = 1;        // Green
            e.Combo("SelFontSize").SelectedItem = "20";
            e.Type("cd");
            e.Drag(e.BeforeChar(0, 1), e.BeforeChar(0, 3));
            e.Type("\u0003");                               // Ctrl+C
            // Clicking five pixels past row 0's end puts the caret at the text's end.
            e.Click(new Point(e.Origin.X + e.Obj.LinSize[0].Width + 5, e.CharPoint(0, 0).Y));
            e.Type("\u0016");                               // Ctrl+V
            Assert.Equal("abcdbc", e.Text0);
            e.AssertLaidOut();
            DrawObj.CharStruct[] Info = e.Row(0);
            // Pasted characters keep their own formats: 'b' is red at 36 points, 'c' green at 20.
            // The pasted 'c' has the same box size as the original 'c' at index 2.
            Assert.Equal(Color.Red.ToArgb(), Info[4].Char_Col.ToArgb());
            Assert.Equal(36, Info[4].Char_Font.Size);
            Assert.Equal(Color.Green.ToArgb(), Info[5].Char_Col.ToArgb());
            Assert.Equal(20, Info[5].Char_Font.Size);
            Assert.Equal(EditorHost.TestFont, Info[5].Char_Font.Name);
            Assert.Equal(Info[2].BackRect.Size, Info[5].BackRect.Size);
            e.Type("x");                                    // the caret is after the pasted text, in the font typed before
            Assert.Equal("abcdbcx", e.Text0);
            Assert.Equal(20, e.Row(0)[6].Char_Font.Size);
            Assert.Equal(Color.Green, e.Row(0)[6].Char_Col);

            e.Drag(e.BeforeChar(0, 0), e.BeforeChar(0, 2));
            e.Type("\u0018");                               // Ctrl+X
            Assert.Equal("cdbcx", e.Text0);
            // The caret goes before 'b' in "cdbcx", so the cut "ab" is pasted there.
            e.Click(e.BeforeChar(0, 2));
            e.Type("\u0016");
            Assert.Equal("cdabbcx", e.Text0);
            // The pasted 'a' was cut from red text, so it is red again.
            Assert.Equal(Color.Red, e.Row(0)[2].Char_Col);
            e.Type("\u0018");                               // Ctrl+X with nothing selected cuts nothing
            Assert.Equal("cdabbcx", e.Text0);
            e.AssertLaidOut();
        }

        [Fact]
        public void Paste_OfPlainText_KeepsBreaksOnlyInMultiRowMode()
        {
            EditorHost m = new EditorHost();
            EditorHost One = new EditorHost(EditorHost.NewObj(false));
            foreach (EditorHost e in new EditorHost[] { m, One })
            {
                // The same '\n'-separated text is pasted into both hosts. It gives two rows in
                // multi-row mode and one joined row in single-row mode.
                Clipboard.SetText("ab\ncd");
                e.Type("\u0016");
            }
            Assert.Equal("ab\r|cd", m.Text0);
            Assert.Equal("abcd", One.Text0);
            // Plain pasted text takes the current typing colour, which is red here.
            Assert.Equal(Color.Red, m.Row(1)[1].Char_Col);
            // Pasting with an empty clipboard leaves the text as it was.
            Clipboard.Clear();
            m.Type("\u0016");
            Assert.Equal("ab\r|cd", m.Text0);
        }
    }
}

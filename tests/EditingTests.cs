/*
 * Drives an EditorHost through simulated key presses, dialog keys, clicks, drags and wheel turns,
 * then checks the resulting text, its layout and sometimes the rendered screen. Text0 joins the
 * rows with '|', and each row keeps its closing '\r', so "ab\r|cd" is two rows. Each test builds
 * its own host, so no state is shared between tests. Within a test, the caret left by one step
 * decides where the next typed character lands. Click positions are taken from the current layout
 * just before each click, because any edit can move characters.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace AldaVex.Tests
{
    // Typing, deleting and moving the caret, through the control's key and mouse input
    public class EditingTests
    {
        // The place just after a row's last visible character
        static Point EndOf(EditorHost e, int Row, int Col)
        {
            // Only the row's vertical centre comes from CharPoint. The x is two pixels past the
            // right edge of the given character's box. Col must be the last visible character, not
            // the row's '\r': for row "abc\r" that is 2.
            Point p = e.CharPoint(Row, Col);
            return new Point(e.Origin.X + e.Row(Row)[Col].BackRect.Right + 2, p.Y);
        }

        [Fact]
        public void Typing_LatinAndChinese_ShowsInTheRowsAndOnTheScreen()
        {
            // Red text is expected in the left w columns of the 256×64 screen. From two pixels
            // past w onward, the screen must have no lit pixel.
            EditorHost e = new EditorHost();
            e.Type("Ab你好");
            Assert.Equal("Ab你好", e.Text0);
            e.AssertLaidOut();
            // Five typed characters must have raised exactly five screen events in total.
            Assert.Equal(5, e.ScreenCount);
            int w = e.Obj.LinSize[0].Width;
            Assert.True(Pixels.Count(e.Screen, new Rectangle(0, 0, w, 64), Color.Red) > 200);
            Assert.Equal(0, Pixels.Lit(e.Screen, new Rectangle(w + 2, 0, 256 - w - 2, 64)));
        }

        [Fact]
        public void Enter_StartsARowInMultiRowMode_AndIsIgnoredInSingleRowMode()
        {
            EditorHost e = new EditorHost();
            // Each '\r' stays as its row's last character. A break at the very end opens an empty
            // row, which shows as the trailing '|'.
            e.Type("ab\rcd\r");
            Assert.Equal("ab\r|cd\r|", e.Text0);
            e.AssertLaidOut();
            e.Type("e");
            Assert.Equal("ab\r|cd\r|e", e.Text0);
            // Enter before 'd' splits "cd\r" into "c\r" and "d\r". The caret moves to the new
            // row's start, so 'x' lands before 'd'.
            e.Click(e.BeforeChar(1, 1));
            e.Type("\r");
            Assert.Equal("ab\r|c\r|d\r|e", e.Text0);
            e.Type("x");
            Assert.Equal("ab\r|c\r|xd\r|e", e.Text0);
            e.AssertLaidOut();

            // With MulLine false, Enter key presses are dropped and everything stays in one row.
            EditorHost One = new EditorHost(EditorHost.NewObj(false));
            One.Type("ab\rcd");
            Assert.Equal("abcd", One.Text0);
        }

        [Fact]
        public void TypingPastTheLineWidth_Wraps_AndTheTextFlowsBackAfterADelete()
        {
            EditorHost e = new EditorHost();
            // At the default 36-point size, fourteen capitals need at least two 256-pixel rows.
            // Joining the rows still gives the typed text, because wrapping inserts no characters.
            e.Type("ABCDEFGHIJKLMN");
            Assert.True(e.Obj.CharStr.Length >= 2);
            Assert.Equal("ABCDEFGHIJKLMN", string.Concat(e.Obj.CharStr));
            e.AssertLaidOut();
            e.Type("x");        // the caret followed the wrap
            Assert.EndsWith("Nx", e.Obj.CharStr[e.Obj.CharStr.Length - 1]);
            e.Click(e.BeforeChar(0, 1));
            // Inserting after 'A' pushes characters onto the following rows. The three backspaces
            // below let them flow back.
            e.Type("WWW");
            Assert.Equal("AWWWBCDEFGHIJKLMNx", string.Concat(e.Obj.CharStr));
            e.AssertLaidOut();
            e.Type("\b\b\b");
            Assert.Equal("ABCDEFGHIJKLMNx", string.Concat(e.Obj.CharStr));
            e.AssertLaidOut();
            // The caret is still after 'A', so Enter makes row 0 just "A\r".
            e.Type("\r");
            Assert.Equal("A\r", e.Obj.CharStr[0]);
            e.AssertLaidOut();
            // From before column 0 to before column 2 selects two characters of row 1, and Delete
            // removes them.
            e.Drag(e.BeforeChar(1, 0), e.BeforeChar(1, 2));
            e.Key(Keys.Delete);
            e.Click(e.BeforeChar(2, 1));
            string Text = string.Concat(e.Obj.CharStr);
            // At is the text index of row 2's second character: the two earlier row lengths plus
            // 1. It matches the click before column 1 of row 2, so after the resize, 'y' must be
            // inserted exactly there.
            int At = e.Obj.CharStr[0].Length + e.Obj.CharStr[1].Length + 1;
            e.HostForm.ClientSize = new Size(620, 300);         // a resize keeps the rows at the screen width, and the caret
            e.Type("y");
            Assert.Equal(Text.Insert(At, "y"), string.Concat(e.Obj.CharStr));
            e.AssertLaidOut();
        }

        [Fact]
        public void BackspaceAndDelete_InARow_AndJoiningRows()
        {
            EditorHost e = new EditorHost();
            // Backspace right after typing removes the 'f' before the caret.
            e.Type("abc\rdef\b");
            Assert.Equal("abc\r|de", e.Text0);
            e.Click(e.BeforeChar(1, 0));
            e.Type("\b");                       // at a row's start: joins it to the row above
            Assert.Equal("abcde", e.Text0);
            e.Type("\r");
            Assert.Equal("abc\r|de", e.Text0);
            e.Click(EndOf(e, 0, 2));
            e.Key(Keys.Delete);                 // at a row's end: joins the next row to it
            Assert.Equal("abcde", e.Text0);
            // At the row's start, Delete removes the character after the caret ('a').
            e.Click(e.BeforeChar(0, 0));
            e.Key(Keys.Delete);
            Assert.Equal("bcde", e.Text0);
            e.Type("\b");                       // at the very start: nothing
            // Column 3 is 'e', the last character of "bcde", so this click puts the caret at the
            // text's end.
            e.Click(EndOf(e, 0, 3));
            e.Key(Keys.Delete);                 // at the very end: nothing
            Assert.Equal("bcde", e.Text0);
            e.AssertLaidOut();
        }

        [Fact]
        public void DeletingASelection_WithinARow_AndAcrossRows()
        {
            EditorHost e = new EditorHost();
            e.Type("abcdef");
            // The character at the drag's end is not included, so this selects 'b', 'c' and 'd'.
            // The caret stays where they were, so 'X' follows 'a'.
            e.Drag(e.BeforeChar(0, 1), e.BeforeChar(0, 4));
            e.Type("\b");
            Assert.Equal("aef", e.Text0);
            e.Type("X");
            Assert.Equal("aXef", e.Text0);

            EditorHost m = new EditorHost();
            m.Type("ab\rcd\ref");
            // A backward drag selects the same span as a forward one: 'b' through 'e', including
            // both breaks. That leaves "af".
            m.Drag(m.BeforeChar(2, 1), m.BeforeChar(0, 1));
            m.Key(Keys.Delete);
            Assert.Equal("af", m.Text0);
            m.AssertLaidOut();
            m.Type("Y");
            Assert.Equal("aYf", m.Text0);

            EditorHost r = new EditorHost();
            r.Type("ab\rcd\ref");
            // Before 'a' to before 'd' selects "ab\rc". The remaining "d\r" and "ef" are re-formed
            // into rows.
            r.Drag(r.BeforeChar(0, 0), r.BeforeChar(1, 1));
            r.Type("\b");
            Assert.Equal("d\r|ef", r.Text0);
            r.AssertLaidOut();
            // Ending before row 1's first character still takes in row 0's '\r', so the rows join.
            r.Drag(r.BeforeChar(0, 0), r.BeforeChar(1, 0));    // up to a row's start
            r.Key(Keys.Delete);
            Assert.Equal("ef", r.Text0);

            EditorHost w = new EditorHost();
            w.Type("ab\rde\rfg");
            w.Drag(w.BeforeChar(1, 0), w.BeforeChar(2, 0));
            w.Item("toolStripButton4").PerformClick();        // bold: the selection becomes the whole row "de\r"
            w.Key(Keys.Delete);
            Assert.Equal("ab\r|\r|fg", w.Text0);             // the row's break stays
        }

        [Fact]
        public void ArrowKeysAndAClick_MoveTheCaret()
        {
            EditorHost e = new EditorHost();
            e.Type("abc\rdef");
            // Two Left presses from the end of "def" put the caret after 'd'.
            e.Key(Keys.Left);
            e.Key(Keys.Left);
            e.Type("1");
            Assert.Equal("abc\r|d1ef", e.Text0);
            e.Key(Keys.Right);
            // After Up and Down only the target row is checked, not the exact column.
            e.Key(Keys.Up);
            e.Type("2");
            Assert.StartsWith("ab", e.Obj.CharStr[0]);
            Assert.Contains("2", e.Obj.CharStr[0]);
            e.Key(Keys.Down);
            e.Type("3");
            Assert.Contains("3", e.Obj.CharStr[1]);
            e.Click(e.BeforeChar(1, 0));
            e.Key(Keys.Left);                   // from a row's start to the end of the row above
            e.Type("4");
            Assert.EndsWith("4\r", e.Obj.CharStr[0]);
            e.Key(Keys.Right);                  // past the break to the next row's start
            e.Type("5");
            Assert.StartsWith("5", e.Obj.CharStr[1]);
        }

        [Fact]
        public void WheelAndScrollBar_ScrollTheView()
        {
            EditorHost e = new EditorHost();
            // Seven one-letter rows overflow the visible area, so the scrollbar gains a range. The
            // view has also followed the caret down.
            e.Type("a\rb\rc\rd\re\rf\rg");
            VScrollBar Bar = (VScrollBar)e.Controls["vScrollBar1"];
            Assert.True(Bar.Maximum > 0);
            Assert.True(Bar.Value > 0);         // the view followed the typing down
            // Twelve +120 notches scroll up far enough to reach Value 0.
            for (int i = 0; i < 12; i++)
                e.Wheel(120);
            Assert.Equal(0, Bar.Value);
            // Five pixels into the editing area falls on row 0's first character, so '0' goes
            // before 'a'.
            e.Click(new Point(5, e.Origin.Y + 5));
            e.Type("0");
            Assert.Equal("0a\r", e.Obj.CharStr[0]);
            // Eight −120 notches scroll down. The same click position then hits a later row, so
            // '9' lands outside row 0.
            for (int i = 0; i < 8; i++)
                e.Wheel(-120);
            Assert.True(Bar.Value > 0);
            e.Click(new Point(5, e.Origin.Y + 5));
            e.Type("9");
            Assert.DoesNotContain("9", e.Obj.CharStr[0]);
            Assert.Contains("9", e.Text0);
        }
    }
}

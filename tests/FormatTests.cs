/*
 * Changes toolbar combos and buttons on an EditorHost and checks what they do to the characters'
 * CharStruct fields, the row layout and the rendered screen. With a selection, formats apply only
 * to the selected characters and the row is laid out again. With only a caret, they apply to what
 * is typed next. The alignment buttons set LinSat and RowScrSat, and the tests confirm the effect
 * through where the lit pixels fall on the 256×64 screen.
 */
using System.Drawing;
using Xunit;

namespace AldaVex.Tests
{
    // Formatting characters from the toolbar, and laying the rows out
    public class FormatTests
    {
        [Fact]
        public void Toolbar_FormatsTheSelection_AndTheRowsAreLaidOutAgain()
        {
            EditorHost e = new EditorHost();
            e.Type("abcdef");
            // Records character 5's x so the test can later see the wider selected characters push
            // it right.
            int Before = e.Row(0)[5].BackRect.X;
            e.Drag(e.BeforeChar(0, 1), e.BeforeChar(0, 4));
            e.Combo("SelFontSize").SelectedItem = "48";
            ((System.Windows.Forms.ToolStripButton)e.Item("toolStripButton4")).PerformClick();
            ((System.Windows.Forms.ToolStripButton)e.Item("toolStripButton5")).PerformClick();
            ((System.Windows.Forms.ToolStripButton)e.Item("toolStripButton6")).PerformClick();
            e.Combo("SysFontNameCmb").SelectedItem = "DejaVu Sans";
            e.Combo("SelFontCol").SelectedIndex = 2;        // Blue
            e.Combo("SelBackCol").SelectedIndex = 3;        // Yellow
            e.Combo("WordSpaceCmb").SelectedItem = "5";
            DrawObj.CharStruct[] Info = e.Row(0);
            for (int i = 0; i < Info.Length; i++)
            {
                // Indices 1 to 3 are the selected ones, because the drag stopped before index 4.
                bool Sel = i >= 1 && i <= 3;
                Font f = Info[i].Char_Font;
                // Untouched characters keep the 36-point regular font, red on black.
                Assert.Equal(Sel ? 48 : 36, f.Size);
                Assert.Equal(Sel ? FontStyle.Bold | FontStyle.Italic | FontStyle.Underline : FontStyle.Regular, f.Style);
                Assert.Equal(Sel ? "DejaVu Sans" : EditorHost.TestFont, f.Name);
                Assert.Equal(Sel ? Color.Blue : Color.Red, Info[i].Char_Col);
                Assert.Equal(Sel ? Color.Yellow : Color.Black, Info[i].Back_Col);
                // Only the selected characters gain the word spacing: BackRect is RingRect widened
                // by 5, for example 40 becoming 45.
                Assert.Equal(Info[i].RingRect.Width + (Sel ? 5 : 0), Info[i].BackRect.Width);
            }
            Assert.True(e.Row(0)[5].BackRect.X > Before);
            e.AssertLaidOut();
            Assert.True(Pixels.Count(e.Screen, new Rectangle(0, 0, 256, 64), Color.Yellow) > 200);
            Assert.True(Pixels.Count(e.Screen, new Rectangle(0, 0, 256, 64), Color.Blue) > 50);
        }

        [Fact]
        public void Toolbar_FormatsWhatIsTypedNext()
        {
            EditorHost e = new EditorHost();
            e.Type("a");
            // Nothing is selected, so these settings reach only 'b'. 'a' stays red and not bold.
            e.Combo("SelFontCol").SelectedIndex = 1;        // Green
            e.Combo("SelFontSize").SelectedItem = "20";
            ((System.Windows.Forms.ToolStripButton)e.Item("toolStripButton4")).PerformClick();
            e.Type("b");
            Assert.Equal(Color.Red, e.Row(0)[0].Char_Col);
            Assert.Equal(Color.Green, e.Row(0)[1].Char_Col);
            Assert.Equal(20, e.Row(0)[1].Char_Font.Size);
            Assert.True(e.Row(0)[1].Char_Font.Bold);
            Assert.False(e.Row(0)[0].Char_Font.Bold);
            e.AssertLaidOut();
        }

        [Fact]
        public void LineSpacing_AndTheAlignmentButtons()
        {
            EditorHost e = new EditorHost();
            // The size is set before typing, so every character is 12-point and two rows fit the
            // checks below.
            e.Combo("SelFontSize").SelectedItem = "12";
            e.Type("ab\rcd");
            e.Combo("LineSpaceCmb").SelectedItem = "10";
            Assert.Equal(10, e.Obj.LineSpac);
            Assert.Equal(e.Obj.LinSize[0].Height + 10, e.Obj.LinPos[1].Y);
            e.AssertLaidOut();

            EditorHost One = new EditorHost();
            One.Combo("SelFontSize").SelectedItem = "12";
            One.Type("ab");
            int w = One.Obj.LinSize[0].Width, h = One.Obj.LinSize[0].Height;
            Rectangle Screen = new Rectangle(0, 0, 256, 64);
            string[] Buttons = { "toolStripButton9", "toolStripButton8", "toolStripButton7" };
            // These are the expected text columns for right, centre and left. With w = 60, right
            // spans x 196 to 255, and centre starts at (256 − 60) / 2 = 98.
            Rectangle[] Text = { new Rectangle(256 - w, 0, w, 64), new Rectangle((256 - w) / 2, 0, w, 64), new Rectangle(0, 0, w, 64) };
            for (int k = 0; k < 3; k++)
            {
                ((System.Windows.Forms.ToolStripButton)One.Item(Buttons[k])).PerformClick();
                // Buttons 9, 8 and 7 give LinSat 2, 1 and 0.
                Assert.Equal(2 - k, One.Obj.LinSat);
                Assert.True(((System.Windows.Forms.ToolStripButton)One.Item(Buttons[k])).Checked);
                // Checking a button clears the others. Only the next button in the list is tested
                // here.
                Assert.False(((System.Windows.Forms.ToolStripButton)One.Item(Buttons[(k + 1) % 3])).Checked);
                // Every lit pixel of the screen must lie inside the expected column.
                Assert.Equal(Pixels.Lit(One.Screen, Screen), Pixels.Lit(One.Screen, Text[k]));
                Assert.True(Pixels.Lit(One.Screen, Text[k]) > 20);
            }
            Buttons = new string[] { "toolStripButton10", "toolStripButton12", "toolStripButton11" };
            // With buttons 10, 12 and 11, the row of height h sits at y 0, at 64 − h and at (64 −
            // h) / 2. These match RowScrSat 0, 2 and 1.
            Text = new Rectangle[] { new Rectangle(0, 0, 256, h), new Rectangle(0, 64 - h, 256, h), new Rectangle(0, (64 - h) / 2, 256, h) };
            for (int k = 0; k < 3; k++)
            {
                ((System.Windows.Forms.ToolStripButton)One.Item(Buttons[k])).PerformClick();
                Assert.Equal(new int[] { 0, 2, 1 }[k], One.Obj.RowScrSat);
                Assert.True(((System.Windows.Forms.ToolStripButton)One.Item(Buttons[k])).Checked);
                Assert.Equal(Pixels.Lit(One.Screen, Screen), Pixels.Lit(One.Screen, Text[k]));
            }
        }
    }
}

/*
 * Three tests drive an EditorHost harness around a DrawObj by typing keys and setting toolbar
 * combos. They check the resulting page count, labels, combo items and button states, and count
 * coloured pixels on the rendered screen. The tests cover previewing a chosen screen, loading an
 * existing object into a new editor, and replacing the label text from a language table.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace AldaVex.Tests
{
    // Previewing screens, loading an object, and the language table
    public class ViewTests
    {
        [Fact]
        public void ScreenPicker_ListsTheScreens_AndShowsThePickedOne()
        {
            DrawObj Obj = EditorHost.NewObj(true);
            // The flag is set before the host is built, and with it the two typed returns below
            // leave the object with three screens.
            Obj.OutSeparScr = true;
            EditorHost e = new EditorHost(Obj);
            e.Type("a\r");
            e.Combo("SelFontCol").SelectedIndex = 1;        // Green
            e.Type("b\r");
            e.Combo("SelFontCol").SelectedIndex = 2;        // Blue
            e.Type("c");
            Assert.Equal(3, Obj.AllPageN);
            Assert.Equal("Screens=3", e.Item("AllPageLabel").Text);
            Assert.Equal("Characters=3", e.Item("AllStrNLabel").Text);
            ToolStripComboBox Picker = e.Combo("ViewScrCmb");
            // The picker's items are read only after its dropdown has been opened and closed once.
            Picker.ComboBox.DroppedDown = true;
            Picker.ComboBox.DroppedDown = false;
            Assert.Equal(new object[] { "1", "2", "3" }, new System.Collections.ArrayList(Picker.Items).ToArray());
            Picker.SelectedItem = "2";
            Rectangle Screen = new Rectangle(0, 0, 256, 64);
            // Pixels are counted over the 256 by 64 area, and the threshold of 50 shows the colour
            // is drawn without pinning an exact glyph count.
            Assert.True(Pixels.Count(e.Screen, Screen, Color.Green) > 50);
            Assert.Equal(0, Pixels.Count(e.Screen, Screen, Color.Red));
            Assert.Equal(0, Pixels.Count(e.Screen, Screen, Color.Blue));
            // After three backspaces the page count falls to one and the red text of the first
            // screen is drawn.
            e.Type("\b\b\b");                              // screen 2 is gone: back to the first
            Assert.Equal(1, Obj.AllPageN);
            Assert.True(Pixels.Count(e.Screen, Screen, Color.Red) > 50);
        }

        /// <summary>
        /// Each case pairs a ColType with the colour count expected in both colour combos: 0 gives
        /// 2, 1 gives 4, 2 gives 8.
        /// </summary>
        [Theory]
        [InlineData(0, 2)]
        [InlineData(1, 4)]
        [InlineData(2, 8)]
        public void LoadViewObj_ShowsTheObjectsText_ColoursAndAlignment(int ColType, int Colours)
        {
            EditorHost a = new EditorHost();
            a.Type("ab\rcd");
            a.Obj.LinSat = 1;
            a.Obj.RowScrSat = 2;
            a.Obj.ColType = ColType;
            // The second host is built from the first host's object, so everything asserted below
            // comes from loading that object.
            EditorHost b = new EditorHost(a.Obj);
            Assert.Equal("ab\r|cd", b.Text0);
            b.AssertLaidOut();
            Assert.Equal(Colours, b.Combo("SelFontCol").Items.Count);
            Assert.Equal(Colours, b.Combo("SelBackCol").Items.Count);
            Assert.True(((ToolStripButton)b.Item("toolStripButton8")).Checked);
            Assert.False(((ToolStripButton)b.Item("toolStripButton7")).Checked);
            Assert.True(((ToolStripButton)b.Item("toolStripButton12")).Checked);
            Assert.True(Pixels.Count(b.Screen, new Rectangle(0, 0, 256, 64), Color.Red) > 50);
            b.Type("e");                                   // the caret starts at the beginning
            Assert.Equal("eab\r|cd", b.Text0);
        }

        [Fact]
        public void LoadLanguageInfo_SetsTheLabels_AndRefusesAShortTable()
        {
            EditorHost e = new EditorHost();
            Assert.Equal("Options", e.Item("toolStripLabel1").Text);
            Assert.Equal("Line spacing", e.Item("toolStripLabel4").Text);
            Assert.Equal("t15", e.Item("toolStripButton1").ToolTipText);
            Assert.Equal("t33", e.Item("toolStripButton12").ToolTipText);
            Assert.Equal("Screens=1", e.Item("AllPageLabel").Text);
            // A 33-entry table is refused: LoadLanguageInfo returns false and the labels keep
            // their earlier text.
            string[] Short = new string[33];
            for (int i = 0; i < 33; i++)
                Short[i] = "x";
            Assert.False(e.LoadLanguageInfo(Short));
            Assert.Equal("Options", e.Item("toolStripLabel1").Text);
            // Typing after the refused load still yields the same screen-count text.
            e.Type("a");
            Assert.Equal("Screens=1", e.Item("AllPageLabel").Text);
        }
    }
}

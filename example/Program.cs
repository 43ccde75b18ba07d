// Example host: a Form with the KTextViewEdit editor and, below it, the LED screen it hands on.
using System;
using System.Drawing;
using System.Windows.Forms;
using AldaVex;

/// <summary>
/// Shows a window where the KTextViewEdit editor fills the area above a grey picture box docked at
/// the bottom, and each screen bitmap the editor raises through StrInfoChange appears in that box.
/// The editor gets its interface strings first, then a DrawObj set for multi-line text and a 256 by
/// 64 pixel output screen.
/// </summary>
static class Program
{
    //Same indexes as KTextViewEdit.InitDrawRec
    static readonly String[] LangInfo = new String[] {
        "Red", "Green", "Blue", "Yellow", "Cyan", "Pink", "Wheat", "Black",
        "Options", "Word spacing", "Screen", "Line spacing",
        "Screens=", "Characters=", "Made by: example team",
        "Character direction (left/right/up/down)", "Row order (in order/down/reverse)",
        "Screen scrolling (normal/flashing/stop in the middle/still)",
        "Word spacing (0-110 pixels)", "Line spacing (unit: half a character)", "Current screen/all screens",
        "System font", "Font size", "Character colour", "Background colour",
        "Bold", "Italic", "Underline",
        "Rows: align left", "Rows: align centre", "Rows: align right",
        "Screen: align top", "Screen: align middle", "Screen: align bottom" };

    [STAThread]
    static void Main()
    {
        Form MainForm = new Form();
        MainForm.Text = "AldaVex example";
        MainForm.ClientSize = new Size(760, 360);
        PictureBox ScrBox = new PictureBox();
        ScrBox.Dock = DockStyle.Bottom;
        ScrBox.Height = 80;
        ScrBox.BackColor = Color.DimGray;
        KTextViewEdit Editor = new KTextViewEdit();
        Editor.Dock = DockStyle.Fill;
        // The handler only swaps the displayed image, so the box keeps showing the last bitmap
        // raised.
        Editor.StrInfoChange += delegate (Bitmap ScrBmp) { ScrBox.Image = ScrBmp; };
        // Docking is laid out from the last added control back, so adding the editor first lets
        // Fill take only the space the bottom box leaves.
        MainForm.Controls.Add(Editor);
        MainForm.Controls.Add(ScrBox);
        Editor.LoadLanguageInfo(LangInfo);
        DrawObj EditObj = new DrawObj();
        EditObj.MulLine = true;
        EditObj.ColType = 2;
        EditObj.OutScrBmpW = 256;
        EditObj.OutScrBmpH = 64;
        Editor.LoadViewObj(EditObj);
        // Blocks on the message loop until the form closes.
        Application.Run(MainForm);
    }
}

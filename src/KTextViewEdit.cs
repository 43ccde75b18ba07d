/*
 * Implements a self-drawn WinForms control for editing rows of individually styled characters held
 * in a DrawObj, with a Win32 caret and IME composition window placed by hand. Input handlers
 * change per-character records. Rest_RangeCharInfo rewraps rows from a given row on, DrawAllString
 * or DrawLineString paint rows into the off-screen _Draw_DrawBuf, and Draw_ViewByCurViewPos or
 * Draw_ChangeRect copy the scrolled slice through _Draw_ViewBuf to the screen. After edits
 * OutScrBmp passes a bitmap built by the DrawObj to StrInfoChange. InitDrawRec runs on Load or
 * first resize and must come before LoadViewObj and LoadLanguageInfo, because it creates the
 * buffers and overwrites the language strings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace AldaVex
{
    /// <summary>
    /// This class implements own Edit component for rows editing.
    /// </summary>
    public partial class KTextViewEdit : UserControl
    {
        //Define TextView Edit Window Component
        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private ToolStripButton toolStripButton2;
        private ToolStripButton toolStripButton3;
        /// <summary>
        /// Pixel gap between rows, written into DrawObj.LineSpac; its handler rewraps the whole
        /// text and does not check _RefCharInfo.
        /// </summary>
        private ToolStripComboBox LineSpaceCmb;
        private ToolStripLabel toolStripLabel2;
        /// <summary>
        /// Extra pixels added to each measured character width; the value is copied into
        /// _CurWordSpac and, with a selection, applied by remeasuring the selected characters.
        /// </summary>
        private ToolStripComboBox WordSpaceCmb;
        private ToolStripLabel toolStripLabel1;
        private ToolStrip toolStrip2;
        /// <summary>
        /// Lists every installed family, plus an "@" vertical variant for families whose name
        /// starts with a CJK ideograph; picking one changes the face of new or selected characters.
        /// </summary>
        private ToolStripComboBox SysFontNameCmb;
        private ToolStripComboBox SelFontSize;
        private ToolStripComboBox SelFontCol;
        private ToolStripComboBox SelBackCol;
        /// <summary>
        /// Buttons 4 to 6 use CheckOnClick and toggle bold, italic and underline in _DrawFont; with
        /// a selection their Click handlers restyle the selected characters.
        /// </summary>
        private ToolStripButton toolStripButton4;
        private ToolStripButton toolStripButton5;
        private ToolStripButton toolStripButton6;
        /// <summary>
        /// Buttons 7 to 9 act as a radio group for DrawObj.LinSat values 0, 1 and 2: rows drawn
        /// from the left edge, centred in _LineWidth, or pushed to its right end.
        /// </summary>
        private ToolStripButton toolStripButton7;
        private ToolStripButton toolStripButton8;
        private ToolStripButton toolStripButton9;
        /// <summary>
        /// Buttons 10 to 12 act as a radio group for DrawObj.RowScrSat 0, 1 and 2; changing it only
        /// regenerates the output bitmap, not the editing view.
        /// </summary>
        private ToolStripButton toolStripButton10;
        private ToolStripButton toolStripButton11;
        private ToolStripButton toolStripButton12;
        private StatusStrip statusStrip1;
        /// <summary>
        /// Its Value is the same pixel offset as _CurViewPos.Y, the row of _Draw_DrawBuf shown at
        /// the top of the text area; Maximum is set by vScrollBarMaxSet.
        /// </summary>
        private VScrollBar vScrollBar1;
        /// <summary>
        /// The two fixed-width status labels show a language prefix followed by DrawObj.AllPageN
        /// and DrawObj.AllStrNum, rewritten by OutScrBmp after each change.
        /// </summary>
        private ToolStripStatusLabel AllPageLabel;
        private ToolStripStatusLabel AllStrNLabel;
        private ToolStripStatusLabel toolStripStatusLabel3;
        private ToolStripLabel toolStripLabel4;
        /// <summary>
        /// Selects which output screen OutScrBmp renders; the list is rebuilt from DrawObj.AllPageN
        /// each time it drops down.
        /// </summary>
        private ToolStripComboBox ViewScrCmb;
        private ToolStripLabel toolStripLabel3;
        //
        const float VerAlig_But = 0.86f;
        public struct POINTAPI
        {
            public int x;
            public int y;
        }
        //
        public struct RECT
        {
            /// <summary>
            /// Four ints in Win32 RECT order, embedded in COMPOSITIONFORM for the IME call.
            /// </summary>
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }
        //
        public struct COMPOSITIONFORM
        {
            /// <summary>
            /// Laid out field for field like the Win32 COMPOSITIONFORM so it can be passed by ref
            /// to ImmSetCompositionWindow; System.Drawing.Point is two ints, matching the native
            /// POINT, so the order and types must not change.
            /// </summary>
            public uint dwStyle;
            public Point ptCurrentPos;
            public RECT rcArea;
        }
        //
        [DllImport("user32.dll")]
        static extern bool CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int nHeight);
        /// <summary>
        /// The caret calls act on the single system caret of this window's thread: CreateCaret must
        /// come before ShowCaret and SetCaretPos take effect, and DestroyCaret removes it, which is
        /// why focus gain creates it and focus loss destroys it.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ShowCaret(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool HideCaret(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool SetCaretPos(int x, int y);
        [DllImport("user32.dll")]
        static extern bool DestroyCaret();
        //
        [DllImport("imm32.dll")]
        static extern IntPtr ImmGetContext(IntPtr hWnd);
        /// <summary>
        /// ImmGetContext hands out this window's input context; SetImcCaretPos releases it with
        /// ImmReleaseContext straight after moving the composition window.
        /// </summary>
        [DllImport("imm32.dll")]
        static extern int ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);
        [DllImport("imm32.dll")]
        static extern bool ImmSetCompositionWindow(IntPtr hIMC, ref COMPOSITIONFORM lpCompForm);
        //
        protected override void Dispose(bool disposing)
        {
            // components stays null in the constructor, so only the base disposal does real work
            // here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        //
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KTextViewEdit));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripLabel4 = new System.Windows.Forms.ToolStripLabel();
            this.ViewScrCmb = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.LineSpaceCmb = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.WordSpaceCmb = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.SysFontNameCmb = new System.Windows.Forms.ToolStripComboBox();
            this.SelFontSize = new System.Windows.Forms.ToolStripComboBox();
            this.SelFontCol = new System.Windows.Forms.ToolStripComboBox();
            this.SelBackCol = new System.Windows.Forms.ToolStripComboBox();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton7 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton8 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton9 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton10 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton11 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton12 = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.AllPageLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.AllStrNLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.toolStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            //
            // toolStrip1
            //
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripButton3,
            this.toolStripLabel4,
            this.ViewScrCmb,
            this.toolStripLabel3,
            this.LineSpaceCmb,
            this.toolStripLabel2,
            this.WordSpaceCmb,
            this.toolStripLabel1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(542, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            //
            // toolStripButton1
            //
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            //
            // toolStripButton2
            //
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            //
            // toolStripButton3
            //
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton3.Image")));
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(23, 22);
            //
            // toolStripLabel4
            //
            this.toolStripLabel4.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel4.Name = "toolStripLabel4";
            this.toolStripLabel4.Size = new System.Drawing.Size(17, 22);
            //
            // ViewScrCmb
            //
            this.ViewScrCmb.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.ViewScrCmb.AutoSize = false;
            this.ViewScrCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ViewScrCmb.Name = "ViewScrCmb";
            this.ViewScrCmb.Size = new System.Drawing.Size(60, 20);
            this.ViewScrCmb.SelectedIndexChanged += new System.EventHandler(this.ViewScrCmb_SelectedIndexChanged);
            this.ViewScrCmb.DropDown += new System.EventHandler(this.ViewScrCmb_DropDown);
            //
            // toolStripLabel3
            //
            this.toolStripLabel3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel3.Name = "toolStripLabel3";
            this.toolStripLabel3.Size = new System.Drawing.Size(17, 22);
            //
            // LineSpaceCmb
            //
            this.LineSpaceCmb.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.LineSpaceCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.LineSpaceCmb.Name = "LineSpaceCmb";
            this.LineSpaceCmb.Size = new System.Drawing.Size(75, 25);
            this.LineSpaceCmb.SelectedIndexChanged += new System.EventHandler(this.LineSpaceCmb_SelectedIndexChanged);
            //
            // toolStripLabel2
            //
            this.toolStripLabel2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(41, 22);
            //
            // WordSpaceCmb
            //
            this.WordSpaceCmb.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.WordSpaceCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.WordSpaceCmb.Name = "WordSpaceCmb";
            this.WordSpaceCmb.Size = new System.Drawing.Size(75, 25);
            this.WordSpaceCmb.SelectedIndexChanged += new System.EventHandler(this.WordSpaceCmb_SelectedIndexChanged);
            //
            // toolStripLabel1
            //
            this.toolStripLabel1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(41, 22);
            //
            // toolStrip2
            //
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.SysFontNameCmb,
            this.SelFontSize,
            this.SelFontCol,
            this.SelBackCol,
            this.toolStripButton4,
            this.toolStripButton5,
            this.toolStripButton6,
            this.toolStripButton7,
            this.toolStripButton8,
            this.toolStripButton9,
            this.toolStripButton10,
            this.toolStripButton11,
            this.toolStripButton12});
            this.toolStrip2.Location = new System.Drawing.Point(0, 25);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.Size = new System.Drawing.Size(542, 25);
            this.toolStrip2.TabIndex = 10;
            this.toolStrip2.Text = "toolStrip2";
            //
            // SysFontNameCmb
            //
            this.SysFontNameCmb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SysFontNameCmb.Name = "SysFontNameCmb";
            this.SysFontNameCmb.Size = new System.Drawing.Size(121, 25);
            this.SysFontNameCmb.SelectedIndexChanged += new System.EventHandler(this.SysFontNameCmb_SelectedIndexChanged);
            //
            // SelFontSize
            //
            this.SelFontSize.AutoSize = false;
            this.SelFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SelFontSize.DropDownWidth = 50;
            this.SelFontSize.Name = "SelFontSize";
            this.SelFontSize.Size = new System.Drawing.Size(50, 20);
            this.SelFontSize.SelectedIndexChanged += new System.EventHandler(this.SelFontSize_SelectedIndexChanged);
            //
            // SelFontCol
            //
            this.SelFontCol.AutoSize = false;
            this.SelFontCol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SelFontCol.Name = "SelFontCol";
            this.SelFontCol.Size = new System.Drawing.Size(50, 20);
            this.SelFontCol.SelectedIndexChanged += new System.EventHandler(this.SelFontCol_SelectedIndexChanged);
            //
            // SelBackCol
            //
            this.SelBackCol.AutoSize = false;
            this.SelBackCol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SelBackCol.Name = "SelBackCol";
            this.SelBackCol.Size = new System.Drawing.Size(50, 20);
            this.SelBackCol.SelectedIndexChanged += new System.EventHandler(this.SelBackCol_SelectedIndexChanged);
            //
            // toolStripButton4
            //
            this.toolStripButton4.CheckOnClick = true;
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton4.Image")));
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            //
            // toolStripButton5
            //
            this.toolStripButton5.CheckOnClick = true;
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton5.Image")));
            this.toolStripButton5.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton5.Name = "toolStripButton5";
            this.toolStripButton5.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton5.Click += new System.EventHandler(this.toolStripButton5_Click);
            //
            // toolStripButton6
            //
            this.toolStripButton6.CheckOnClick = true;
            this.toolStripButton6.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton6.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton6.Image")));
            this.toolStripButton6.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton6.Click += new System.EventHandler(this.toolStripButton6_Click);
            //
            // toolStripButton7
            //
            this.toolStripButton7.Checked = true;
            this.toolStripButton7.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton7.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton7.Image")));
            this.toolStripButton7.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton7.Name = "toolStripButton7";
            this.toolStripButton7.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton7.Click += new System.EventHandler(this.toolStripButton7_Click);
            //
            // toolStripButton8
            //
            this.toolStripButton8.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton8.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton8.Image")));
            this.toolStripButton8.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton8.Name = "toolStripButton8";
            this.toolStripButton8.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton8.Click += new System.EventHandler(this.toolStripButton8_Click);
            //
            // toolStripButton9
            //
            this.toolStripButton9.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton9.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton9.Image")));
            this.toolStripButton9.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton9.Click += new System.EventHandler(this.toolStripButton9_Click);
            //
            // toolStripButton10
            //
            this.toolStripButton10.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton10.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton10.Image")));
            this.toolStripButton10.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton10.Name = "toolStripButton10";
            this.toolStripButton10.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton10.Click += new System.EventHandler(this.toolStripButton10_Click);
            //
            // toolStripButton11
            //
            this.toolStripButton11.Checked = true;
            this.toolStripButton11.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButton11.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton11.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton11.Image")));
            this.toolStripButton11.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton11.Name = "toolStripButton11";
            this.toolStripButton11.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton11.Click += new System.EventHandler(this.toolStripButton11_Click);
            //
            // toolStripButton12
            //
            this.toolStripButton12.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton12.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton12.Image")));
            this.toolStripButton12.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton12.Name = "toolStripButton12";
            this.toolStripButton12.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton12.Click += new System.EventHandler(this.toolStripButton12_Click);
            //
            // statusStrip1
            //
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AllPageLabel,
            this.AllStrNLabel,
            this.toolStripStatusLabel3});
            this.statusStrip1.Location = new System.Drawing.Point(0, 192);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.statusStrip1.Size = new System.Drawing.Size(542, 25);
            this.statusStrip1.TabIndex = 12;
            this.statusStrip1.Text = "statusStrip1";
            //
            // AllPageLabel
            //
            this.AllPageLabel.AutoSize = false;
            this.AllPageLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.AllPageLabel.Name = "AllPageLabel";
            this.AllPageLabel.Padding = new System.Windows.Forms.Padding(2);
            this.AllPageLabel.Size = new System.Drawing.Size(150, 20);
            this.AllPageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // AllStrNLabel
            //
            this.AllStrNLabel.AutoSize = false;
            this.AllStrNLabel.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.AllStrNLabel.Name = "AllStrNLabel";
            this.AllStrNLabel.Padding = new System.Windows.Forms.Padding(2);
            this.AllStrNLabel.Size = new System.Drawing.Size(150, 20);
            this.AllStrNLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // toolStripStatusLabel3
            //
            this.toolStripStatusLabel3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.All;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Padding = new System.Windows.Forms.Padding(2);
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(227, 20);
            this.toolStripStatusLabel3.Spring = true;
            this.toolStripStatusLabel3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            //
            // vScrollBar1
            //
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.Location = new System.Drawing.Point(525, 50);
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Size = new System.Drawing.Size(17, 142);
            this.vScrollBar1.TabIndex = 13;
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            //
            // KTextViewEdit
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.toolStrip1);
            this.Name = "KTextViewEdit";
            this.Size = new System.Drawing.Size(542, 217);
            this.Load += new System.EventHandler(this.KTextViewEdit_Load);
            this.MouseLeave += new System.EventHandler(this.KTextViewEdit_MouseLeave);
            this.MouseEnter += new System.EventHandler(this.KTextViewEdit_MouseEnter);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        //
        private int _CurScrIndex;
        /// <summary>
        /// Set by a left press inside the text area and cleared on release; OnMouseWheel reads it
        /// to keep extending the selection while the wheel scrolls during a drag.
        /// </summary>
        private bool _MouseLeft;
        /// <summary>
        /// Gate for the toolbar handlers: cleared while code sets combo values itself
        /// (ViewCurCharInfo, LoadViewObj, InitDrawRec, dropdown rebuilds) so those programmatic
        /// changes update defaults without restyling selected text or switching screens.
        /// </summary>
        private bool _RefCharInfo;
        /// <summary>
        /// Only Y is used: the pixel offset into _Draw_DrawBuf that appears at the top of the view;
        /// vScrollBarValSet mirrors it into the scroll bar.
        /// </summary>
        private Point _CurViewPos;
        /// <summary>
        /// Palette size taken from the DrawObj: 0 offers two colours, 1 four, 2 eight. It decides
        /// both the colour combo entries and how GetColValByIndex turns a combo index into a Color.
        /// </summary>
        private int _ColType;
        /// <summary>
        /// When false, OnKeyPress drops Enter and PasteClipStr drops line feeds, so rows only break
        /// by width.
        /// </summary>
        private bool _MulLine;
        /// <summary>
        /// _LineWidth is the wrap width: text area width minus 5, capped at DrawObj.OutScrBmpW; for
        /// a 525-pixel area and a 400-pixel output it is 400. _ViewWidth is the draw buffer width,
        /// starting equal and widened by DrawLineString for an oversized row.
        /// </summary>
        private int _LineWidth, _ViewWidth;
        /// <summary>
        /// Number of characters, including row-ending '\r', in the selection as counted by
        /// ComputerSelChar; ComputerCaretPos walks this many characters to find the selection end
        /// again after rows are rewrapped.
        /// </summary>
        private int _CurSelNum;
        /// <summary>
        /// Work row and column are the caret and the fixed anchor of a selection; End row and
        /// column are the moving end of a drag. The Old copies hold the end from the previous mouse
        /// step so DelStringHighlight can clear just the part the selection lost.
        /// </summary>
        private int _CurWorkRow, _CurEndRow, _CurEndRowOld;
        private int _CurWorkCol, _CurEndCol, _CurEndColOld;
        /// <summary>
        /// 0 means no selection, 1 means the end lies after the anchor, 2 means before it; the Old
        /// copy is the value from the previous mouse step.
        /// </summary>
        private int _CurSelSat, _CurSelSatOld;
        /// <summary>
        /// Pixel height for the current font, SizeInPoints times DpiX over 72; a 36-point font at
        /// 96 dpi gives 48. Used for empty rows and the caret on them.
        /// </summary>
        private int _CurFont_CartH;
        //
        public struct UserStru_Caret
        {
            /// <summary>
            /// Whether the caret should be visible; it is hidden while a selection is highlighted
            /// and shown again when the selection ends.
            /// </summary>
            public bool Caret_View;
            public int Caret_Width;
            public int Caret_Height;
            /// <summary>
            /// Position in control client coordinates, already including the text area offset, the
            /// scroll offset, the alignment shift and the vertical offset of the character before
            /// the caret.
            /// </summary>
            public int Caret_X;
            public int Caret_Y;
        }
        /// <summary>
        /// The caret wanted after the last layout change; ChangeCaretInfo applies it to the system
        /// caret.
        /// </summary>
        private UserStru_Caret _Draw_Caret;
        /// <summary>
        /// The caret last applied to Win32; ChangeCaretInfo compares against it so the caret is
        /// recreated only when its height changes and moved only when something differs.
        /// </summary>
        private UserStru_Caret _DrawOld_Caret;
        /// <summary>
        /// Fill colour for both bitmaps, black; it is also the colour made transparent in
        /// _Draw_DrawBuf and the background colour that drawing skips.
        /// </summary>
        private Color _ClientRec_Back;
        /// <summary>
        /// The text area in control coordinates: between toolStrip2 and statusStrip1, left of the
        /// scroll bar.
        /// </summary>
        private Rectangle _Draw_ClientRec;
        /// <summary>
        /// Same size as the text area; its Width and Height are used as the size of one visible
        /// page.
        /// </summary>
        private Rectangle _Draw_ViewRec;
        /// <summary>
        /// The part of _Draw_ViewBuf that Draw_ChangeRect copies to the screen, in view
        /// coordinates: the whole view, or a single row band after DrawLineString.
        /// </summary>
        private Rectangle _Draw_DrawRec;
        /// <summary>
        /// Text-area-sized snapshot of what is on screen; OnPaint and Draw_ChangeRect copy from it.
        /// </summary>
        private Bitmap _Draw_ViewBuf;
        /// <summary>
        /// Full laid-out text with rows at DrawObj.LinPos Y values, scrolled through by
        /// _CurViewPos; its height is rounded up to whole views by DrawAllString.
        /// </summary>
        private Bitmap _Draw_DrawBuf;
        /// <summary>
        /// The edited document. Its per-row LinPos, LinSize, CharStr and CharInfo must stay the
        /// same length, which AddNewLine and DeleteLine maintain; CharStr[r][c] is the character
        /// described by CharInfo[r][c].
        /// </summary>
        private DrawObj _Draw_Obj;
        /// <summary>
        /// Composition window settings for the IME, moved under the caret by SetImcCaretPos.
        /// </summary>
        private COMPOSITIONFORM _DrawImPos;
        /// <summary>
        /// Font given to newly typed or pasted characters; toolbar handlers replace it and
        /// ViewCurCharInfo syncs it from the character before the caret.
        /// </summary>
        private System.Drawing.Font _DrawFont;
        /// <summary>
        /// Colours for new characters, set from the colour combos through GetColValByIndex.
        /// </summary>
        private Color _Draw_FontCol, _Draw_BackCol;
        /// <summary>
        /// Current extra spacing; MeasureCharInfo adds it to each measured width and stores it in
        /// the character record.
        /// </summary>
        private int _CurWordSpac;
        private String _CurLanguage;
        /// <summary>
        /// UI strings by index: 0 to 7 name the colours in GetColNameByColVal order, 8 to 14 are
        /// labels and status prefixes, 15 to 33 are tooltips; at least 34 entries are needed.
        /// </summary>
        private String[] _CurLangInfo;
        //
        private String CurLanguage
        {
            get { return _CurLanguage; }
            set { _CurLanguage = value; }
        }
        //Constructor
        public KTextViewEdit()
        {
            // No designer components are registered, so Dispose finds nothing extra to release.
            components = null;
            // Buffers, the DrawObj, defaults and the caret are not set here; InitDrawRec does that
            // at Load or on the first resize, whichever comes first.
            InitializeComponent();
            //
            _MouseLeft = false;
        }
        //
        protected override void OnGotFocus(EventArgs e)
        {
            //
            _DrawOld_Caret.Caret_Width = _Draw_Caret.Caret_Width;
            _DrawOld_Caret.Caret_Height = _Draw_Caret.Caret_Height;
            _DrawOld_Caret.Caret_X = _Draw_Caret.Caret_X;
            _DrawOld_Caret.Caret_Y = _Draw_Caret.Caret_Y;
            //
            CreateCaret(this.Handle, IntPtr.Zero, _Draw_Caret.Caret_Width,_Draw_Caret.Caret_Height);
            SetCaretPos(_Draw_Caret.Caret_X, _Draw_Caret.Caret_Y);
            // With a selection showing the caret stays hidden.
            if (_Draw_Caret.Caret_View)
            {
                ShowCaret(this.Handle);
            }
            //
            base.OnGotFocus(e);
        }
        //
        protected override void OnLostFocus(EventArgs e)
        {
            // Hide before destroy so no inverted caret pixels are left on screen.
            HideCaret(this.Handle);
            DestroyCaret();
            //
            base.OnLostFocus(e);
        }

        //
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Arrows and Delete are handled here, without calling the base, so they edit text
            // instead of moving focus between controls; other keys go to the base as usual.
            bool ret = false;
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    MoveCaretPosByKey(keyData);
                    break;
                case Keys.Delete:
                    // Nothing to delete when the document is a single empty row.
                    if (_Draw_Obj.LinPos.Length > 1 || _Draw_Obj.CharStr[0].Length > 0)
                    {
                        // Argument 1 deletes forward, the character after the caret, or the
                        // selection if there is one.
                        DelCharInfo(1);
                        OutScrBmp();
                    }
                    // After a Delete, even a skipped one, the IME window, caret and changed screen
                    // area are brought up to date.
                    SetImcCaretPos();
                    break;
                default:
                    ret = base.ProcessDialogKey(keyData);
                    break;
            }
            return ret;
        }
        //
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            // Enter is ignored in single-line mode; every other key goes through the edit logic
            // and is marked handled.
            if ((_MulLine == false && e.KeyChar == '\r') == false)
            {
                /////////
                int LinesN = _Draw_Obj.LinPos.Length;
                // Enter is let through as a printable character so it is stored as '\r' that ends
                // its row; other control characters are treated as commands.
                if (e.KeyChar != '\r' && char.IsControl(e.KeyChar))
                {
                    // Character code 3 (Ctrl+C) copies, only with a selection.
                    if (e.KeyChar == 3)
                    {
                        if (_CurSelSat > 0)
                        {
                            CopySelString();
                        }
                    }
                    // Code 22 (Ctrl+V) first removes any selection, then pastes at the caret.
                    if (e.KeyChar == 22)
                    {
                        if (_CurSelSat > 0)
                        {
                            DelCharInfo(0);
                            OutScrBmp();
                        }
                        PasteClipStr();
                        OutScrBmp();
                    }
                    // Code 24 (Ctrl+X) copies and then deletes the selection.
                    if (e.KeyChar == 24)
                    {
                        if (_CurSelSat > 0)
                        {
                            CopySelString();
                        }
                        if (_CurSelSat > 0 && (LinesN > 1 || _Draw_Obj.CharStr[0].Length > 0))
                        {
                            DelCharInfo(0);
                            OutScrBmp();
                        }
                    }
                    // Code 8 (Backspace) deletes the selection or the character before the caret,
                    // unless the document is a single empty row.
                    if (e.KeyChar == 8)
                    {
                        if (LinesN > 1 || _Draw_Obj.CharStr[0].Length > 0)
                        {
                            DelCharInfo(0);
                            OutScrBmp();
                        }
                    }
                }
                else
                {
                    // At the very end of the document AddCharInfo appends and redraws one row;
                    // anywhere else InsertCharInfo inserts, rewraps from the caret row and
                    // redraws. The branch is chosen from the caret before any selection is
                    // removed.
                    if (_CurWorkRow == (LinesN - 1) && (_CurWorkCol == _Draw_Obj.CharStr[LinesN - 1].Length))
                    {
                        if (_CurSelSat > 0)
                        {
                            // Typed text replaces a selection: DelCharInfo removes it first and
                            // leaves the caret at its start.
                            DelCharInfo(0);
                        }
                        AddCharInfo(e.KeyChar);
                        OutScrBmp();
                    }
                    else
                    {
                        if (_CurSelSat > 0)
                        {
                            DelCharInfo(0);
                        }
                        InsertCharInfo(e.KeyChar);
                        OutScrBmp();
                    }
                }
                // Every handled key moves the IME window and caret and pushes the changed area to
                // the screen.
                SetImcCaretPos();
              /////////
            }
            // Marks the key as consumed, including an ignored Enter.
            e.Handled = true;
        }
        //
        protected override bool CanEnableIme
        {
            get
            {

                return ImeSupported;
            }
        }
        //
        private bool ImeSupported
        {
            get
            {
                // IME input is allowed unless DefaultImeMode is Disable.
                return !(DefaultImeMode == ImeMode.Disable);
            }
        }
        //
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Only the part of the invalidated area inside the text area is painted, copied from
            // _Draw_ViewBuf, which starts at the text area's top-left.
            Rectangle clip = e.ClipRectangle;
            clip.Intersect(_Draw_ClientRec);
            if (!clip.IsEmpty)
            {
                // Buffer coordinates are screen coordinates minus the text area origin: a clip at
                // (10, 60) with the area top at 50 reads buffer pixel (10, 10).
                Rectangle draw_buf = new Rectangle(clip.Left - _Draw_ClientRec.Left, clip.Top - _Draw_ClientRec.Top, clip.Width, clip.Height);
                e.Graphics.DrawImage(_Draw_ViewBuf, clip, draw_buf, GraphicsUnit.Pixel);
            }
        }
        //
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Buffers and wrapping depend on the control size, so they are rebuilt here.
            DrawRectChange();
        }
        //
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // Clears the active child so a toolbar combo last used no longer holds focus inside
            // this control.
            ActiveControl = null;
        }
        //
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Ends the drag state that OnMouseWheel uses.
            _MouseLeft = false;
        }
        //
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Presses outside the text area, such as on the toolbars, are ignored here.
            if (_Draw_ClientRec.Contains(e.Location))
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    _MouseLeft = true;
                    //
                    _CurSelSat = 0;
                    if (_CurSelSatOld > 0)
                    {
                        DelStringHighlight();
                        Draw_SelString();
                        Draw_ViewByCurViewPos();
                    }
                    _Draw_Caret.Caret_View = true;
                    //
                    Point CurPos = GetCharXYByCursor(e.Location);
                    _CurWorkCol = CurPos.X;
                    _CurWorkRow = CurPos.Y;
                    // Collapse the selection end and its Old copy onto the caret so a following
                    // drag starts from here.
                    _CurEndRow = _CurWorkRow;
                    _CurEndCol = _CurWorkCol;
                    _CurEndRowOld = _CurEndRow;
                    _CurEndColOld = _CurEndCol;
                    _CurSelSatOld = 0;
                    SetCaretPosByRowCol();
                    // Toolbar shows the formatting of the character before the caret, which also
                    // becomes the format for new typing.
                    ViewCurCharInfo(_CurWorkRow, _CurWorkCol);
                }
            }
        }
        //
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Runs on any move with the left button held; the press that started it normally set
            // the anchor.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                Point CurPos = GetCharXYByCursor(e.Location);
                // Work is done only when the pointer crosses into a different character position.
                if (_CurEndCol != CurPos.X || _CurEndRow != CurPos.Y)
                {
                    _CurEndCol = CurPos.X;
                    _CurEndRow = CurPos.Y;
                    // Direction relative to the anchor: later row or later column gives 1, earlier
                    // gives 2, same spot 0. With the anchor at row 2 column 5, an end at row 2
                    // column 3 gives 2.
                    if (_CurEndRow > _CurWorkRow)
                    {
                        _CurSelSat = 1; 
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        if (_CurEndCol > _CurWorkCol)
                        {
                            _CurSelSat = 1; 
                        }
                        else if (_CurEndCol == _CurWorkCol)
                        {
                            _CurSelSat = 0;
                        }
                        else
                        {
                            _CurSelSat = 2; 
                        }
                    }
                    else
                    {
                        _CurSelSat = 2; 
                    }
                    //
                    if (_CurSelSatOld > 0)
                    {
                        DelStringHighlight();
                    }
                    if (_CurSelSat > 0)
                    {
                        SelStringHighlight();
                    }
                    //
                    if (_CurSelSatOld > 0 || _CurSelSat > 0)
                    {
                        Draw_SelString();
                        SetViewPosBySel();
                        Draw_ViewByCurViewPos();
                    }
                    //
                    if (_CurSelSat > 0)
                    {
                        if (_Draw_Caret.Caret_View == true)
                        {
                            HideCaret(this.Handle);
                            _Draw_Caret.Caret_View = false;
                        }
                        ComputerSelChar();
                    }
                    else
                    {
                        if (_Draw_Caret.Caret_View == false)
                        {
                            ShowCaret(this.Handle);
                            _Draw_Caret.Caret_View = true;
                        }
                    }
                    // The current end becomes the Old end that the next step's diff is measured
                    // against.
                    _CurSelSatOld = _CurSelSat;
                    _CurEndRowOld = _CurEndRow;
                    _CurEndColOld = _CurEndCol;
                    ViewCurCharInfo(_CurEndRow, _CurEndCol);
                }
            }
        }
        //
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Wheel up moves the view up by SmallChange, stopping at 0: Value 30 with SmallChange
            // 50 becomes 0.
            if (e.Delta > 0)
            {
                if (vScrollBar1.Value > 0)
                {
                    if (vScrollBar1.Value > vScrollBar1.SmallChange)
                    {
                        vScrollBar1.Value = vScrollBar1.Value - vScrollBar1.SmallChange;
                    }
                    else
                    {
                        vScrollBar1.Value = 0;
                    }
                    _CurViewPos.Y = vScrollBar1.Value;
                    Draw_ViewByCurViewPos();
                    SetCaretPosByRowCol();
                }
            }
            else
            {
                // Wheel down moves by SmallChange, stopping at Maximum, then redraws and moves the
                // caret with the content.
                if (vScrollBar1.Value < vScrollBar1.Maximum)
                {
                    if (vScrollBar1.Value + vScrollBar1.SmallChange < vScrollBar1.Maximum)
                    {
                        vScrollBar1.Value = vScrollBar1.Value + vScrollBar1.SmallChange;
                    }
                    else
                    {
                        vScrollBar1.Value = vScrollBar1.Maximum;
                    }
                    _CurViewPos.Y = vScrollBar1.Value;
                    Draw_ViewByCurViewPos();
                    SetCaretPosByRowCol();
                }
            }
            // During a drag the wheel also extends the selection to the character now under the
            // pointer, with the same steps as OnMouseMove.
            if (_MouseLeft)
            {
                if (_Draw_ClientRec.Contains(e.Location))
                {
                    Point CurPos = GetCharXYByCursor(e.Location);
                    if (_CurEndCol != CurPos.X || _CurEndRow != CurPos.Y)
                    {
                        _CurEndCol = CurPos.X;
                        _CurEndRow = CurPos.Y;
                        if (_CurEndRow > _CurWorkRow)
                        {
                            _CurSelSat = 1; 
                        }
                        else if (_CurEndRow == _CurWorkRow)
                        {
                            if (_CurEndCol > _CurWorkCol)
                            {
                                _CurSelSat = 1; 
                            }
                            else if (_CurEndCol == _CurWorkCol)
                            {
                                _CurSelSat = 0; 
                            }
                            else
                            {
                                _CurSelSat = 2; 
                            }
                        }
                        else
                        {
                            _CurSelSat = 2; 
                        }
                        //
                        if (_CurSelSatOld > 0)
                        {
                            DelStringHighlight();
                        }
                        if (_CurSelSat > 0)
                        {
                            SelStringHighlight();
                        }
                        //
                        if (_CurSelSatOld > 0 || _CurSelSat > 0)
                        {
                            Draw_SelString();
                            SetViewPosBySel();
                            Draw_ViewByCurViewPos();
                        }
                        //
                        if (_CurSelSat > 0)
                        {
                            if (_Draw_Caret.Caret_View == true)
                            {
                                HideCaret(this.Handle);
                                _Draw_Caret.Caret_View = false;
                            }
                            ComputerSelChar();
                        }
                        else
                        {
                            if (_Draw_Caret.Caret_View == false)
                            {
                                ShowCaret(this.Handle);
                                _Draw_Caret.Caret_View = true;
                            }
                        }
                        _CurSelSatOld = _CurSelSat;
                        _CurEndRowOld = _CurEndRow;
                        _CurEndColOld = _CurEndCol;
                        ViewCurCharInfo(_CurEndRow, _CurEndCol);
                    }
                }
            }
        }
        //Load Edit Object From DrawObj
        public bool LoadViewObj(DrawObj EditObj)
        {
            // The caller's DrawObj is edited in place; later edits change it directly.
            _Draw_Obj = EditObj;
            //
            _MulLine = _Draw_Obj.MulLine;
            // Wrap width is the text area width minus a 5-pixel border, capped at the output
            // bitmap width.
            _LineWidth = _Draw_ClientRec.Width - 5; //BorderPix
            if (_Draw_Obj.OutScrBmpW < _LineWidth)
            {
                _LineWidth = _Draw_Obj.OutScrBmpW;
            }
            _ViewWidth = _LineWidth;
            //Clearning Char Sat
            for (int i = 0; i < _Draw_Obj.LinPos.Length; i++)
            {
                // Clears any leftover selection flags so no stale highlight is drawn.
                DrawObj.CharStruct[] CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[i];
                for (int j = 0; j < CharStructs.Length; j++)
                {
                    CharStructs[j].SelSat = 0;
                }
            }
            // Stops the toolbar handlers from applying the values set below to the text.
            _RefCharInfo = false;
            LineSpaceCmb.Items.Add("0");
            ViewScrCmb.Text = "1";
            //Setting Char Col
            SelFontCol.Items.Clear();
            SelBackCol.Items.Clear();
            // Rebuild the colour combos for the palette size given by the DrawObj; entries are
            // looked up by the same indices as GetColValByIndex.
            _ColType = EditObj.ColType;
            if (_ColType == 0)
            {
                SelFontCol.Items.Add(_CurLangInfo[0]);
                SelFontCol.Items.Add(_CurLangInfo[7]);
                SelBackCol.Items.Add(_CurLangInfo[0]);
                SelBackCol.Items.Add(_CurLangInfo[7]);
            }
            else if (_ColType == 1)
            {
                SelFontCol.Items.Add(_CurLangInfo[0]);
                SelFontCol.Items.Add(_CurLangInfo[1]);
                SelFontCol.Items.Add(_CurLangInfo[3]);
                SelFontCol.Items.Add(_CurLangInfo[7]);
                //
                SelBackCol.Items.Add(_CurLangInfo[0]);
                SelBackCol.Items.Add(_CurLangInfo[1]);
                SelBackCol.Items.Add(_CurLangInfo[3]);
                SelBackCol.Items.Add(_CurLangInfo[7]);
            }
            else if (_ColType == 2)
            {
                SelFontCol.Items.Add(_CurLangInfo[0]);
                SelFontCol.Items.Add(_CurLangInfo[1]);
                SelFontCol.Items.Add(_CurLangInfo[2]);
                SelFontCol.Items.Add(_CurLangInfo[3]);
                SelFontCol.Items.Add(_CurLangInfo[4]);
                SelFontCol.Items.Add(_CurLangInfo[5]);
                SelFontCol.Items.Add(_CurLangInfo[6]);
                SelFontCol.Items.Add(_CurLangInfo[7]);
                //
                SelBackCol.Items.Add(_CurLangInfo[0]);
                SelBackCol.Items.Add(_CurLangInfo[1]);
                SelBackCol.Items.Add(_CurLangInfo[2]);
                SelBackCol.Items.Add(_CurLangInfo[3]);
                SelBackCol.Items.Add(_CurLangInfo[4]);
                SelBackCol.Items.Add(_CurLangInfo[5]);
                SelBackCol.Items.Add(_CurLangInfo[6]);
                SelBackCol.Items.Add(_CurLangInfo[7]);
            }
            // Default to entry 0 for text and entry 7 for background, the names GetColNameByColVal
            // gives Red and Black.
            SelFontCol.Text = _CurLangInfo[0];
            SelBackCol.Text = _CurLangInfo[7];
            //
            toolStripButton7.Checked = false;
            toolStripButton8.Checked = false;
            toolStripButton9.Checked = false;
            if (_Draw_Obj.LinSat == 0)
            {
                toolStripButton7.Checked = true;
            }
            if (_Draw_Obj.LinSat == 1)
            {
                toolStripButton8.Checked = true;
            }
            if (_Draw_Obj.LinSat == 2)
            {
                toolStripButton9.Checked = true;
            }
            //
            toolStripButton10.Checked = false;
            toolStripButton11.Checked = false;
            toolStripButton12.Checked = false;
            if (_Draw_Obj.RowScrSat == 0)
            {
                toolStripButton10.Checked = true;
            }
            if (_Draw_Obj.RowScrSat == 1)
            {
                toolStripButton11.Checked = true;
            }
            if (_Draw_Obj.RowScrSat == 2)
            {
                toolStripButton12.Checked = true;
            }
            //
            WordSpaceCmb.Text = "0";
            LineSpaceCmb.Text = Convert.ToString(_Draw_Obj.LineSpac);
            //
            _RefCharInfo = true;
            //
            _CurSelSat = 0;
            _CurSelSatOld = 0;
            _CurSelNum = 0;
            //
            _CurViewPos = new Point(0, 0);
            _CurWorkRow = 0;
            _CurWorkCol = 0;
            _CurScrIndex = 0;
            //
            Rest_RangeCharInfo(0);
            DrawAllString(0);
            Draw_ViewByCurViewPos();
            SetCaretPosByRowCol();
            OutScrBmp();
            //
            return true;
        }
        //Load Current Language Information
        public bool LoadLanguageInfo(String[] LangInfo)
        {
            // Arrays shorter than 34 are rejected with false and nothing changes.
            if (LangInfo.Length >= 34)
            {
                //
                _CurLangInfo = new String[LangInfo.Length];
                for (int i = 0; i < LangInfo.Length; i++)
                {
                    _CurLangInfo[i] = LangInfo[i];
                }
                //
                toolStripLabel1.Text = _CurLangInfo[8];
                toolStripLabel2.Text = _CurLangInfo[9];
                toolStripLabel3.Text = _CurLangInfo[10];
                toolStripLabel4.Text = _CurLangInfo[11];
                AllPageLabel.Text = _CurLangInfo[12];
                AllStrNLabel.Text = _CurLangInfo[13];
                toolStripStatusLabel3.Text = _CurLangInfo[14];
                //
                toolStripButton1.ToolTipText = _CurLangInfo[15];
                toolStripButton2.ToolTipText = _CurLangInfo[16];
                toolStripButton3.ToolTipText = _CurLangInfo[17];
                //
                WordSpaceCmb.ToolTipText = _CurLangInfo[18];
                LineSpaceCmb.ToolTipText = _CurLangInfo[19];
                ViewScrCmb.ToolTipText = _CurLangInfo[20];
                SysFontNameCmb.ToolTipText = _CurLangInfo[21];
                SelFontSize.ToolTipText = _CurLangInfo[22];
                SelFontCol.ToolTipText = _CurLangInfo[23];
                SelBackCol.ToolTipText = _CurLangInfo[24];
                toolStripButton4.ToolTipText = _CurLangInfo[25];
                toolStripButton5.ToolTipText = _CurLangInfo[26];
                toolStripButton6.ToolTipText = _CurLangInfo[27];
                toolStripButton7.ToolTipText = _CurLangInfo[28];
                toolStripButton8.ToolTipText = _CurLangInfo[29];
                toolStripButton9.ToolTipText = _CurLangInfo[30];
                toolStripButton10.ToolTipText = _CurLangInfo[31];
                toolStripButton11.ToolTipText = _CurLangInfo[32];
                toolStripButton12.ToolTipText = _CurLangInfo[33];
                //
                return true;
            }
            else
            {
                // No strings are applied when the array is too short.
                return false;
            }
        }
        //OutBmpChange
        public delegate void TextInfoChange(Bitmap ScrBmp);
        public event TextInfoChange StrInfoChange;
        private void OutScrBmp()
        {
            // With a subscriber the DrawObj renders the screen numbered _CurScrIndex into a new
            // bitmap, which is passed to the event; without one it is only asked to refresh its
            // screen data.
            if(StrInfoChange != null)
            {
                Bitmap ScrBmp = null;       //GetScrBmpInfo生成
                _Draw_Obj.GetScrBmpInfo(ref ScrBmp, _CurScrIndex);
                StrInfoChange(ScrBmp);

            }
            else
            {
                _Draw_Obj.RefreshScrInfo();
            }
            // If edits shrank the screen count below the current screen, go back to screen 1; the
            // gate keeps the combo handler from rendering again. With 2 screens and index 2, 3 > 2
            // triggers the reset.
            if (_CurScrIndex + 1 > _Draw_Obj.AllPageN)
            {
                _CurScrIndex = 0;
                _RefCharInfo = false;
                ViewScrCmb.SelectedItem = "1";
                _RefCharInfo = true;
            }

            // Status text is the language prefix plus the current count.
            AllPageLabel.Text = _CurLangInfo[12] + Convert.ToString(_Draw_Obj.AllPageN);
            AllStrNLabel.Text = _CurLangInfo[13] + Convert.ToString(_Draw_Obj.AllStrNum); 
        }
        //InitDrawRec
        private void InitDrawRec()
        {
            // One-time setup used when no DrawObj exists: layout rectangles, default strings,
            // fonts, toolbar lists, caret and buffers.
            _CurViewPos = new Point(0, 0);
            // With the designer sizes (control 542 by 217, toolStrip2 bottom 50, status strip top
            // 192, scroll bar 17 wide) this gives (0, 50, 525, 142).
            _Draw_ClientRec = new Rectangle(0, toolStrip2.Bottom, this.Width - vScrollBar1.Width, statusStrip1.Top - toolStrip2.Bottom);
            _Draw_ViewRec = new Rectangle(_Draw_ClientRec.X, _Draw_ClientRec.Y, _Draw_ClientRec.Width, _Draw_ClientRec.Height);
            _Draw_DrawRec = new Rectangle(_Draw_ClientRec.X, _Draw_ClientRec.Y, _Draw_ClientRec.Width, _Draw_ClientRec.Height);
            //
            _CurLangInfo = new String[34];
            _CurLangInfo[0] = "红（0）";
            _CurLangInfo[1] = "绿（255）";
            _CurLangInfo[2] = "蓝（255）";
            _CurLangInfo[3] = "黄（255）";
            _CurLangInfo[4] = "青（255）";
            _CurLangInfo[5] = "粉（255）";
            _CurLangInfo[6] = "土黄（255）";
            _CurLangInfo[7] = "黑（0）";
            //
            _CurLangInfo[8] = "选项";
            _CurLangInfo[9] = "字间距";
            _CurLangInfo[10] = "屏幕";
            _CurLangInfo[11] = "行间距";
            _CurLangInfo[12] = "显示屏数=";
            _CurLangInfo[13] = "总行数=";
            _CurLangInfo[14] = "制作人：示例团队";
            _CurLangInfo[15] = "字符方向（向左/向右/向上/向下/）";
            _CurLangInfo[16] = "行间排序（顺序/向下/反向）";
            _CurLangInfo[17] = "屏幕上下滚动方式（正常滚动/闪烁滚动/中部停止/静止不动）";
            _CurLangInfo[18] = "字符间距（0-110像素）";
            _CurLangInfo[19] = "行间距（单位：半个字高）";
            _CurLangInfo[20] = "当前屏数/总屏数";
            _CurLangInfo[21] = "系统当前字体";
            _CurLangInfo[22] = "字号";
            _CurLangInfo[23] = "字符颜色";
            _CurLangInfo[24] = "屏幕背景颜色";
            _CurLangInfo[25] = "加粗";
            _CurLangInfo[26] = "斜体";
            _CurLangInfo[27] = "下划线";
            _CurLangInfo[28] = "横排：左对齐";
            _CurLangInfo[29] = "横排：居中对齐";
            _CurLangInfo[30] = "横排：右对齐";
            _CurLangInfo[31] = "纵排：左对齐";
            _CurLangInfo[32] = "纵排：居中对齐";
            _CurLangInfo[33] = "纵排：右对齐";

            //
            _Draw_Obj = new DrawObj();
            //
            _MulLine = _Draw_Obj.MulLine;
            // For a 525-pixel text area the wrap width is 520.
            _LineWidth = _Draw_ClientRec.Width - 5; //BorderPix
            _ViewWidth = _LineWidth;
            _CurWordSpac = 0;
            // New text defaults to red on black in a 12-point face, though the font size combo
            // below replaces the size.
            _ClientRec_Back = Color.Black;
            _Draw_FontCol = Color.Red;
            _Draw_BackCol = Color.Black;
            _DrawFont = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular);
            // Pixel height of the default font: 12 points at 96 dpi is 12 × 96 / 72 = 16. This
            // Graphics is not disposed here.
            _CurFont_CartH = Convert.ToInt32((_DrawFont.SizeInPoints * this.CreateGraphics().DpiX / 72));
            _CurScrIndex = 0;
            //
            _CurWorkRow = 0;
            _CurWorkCol = 0;
            //
            _RefCharInfo = false;
            //
            bool isHaveSimSun = false;
            // Every installed family goes into the font combo.
            System.Drawing.Text.InstalledFontCollection fonts = new System.Drawing.Text.InstalledFontCollection();
            foreach (System.Drawing.FontFamily font in fonts.Families)
            {
                SysFontNameCmb.Items.Add(font.Name);
                // Families whose name for language identifier 0 starts in the CJK unified
                // ideograph range U+4E00 to U+9FA5 also get an "@" entry; a Font made from an "@"
                // name reports GdiVerticalFont, which the measure and draw code rotate for.
                char[] cs = font.GetName(0).ToCharArray();
                if (cs[0] >= 19968 && cs[0] <= 40869)
                {
                    SysFontNameCmb.Items.Add("@" + font.Name);
                }
                if (font.Name == "宋体")
                {
                    isHaveSimSun = true;
                }
            }
            // Selecting an item raises the font handler, which with _RefCharInfo still false only
            // rebuilds _DrawFont and its caret height.
            if (isHaveSimSun == true)
            {
                SysFontNameCmb.Text = "宋体";
            }
            else
            {
                SysFontNameCmb.SelectedIndex = 0;
            }
            //Add Sysfont size to ToolBar
            for (int i = 5; i < 150; i++)
            {
                SelFontSize.Items.Add(Convert.ToString(i));
            }
            // This selection runs the size handler, so new text actually starts at 36 points; at
            // 96 dpi _CurFont_CartH becomes 48.
            SelFontSize.Text = "36";
            //Add ViewScreen to ToolarBar
            ViewScrCmb.Items.Add("1");
            ViewScrCmb.Text = "1";
            //Add Char Color Sat 
            _ColType = 0;
            SelFontCol.Items.Add(_CurLangInfo[0]);
            SelFontCol.Items.Add(_CurLangInfo[7]);
            SelFontCol.Text = _CurLangInfo[0];
            SelBackCol.Items.Add(_CurLangInfo[0]);
            SelBackCol.Items.Add(_CurLangInfo[7]);
            SelBackCol.Text = _CurLangInfo[7];
            //
            for (int i = 0; i < 100; i++)
            {
                WordSpaceCmb.Items.Add(Convert.ToString(i));
            }
            WordSpaceCmb.Text = "0";
            for (int i = 0; i < 100; i++)
            {
                LineSpaceCmb.Items.Add(Convert.ToString(i));
            }
            LineSpaceCmb.Text = "0";
            //
            _RefCharInfo = true;
            //Define New Draw Caret
            _Draw_Caret.Caret_View = true;
            _Draw_Caret.Caret_X = _Draw_ClientRec.Left;
            _Draw_Caret.Caret_Y = _Draw_ClientRec.Top;
            _Draw_Caret.Caret_Height = _CurFont_CartH;
            _Draw_Caret.Caret_Width = 1;
            // IME window placed 10 pixels below the caret top; SetImcCaretPos keeps that offset.
            _DrawImPos = new COMPOSITIONFORM();
            _DrawImPos.dwStyle = 0; //not cf_defaultpos
            _DrawImPos.ptCurrentPos.X = _Draw_Caret.Caret_X;
            _DrawImPos.ptCurrentPos.Y = _Draw_Caret.Caret_Y + 10;
            _DrawImPos.rcArea.Bottom = 10;
            _DrawImPos.rcArea.Top = 10;
            _DrawImPos.rcArea.Left = 10;
            _DrawImPos.rcArea.Right = 10;
            //
            vScrollBar1.Maximum = 0;
            //
            _Draw_DrawBuf = new System.Drawing.Bitmap(_LineWidth, _Draw_ClientRec.Height);
            _Draw_DrawBuf.MakeTransparent(System.Drawing.Color.Black);
            _Draw_ViewBuf = new System.Drawing.Bitmap(_Draw_ClientRec.Width, _Draw_ClientRec.Height);
            //
            Graphics g = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
            g.Clear(_ClientRec_Back);
            g.Dispose();
            g = System.Drawing.Graphics.FromImage(_Draw_ViewBuf);
            g.Clear(_ClientRec_Back);
            g.Dispose();

        }
        //Change Rect
        private void DrawRectChange()
        {
            // A resize can come before Load, so setup happens on whichever comes first.
            if (_Draw_Obj == null)
            {
                InitDrawRec();
            }
            // Recompute the text area from the current positions of the strips and scroll bar.
            _Draw_ClientRec = new Rectangle(0, toolStrip2.Bottom, this.Width - vScrollBar1.Width, statusStrip1.Top - toolStrip2.Bottom);
            _Draw_ViewRec = new Rectangle(_Draw_ClientRec.X, _Draw_ClientRec.Y, _Draw_ClientRec.Width, _Draw_ClientRec.Height);
            _Draw_DrawRec = new Rectangle(_Draw_ClientRec.X, _Draw_ClientRec.Y, _Draw_ClientRec.Width, _Draw_ClientRec.Height);
            //
            _LineWidth = _Draw_ClientRec.Width - 5; //BorderPix
            if (_Draw_Obj.OutScrBmpW < _LineWidth)
            {
                _LineWidth = _Draw_Obj.OutScrBmpW;
            }
            _ViewWidth = _LineWidth;
            //
            _Draw_DrawBuf.Dispose();
            _Draw_ViewBuf.Dispose();
            _Draw_DrawBuf = new System.Drawing.Bitmap(_LineWidth, _Draw_ClientRec.Height);
            _Draw_DrawBuf.MakeTransparent(System.Drawing.Color.Black);
            _Draw_ViewBuf = new System.Drawing.Bitmap(_Draw_ClientRec.Width, _Draw_ClientRec.Height);
            //
            Graphics g = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
            g.Clear(_ClientRec_Back);
            g.Dispose();
            g = System.Drawing.Graphics.FromImage(_Draw_ViewBuf);
            g.Clear(_ClientRec_Back);
            g.Dispose();
            //
            Rest_RangeCharInfo(0);
            // Rows may have moved, so the selection end is found again by counting _CurSelNum
            // characters from its start.
            if (_CurSelSat > 0)
            {
                ComputerCaretPos();
            }
            // Redraw everything and show the top of the current view.
            DrawAllString(0);
            Draw_ViewByCurViewPos();
        }
        //
        private void KTextViewEdit_Load(object sender, EventArgs e)
        {
            // Set up defaults if no resize has done so yet.
            if (_Draw_Obj == null)
            {
                InitDrawRec();
            }
        }
        //Add Char At End
        private void AddCharInfo(Char AddChar)
        {
            int CharInfoLen;
            // Appends a character at the end of the last row; callers use this only when the caret
            // is at the very end of the document.
            DrawObj.CharStruct[] CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
            DrawObj.CharStruct TempStr;
            //
            TempStr = new DrawObj.CharStruct();
            TempStr.SelSat = 0;
            TempStr.Back_Col = _Draw_BackCol;
            TempStr.Char_Col = _Draw_FontCol;
            TempStr.Char_Font = _DrawFont;
            //
            CharInfoLen = CharInfo.Length;
            //新字符接在最末字符之后
            TempStr.BackRect = new System.Drawing.Rectangle(CharInfoLen > 0 ? CharInfo[CharInfoLen - 1].BackRect.Right : 0, 0, 0, 0);
            // Size the character with its own font and the current word spacing.
            MeasureCharInfo(ref TempStr, Convert.ToString(AddChar));
            //超出行宽时换到新行
            if (CharInfoLen > 0 && AddChar != '\r' && TempStr.BackRect.Right > _LineWidth)
            {
                // When the character would overflow a non-empty row it starts a new row; an empty
                // row takes it regardless, so a character wider than the row still finds a place,
                // and '\r' never moves here.
                AddNewLine();
                _CurWorkRow++;
                // New row sits below the previous one: previous Y 0, height 48, spacing 4 gives Y
                // 52.
                _Draw_Obj.LinPos[_CurWorkRow] = new Point(0, _Draw_Obj.LinPos[_CurWorkRow - 1].Y + _Draw_Obj.LinSize[_CurWorkRow - 1].Height + _Draw_Obj.LineSpac);
                CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                CharInfoLen = 0;
                // Move the character to X 0 of the new row.
                TempStr.RingRect.Offset(-TempStr.BackRect.Left, 0);
                TempStr.BackRect.Offset(-TempStr.BackRect.Left, 0);
            }
            TempStr.DrawPos = new System.Drawing.Point(TempStr.BackRect.X, TempStr.BackRect.Y);
            // Grow the row array by one and store the character at the end, keeping CharStr in
            // step.
            Array.Resize(ref CharInfo, CharInfoLen + 1);
            CharInfo.SetValue(TempStr, CharInfoLen);
            _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
            _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow] + Convert.ToString(AddChar);
            // Row width is the right edge of the new last character; row height is the tallest
            // character so far, or the character's own height on a fresh row.
            if (CharInfoLen == 0)
            {
                _Draw_Obj.LinSize[_CurWorkRow] = new Size(TempStr.BackRect.Right, TempStr.BackRect.Height);
            }
            else
            {
                _Draw_Obj.LinSize[_CurWorkRow] = new Size(TempStr.BackRect.Right, Math.Max(_Draw_Obj.LinSize[_CurWorkRow].Height, TempStr.BackRect.Height));
            }
            // Caret goes after the new character.
            _CurWorkCol = CharInfoLen + 1;
            //回车结束本行,再开一空行
            if (AddChar == '\r')
            {
                // The '\r' stays as the last character of its row and a new empty row follows, at
                // the default caret height, with the caret at its start.
                AddNewLine();
                _CurWorkRow++;
                _CurWorkCol = 0;
                _Draw_Obj.LinPos[_CurWorkRow] = new Point(0, _Draw_Obj.LinPos[_CurWorkRow - 1].Y + _Draw_Obj.LinSize[_CurWorkRow - 1].Height + _Draw_Obj.LineSpac);
                _Draw_Obj.LinSize[_CurWorkRow] = new Size(0, _CurFont_CartH);
            }
            // Typing ends any selection. Then the caret is placed before DrawLineString, which may
            // scroll and move it up, and only the caret row is drawn.
            if (_CurSelSat > 0)
            {
                _CurSelSat = 0;
                _CurSelSatOld = 0;
            }
            //先定光标,滚动时DrawLineString会移动它
            SetCaretPosByRowCol();
            //
            DrawLineString(_Draw_Obj.CharStr[_CurWorkRow], (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow]);
        }
        //Insert Char Info
        private void InsertCharInfo(Char AddChar)
        {
            // Inserts a character at the caret anywhere in the text, then rewraps and redraws from
            // the caret row.
            int CharInfoLen, i;
            int AddX = 0;
            int AddY = 0;
            DrawObj.CharStruct[] CharInfo = null;
            DrawObj.CharStruct TempStr;
            //
            //
            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
            // New character takes the current font and colours.
            TempStr = new DrawObj.CharStruct();
            TempStr.SelSat = 0;
            TempStr.Back_Col = _Draw_BackCol;
            TempStr.Char_Col = _Draw_FontCol;
            TempStr.Char_Font = _DrawFont;
            //
            CharInfoLen = CharInfo.Length;
            //求新字符坐标
            if (_CurWorkCol > 0)
            {
                // It starts where the character before the caret ends.
                TempStr.BackRect = new System.Drawing.Rectangle(CharInfo[_CurWorkCol - 1].BackRect.Right, 0, 0, 0);
            }
            else
            {
                // At column 0 it starts at X 0.
                TempStr.BackRect = new System.Drawing.Rectangle(0, 0, 0, 0);
            }
            // Measure, then keep the draw position at the background rectangle's origin.
            MeasureCharInfo(ref TempStr, Convert.ToString(AddChar));
            TempStr.DrawPos = new System.Drawing.Point(TempStr.BackRect.X, TempStr.BackRect.Y);
            //
            AddX = TempStr.BackRect.Width;
            // Caret column moves past the new character before the shift so the loop bound is
            // right.
            _CurWorkCol++;
            Array.Resize(ref CharInfo, CharInfoLen + 1);
            //
            for (i = CharInfoLen; i >= _CurWorkCol; i--)
            {
                // From the end backwards, each character after the caret moves one slot right and
                // AddX pixels right. Row "abc" with caret at 1 and 'x' 10 wide: slots 2 and 1 move
                // to 3 and 2, then 'x' goes to slot 1, giving "axbc".
                CharInfo[i - 1].DrawPos.Offset(AddX, 0);
                CharInfo[i - 1].RingRect.Offset(AddX, 0);
                CharInfo[i - 1].BackRect.Offset(AddX, 0);
                CharInfo.SetValue(CharInfo[i - 1], i);
            }
            // Store the new character in the gap and insert it into the row string at the same
            // index.
            CharInfo.SetValue(TempStr, _CurWorkCol - 1);
            _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
            // These offsets are temporary: the rewrap next recomputes every position from row
            // widths.
            _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Insert(_CurWorkCol - 1, Convert.ToString(AddChar));
            //
            Rest_RangeCharInfo(_CurWorkRow);
            //
            DrawAllString(_CurWorkRow);
            //
            if (AddChar == '\r')
            {
                // After '\r' the rewrap starts a new row with the text that followed, so the caret
                // goes to the start of that row.
                _CurWorkRow++;
                _CurWorkCol = 0;
                TempStr.RingRect.Offset(-TempStr.BackRect.Left, 0);
                TempStr.BackRect.Offset(-TempStr.BackRect.Left, 0);
            }
            else
            {
                // If, by the positions from before the rewrap, the new character ends past the
                // wrap width, it has been moved to the start of the next row and the caret follows
                // it to column 1.
                if (_CurWorkCol > 1 && CharInfo[_CurWorkCol - 1].BackRect.Right > _LineWidth)
                {
                    // Take that row's first record so the caret is computed from its new position.
                    _CurWorkRow++;
                    _CurWorkCol = 1;
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                    TempStr.BackRect = CharInfo[_CurWorkCol - 1].BackRect;
                }
            }
            //
            Draw_ViewByCurViewPos();
            //
            _Draw_Caret.Caret_X = _Draw_ClientRec.Left + TempStr.BackRect.Right;
            // Caret top is the row Y plus the character top minus the scroll offset, in control
            // coordinates.
            _Draw_Caret.Caret_Y = _Draw_ClientRec.Top + _Draw_Obj.LinPos[_CurWorkRow].Y + TempStr.BackRect.Top - _CurViewPos.Y;
            _Draw_Caret.Caret_Height = TempStr.BackRect.Height;
            //
            if (TempStr.PosSat == 0)
            {
                // Characters whose PosSat is 0 are pushed down by 0.86 of the slack in the row:
                // row 48 high and character 24 high gives 24 × 0.86 = 20.64, rounded to 21.
                AddY = Convert.ToInt32((_Draw_Obj.LinSize[_CurWorkRow].Height - TempStr.BackRect.Height) * VerAlig_But);
                _Draw_Caret.Caret_Y += AddY;
            }
            //
            if (_Draw_Obj.LinSat == 1)
            {
                // Same alignment shift the drawing uses: centred adds half the free width,
                // right-aligned adds all of it.
                AddX = (_LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width) / 2;
            }
            else if (_Draw_Obj.LinSat == 2)
            {
                AddX = _LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width;
            }
            _Draw_Caret.Caret_X += AddX;
            // Inserting ends any selection.
            if (_CurSelSat > 0)
            {
                _CurSelSat = 0;
                _CurSelSatOld = 0;
            }
        }
        //
        private void DelCharInfo(int DelDir)
        {
            // Deletes the selection if there is one; otherwise DelDir 0 removes the character
            // before the caret and any other value the one after it. Then it rewraps and redraws
            // from the caret row and places the caret.
            int CharInfoLen = 0;
            int i, j;
            int AddX = 0;
            int AddY = 0;
            DrawObj.CharStruct[] CharInfo = null;
            // Index of the last row before anything is deleted.
            int LineRowNum = _Draw_Obj.LinPos.Length - 1;
            //
            if (_CurSelSat > 0)
            {
                // Selection within one row.
                if (_CurEndRow == _CurWorkRow)
                {
                    i = Math.Min(_CurEndCol, _CurWorkCol);
                    j = Math.Max(_CurEndCol, _CurWorkCol);
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                    CharInfoLen = CharInfo.Length;
                    // The whole row is selected and it does not end with '\r', so the row itself
                    // may be removed rather than emptied.
                    if (j - i == CharInfoLen && _Draw_Obj.CharStr[_CurWorkRow].Substring(CharInfoLen - 1, 1) != "\r")
                    {
                        // Rows other than the first and last are removed outright.
                        if (_CurWorkRow > 0 && _CurWorkRow != LineRowNum)
                        {
                            DeleteLine(_CurWorkRow);
                        }
                        // The caret moves to the end of the previous row if that row ran on by
                        // wrapping; after a '\r' it stays at column 0 of the row now at this
                        // index.
                        if (_CurWorkRow > 0 && _CurWorkRow != LineRowNum)
                        {
                            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow - 1];
                            CharInfoLen = CharInfo.Length;
                            if (_Draw_Obj.CharStr[_CurWorkRow - 1].Substring(CharInfoLen - 1, 1) != "\r")
                            {
                                _CurWorkRow--;
                                _CurWorkCol = CharInfoLen;
                            }
                            else
                            {
                                _CurWorkCol = 0;
                            }
                        }
                        else
                        {
                            // First or last row: if the previous row ran on by wrapping, drop this
                            // row and go to the end of the previous one; otherwise empty the row
                            // in place.
                            if (_CurWorkRow > 0 && _Draw_Obj.CharStr[_CurWorkRow - 1].Substring((_Draw_Obj.CharStr[_CurWorkRow - 1].Length) - 1, 1) != "\r")
                            {
                                DeleteLine(_CurWorkRow);
                                _CurWorkRow--;
                                _CurWorkCol = _Draw_Obj.CharStr[_CurWorkRow].Length;
                                CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                            }
                            else
                            {
                                Array.Resize(ref CharInfo, 0);
                                _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                                _Draw_Obj.CharStr[_CurWorkRow] = "";
                                _CurWorkCol = 0;
                            }
                        }
                    }
                    else
                    {
                        // From here CharInfoLen counts the characters after the selection.
                        CharInfoLen -= j;
                        // A selected row-ending '\r' is kept: the range shrinks by one and the
                        // '\r' is unmarked. For "ab\r" with columns 1 to 3 selected only 'b' is
                        // deleted.
                        if (_Draw_Obj.CharStr[_CurWorkRow].Substring(j - 1, 1) == "\r")
                        {
                            CharInfo[j - 1].SelSat = 0;
                            j--;
                            CharInfoLen++;
                        }
                        // Negative shift equal to the width of the deleted span, from its left
                        // edge to its right edge.
                        AddX = CharInfo[i].BackRect.Left - CharInfo[j - 1].BackRect.Right;
                        // Characters after the span move left into its slots; the array and string
                        // then shrink by the span length.
                        for (int k = 0; k < CharInfoLen; k++)
                        {
                            CharInfo[j + k].DrawPos.Offset(AddX, 0);
                            CharInfo[j + k].RingRect.Offset(AddX, 0);
                            CharInfo[j + k].BackRect.Offset(AddX, 0);
                            CharInfo.SetValue(CharInfo[j + k], i + k);
                        }
                        Array.Resize(ref CharInfo, CharInfo.Length - (j - i));
                        _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                        _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Remove(i, j - i);
                        // Caret goes to where the span started.
                        _CurWorkCol = i;
                    }
                }
                else
                {
                    // Rows are processed from bottom to top so removing a fully selected row never
                    // shifts a row still to be processed.
                    for (i = Math.Min(_CurEndRow, _CurWorkRow), j = Math.Max(_CurEndRow, _CurWorkRow); j >= i; j--)
                    {
                        CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[j];
                        CharInfoLen = CharInfo.Length;
                        int StartN = 0;
                        int EndN = CharInfo.Length;
                        // For a forward selection the anchor row starts at the anchor column and
                        // the end row stops at the end column; for a backward one the roles swap.
                        if (_CurSelSat == 1)
                        {
                            if (j == _CurWorkRow)
                            {
                                StartN = _CurWorkCol;
                            }
                            if (j == _CurEndRow)
                            {
                                EndN = _CurEndCol;
                            }
                        }
                        else
                        {
                            if (j == _CurWorkRow)
                            {
                                EndN = _CurWorkCol;
                            }
                            if (j == _CurEndRow)
                            {
                                StartN = _CurEndCol;
                            }
                        }
                        // Rows selected completely are removed; partial rows lose only the
                        // selected span, shifted as in the single-row case.
                        if (EndN - StartN == CharInfoLen)
                        {
                            DeleteLine(j);
                        }
                        else if (EndN > StartN)
                        {
                            CharInfoLen -= EndN;
                            AddX = CharInfo[StartN].BackRect.Left - CharInfo[EndN - 1].BackRect.Right;
                            for (int k = 0; k < CharInfoLen; k++)
                            {
                                CharInfo[EndN + k].DrawPos.Offset(AddX, 0);
                                CharInfo[EndN + k].RingRect.Offset(AddX, 0);
                                CharInfo[EndN + k].BackRect.Offset(AddX, 0);
                                CharInfo.SetValue(CharInfo[EndN + k], StartN + k);
                            }
                            Array.Resize(ref CharInfo, CharInfo.Length - (EndN - StartN));
                            _Draw_Obj.CharInfo[j] = CharInfo;
                            _Draw_Obj.CharStr[j] = _Draw_Obj.CharStr[j].Remove(StartN, EndN - StartN);
                        }
                    }
                    // Caret goes to the top row of the former selection at its start column.
                    _CurWorkRow = i;
                    if (_CurSelSat == 2)
                    {
                        _CurWorkCol = _CurEndCol;
                    }
                    //
                    CharInfoLen = _Draw_Obj.LinPos.Length;
                    // If every row was removed, start again with one empty row.
                    if (CharInfoLen == 0)
                    {
                        AddNewLine();
                    }
                    else
                    {
                        // At column 0 the caret joins the end of the previous row when that row
                        // ran on by wrapping.
                        if (_CurWorkCol == 0 && _CurWorkRow > 0)
                        {
                            CharInfoLen = _Draw_Obj.CharStr[_CurWorkRow - 1].Length;
                            if (_Draw_Obj.CharStr[_CurWorkRow - 1].Substring(CharInfoLen - 1, 1) != "\r")
                            {
                                _CurWorkRow--;
                                _CurWorkCol = CharInfoLen;
                            }
                            else
                            {
                                // After a '\r', AddNewLine adds a row and the caret row gets
                                // empty-row geometry below the previous row.
                                AddNewLine();
                                _Draw_Obj.LinPos[_CurWorkRow] = new Point(0, _Draw_Obj.LinPos[_CurWorkRow - 1].Y + _Draw_Obj.LinSize[_CurWorkRow - 1].Height + _Draw_Obj.LineSpac);
                                _Draw_Obj.LinSize[_CurWorkRow] = new Size(0, _CurFont_CartH);
                            }
                        }
                    }
                }
                // The caret was hidden during the selection, so it is shown again.
                if (_Draw_Caret.Caret_View == false)
                {
                    ShowCaret(this.Handle);
                    _Draw_Caret.Caret_View = true;
                }
            }
            else
            {
                if (DelDir == 0)
                {
                    // Backspace inside a row: the character before the caret goes and later ones
                    // move left by its width. Widths 10, 12, 8 with the caret at 2: AddX is -12
                    // and the third character moves from X 22 to 10.
                    if (_CurWorkCol > 0)
                    {
                        CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                        CharInfoLen = CharInfo.Length - 1;
                        AddX = -CharInfo[_CurWorkCol - 1].BackRect.Width;
                        for (i = _CurWorkCol - 1; i < CharInfoLen; i++)
                        {
                            CharInfo[i + 1].DrawPos.Offset(AddX, 0);
                            CharInfo[i + 1].RingRect.Offset(AddX, 0);
                            CharInfo[i + 1].BackRect.Offset(AddX, 0);
                            CharInfo.SetValue(CharInfo[i + 1], i);
                        }
                        Array.Resize(ref CharInfo, CharInfoLen);
                        _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                        _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Remove(_CurWorkCol - 1, 1);
                        // If this empties a row that continued a wrapped row, the row is dropped
                        // and the caret goes to the end of the previous row.
                        if (CharInfoLen == 0 && _CurWorkRow > 0 && _Draw_Obj.CharStr[_CurWorkRow - 1].Substring((_Draw_Obj.CharStr[_CurWorkRow - 1].Length) - 1, 1) != "\r")
                        {
                            DeleteLine(_CurWorkRow);
                            _CurWorkRow--;
                            _CurWorkCol = _Draw_Obj.CharStr[_CurWorkRow].Length;
                            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                        }
                        else
                        {
                            _CurWorkCol--;
                        }
                    }
                    else
                    {
                        // Backspace at column 0 removes the last character of the previous row,
                        // usually its '\r', after dropping this row if it is empty.
                        if (_CurWorkRow > 0)
                        {
                            if (_Draw_Obj.CharStr[_CurWorkRow].Length == 0)
                            {
                                DeleteLine(_CurWorkRow);
                            }
                            _CurWorkRow--;
                            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                            CharInfoLen = CharInfo.Length - 1;
                            Array.Resize(ref CharInfo, CharInfoLen);
                            _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                            CharInfoLen = _Draw_Obj.CharStr[_CurWorkRow].Length - 1;
                            _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Remove(CharInfoLen, 1);
                            _CurWorkCol = CharInfoLen;
                        }
                        else
                        {
                            // At the very start of the document there is nothing before the caret.
                            _CurWorkCol = 0;
                        }
                    }
                }
                else
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                    CharInfoLen = CharInfo.Length - 1;
                    // Delete at or past the end of the row works on the next row.
                    if (_CurWorkCol > CharInfoLen)
                    {
                        if (_CurWorkRow < LineRowNum)
                        {
                            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow + 1];
                            CharInfoLen = CharInfo.Length - 1;
                            // A next row of two or more characters loses its first character and
                            // the caret moves to its start; a shorter one is removed.
                            if (CharInfoLen > 0)
                            {
                                _CurWorkRow++;
                                _CurWorkCol = 0;
                                AddX = -CharInfo[_CurWorkCol].BackRect.Width;
                                for (i = _CurWorkCol; i < CharInfoLen; i++)
                                {
                                    CharInfo[i + 1].DrawPos.Offset(AddX, 0);
                                    CharInfo[i + 1].RingRect.Offset(AddX, 0);
                                    CharInfo[i + 1].BackRect.Offset(AddX, 0);
                                    CharInfo.SetValue(CharInfo[i + 1], i);
                                }
                                Array.Resize(ref CharInfo, CharInfoLen);
                                _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                                _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Remove(_CurWorkCol, 1);
                            }
                            else
                            {
                                DeleteLine(_CurWorkRow + 1);
                                CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                            }
                        }
                        else
                        {
                            // On the last row with at most one character, the row is removed and
                            // the caret goes to the end of the previous row, whose trailing '\r'
                            // is stripped if it has more than one character.
                            if (CharInfoLen <= 0 && _CurWorkRow > 0)
                            {
                                DeleteLine(_CurWorkRow);
                                _CurWorkRow--;
                                CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                                CharInfoLen = _Draw_Obj.CharStr[_CurWorkRow].Length;
                                if (CharInfoLen > 1)
                                {
                                    if (_Draw_Obj.CharStr[_CurWorkRow].Substring(CharInfoLen - 1, 1) == "\r")
                                    {
                                        Array.Resize(ref CharInfo, CharInfoLen - 1);
                                        _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                                        _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Remove(CharInfoLen - 1, 1);
                                    }
                                }
                                _CurWorkCol = _Draw_Obj.CharStr[_CurWorkRow].Length;
                            }
                        }
                    }
                    else
                    {
                        // Delete inside a row: the character at the caret goes and later ones move
                        // left by its width.
                        AddX = -CharInfo[_CurWorkCol].BackRect.Width;
                        for (i = _CurWorkCol; i < CharInfoLen; i++)
                        {
                            CharInfo[i + 1].DrawPos.Offset(AddX, 0);
                            CharInfo[i + 1].RingRect.Offset(AddX, 0);
                            CharInfo[i + 1].BackRect.Offset(AddX, 0);
                            CharInfo.SetValue(CharInfo[i + 1], i);
                        }
                        Array.Resize(ref CharInfo, CharInfoLen);
                        _Draw_Obj.CharInfo[_CurWorkRow] = CharInfo;
                        _Draw_Obj.CharStr[_CurWorkRow] = _Draw_Obj.CharStr[_CurWorkRow].Remove(_CurWorkCol, 1);
                        if (CharInfoLen == 0 && _CurWorkRow > 0 && _Draw_Obj.CharStr[_CurWorkRow - 1].Substring((_Draw_Obj.CharStr[_CurWorkRow - 1].Length) - 1, 1) != "\r")
                        {
                            DeleteLine(_CurWorkRow);
                            _CurWorkRow--;
                            _CurWorkCol = _Draw_Obj.CharStr[_CurWorkRow].Length;
                            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                        }
                    }
                }
            }
            //
            DrawObj.CharStruct TempChar;
            // The caret is placed after the character before it, using that record's position from
            // before the rewrap below; at column 0 it gets a zero-width rectangle of default
            // height.
            TempChar = new DrawObj.CharStruct();
            if (_CurWorkCol > 0)
            {
                TempChar.BackRect = CharInfo[_CurWorkCol - 1].BackRect;
            }
            else
            {
                TempChar.BackRect = new Rectangle(0, 0, 0, _CurFont_CartH);
            }
            //
            Rest_RangeCharInfo(_CurWorkRow);
            //
            DrawAllString(_CurWorkRow);
            //
            Draw_ViewByCurViewPos();
            //
            _Draw_Caret.Caret_X = _Draw_ClientRec.Left + TempChar.BackRect.Right;
            // Caret top is row Y plus character top minus scroll offset; its height is that
            // character's height.
            _Draw_Caret.Caret_Y = _Draw_ClientRec.Top + _Draw_Obj.LinPos[_CurWorkRow].Y + TempChar.BackRect.Top - _CurViewPos.Y;
            _Draw_Caret.Caret_Height = TempChar.BackRect.Height;
            // The vertical and alignment offsets are added only when row 0 holds text.
            if (_Draw_Obj.CharStr[0].Length > 0)
            {
                if (TempChar.PosSat == 0)
                {
                    AddY = Convert.ToInt32((_Draw_Obj.LinSize[_CurWorkRow].Height - TempChar.BackRect.Height) * VerAlig_But);
                    _Draw_Caret.Caret_Y += AddY;
                }
                //
                if (_Draw_Obj.LinSat == 1)
                {
                    AddX = (_LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width) / 2;
                }
                else if (_Draw_Obj.LinSat == 2)
                {
                    AddX = _LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width;
                }
                _Draw_Caret.Caret_X += AddX;
            }
            // Deleting ends any selection.
            if (_CurSelSat > 0)
            {
                _CurSelSat = 0;
                _CurSelSatOld = 0;
            }
        }
        //从CurRow行起重新分行: '\r'结束一行,超出行宽的字符换到下一行
        private void Rest_RangeCharInfo(int CurRow)
        {
            // Row starts are collected in RowSat, beginning with index 0 of the joined text.
            int i, k, CharInfoLen, RowN, RowEnd, RowH;
            int PosX = 0;
            String AllStr = "";
            DrawObj.CharStruct[] AllInfo = new DrawObj.CharStruct[0];
            DrawObj.CharStruct[] CharInfo;
            int[] RowSat = new int[] { 0 };          //各行第一个字符的位置
            //取出CurRow行以后的全部字符
            for (k = CurRow; k < _Draw_Obj.LinPos.Length; k++)
            {
                // Rows before CurRow are left alone, so callers pass the first row whose content
                // or widths changed.
                CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                CharInfoLen = AllInfo.Length;
                Array.Resize(ref AllInfo, CharInfoLen + CharInfo.Length);
                CharInfo.CopyTo(AllInfo, CharInfoLen);
                AllStr = AllStr + _Draw_Obj.CharStr[k];
            }
            //求各行的起点
            for (i = 0; i < AllStr.Length; i++)
            {
                // Break before character i when adding its width would overflow, unless it is '\r'
                // or already the first character of its row, so each row keeps at least one
                // character. Wrap width 100 and widths 40, 40, 40: after two the total is 80, and
                // 80 + 40 > 100 breaks at index 2.
                if (AllStr[i] != '\r' && i > RowSat[RowSat.Length - 1] && PosX + AllInfo[i].BackRect.Width > _LineWidth)
                {
                    Array.Resize(ref RowSat, RowSat.Length + 1);
                    RowSat[RowSat.Length - 1] = i;
                    PosX = 0;
                }
                PosX += AllInfo[i].BackRect.Width;
                // A '\r' closes its row; text ending in '\r' therefore gets a final empty row for
                // the caret.
                if (AllStr[i] == '\r')
                {
                    Array.Resize(ref RowSat, RowSat.Length + 1);
                    RowSat[RowSat.Length - 1] = i + 1;
                    PosX = 0;
                }
            }
            //写回各行
            for (k = 0; k < RowSat.Length; k++)
            {
                RowN = CurRow + k;
                // Add rows when the text now needs more than exist.
                if (RowN >= _Draw_Obj.LinPos.Length)
                {
                    AddNewLine();
                }
                RowEnd = AllStr.Length;
                if (k + 1 < RowSat.Length)
                {
                    RowEnd = RowSat[k + 1];
                }
                // Characters of row k run from its start to the next row's start, or to the end of
                // the text.
                CharInfo = new DrawObj.CharStruct[RowEnd - RowSat[k]];
                PosX = 0;
                // Row height starts at the default caret height but the first character replaces
                // it, and taller ones raise it: heights 20 and 30 give 30, and an empty row at 36
                // points and 96 dpi stays 48.
                RowH = _CurFont_CartH;
                for (i = RowSat[k]; i < RowEnd; i++)
                {
                    if (i == RowSat[k] || RowH < AllInfo[i].BackRect.Height)
                    {
                        RowH = AllInfo[i].BackRect.Height;
                    }
                    // Positions restart at X 0 in each row; Y inside a row is 0.
                    AllInfo[i].BackRect.Location = new Point(PosX, 0);
                    AllInfo[i].RingRect.Location = new Point(PosX, 0);
                    AllInfo[i].DrawPos = new Point(PosX, 0);
                    PosX += AllInfo[i].BackRect.Width;
                    CharInfo[i - RowSat[k]] = AllInfo[i];
                }
                _Draw_Obj.CharInfo[RowN] = CharInfo;
                _Draw_Obj.CharStr[RowN] = AllStr.Substring(RowSat[k], RowEnd - RowSat[k]);
                // Row width is the sum of its character widths.
                _Draw_Obj.LinSize[RowN] = new Size(PosX, RowH);
                _Draw_Obj.LinPos[RowN] = new Point(0, 0);
                if (RowN > 0)
                {
                    // Each row is stacked below the previous: Y plus height plus LineSpac.
                    _Draw_Obj.LinPos[RowN] = new Point(0, _Draw_Obj.LinPos[RowN - 1].Y + _Draw_Obj.LinSize[RowN - 1].Height + _Draw_Obj.LineSpac);
                }
            }
            //删除多余的行
            while (_Draw_Obj.LinPos.Length > CurRow + RowSat.Length)
            {
                // Remove rows left over when the text now needs fewer rows.
                DeleteLine(_Draw_Obj.LinPos.Length - 1);
            }
        }
        //
        private void MeasureCharInfo(ref DrawObj.CharStruct MChar, String StrChar)
        {
            // Sets RingRect and BackRect sizes for one character, keeping the origin already in
            // BackRect.
            Graphics MeasureGG = this.CreateGraphics();
            // Font height in pixels, used as the height of a '\r'.
            int LineH = Convert.ToInt32(MChar.Char_Font.SizeInPoints * MeasureGG.DpiX / 72);
            if (StrChar == "\r")
            {
                // A '\r' has zero width so it never takes space or causes a wrap.
                MChar.RingRect = new Rectangle(MChar.BackRect.Left, MChar.BackRect.Top, 0, LineH);
                MChar.BackRect = MChar.RingRect;
            }
            else
            {
                // Measured without GDI padding so adjacent characters butt against each other.
                Size CharSize = TextRenderer.MeasureText(MeasureGG, StrChar, MChar.Char_Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags.NoPadding);
                // CJK ideographs in a vertical font are drawn turned by 90 degrees, so width and
                // height are swapped.
                if (MChar.Char_Font.GdiVerticalFont && (StrChar[0] >= 0x4e00 && StrChar[0] <= 0x9fa5))
                {
                    MChar.RingRect = new Rectangle(MChar.BackRect.Left, MChar.BackRect.Top, CharSize.Height, CharSize.Width);
                }
                else
                {
                    MChar.RingRect = new Rectangle(MChar.BackRect.Left, MChar.BackRect.Top, CharSize.Width, CharSize.Height);
                }
                // RingRect is the glyph box; BackRect adds the word spacing to its width. A
                // 16-pixel glyph with spacing 4 gives a 20-pixel BackRect.
                MChar.BackRect = MChar.RingRect;
                MChar.BackRect.Width = MChar.BackRect.Width + _CurWordSpac;
            }
            MChar.WordSpace = _CurWordSpac;
            MeasureGG.Dispose();
        }
        //
        private void DrawAllString(int CurRowN)
        {
            // Repaints rows from CurRowN to the end into _Draw_DrawBuf, keeping the pixels of rows
            // above it.
            int StrLineN = _Draw_Obj.LinPos.Length;
            // Bottom of the last row.
            int DrawH = _Draw_Obj.LinPos[StrLineN - 1].Y + _Draw_Obj.LinSize[StrLineN - 1].Height;
            // Buffer height is a whole number of views with room beyond the text: view 142 and
            // text 300 give (2 + 1) × 142 = 426; text 284 also gives 426.
            DrawH = (DrawH / _Draw_ViewRec.Height + 1) * _Draw_ViewRec.Height;
            int OldH = _Draw_DrawBuf.Height;
            if (CurRowN > 0)
            {
                // Save rows above CurRowN, up to the bottom of row CurRowN - 1, before the buffer
                // is replaced.
                Bitmap OldCacheBuf = new Bitmap(_Draw_DrawBuf.Width, _Draw_Obj.LinPos[CurRowN - 1].Y + _Draw_Obj.LinSize[CurRowN - 1].Height);
                Graphics tmpGraph = Graphics.FromImage(OldCacheBuf);
                tmpGraph.Clear(_ClientRec_Back);
                tmpGraph.DrawImage(_Draw_DrawBuf, new Rectangle(0, 0, _Draw_DrawBuf.Width, OldCacheBuf.Height), new Rectangle(0, 0, _Draw_DrawBuf.Width, OldCacheBuf.Height), GraphicsUnit.Pixel);
                tmpGraph.Dispose();
                //
                _Draw_DrawBuf.Dispose();
                // New buffer of the new height with the saved rows copied back at the top.
                _Draw_DrawBuf = new System.Drawing.Bitmap(_ViewWidth, DrawH);
                _Draw_DrawBuf.MakeTransparent(System.Drawing.Color.Black);
                tmpGraph = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
                tmpGraph.Clear(_ClientRec_Back);
                tmpGraph.DrawImage(OldCacheBuf, new Rectangle(0, 0, _ViewWidth, OldCacheBuf.Height), new Rectangle(0, 0, _ViewWidth, OldCacheBuf.Height), GraphicsUnit.Pixel);
                tmpGraph.Dispose();
                OldCacheBuf.Dispose();
            }
            else
            {
                // Redrawing from row 0 starts from a blank buffer.
                _Draw_DrawBuf.Dispose();
                _Draw_DrawBuf = new System.Drawing.Bitmap(_ViewWidth, DrawH);
                _Draw_DrawBuf.MakeTransparent(System.Drawing.Color.Black);
                Graphics tmpGraph = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
                tmpGraph.Clear(_ClientRec_Back);
                tmpGraph.Dispose();
            }
            //
            Graphics Draw_DrawBufGG = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
            //
            for (int RowN = CurRowN; RowN < StrLineN; RowN++)
            {
                // Rows that are empty or hold only '\r' leave the background as it is; a row
                // starting with '\r' can hold nothing else, since '\r' ends a row.
                if (_Draw_Obj.CharStr[RowN].Length > 0)
                {
                    if (_Draw_Obj.CharStr[RowN].Substring(0, 1) != "\r")
                    {
                        //绘制字符串
                        String DrawStr = _Draw_Obj.CharStr[RowN];

                        // Each row is drawn into its own bitmap and then copied in at its Y and
                        // alignment offset.
                        DrawObj.CharStruct[] CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[RowN];
                        Bitmap LineBmp = new Bitmap(_Draw_Obj.LinSize[RowN].Width, _Draw_Obj.LinSize[RowN].Height);
                        Graphics tmpGraph = Graphics.FromImage(LineBmp);
                        // Text is drawn without anti-aliasing so glyph pixels are plain colours.
                        tmpGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                        tmpGraph.TextContrast = 0;
                        //
                        Point DrawPos;
                        DrawPos = new Point();
                        Color DrawCol;
                        int LineH = _Draw_Obj.LinSize[RowN].Height;
                        int StrLen = DrawStr.Length;
                        // Backgrounds for the whole row come first and glyphs second, so a later
                        // background cannot cover part of an earlier glyph.
                        for (int i = 0; i < StrLen; i++)
                        {
                            DrawPos.X = CharInfo[i].DrawPos.X;
                            if (CharInfo[i].PosSat == 0)
                            {
                                // PosSat 0 places a shorter character toward the bottom of its row
                                // by 0.86 of the difference; row 48 and character 24 give 21.
                                DrawPos.Y = CharInfo[i].DrawPos.Y + Convert.ToInt32((LineH - CharInfo[i].BackRect.Height) * VerAlig_But);
                            }
                            else
                            {
                                DrawPos.Y = CharInfo[i].DrawPos.Y;
                            }
                            // Selected characters draw with inverted colours, each channel 255
                            // minus itself, so black becomes white.
                            if (CharInfo[i].SelSat == 0)
                            {
                                DrawCol = CharInfo[i].Back_Col;
                            }
                            else
                            {
                                DrawCol = Color.FromArgb(255 - CharInfo[i].Back_Col.R, 255 - CharInfo[i].Back_Col.G, 255 - CharInfo[i].Back_Col.B);
                            }
                            // Black backgrounds are skipped because the buffer was already cleared
                            // to black.
                            if (DrawCol != System.Drawing.Color.Black)
                            {
                                using (SolidBrush BackBrush = new SolidBrush(DrawCol))
                                    tmpGraph.FillRectangle(BackBrush, DrawPos.X, DrawPos.Y, CharInfo[i].BackRect.Width, CharInfo[i].BackRect.Height);
                            }
                        }
                        //
                        for (int i = 0; i < StrLen; i++)
                        {
                            DrawPos.X = CharInfo[i].DrawPos.X;
                            if (CharInfo[i].PosSat == 0)
                            {
                                DrawPos.Y = CharInfo[i].DrawPos.Y + Convert.ToInt32((LineH - CharInfo[i].BackRect.Height) * VerAlig_But);
                            }
                            else
                            {
                                DrawPos.Y = CharInfo[i].DrawPos.Y;
                            }
                            if (CharInfo[i].SelSat == 0)
                            {
                                DrawCol = CharInfo[i].Char_Col;
                            }
                            else
                            {
                                DrawCol = Color.FromArgb(255 - CharInfo[i].Char_Col.R, 255 - CharInfo[i].Char_Col.G, 255 - CharInfo[i].Char_Col.B);
                            }
                            if (CharInfo[i].Char_Font.GdiVerticalFont && (DrawStr[i] >= 0x4e00 && DrawStr[i] <= 0x9fa5))
                            {
                                // Vertical CJK glyphs rotate by -90 degrees about the centre of
                                // their box and are drawn centred on it; the transform is reset
                                // for the next character.
                                tmpGraph.TranslateTransform(DrawPos.X + CharInfo[i].RingRect.Width / 2, DrawPos.Y + CharInfo[i].RingRect.Height / 2);
                                tmpGraph.RotateTransform(-90);
                                using (SolidBrush CharBrush = new SolidBrush(DrawCol))
                                    tmpGraph.DrawString(DrawStr.Substring(i, 1), CharInfo[i].Char_Font, CharBrush, -(CharInfo[i].RingRect.Height / 2), -(CharInfo[i].RingRect.Width / 2), StringFormat.GenericTypographic);
                                tmpGraph.ResetTransform();
                            }
                            else
                            {                            
                                using (SolidBrush CharBrush = new SolidBrush(DrawCol))
                                    tmpGraph.DrawString(DrawStr.Substring(i, 1), CharInfo[i].Char_Font, CharBrush, DrawPos, StringFormat.GenericTypographic);
                            }
                            //
                        }
                        // Right-aligned rows shift by the full free width and centred ones by
                        // half: wrap width 520 and row 300 give 220 or 110.
                        tmpGraph.Dispose();
                        //
                        Rectangle DestRect = new Rectangle(0, _Draw_Obj.LinPos[RowN].Y, _Draw_Obj.LinSize[RowN].Width, _Draw_Obj.LinSize[RowN].Height);
                        if (_Draw_Obj.LinSat == 1)
                        {
                            DestRect.Offset((_LineWidth - _Draw_Obj.LinSize[RowN].Width) / 2, 0);
                        }
                        else if (_Draw_Obj.LinSat == 2)
                        {
                            DestRect.Offset(_LineWidth - _Draw_Obj.LinSize[RowN].Width, 0);
                        }
                        // Copy the finished row into the buffer and release its bitmap.
                        Draw_DrawBufGG.DrawImage(LineBmp, DestRect, new Rectangle(0, 0, _Draw_Obj.LinSize[RowN].Width, _Draw_Obj.LinSize[RowN].Height), GraphicsUnit.Pixel);
                        LineBmp.Dispose();
                    }
                }
            }
            Draw_DrawBufGG.Dispose();
            //
            if (DrawH != OldH)
            {
                // The scroll range changes only when the buffer height does.
                vScrollBarMaxSet();
            }
            //
            if (_Draw_Obj.LinPos[CurRowN].Y < _CurViewPos.Y)
            {
                // If row CurRowN starts above the view, scroll up by its height, stopping at 0.
                if (_CurViewPos.Y > _Draw_Obj.LinSize[CurRowN].Height)
                {
                    _CurViewPos.Y = _CurViewPos.Y - _Draw_Obj.LinSize[CurRowN].Height;
                }
                else
                {
                    _CurViewPos.Y = 0;
                }
                vScrollBarValSet();
            }
            else if (_Draw_Obj.LinPos[CurRowN].Y + _Draw_Obj.LinSize[CurRowN].Height - _CurViewPos.Y > _Draw_ViewRec.Height)
            {
                // If its bottom is below the view, scroll down by its height; a single step of one
                // row height in either case.
                _CurViewPos.Y = _CurViewPos.Y + _Draw_Obj.LinSize[CurRowN].Height;
                vScrollBarValSet();
            }
        }
        //
        private void DrawLineString(String DrawStr, DrawObj.CharStruct[] CharInfo)
        {
            //
            if (_ViewWidth < _Draw_Obj.LinSize[_CurWorkRow].Width || _Draw_Obj.LinPos[_CurWorkRow].Y + _Draw_Obj.LinSize[_CurWorkRow].Height > _Draw_DrawBuf.Height)
            {
                // Redraws only the caret row after an append, growing the buffer by one view
                // height first if the row is taller or wider than it allows.
                Bitmap OldCacheBuf = new Bitmap(_Draw_DrawBuf.Width, _Draw_DrawBuf.Height + _Draw_ViewRec.Height);
                Graphics tmpGraph = Graphics.FromImage(OldCacheBuf);

                tmpGraph.Clear(_ClientRec_Back);
                tmpGraph.DrawImage(_Draw_DrawBuf, new Rectangle(0, 0, _Draw_DrawBuf.Width, _Draw_DrawBuf.Height), new Rectangle(0, 0, _Draw_DrawBuf.Width, _Draw_DrawBuf.Height), GraphicsUnit.Pixel);
                tmpGraph.Dispose();
                //
                //判断第CurRow行是否需要扩大缓冲区
                if (_ViewWidth < _Draw_Obj.LinSize[_CurWorkRow].Width)
                {
                    // The buffer widens to the row's width.
                    _ViewWidth = _Draw_Obj.LinSize[_CurWorkRow].Width;
                }
                //
                _Draw_DrawBuf.Dispose();
                _Draw_DrawBuf = new System.Drawing.Bitmap(_ViewWidth, OldCacheBuf.Height);
                _Draw_DrawBuf.MakeTransparent(System.Drawing.Color.Black);
                tmpGraph = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
                tmpGraph.DrawImage(OldCacheBuf, new Rectangle(0, 0, _Draw_DrawBuf.Width, _Draw_DrawBuf.Height), new Rectangle(0, 0, _Draw_DrawBuf.Width, _Draw_DrawBuf.Height), GraphicsUnit.Pixel);
                tmpGraph.Dispose();
                OldCacheBuf.Dispose();
                // A taller buffer needs a new scroll range.
                vScrollBarMaxSet();
            }
            //
            //
            if (_Draw_Obj.CharStr[_CurWorkRow].Length > 0)
            {
                // Nothing is drawn for an empty or '\r'-only row.
                if (_Draw_Obj.CharStr[_CurWorkRow].Substring(0, 1) != "\r")
                {
                    //begin to draw current strings
                    Bitmap LineBmp = new Bitmap(_Draw_Obj.LinSize[_CurWorkRow].Width, _Draw_Obj.LinSize[_CurWorkRow].Height);
                    // Same two-pass drawing as DrawAllString, but without inversion because
                    // appending has just ended any selection.
                    Graphics tmpGraph = Graphics.FromImage(LineBmp);
                    tmpGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                    tmpGraph.TextContrast = 0;
                    //
                    Point DrawPos;
                    DrawPos = new Point();
                    int LineH = _Draw_Obj.LinSize[_CurWorkRow].Height;
                    int StrLen = DrawStr.Length;
                    for (int i = 0; i < StrLen; i++)
                    {
                        DrawPos.X = CharInfo[i].DrawPos.X;
                        if (CharInfo[i].PosSat == 0)
                        {
                            DrawPos.Y = CharInfo[i].DrawPos.Y + Convert.ToInt32((LineH - CharInfo[i].BackRect.Height) * VerAlig_But);
                        }
                        else
                        {
                            DrawPos.Y = CharInfo[i].DrawPos.Y;
                        }
                        // Black backgrounds are skipped, as they already match the cleared row
                        // band.
                        if (CharInfo[i].Back_Col != Color.Black)
                        {
                            using (SolidBrush BackBrush = new SolidBrush(CharInfo[i].Back_Col))
                                tmpGraph.FillRectangle(BackBrush, DrawPos.X, DrawPos.Y, CharInfo[i].BackRect.Width, CharInfo[i].BackRect.Height);
                        }
                    }
                    for (int i = 0; i < StrLen; i++)
                    {
                        DrawPos.X = CharInfo[i].DrawPos.X;
                        if (CharInfo[i].PosSat == 0)
                        {
                            DrawPos.Y = CharInfo[i].DrawPos.Y + Convert.ToInt32((LineH - CharInfo[i].BackRect.Height) * VerAlig_But);
                        }
                        else
                        {
                            DrawPos.Y = CharInfo[i].DrawPos.Y;
                        }
                        if (CharInfo[i].Char_Font.GdiVerticalFont && (DrawStr[i] >= 0x4e00 && DrawStr[i] <= 0x9fa5))
                        {
                            // The transform is reset before each rotated glyph, so a rotation left
                            // from an earlier glyph never carries over.
                            tmpGraph.ResetTransform();
                            tmpGraph.TranslateTransform(DrawPos.X + CharInfo[i].RingRect.Width / 2, DrawPos.Y + CharInfo[i].RingRect.Height / 2);
                            tmpGraph.RotateTransform(-90);
                            using (SolidBrush CharBrush = new SolidBrush(CharInfo[i].Char_Col))
                                tmpGraph.DrawString(DrawStr.Substring(i, 1), CharInfo[i].Char_Font, CharBrush, -(CharInfo[i].RingRect.Height / 2), -(CharInfo[i].RingRect.Width / 2), System.Drawing.StringFormat.GenericTypographic);
                        }
                        else
                        {
                            using (SolidBrush CharBrush = new SolidBrush(CharInfo[i].Char_Col))
                                tmpGraph.DrawString(DrawStr.Substring(i, 1), CharInfo[i].Char_Font, CharBrush, DrawPos, System.Drawing.StringFormat.GenericTypographic);
                        }
                    }
                    tmpGraph.Dispose();
                    //
                    Graphics Draw_DrawBufGG = Graphics.FromImage(_Draw_DrawBuf);
                    // Clear the whole row band first: with centred or right alignment a longer row
                    // starts further left, and old pixels would otherwise remain.
                    using (SolidBrush BackBrush = new SolidBrush(_ClientRec_Back))
                        Draw_DrawBufGG.FillRectangle(BackBrush, 0, _Draw_Obj.LinPos[_CurWorkRow].Y, _ViewWidth, _Draw_Obj.LinSize[_CurWorkRow].Height);
                    //
                    Rectangle DestRect = new Rectangle(0, _Draw_Obj.LinPos[_CurWorkRow].Y, _Draw_Obj.LinSize[_CurWorkRow].Width, _Draw_Obj.LinSize[_CurWorkRow].Height);
                    if (_Draw_Obj.LinSat == 1)
                    {
                        DestRect.Offset((_LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width) / 2, 0);
                    }
                    else if(_Draw_Obj.LinSat == 2)
                    {
                        DestRect.Offset(_LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width, 0);
                    }
                    Draw_DrawBufGG.DrawImage(LineBmp, DestRect, new Rectangle(0, 0, _Draw_Obj.LinSize[_CurWorkRow].Width, _Draw_Obj.LinSize[_CurWorkRow].Height), GraphicsUnit.Pixel);
                    Draw_DrawBufGG.Dispose();
                    LineBmp.Dispose();
                }
            }
            //
            Graphics Draw_ViewBufGG = System.Drawing.Graphics.FromImage(_Draw_ViewBuf);
            // If the row now reaches below the view, scroll down one row height and lift the caret
            // by the same amount, since the caret was placed before this call, then refresh the
            // whole view.
            if (_Draw_Obj.LinPos[_CurWorkRow].Y + _Draw_Obj.LinSize[_CurWorkRow].Height - _CurViewPos.Y > _Draw_ViewRec.Height)
            {
                // The whole view becomes the area the next Draw_ChangeRect pushes to the screen.
                _Draw_DrawRec = new Rectangle(0, 0, _Draw_ViewRec.Width, _Draw_ViewRec.Height);
                _CurViewPos.Y = _CurViewPos.Y + _Draw_Obj.LinSize[_CurWorkRow].Height;
                _Draw_Caret.Caret_Y = _Draw_Caret.Caret_Y - _Draw_Obj.LinSize[_CurWorkRow].Height;
                using (SolidBrush BackBrush = new SolidBrush(_ClientRec_Back))
                    Draw_ViewBufGG.FillRectangle(BackBrush, 0, 0, _Draw_ViewRec.Width, _Draw_ViewRec.Height);
                Draw_ViewBufGG.DrawImage(_Draw_DrawBuf, new RectangleF(0, 0, _Draw_ViewRec.Width, _Draw_ViewRec.Height), new RectangleF(0, _CurViewPos.Y, _Draw_ViewRec.Width, _Draw_ViewRec.Height), GraphicsUnit.Pixel);
                vScrollBarValSet();
            }
            else
            {
                // Otherwise only this row's band is copied to the view, and SetImcCaretPos later
                // pushes just that band through Draw_ChangeRect.
                _Draw_DrawRec = new Rectangle(0, _Draw_Obj.LinPos[_CurWorkRow].Y - _CurViewPos.Y, _ViewWidth, _Draw_Obj.LinSize[_CurWorkRow].Height);
                using (SolidBrush BackBrush = new SolidBrush(_ClientRec_Back))
                    Draw_ViewBufGG.FillRectangle(BackBrush, 0, _Draw_Obj.LinPos[_CurWorkRow].Y - _CurViewPos.Y, _ViewWidth, _Draw_Obj.LinSize[_CurWorkRow].Height);
                Draw_ViewBufGG.DrawImage(_Draw_DrawBuf, new RectangleF(0, _Draw_Obj.LinPos[_CurWorkRow].Y - _CurViewPos.Y, _ViewWidth, _Draw_Obj.LinSize[_CurWorkRow].Height), new RectangleF(0, _Draw_Obj.LinPos[_CurWorkRow].Y, _ViewWidth, _Draw_Obj.LinSize[_CurWorkRow].Height), GraphicsUnit.Pixel);
            }
            Draw_ViewBufGG.Dispose();
        }
        //
        private void Draw_ChangeRect()
        {
            // Copies the _Draw_DrawRec part of the view buffer straight onto the control, without
            // waiting for a paint.
            Graphics Draw_DrawOutGG = this.CreateGraphics();
            // View coordinates are shifted by the text area origin: band (0, 52, 520, 48) with the
            // area top at 50 lands at screen Y 102.
            Rectangle DrawOutR = new Rectangle(_Draw_DrawRec.Left + _Draw_ClientRec.Left, _Draw_DrawRec.Top + _Draw_ClientRec.Top, _Draw_DrawRec.Width, _Draw_DrawRec.Height);
            Draw_DrawOutGG.DrawImage(_Draw_ViewBuf, DrawOutR, _Draw_DrawRec, GraphicsUnit.Pixel);
            Draw_DrawOutGG.Dispose();
        }
        //
        private void vScrollBarMaxSet()
        {
            // Scroll range is the buffer height beyond one view: 426 - 142 gives 284, with
            // SmallChange 28 and LargeChange 56.
            vScrollBar1.Maximum = _Draw_DrawBuf.Height - _Draw_ClientRec.Height;
            // When the buffer hardly exceeds the view the content is shown from the top; the step
            // sizes keep their old values.
            if (vScrollBar1.Maximum <= 1)
            {
                _CurViewPos.Y = 0;
            }
            else
            {
                vScrollBar1.SmallChange = vScrollBar1.Maximum / 10;
                vScrollBar1.LargeChange = vScrollBar1.Maximum / 5;
            }
        }
        //
        private void vScrollBarValSet()
        {
            // Keep the scroll bar at or below its Maximum.
            if (_CurViewPos.Y > vScrollBar1.Maximum)
            {
                vScrollBar1.Value = vScrollBar1.Maximum;
            }
            else
            {
                vScrollBar1.Value = _CurViewPos.Y;
            }
        }
        //
        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            // Scrolling redraws the view and moves the caret with the content.
            if (e.NewValue != e.OldValue)
            {
                _CurViewPos.Y = e.NewValue;
                Draw_ViewByCurViewPos();
                SetCaretPosByRowCol();
            }
        }
        //
        private void Draw_ViewByCurViewPos()
        {
            // Refills the whole view buffer from _Draw_DrawBuf at the current scroll offset and
            // pushes it all to the screen.
            Graphics Draw_ViewBufGG = System.Drawing.Graphics.FromImage(_Draw_ViewBuf);
            _Draw_DrawRec = new Rectangle(0, 0, _Draw_ViewRec.Width, _Draw_ViewRec.Height);
            using (SolidBrush BackBrush = new SolidBrush(_ClientRec_Back))
                Draw_ViewBufGG.FillRectangle(BackBrush, 0, 0, _Draw_ViewRec.Width, _Draw_ViewRec.Height);
            Draw_ViewBufGG.DrawImage(_Draw_DrawBuf, new RectangleF(0, 0, _Draw_ViewRec.Width, _Draw_ViewRec.Height), new RectangleF(0, _CurViewPos.Y, _Draw_ViewRec.Width, _Draw_ViewRec.Height), GraphicsUnit.Pixel);
            Draw_ViewBufGG.Dispose();
            // The system caret draws by inverting pixels, so it is hidden while the screen is
            // painted underneath it.
            if (_Draw_Caret.Caret_View == true)
            {
                HideCaret(this.Handle);
            }
            Draw_ChangeRect();
            if (_Draw_Caret.Caret_View == true)
            {
                ShowCaret(this.Handle);
            }
        }
        //
        private void MoveCaretPosByKey(Keys keyData)
        {
            // Arrow keys are turned into a target point in control coordinates, which
            // GetCharXYByCursor then hit-tests like a mouse click.
            int CurCartX, CurCartY;
            DrawObj.CharStruct[] CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
            //标记当前坐标
            if (CharInfo.Length > 0 && _CurWorkCol > 0)
            {
                // X of the current caret: right edge of the character before it, or the area's
                // left edge at column 0.
                CurCartX = CharInfo[_CurWorkCol - 1].BackRect.Right + _Draw_ClientRec.Left;
            }
            else
            {
                CurCartX = _Draw_ClientRec.Left;
            }
            // Y of the top of the caret row on screen.
            CurCartY = _Draw_Obj.LinPos[_CurWorkRow].Y + _Draw_ClientRec.Top - _CurViewPos.Y;
            //
            if (_Draw_Obj.LinSat == 1)
            {
                // Add the same alignment shift the rows are drawn with.
                CurCartX += (_LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width) / 2;
            }
            else if (_Draw_Obj.LinSat == 2)
            {
                CurCartX += _LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width;
            }
            switch (keyData)
            {
                // Up aims just above the row top, past the spacing, which lands in the previous
                // row: top 100 and spacing 4 aim at 95.
                case Keys.Up:
                    if (_CurWorkRow > 0)
                    {
                        CurCartY = CurCartY - _Draw_Obj.LineSpac - 1;
                    }
                    break;
                // Down aims just below the row bottom plus spacing, inside the next row.
                case Keys.Down:
                    if (_CurWorkRow < _Draw_Obj.LinPos.Length - 1)
                    {
                        CurCartY = CurCartY + _Draw_Obj.LinSize[_CurWorkRow].Height + _Draw_Obj.LineSpac + 1;
                    }
                    break;
                // Left moves back by the width of the character before the caret; the hit test
                // then picks the boundary nearer to that point.
                case Keys.Left:
                    if (_CurWorkCol > 0)
                    {
                        CurCartX -= CharInfo[_CurWorkCol - 1].BackRect.Width;
                    }
                    else
                    {
                        // At column 0 it aims at the previous row, at that row's width.
                        if (_CurWorkRow > 0)
                        {
                            CurCartY = CurCartY - _Draw_Obj.LineSpac - 1;
                            if (CharInfo.Length > 0 && _CurWorkCol > 0)
                            {
                                CurCartX -= CharInfo[(_CurWorkCol) - 1].BackRect.Right;
                            }
                            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow - 1];
                            CurCartX = CurCartX + _Draw_Obj.LinSize[_CurWorkRow - 1].Width;
                        }
                    }
                    break;
                case Keys.Right:
                    // Right moves forward by the width of the character after the caret, or goes
                    // to the start of the next row.
                    if (_CurWorkCol < CharInfo.Length && CurCartX < CharInfo[_CurWorkCol].BackRect.Right)
                    {
                        CurCartX += CharInfo[_CurWorkCol].BackRect.Width;
                    }
                    else
                    {
                        if (_CurWorkRow < _Draw_Obj.LinPos.Length - 1)
                        {
                            CurCartX = 0;
                            CurCartY = CurCartY + _Draw_Obj.LinSize[_CurWorkRow].Height + _Draw_Obj.LineSpac + 1;
                        }
                    }
                    break;
            }
            // Any arrow key ends a selection and repaints its rows.
            if (_CurSelSat > 0)
            {
                _CurSelSat = 0;
                if (_CurSelSatOld > 0)
                {
                    DelStringHighlight();
                    Draw_SelString();
                    Draw_ViewByCurViewPos();
                }
                _Draw_Caret.Caret_View = true;
            }
            //
            Point CurPos = GetCharXYByCursor(new Point(CurCartX, CurCartY));
            // Only a real change of position moves the caret, collapses the selection end onto it,
            // scrolls it into view and refreshes the toolbar.
            if (_CurWorkCol != CurPos.X || _CurWorkRow != CurPos.Y)
            {
                _CurWorkCol = CurPos.X;
                _CurWorkRow = CurPos.Y;
                _CurEndRow = _CurWorkRow;
                _CurEndCol = _CurWorkCol;
                _CurEndRowOld = _CurEndRow;
                _CurEndColOld = _CurEndCol;
                _CurSelSatOld = 0;
                SetViewPosByCaret();
                SetCaretPosByRowCol();
                ViewCurCharInfo(_CurWorkRow, _CurWorkCol);
            }
        }
        //
        private void SetCaretPosByRowCol()
        {
            // Places the caret after the character before (row, column), or at the row start, with
            // alignment and vertical offsets.
            int AddX = 0;
            int AddY = 0;
            DrawObj.CharStruct[] CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
            //
            if (_Draw_Obj.LinSat == 1)
            {
                AddX = (_LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width) / 2;
            }
            else if (_Draw_Obj.LinSat == 2)
            {
                AddX = _LineWidth - _Draw_Obj.LinSize[_CurWorkRow].Width;
            }
            // An empty row puts the caret at the left edge with the default font height.
            if (CharInfo.Length == 0)
            {
                _Draw_Caret.Caret_X = _Draw_ClientRec.Left;
                _Draw_Caret.Caret_Y = _Draw_ClientRec.Top + _Draw_Obj.LinPos[_CurWorkRow].Y - _CurViewPos.Y;
                _Draw_Caret.Caret_Height = _CurFont_CartH;
            }
            else
            {
                if (_CurWorkCol > 0)
                {
                    // The caret uses the height and top of the character before it.
                    _Draw_Caret.Caret_X = _Draw_ClientRec.Left + CharInfo[_CurWorkCol - 1].BackRect.Right;
                    _Draw_Caret.Caret_Y = _Draw_ClientRec.Top + _Draw_Obj.LinPos[_CurWorkRow].Y + CharInfo[_CurWorkCol - 1].BackRect.Top - _CurViewPos.Y;
                    _Draw_Caret.Caret_Height = CharInfo[_CurWorkCol - 1].BackRect.Height;
                    if (CharInfo[_CurWorkCol - 1].PosSat == 0)
                    {
                        AddY = Convert.ToInt32((_Draw_Obj.LinSize[_CurWorkRow].Height - CharInfo[_CurWorkCol - 1].BackRect.Height) * VerAlig_But);
                    }
                }
                else
                {
                    // At column 0 of a non-empty row it takes the first character's height at the
                    // left edge.
                    _Draw_Caret.Caret_X = _Draw_ClientRec.Left;
                    _Draw_Caret.Caret_Y = _Draw_ClientRec.Top + _Draw_Obj.LinPos[_CurWorkRow].Y - _CurViewPos.Y;
                    _Draw_Caret.Caret_Height = CharInfo[_CurWorkCol].BackRect.Height;
                    if (CharInfo[_CurWorkCol].PosSat == 0)
                    {
                        AddY = Convert.ToInt32((_Draw_Obj.LinSize[_CurWorkRow].Height - CharInfo[_CurWorkCol].BackRect.Height) * VerAlig_But);
                    }
                }
                _Draw_Caret.Caret_Y += AddY;
            }
            // Alignment shift: half the free width for centred rows, all of it for right-aligned
            // ones.
            _Draw_Caret.Caret_X += AddX;
            ChangeCaretInfo();
        }
        //
        private void ChangeCaretInfo()
        {
            // The caret shape is fixed when it is created, so a new height means destroying and
            // recreating it.
            if (_Draw_Caret.Caret_Height != _DrawOld_Caret.Caret_Height)
            {
                _DrawOld_Caret.Caret_Width = _Draw_Caret.Caret_Width;
                _DrawOld_Caret.Caret_Height = _Draw_Caret.Caret_Height;
                HideCaret(this.Handle);
                DestroyCaret();
                CreateCaret(this.Handle, IntPtr.Zero, _Draw_Caret.Caret_Width,_Draw_Caret.Caret_Height);
            }
            // Shown whenever it should be visible.
            if (_Draw_Caret.Caret_View)
            {
                ShowCaret(this.Handle);
            }
            //
            if (_Draw_Caret.Equals(_DrawOld_Caret) == false)
            {
                // Moves the system caret when anything in the wanted caret differs from the last
                // applied one.
                _DrawOld_Caret.Caret_X = _Draw_Caret.Caret_X;
                _DrawOld_Caret.Caret_Y = _Draw_Caret.Caret_Y;
                SetCaretPos(_Draw_Caret.Caret_X, _Draw_Caret.Caret_Y);
            }
        }
        //
        private void ViewCurCharInfo(int row, int col)
        {
            // Shows on the toolbar the formatting of the character before (row, col), the first
            // character at column 0, or the current defaults on an empty row.
            Font FontInfo;
            Color ColorInfo = Color.Black, BackColorInfo = Color.Black;
            int SpaceInfo;
            DrawObj.CharStruct[] CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[row];
            if (CharInfo.Length == 0)
            {
                FontInfo = _DrawFont;
                ColorInfo = _Draw_FontCol;
                BackColorInfo = _Draw_BackCol;
                SpaceInfo = _CurWordSpac;
            }
            else
            {
                if (col > 0)
                {
                    FontInfo = CharInfo[col - 1].Char_Font;
                    ColorInfo = CharInfo[col - 1].Char_Col;
                    BackColorInfo = CharInfo[col - 1].Back_Col;
                    SpaceInfo = CharInfo[col - 1].WordSpace;
                }
                else
                {
                    FontInfo = CharInfo[col].Char_Font;
                    ColorInfo = CharInfo[col].Char_Col;
                    BackColorInfo = CharInfo[col].Back_Col;
                    SpaceInfo = CharInfo[col].WordSpace;
                }
            }
            // With the gate down, the combo handlers still run and copy these values into
            // _DrawFont, the colours and _CurWordSpac, so new typing takes on the nearby
            // character's format without restyling anything. Setting Checked on the style buttons
            // does not raise their Click handlers.
            _RefCharInfo = false;
            SysFontNameCmb.SelectedItem = FontInfo.OriginalFontName;
            toolStripButton4.Checked = FontInfo.Bold;
            toolStripButton5.Checked = FontInfo.Italic;
            toolStripButton6.Checked = FontInfo.Underline;
            // The size is matched as text: 36 becomes "36", which is in the list; a fractional
            // size has no matching entry.
            SelFontSize.SelectedItem = Convert.ToString(FontInfo.Size);
            SelFontCol.SelectedItem = GetColNameByColVal(ColorInfo);
            SelBackCol.SelectedItem = GetColNameByColVal(BackColorInfo);
            WordSpaceCmb.SelectedItem = Convert.ToString(SpaceInfo);
            _RefCharInfo = true;
        }
        //
        private Point GetCharXYByCursor(Point CurXY)
        {
            // Maps a point in control coordinates to (column, row); X of the result is the column.
            int RowN, MinRowN, CharN;
            int MouseX = CurXY.X - _Draw_ClientRec.Left;
            int MouseY = CurXY.Y - _Draw_ClientRec.Top;
            DrawObj.CharStruct[] CharInfo;
            if (MouseX < 0) 
            {
                // Points left of or above the area are clamped to -1, which resolves to row 0 and
                // column 0.
                MouseX = -1; 
            }
            if (MouseY < 0) 
            {
                MouseY = -1;
            }
            //
            MinRowN = 0;
            int StrLineN = _Draw_Obj.LinPos.Length;
            // The row is the last one whose scrolled top is not below the point. With tops 0, 52,
            // 104 and no scroll, Y 60 stops at row 2 and picks row 1.
            for (RowN = 0; RowN < StrLineN; RowN++)
            {
                if (_Draw_Obj.LinPos[RowN].Y - _CurViewPos.Y > MouseY)
                {
                    if (RowN > 0)
                    {
                        MinRowN = RowN - 1;
                    }
                    break;
                }
            }
            if (RowN > 0)
            {
                // A point below every row top falls into the last row.
                if(RowN >= StrLineN)
                {
                    MinRowN = RowN - 1;
                }
            }
            CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[MinRowN];
            StrLineN = CharInfo.Length;
            if (_Draw_Obj.LinSat == 1)
            {
                // Remove the alignment shift so X is relative to the row's own start.
                MouseX -= (_LineWidth - _Draw_Obj.LinSize[MinRowN].Width) / 2;
            }
            else if (_Draw_Obj.LinSat == 2)
            {
                MouseX -= _LineWidth - _Draw_Obj.LinSize[MinRowN].Width;
            }
            CharN = 0;
            for (RowN = 0; RowN < StrLineN; RowN++)
            {
                if (CharInfo[RowN].BackRect.Right > MouseX)
                {
                    // The first character whose right edge passes X decides: the caret goes on
                    // whichever side is nearer. Left 40, right 60: X 45 gives the column before
                    // it, X 55 the one after.
                    if (CharInfo[RowN].BackRect.Right - MouseX > MouseX - CharInfo[RowN].BackRect.Left)
                    {
                        CharN = RowN;
                    }
                    else
                    {
                        CharN = RowN + 1;
                    }
                    break;
                }
            }
            if (RowN >= StrLineN)
            {
                // Past the end of the row the caret goes after its last character.
                CharN = StrLineN;
            }
            if (CharN > 0)
            {
                // The caret is never placed after a '\r'; it moves in front of it.
                if (_Draw_Obj.CharStr[MinRowN].Substring(CharN - 1, 1) == "\r")
                {
                    CharN -= 1;
                }
            }
            return new Point(CharN, MinRowN);
        }
        //
        private void SelStringHighlight()
        {
            // Marks SelSat 1 on each character from the start to the end of the selection.
            int i, j;
            //
            for (int k = Math.Min(_CurEndRow, _CurWorkRow), maxx = Math.Max(_CurEndRow, _CurWorkRow); k <= maxx; k++)
            {
                DrawObj.CharStruct[] CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                i = 0;
                j = CharStructs.Length;
                // Forward: from the anchor column on its row to the end column on the end row,
                // with whole rows between. One row: between the two columns. Backward: the same
                // with the roles swapped.
                if (_CurEndRow > _CurWorkRow)
                {
                    if (k == _CurWorkRow)
                    {
                        i = _CurWorkCol;
                    }
                    if (k == _CurEndRow)
                    {
                        j = _CurEndCol;
                    }
                }
                else if (_CurEndRow == _CurWorkRow)
                {
                    i = Math.Min(_CurEndCol, _CurWorkCol);
                    j = Math.Max(_CurEndCol, _CurWorkCol);
                }
                else
                {
                    if (k == _CurWorkRow)
                    {
                        j = _CurWorkCol;
                    }
                    if (k == _CurEndRow)
                    {
                        i = _CurEndCol;
                    }
                }
                for (int tmpi = i; tmpi < j; tmpi++)
                {
                    // Characters already marked are left as they are.
                    if (CharStructs[tmpi].SelSat == 0)
                    {
                        CharStructs[tmpi].SelSat = 1;
                    }
                }
            }
        }
        //
        private void DelStringHighlight()
        {
            // Clears SelSat where the selection no longer reaches: the lost part if the direction
            // kept, or the whole previous range if it changed.
            int i, j, k, tmpi, maxx;
            DrawObj.CharStruct[] CharStructs;
            //
            if (_CurSelSat == _CurSelSatOld)
            {
                if (_CurSelSatOld == 1)
                {
                    // A forward selection that shrank: clear from the new end to the old end.
                    // Anchor at (0, 0), old end (0, 10), new end (0, 6) clears columns 6 to 9.
                    if (_CurEndRow < _CurEndRowOld || (_CurEndRow == _CurEndRowOld && _CurEndCol < _CurEndColOld))
                    {
                        i = _CurEndRow;
                        j = _CurEndRowOld;
                        for (k = i, maxx = j; k <= maxx; k++)
                        {
                            CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                            i = 0;
                            j = CharStructs.Length;
                            if (k == _CurEndRow)
                            {
                                i = _CurEndCol;
                            }
                            if (k == _CurEndRowOld)
                            {
                                j = _CurEndColOld;
                            }
                            for (tmpi = i; tmpi < j; tmpi++)
                            {
                                if (CharStructs[tmpi].SelSat == 1)
                                {
                                    CharStructs[tmpi].SelSat = 0;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A backward selection whose end moved forward: clear from the old end to the
                    // new one. A selection that grew clears nothing here.
                    if (_CurEndRow > _CurEndRowOld || (_CurEndRow == _CurEndRowOld && _CurEndCol > _CurEndColOld))
                    {
                        i = _CurEndRowOld;
                        j = _CurEndRow;
                        for (k = i, maxx = j; k <= maxx; k++)
                        {
                            CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                            i = 0;
                            j = CharStructs.Length;
                            if (k == _CurEndRowOld)
                            {
                                i = _CurEndColOld;
                            }
                            if (k == _CurEndRow)
                            {
                                j = _CurEndCol;
                            }
                            for (tmpi = i; tmpi < j; tmpi++)
                            {
                                if (CharStructs[tmpi].SelSat == 1)
                                {
                                    CharStructs[tmpi].SelSat = 0;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                //取出最上部及最底部的行号
                i = Math.Min(_CurWorkRow, _CurEndRowOld);
                // Direction changed or the selection vanished: clear the whole old range between
                // the anchor and the old end.
                j = Math.Max(_CurWorkRow, _CurEndRowOld);
                for (k = i, maxx = j; k <= maxx; k++)
                {
                    CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharStructs.Length;
                    if (_CurWorkRow == _CurEndRowOld)
                    {
                        i = Math.Min(_CurWorkCol, _CurEndColOld);
                        j = Math.Max(_CurWorkCol, _CurEndColOld);
                    }
                    else
                    {
                        if (_CurSelSatOld == 1)
                        {
                            if (k == _CurWorkRow)
                            {
                                i = _CurWorkCol;
                            }
                            if (k == _CurEndRowOld)
                            {
                                j = _CurEndColOld;
                            }
                        }
                        else
                        {
                            if (k == _CurEndRowOld)
                            {
                                i = _CurEndColOld;
                            }
                            if (k == _CurWorkRow)
                            {
                                j = _CurWorkCol;
                            }
                        }
                    }
                    for (tmpi = i; tmpi < j; tmpi++)
                    {
                        if (CharStructs[tmpi].SelSat == 1)
                        {
                            CharStructs[tmpi].SelSat = 0;
                        }
                    }
                }
            }
        }
        //
        private void Draw_SelString()
        {
            // Repaints into the draw buffer the rows spanned by the anchor, the new end and the
            // old end, so rows that gained or lost highlight are both redrawn; the caller then
            // shows the view.
            int i, j;
            String DrawStr;
            DrawObj.CharStruct[] CharInfo;
            //
            i = Math.Min(_CurEndRow, _CurWorkRow);
            i = Math.Min(i, _CurEndRowOld);
            j = Math.Max(_CurEndRow, _CurWorkRow);
            j = Math.Max(j, _CurEndRowOld);
            //
            Graphics Draw_DrawBufGG = System.Drawing.Graphics.FromImage(_Draw_DrawBuf);
            for (int RowN = i; RowN <= j; RowN++)
            {
                if (_Draw_Obj.CharStr[RowN].Length > 0)
                {
                    if (_Draw_Obj.CharStr[RowN].Substring(0, 1) != "\r")
                    {
                        //绘制字符串
                        DrawStr = _Draw_Obj.CharStr[RowN];

                        CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[RowN];
                        Bitmap LineBmp = new Bitmap(_Draw_Obj.LinSize[RowN].Width, _Draw_Obj.LinSize[RowN].Height);
                        Graphics tmpGraph = Graphics.FromImage(LineBmp);
                        tmpGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                        tmpGraph.TextContrast = 0;
                        //画选择内容背景色
                        Point DrawPos;
                        DrawPos = new Point();
                        Color DrawCol;
                        int LineH = _Draw_Obj.LinSize[RowN].Height;
                        int StrLen = DrawStr.Length;
                        for (int i1 = 0; i1 < StrLen; i1++)
                        {
                            DrawPos.X = CharInfo[i1].DrawPos.X;
                            if (CharInfo[i1].PosSat == 0)
                            {
                                DrawPos.Y = CharInfo[i1].DrawPos.Y + Convert.ToInt32((LineH - CharInfo[i1].BackRect.Height) * VerAlig_But);
                            }
                            else
                            {
                                DrawPos.Y = CharInfo[i1].DrawPos.Y;
                            }
                            if (CharInfo[i1].SelSat == 0)
                            {
                                DrawCol = CharInfo[i1].Back_Col;
                            }
                            else
                            {
                                DrawCol = Color.FromArgb(255 - CharInfo[i1].Back_Col.R, 255 - CharInfo[i1].Back_Col.G, 255 - CharInfo[i1].Back_Col.B);
                            }
                            // Black backgrounds are filled too: the row bitmap starts transparent,
                            // and a cell that was drawn inverted would otherwise keep its old
                            // pixels.
                            using (SolidBrush BackBrush = new SolidBrush(DrawCol))
                                tmpGraph.FillRectangle(BackBrush, DrawPos.X, DrawPos.Y, CharInfo[i1].BackRect.Width, CharInfo[i1].BackRect.Height);
                        }
                        //画文字内容前景色
                        for (int i1 = 0; i1 < StrLen; i1++)
                        {
                            DrawPos.X = CharInfo[i1].DrawPos.X;
                            if (CharInfo[i1].PosSat == 0)
                            {
                                DrawPos.Y = CharInfo[i1].DrawPos.Y + Convert.ToInt32((LineH - CharInfo[i1].BackRect.Height) * VerAlig_But);
                            }
                            else
                            {
                                DrawPos.Y = CharInfo[i1].DrawPos.Y;
                            }
                            if (CharInfo[i1].SelSat == 0)
                            {
                                DrawCol = CharInfo[i1].Char_Col;
                            }
                            else
                            {
                                DrawCol = Color.FromArgb(255 - CharInfo[i1].Char_Col.R, 255 - CharInfo[i1].Char_Col.G, 255 - CharInfo[i1].Char_Col.B);
                            }
                            if (CharInfo[i1].Char_Font.GdiVerticalFont && (DrawStr[i1] >= 0x4e00 && DrawStr[i1] <= 0x9fa5))
                            {
                                tmpGraph.TranslateTransform(DrawPos.X + CharInfo[i1].RingRect.Width / 2, DrawPos.Y + CharInfo[i1].RingRect.Height / 2);
                                tmpGraph.RotateTransform(-90);
                                using (SolidBrush CharBrush = new SolidBrush(DrawCol))
                                    tmpGraph.DrawString(DrawStr.Substring(i1, 1), CharInfo[i1].Char_Font, CharBrush, -(CharInfo[i1].RingRect.Height / 2), -(CharInfo[i1].RingRect.Width / 2), StringFormat.GenericTypographic);
                                tmpGraph.ResetTransform();
                            }
                            else
                            {
                                using (SolidBrush CharBrush = new SolidBrush(DrawCol))
                                    tmpGraph.DrawString(DrawStr.Substring(i1, 1), CharInfo[i1].Char_Font, CharBrush, DrawPos, StringFormat.GenericTypographic);
                            }                            
                        }
                        tmpGraph.Dispose();
                        //
                        Rectangle DestRect = new Rectangle(0, _Draw_Obj.LinPos[RowN].Y, _Draw_Obj.LinSize[RowN].Width, _Draw_Obj.LinSize[RowN].Height);
                        if (_Draw_Obj.LinSat == 1)
                        {
                            DestRect.Offset((_LineWidth - _Draw_Obj.LinSize[RowN].Width) / 2, 0);
                        }
                        else if (_Draw_Obj.LinSat == 2)
                        {
                            DestRect.Offset(_LineWidth - _Draw_Obj.LinSize[RowN].Width, 0);
                        }
                        // The row bitmap is drawn over the old row at its Y and alignment offset.
                        Draw_DrawBufGG.DrawImage(LineBmp, DestRect, new Rectangle(0, 0, _Draw_Obj.LinSize[RowN].Width, _Draw_Obj.LinSize[RowN].Height), GraphicsUnit.Pixel);
                        LineBmp.Dispose();
                    }
                }
            }
            Draw_DrawBufGG.Dispose();
        }
        //
        private String GetColNameByColVal(Color Col)
        {
            // Maps a colour to its display name; it compares the Color.Name, which for the named
            // palette colours is "Red", "Green" and so on.
            String ColName = "";
            switch (Col.Name)
            {
                case "Red":
                    ColName = _CurLangInfo[0];
                    break;
                case "Green":
                    ColName = _CurLangInfo[1];
                    break;
                case "Blue":
                    ColName = _CurLangInfo[2];
                    break;
                case "Yellow":
                    ColName = _CurLangInfo[3];
                    break;
                case "Aqua":
                    ColName = _CurLangInfo[4];
                    break;
                case "Magenta":
                    ColName = _CurLangInfo[5];
                    break;
                case "Wheat":
                    ColName = _CurLangInfo[6];
                    break;
                case "Black":
                    ColName = _CurLangInfo[7];
                    break;
                default:
                    // Any other colour, such as one built from ARGB values, is shown under entry
                    // 0.
                    ColName =_CurLangInfo[0];
                            break;
            }
            return ColName;
        }
        //
        private Color GetColValByIndex(int IndexCol)
        {
            // Turns a colour combo index into a Color for the current palette; indexes past the
            // palette give Black.
            Color ColVal = Color.Red;
            // A palette type outside 0 to 2 leaves the result at Red.
            if (_ColType == 0)
            {
                switch (IndexCol)
                {
                    case 0:
                        ColVal = Color.Red;
                        break;
                    case 1:
                        ColVal = Color.Black;
                        break;
                    default:
                        ColVal = Color.Black;
                        break;
                }
            }
            else if (_ColType == 1)
            {
                // The four-colour palette is Red, Green, Yellow, Black, in the same order as the
                // combo entries 0, 1, 3, 7.
                switch (IndexCol)
                {
                    case 0:
                        ColVal = Color.Red;
                        break;
                    case 1:
                        ColVal = Color.Green;
                        break;
                    case 2:
                        ColVal = Color.Yellow;
                        break;
                    case 3:
                        ColVal = Color.Black;
                        break;
                    default:
                        ColVal = Color.Black;
                        break;
                }
            }
            else if (_ColType == 2)
            {
                // The eight-colour palette follows the same order as GetColNameByColVal.
                switch (IndexCol)
                {
                    case 0:
                        ColVal = Color.Red;
                        break;
                    case 1:
                        ColVal = Color.Green;
                        break;
                    case 2:
                        ColVal = Color.Blue;
                        break;
                    case 3:
                        ColVal = Color.Yellow;
                        break;
                    case 4:
                        ColVal = Color.Aqua;
                        break;
                    case 5:
                        ColVal = Color.Magenta;
                        break;
                    case 6:
                        ColVal = Color.Wheat;
                        break;
                    case 7:
                        ColVal = Color.Black;
                        break;
                    default:
                        ColVal = Color.Black;
                        break;
                }
            }
            return ColVal;
        }
        //
        private void SetViewPosBySel()
        {
            // Scrolls one row height toward the moving end of a drag when it leaves the view.
            if (_CurSelSat == 1)
            {
                if (_Draw_Obj.LinPos[_CurEndRow].Y + _Draw_Obj.LinSize[_CurEndRow].Height - _CurViewPos.Y > _Draw_ViewRec.Height)
                {
                    // Downward scrolling stops before the bottom of the draw buffer.
                    if (_CurViewPos.Y + _Draw_Obj.LinSize[_CurEndRow].Height < _Draw_DrawBuf.Height)
                    {
                        _CurViewPos.Y = _CurViewPos.Y + _Draw_Obj.LinSize[_CurEndRow].Height;
                        vScrollBarValSet();
                    }
                }
            }
            else if (_CurSelSat == 2)
            {
                if (_Draw_Obj.LinPos[_CurEndRow].Y < _CurViewPos.Y)
                {
                    // Upward scrolling stops at 0.
                    if (_CurViewPos.Y > _Draw_Obj.LinSize[_CurEndRow].Height)
                    {
                        _CurViewPos.Y = _CurViewPos.Y - _Draw_Obj.LinSize[_CurEndRow].Height;
                    }
                    else
                    {
                        _CurViewPos.Y = 0;
                    }
                    vScrollBarValSet();
                }
            }
        }
        //
        private void SetViewPosByCaret()
        {
            // Scrolls one row height toward the caret row when it is above or below the view, then
            // redraws.
            if (_Draw_Obj.LinPos[_CurWorkRow].Y < _CurViewPos.Y)
            {
                if (_CurViewPos.Y > _Draw_Obj.LinSize[_CurWorkRow].Height)
                {
                    _CurViewPos.Y = _CurViewPos.Y - _Draw_Obj.LinSize[_CurWorkRow].Height;
                }
                else
                {
                    _CurViewPos.Y = 0;
                }
                vScrollBarValSet();
                Draw_ViewByCurViewPos();
            }
            else if (_Draw_Obj.LinPos[_CurWorkRow].Y + _Draw_Obj.LinSize[_CurWorkRow].Height - _CurViewPos.Y > _Draw_ViewRec.Height)
            {
                _CurViewPos.Y = _CurViewPos.Y + _Draw_Obj.LinSize[_CurWorkRow].Height;
                vScrollBarValSet();
                Draw_ViewByCurViewPos();
            }
        }
        //
        private void AddNewLine()
        {
            // Appends one empty row: zero position and size, empty string and empty character
            // array. Callers set its geometry or rewrap.
            int PosNums = _Draw_Obj.LinPos.Length;
            Point[] LinPos = _Draw_Obj.LinPos;
            // Array.Resize returns a new array, so each one is written back to the DrawObj.
            Array.Resize(ref LinPos, PosNums + 1);
            _Draw_Obj.LinPos = LinPos;
            Size[] LinSize = _Draw_Obj.LinSize;
            Array.Resize(ref LinSize, PosNums + 1);
            _Draw_Obj.LinSize = LinSize;
            String[] CharStr = _Draw_Obj.CharStr;
            Array.Resize(ref CharStr, PosNums + 1);
            CharStr[PosNums] = "";
            _Draw_Obj.CharStr = CharStr;
            DrawObj.CharStruct[] CharInfoArray = new DrawObj.CharStruct[0];
            _Draw_Obj.CharInfo.Add(CharInfoArray);
        }
        //
        private void DeleteLine(int LineNum)
        {
            // Removes one row from all four per-row collections, shifting later rows down by one
            // index.
            Point[] LinPos = _Draw_Obj.LinPos;
            Size[] LinSize = _Draw_Obj.LinSize;
            String[] CharStr = _Draw_Obj.CharStr;
            int LineRowNum = LinPos.Length - 1;
            for (int k = LineNum; k < LineRowNum; k++)
            {
                LinPos.SetValue(LinPos[k + 1], k);
                LinSize.SetValue(LinSize[k + 1], k);
                CharStr.SetValue(CharStr[k + 1], k);
            }
            Array.Resize(ref LinPos, LineRowNum);
            Array.Resize(ref LinSize, LineRowNum);
            Array.Resize(ref CharStr, LineRowNum);
            _Draw_Obj.CharStr = CharStr;
            _Draw_Obj.LinSize = LinSize;
            _Draw_Obj.LinPos = LinPos;
            // The character array is removed by reference: the first entry that is the same array
            // instance as the one at LineNum.
            _Draw_Obj.CharInfo.Remove(_Draw_Obj.CharInfo[LineNum]);
        }
        //
        private void SetImcCaretPos()
        {
            // Moves the IME composition window 10 pixels below the caret top, then applies the
            // caret and pushes the changed area to the screen with the caret hidden.
            IntPtr hIMC;
            hIMC = ImmGetContext(this.Handle);
            _DrawImPos.ptCurrentPos.X = _Draw_Caret.Caret_X;
            _DrawImPos.ptCurrentPos.Y = _Draw_Caret.Caret_Y + 10;
            ImmSetCompositionWindow(hIMC, ref _DrawImPos);
            ImmReleaseContext(this.Handle, hIMC);
            ChangeCaretInfo();
            HideCaret(this.Handle);
            Draw_ChangeRect();
            ShowCaret(this.Handle);
        }
        //
        private void CopySelString()
        {
            // Puts the selection on the clipboard as RTF, built in a hidden RichTextBox so each
            // character keeps its font and colour.
            int i, j, MinRowN, MaxRowN;
            RichTextBox RtfBox = new RichTextBox();
            MinRowN = Math.Min(_CurEndRow, _CurWorkRow);
            MaxRowN = Math.Max(_CurEndRow, _CurWorkRow);
            for (int k = MinRowN; k <= MaxRowN; k++)
            {
                String DrawStr = _Draw_Obj.CharStr[k];

                DrawObj.CharStruct[] CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                i = 0;
                j = CharInfo.Length;
                if (_CurEndRow > _CurWorkRow)
                {
                    if (k == _CurWorkRow)
                    {
                        i = _CurWorkCol;
                    }
                    if (k == _CurEndRow)
                    {
                        j = _CurEndCol;
                    }
                }
                else if (_CurEndRow == _CurWorkRow)
                {
                    i = Math.Min(_CurEndCol, _CurWorkCol);
                    j = Math.Max(_CurEndCol, _CurWorkCol);
                }
                else
                {
                    if (k == _CurWorkRow)
                    {
                        j = _CurWorkCol;
                    }
                    if (k == _CurEndRow)
                    {
                        i = _CurEndCol;
                    }
                }
                // Each character is appended with the current selection colour and font set first,
                // so it keeps its own formatting.
                for (int v = i; v < j; v++)
                {
                    RtfBox.SelectionColor = CharInfo[v].Char_Col;
                    RtfBox.SelectionFont = CharInfo[v].Char_Font;
                    RtfBox.AppendText(DrawStr.Substring(v, 1));
                }
            }
            RtfBox.SelectAll();
            // Only the RTF format is placed on the clipboard.
            System.Windows.Forms.Clipboard.Clear();
            System.Windows.Forms.Clipboard.SetData(System.Windows.Forms.DataFormats.Rtf, RtfBox.SelectedRtf);
            RtfBox.Dispose();
        }
        //粘贴剪贴板的内容(RTF保留字体和颜色)
        private void PasteClipStr()
        {
            // Inserts clipboard text at the caret one character at a time, preferring RTF so fonts
            // and colours are kept.
            int i, k;
            int LinesN;
            String PasteStr = "";
            // The current font and colour are borrowed per character for RTF text and restored at
            // the end.
            Font OldFont = _DrawFont;
            Color OldCol = _Draw_FontCol;
            RichTextBox RtfBox = new RichTextBox();
            if (System.Windows.Forms.Clipboard.ContainsData(System.Windows.Forms.DataFormats.Rtf))
            {
                RtfBox.Rtf = (String)System.Windows.Forms.Clipboard.GetData(System.Windows.Forms.DataFormats.Rtf);
                // RichTextBox text uses '\n' for line ends, so character i of this string is at
                // index i in the box, and the formatting lookup below stays aligned.
                PasteStr = RtfBox.Text;
                //RTF结尾的\par不是新行
                if (PasteStr.EndsWith("\n"))
                {
                    PasteStr = PasteStr.Remove(PasteStr.Length - 1);
                }
            }
            else if (System.Windows.Forms.Clipboard.ContainsText())
            {
                // Plain text has no formatting; characters take the current font and colour.
                PasteStr = System.Windows.Forms.Clipboard.GetText();
            }
            for (i = 0; i < PasteStr.Length; i++)
            {
                //换行只在多行时有效,其余控制字符不要
                if (char.IsControl(PasteStr[i]) && (PasteStr[i] != '\n' || _MulLine == false))
                {
                    // A '\r' from plain text is dropped and the '\n' after it is inserted as '\r':
                    // "a\r\nb" becomes 'a', '\r', 'b'.
                    continue;
                }
                if (RtfBox.TextLength > 0)
                {
                    RtfBox.Select(i, 1);
                    // Each pasted character takes the font and colour it had in the RTF.
                    _DrawFont = RtfBox.SelectionFont;
                    _Draw_FontCol = RtfBox.SelectionColor;
                    // A colour matching a palette entry by ARGB is replaced by the named Color, so
                    // GetColNameByColVal can show its name; a red from RTF comes back without the
                    // name "Red".
                    for (k = 0; k < 8; k++)
                    {
                        if (GetColValByIndex(k).ToArgb() == _Draw_FontCol.ToArgb())
                        {
                            _Draw_FontCol = GetColValByIndex(k);
                        }
                    }
                }
                LinesN = _Draw_Obj.LinPos.Length;
                // Characters at the very end are appended; elsewhere they are inserted.
                if (_CurWorkRow == (LinesN - 1) && (_CurWorkCol == _Draw_Obj.CharStr[LinesN - 1].Length))
                {
                    AddCharInfo(PasteStr[i] == '\n' ? '\r' : PasteStr[i]);
                }
                else
                {
                    InsertCharInfo(PasteStr[i] == '\n' ? '\r' : PasteStr[i]);
                }
            }
            //AddCharInfo只送出最后一行,粘贴改了的各行都要重画
            Draw_ViewByCurViewPos();
            // Restore the typing font and colour saved before the paste.
            _DrawFont = OldFont;
            _Draw_FontCol = OldCol;
            RtfBox.Dispose();
        }
        //
        private void ComputerSelChar()
        {
            // Counts selected characters, including row-ending '\r', over the selection rows.
            int i, j;
            //
            _CurSelNum = 0;

            int minN = Math.Min(_CurEndRow, _CurWorkRow);
            for (int maxn = Math.Max(_CurEndRow, _CurWorkRow), k = minN; k <= maxn; k++)
            {
                i = 0;
                j = _Draw_Obj.CharStr[k].Length;
                if (_CurEndRow > _CurWorkRow)
                {
                    if (k == _CurWorkRow)
                    {
                        i = _CurWorkCol;
                    }
                    if (k == _CurEndRow)
                    {
                        j = _CurEndCol;
                    }
                }
                else if (_CurEndRow == _CurWorkRow)
                {
                    i = Math.Min(_CurEndCol, _CurWorkCol);
                    j = Math.Max(_CurEndCol, _CurWorkCol);
                }
                else
                {
                    if (k == _CurWorkRow)
                    {
                        j = _CurWorkCol;
                    }
                    if (k == _CurEndRow)
                    {
                        i = _CurEndCol;
                    }
                }
                // With the anchor at (0, 3), the end at (1, 2) and row 0 five characters long: (5
                // - 3) + (2 - 0) = 4.
                _CurSelNum += (j - i);
            }
        }
        //
        private void ComputerCaretPos()
        {
            // Finds the selection again after rewrapping by walking _CurSelNum characters from its
            // start.
            int tmpSelNum = _CurSelNum;
            //
            if (_CurSelSat == 1)
            {
                _CurEndRow = _CurWorkRow;
                _CurEndCol = _CurWorkCol;
                // Forward: the end walks on from the anchor. Start (0, 3), count 4, row 0 length
                // 5: 2 characters remain on row 0, which is fewer than 4, so move to (1, 0) with 2
                // left, and end at (1, 2).
                while (tmpSelNum > 0)
                {
                    if ((_Draw_Obj.CharStr[_CurEndRow].Length) - _CurEndCol < tmpSelNum)
                    {
                        tmpSelNum -= (_Draw_Obj.CharStr[_CurEndRow].Length) - _CurEndCol;
                        _CurEndRow++;
                        _CurEndCol = 0;
                    }
                    else
                    {
                        _CurEndCol += tmpSelNum;
                        break;
                    }
                }
                _CurEndRowOld = _CurEndRow;
                _CurEndColOld = _CurEndCol;
            }
            else
            {
                // Backward: the end is the start, and the anchor is walked forward from it.
                _CurWorkRow = _CurEndRow;
                _CurWorkCol = _CurEndCol;
                while (tmpSelNum > 0)
                {
                    if ((_Draw_Obj.CharStr[_CurWorkRow].Length) - _CurWorkCol < tmpSelNum)
                    {
                        tmpSelNum -= (_Draw_Obj.CharStr[_CurWorkRow].Length) - _CurWorkCol;
                        _CurWorkRow++;
                        _CurWorkCol = 0;
                    }
                    else
                    {
                        _CurWorkCol += tmpSelNum;
                        break;
                    }
                }
            }
        }
        //
        private void SysFontNameCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // _DrawFont takes the new face, keeping size and style, so new typing uses it.
            _DrawFont = new System.Drawing.Font(SysFontNameCmb.SelectedItem.ToString(),_DrawFont.Size, _DrawFont.Style);
            Graphics FontGG = this.CreateGraphics();
            _CurFont_CartH = Convert.ToInt32((_DrawFont.SizeInPoints * FontGG.DpiX / 72));
            FontGG.Dispose();
            // With the gate down, as when ViewCurCharInfo syncs the toolbar, only the typing font
            // changes.
            if (_RefCharInfo)
            {
                DrawObj.CharStruct[] CharStructs;
                // Every selected character gets the new face, keeping its own size and style, and
                // is remeasured; then the text rewraps from the top selected row, the selection
                // end is found again and everything is redrawn and output.
                if (_CurSelSat > 0)
                {
                    //替换掉相应位置的属性
                    int i, j;
                    int minN = Math.Min(_CurEndRow, _CurWorkRow);
                    for (int maxN = Math.Max(_CurEndRow, _CurWorkRow), k = minN; k <= maxN; k++)
                    {
                        CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                        i = 0;
                        j = CharStructs.Length;
                        if (_CurEndRow > _CurWorkRow)
                        {
                            if (k == _CurWorkRow)
                            {
                                i = _CurWorkCol;
                            }
                            if (k == _CurEndRow)
                            {
                                j = _CurEndCol;
                            }
                        }
                        else if (_CurEndRow == _CurWorkRow)
                        {
                            i = Math.Min(_CurEndCol, _CurWorkCol);
                            j = Math.Max(_CurEndCol, _CurWorkCol);
                        }
                        else
                        {
                            if (k == _CurWorkRow)
                            {
                                j = _CurWorkCol;
                            }
                            if (k == _CurEndRow)
                            {
                                i = _CurEndCol;
                            }
                        }
                        for (int tmpN = i; tmpN < j; tmpN++)
                        {
                            if (CharStructs[tmpN].Char_Font.OriginalFontName != _DrawFont.OriginalFontName)
                            {
                                CharStructs[tmpN].Char_Font = new Font(_DrawFont.OriginalFontName, CharStructs[tmpN].Char_Font.Size, CharStructs[tmpN].Char_Font.Style);
                                MeasureCharInfo(ref CharStructs[tmpN], _Draw_Obj.CharStr[k].Substring(tmpN, 1));
                            }
                        }
                    }
                    Rest_RangeCharInfo(minN);
                    ComputerCaretPos();
                    DrawAllString(minN);
                    Draw_ViewByCurViewPos();
                    OutScrBmp();
                }
                else if (_Draw_Obj.CharStr[_CurWorkRow].Length <= 0 || _Draw_Obj.CharStr[_CurWorkRow].Substring(0, 1) == "\r")
                {
                    // With no selection, a row that is empty or holds only '\r' takes the new face
                    // so its height follows it. The '\r' record is remeasured with a fixed
                    // one-character sample string, so it takes that glyph's size in the new font.
                    if (_Draw_Obj.CharStr[_CurWorkRow].Length > 0)
                    {
                        CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                        if (CharStructs[0].Char_Font.OriginalFontName != _DrawFont.OriginalFontName)
                        {
                            CharStructs[0].Char_Font = new Font(_DrawFont.OriginalFontName, CharStructs[0].Char_Font.Size, CharStructs[0].Char_Font.Style);
                            MeasureCharInfo(ref CharStructs[0], "今");
                        }
                    }
                    else
                    {
                        // An empty row has no record, so its height and the caret height are set
                        // directly.
                        _Draw_Caret.Caret_Height = _CurFont_CartH;
                        _Draw_Obj.LinSize[_CurWorkRow].Height = _CurFont_CartH;
                    }
                    Rest_RangeCharInfo(_CurWorkRow);
                    DrawAllString(_CurWorkRow);
                    Draw_ViewByCurViewPos();
                    SetCaretPosByRowCol();
                    ViewCurCharInfo(_CurWorkRow, _CurWorkCol);
                }
            }
            // Drop focus from the combo so the editor keeps receiving keys.
            this.ActiveControl = null;
        }
        //
        private void SelFontSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same flow as the font handler but for size: selected characters keep their face and
            // style, and an empty or '\r'-only row takes the new height.
            _DrawFont = new Font(_DrawFont.Name, Convert.ToSingle(SelFontSize.SelectedItem), _DrawFont.Style);
            Graphics FontGG = this.CreateGraphics();
            _CurFont_CartH = Convert.ToInt32((_DrawFont.SizeInPoints * FontGG.DpiX / 72));
            FontGG.Dispose();
            if (_RefCharInfo)
            {
                DrawObj.CharStruct[] CharStructs;
                if (_CurSelSat > 0)
                {
                    //替换掉相应位置的属性
                    int i, j;
                    int minN = Math.Min(_CurEndRow, _CurWorkRow);
                    for (int maxN = Math.Max(_CurEndRow, _CurWorkRow), k = minN; k <= maxN; k++)
                    {
                        CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                        i = 0;
                        j = CharStructs.Length;
                        if (_CurEndRow > _CurWorkRow)
                        {
                            if (k == _CurWorkRow)
                            {
                                i = _CurWorkCol;
                            }
                            if (k == _CurEndRow)
                            {
                                j = _CurEndCol;
                            }
                        }
                        else if (_CurEndRow == _CurWorkRow)
                        {
                            i = Math.Min(_CurEndCol, _CurWorkCol);
                            j = Math.Max(_CurEndCol, _CurWorkCol);
                        }
                        else
                        {
                            if (k == _CurWorkRow)
                            {
                                j = _CurWorkCol;
                            }
                            if (k == _CurEndRow)
                            {
                                i = _CurEndCol;
                            }
                        }
                        for (int tmpN = i; tmpN < j; tmpN++)
                        {
                            if (CharStructs[tmpN].Char_Font.Size != _DrawFont.Size)
                            {
                                // A resized character is remeasured, so the rewrap can move later
                                // text.
                                CharStructs[tmpN].Char_Font = new Font(CharStructs[tmpN].Char_Font.OriginalFontName, _DrawFont.Size, CharStructs[tmpN].Char_Font.Style);
                                MeasureCharInfo(ref CharStructs[tmpN], _Draw_Obj.CharStr[k].Substring(tmpN, 1));
                            }
                        }
                    }
                    Rest_RangeCharInfo(minN);
                    ComputerCaretPos();
                    DrawAllString(minN);
                    Draw_ViewByCurViewPos();
                    OutScrBmp();
                }
                else if (_Draw_Obj.CharStr[_CurWorkRow].Length <= 0 || _Draw_Obj.CharStr[_CurWorkRow].Substring(0, 1) == "\r")
                {
                    if (_Draw_Obj.CharStr[_CurWorkRow].Length > 0)
                    {
                        CharStructs = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[_CurWorkRow];
                        if (CharStructs[0].Char_Font.Size != _DrawFont.Size)
                        {
                            CharStructs[0].Char_Font = new Font(CharStructs[0].Char_Font.OriginalFontName, _DrawFont.Size, CharStructs[0].Char_Font.Style);
                            MeasureCharInfo(ref CharStructs[0], "今");
                        }
                    }
                    else
                    {
                        _Draw_Caret.Caret_Height = _CurFont_CartH;
                        _Draw_Obj.LinSize[_CurWorkRow].Height = _CurFont_CartH;
                    }
                    Rest_RangeCharInfo(_CurWorkRow);
                    DrawAllString(_CurWorkRow);
                    Draw_ViewByCurViewPos();
                    SetCaretPosByRowCol();
                    ViewCurCharInfo(_CurWorkRow, _CurWorkCol);
                }
            }
            this.ActiveControl = null;
        }
        //
        private void toolStripButton7_Click(object sender, EventArgs e)
        {
            // Aligns rows from the left; alignment does not change wrapping, so rows are only
            // redrawn, the caret moved and the output refreshed.
            if (_Draw_Obj.LinSat != 0)
            {
                if (_Draw_Obj.LinSat == 1)
                {
                    toolStripButton8.Checked = false;
                }
                else if (_Draw_Obj.LinSat == 2)
                {
                    toolStripButton9.Checked = false;
                }
                toolStripButton7.Checked = true;
                _Draw_Obj.LinSat = 0;
                DrawAllString(0);
                Draw_ViewByCurViewPos();
                SetCaretPosByRowCol();
                OutScrBmp();
            }

        }
        //
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            // Centres rows in the wrap width.
            if (_Draw_Obj.LinSat != 1)
            {
                if (_Draw_Obj.LinSat == 0)
                {
                    toolStripButton7.Checked = false;
                }
                else if (_Draw_Obj.LinSat == 2)
                {
                    toolStripButton9.Checked = false;
                }
                toolStripButton8.Checked = true;
                _Draw_Obj.LinSat = 1;
                DrawAllString(0);
                Draw_ViewByCurViewPos();
                SetCaretPosByRowCol();
                OutScrBmp();
            }
        }
        //
        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            // Pushes rows to the right end of the wrap width.
            if (_Draw_Obj.LinSat != 2)
            {
                if (_Draw_Obj.LinSat == 0)
                {
                    toolStripButton7.Checked = false;
                }
                else if (_Draw_Obj.LinSat == 1)
                {
                    toolStripButton8.Checked = false;
                }
                toolStripButton9.Checked = true;
                _Draw_Obj.LinSat = 2;
                DrawAllString(0);
                Draw_ViewByCurViewPos();
                SetCaretPosByRowCol();
                OutScrBmp();
            }
        }
        //
        private void WordSpaceCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // New spacing applies to typing at once; with a selection, each selected character is
            // remeasured with it: 16 wide with spacing 5 becomes 21.
            _CurWordSpac = Convert.ToInt32(WordSpaceCmb.SelectedItem);
            if (_RefCharInfo && _CurSelSat > 0)
            {
                int i, j;
                int minN = Math.Min(_CurEndRow, _CurWorkRow);
                int maxN = Math.Max(_CurEndRow, _CurWorkRow);
                DrawObj.CharStruct[] CharInfo;
                for (int k = minN; k <= maxN; k++)
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharInfo.Length;
                    if (_CurEndRow > _CurWorkRow)
                    {
                        if (k == _CurWorkRow)
                        {
                            i = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            j = _CurEndCol;
                        }
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        i = Math.Min(_CurEndCol, _CurWorkCol);
                        j = Math.Max(_CurEndCol, _CurWorkCol);
                    }
                    else
                    {
                        if (k == _CurWorkRow)
                        {
                            j = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            i = _CurEndCol;
                        }
                    }
                    for (int tmpN = i; tmpN < j; tmpN++)
                    {
                        MeasureCharInfo(ref CharInfo[tmpN], _Draw_Obj.CharStr[k].Substring(tmpN, 1));
                    }
                }
                // Wider or narrower characters change wrapping, so rewrap from the top selected
                // row and find the selection end again.
                Rest_RangeCharInfo(minN);
                ComputerCaretPos();
                DrawAllString(minN);
                Draw_ViewByCurViewPos();
                OutScrBmp();
            }
            this.ActiveControl = null;
        }
        //
        private void LineSpaceCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stored in the DrawObj even while _RefCharInfo is down; a single row has no gaps, so
            // the rewrap only happens with more than one row.
            _Draw_Obj.LineSpac = Convert.ToInt32(LineSpaceCmb.SelectedItem);
            if (_Draw_Obj.LinPos.Length > 1)
            {
                Rest_RangeCharInfo(0);
                DrawAllString(0);
                Draw_ViewByCurViewPos();
                SetCaretPosByRowCol();
                OutScrBmp();
            }
            this.ActiveControl = null;
        }
        //
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // CheckOnClick has already flipped Checked when Click fires, so it gives the new bold
            // state.
            if (toolStripButton4.Checked)
            {
                _DrawFont = new Font(_DrawFont.Name, _DrawFont.Size, _DrawFont.Style | FontStyle.Bold);
            }
            else
            {
                _DrawFont = new Font(_DrawFont.Name, _DrawFont.Size, _DrawFont.Style & ~FontStyle.Bold);
            }
            if (_RefCharInfo && _CurSelSat > 0)
            {
                int i, j;
                int minN = Math.Min(_CurEndRow, _CurWorkRow);
                int maxN = Math.Max(_CurEndRow, _CurWorkRow);
                DrawObj.CharStruct[] CharInfo;
                for (int k = minN; k <= maxN; k++)
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharInfo.Length;
                    if (_CurEndRow > _CurWorkRow)
                    {
                        if (k == _CurWorkRow)
                        {
                            i = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            j = _CurEndCol;
                        }
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        i = Math.Min(_CurEndCol, _CurWorkCol);
                        j = Math.Max(_CurEndCol, _CurWorkCol);
                    }
                    else
                    {
                        if (k == _CurWorkRow)
                        {
                            j = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            i = _CurEndCol;
                        }
                    }
                    for (int tmpN = i; tmpN < j; tmpN++)
                    {
                        // Selected characters get the whole style of _DrawFont, so toggling bold
                        // also copies the current italic and underline state onto them.
                        if (CharInfo[tmpN].Char_Font.Style != _DrawFont.Style)
                        {
                            CharInfo[tmpN].Char_Font = new Font(CharInfo[tmpN].Char_Font.OriginalFontName, CharInfo[tmpN].Char_Font.Size, _DrawFont.Style);
                            MeasureCharInfo(ref CharInfo[tmpN], _Draw_Obj.CharStr[k].Substring(tmpN, 1));
                        }
                    }
                }
                Rest_RangeCharInfo(minN);
                ComputerCaretPos();
                DrawAllString(minN);
                Draw_ViewByCurViewPos();
                OutScrBmp();
            }
        }
        //
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            // Same as the bold handler, for italic.
            if (toolStripButton5.Checked)
            {
                _DrawFont = new Font(_DrawFont.Name, _DrawFont.Size, _DrawFont.Style | FontStyle.Italic);
            }
            else
            {
                _DrawFont = new Font(_DrawFont.Name, _DrawFont.Size, _DrawFont.Style & ~FontStyle.Italic);
            }
            if (_RefCharInfo && _CurSelSat > 0)
            {
                int i, j;
                int minN = Math.Min(_CurEndRow, _CurWorkRow);
                int maxN = Math.Max(_CurEndRow, _CurWorkRow);
                DrawObj.CharStruct[] CharInfo;
                for (int k = minN; k <= maxN; k++)
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharInfo.Length;
                    if (_CurEndRow > _CurWorkRow)
                    {
                        if (k == _CurWorkRow)
                        {
                            i = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            j = _CurEndCol;
                        }
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        i = Math.Min(_CurEndCol, _CurWorkCol);
                        j = Math.Max(_CurEndCol, _CurWorkCol);
                    }
                    else
                    {
                        if (k == _CurWorkRow)
                        {
                            j = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            i = _CurEndCol;
                        }
                    }
                    for (int tmpN = i; tmpN < j; tmpN++)
                    {
                        if (CharInfo[tmpN].Char_Font.Style != _DrawFont.Style)
                        {
                            CharInfo[tmpN].Char_Font = new Font(CharInfo[tmpN].Char_Font.OriginalFontName, CharInfo[tmpN].Char_Font.Size, _DrawFont.Style);
                            MeasureCharInfo(ref CharInfo[tmpN], _Draw_Obj.CharStr[k].Substring(tmpN, 1));
                        }
                    }
                }
                Rest_RangeCharInfo(minN);
                ComputerCaretPos();
                DrawAllString(minN);
                Draw_ViewByCurViewPos();
                OutScrBmp();
            }
        }
        //
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            // Same as the bold handler, for underline.
            if (toolStripButton6.Checked)
            {
                _DrawFont = new Font(_DrawFont.Name, _DrawFont.Size, _DrawFont.Style | FontStyle.Underline);
            }
            else
            {
                _DrawFont = new Font(_DrawFont.Name, _DrawFont.Size, _DrawFont.Style & ~FontStyle.Underline);
            }
            if (_RefCharInfo && _CurSelSat > 0)
            {
                int i, j;
                int minN = Math.Min(_CurEndRow, _CurWorkRow);
                int maxN = Math.Max(_CurEndRow, _CurWorkRow);
                DrawObj.CharStruct[] CharInfo;
                for (int k = minN; k <= maxN; k++)
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharInfo.Length;
                    if (_CurEndRow > _CurWorkRow)
                    {
                        if (k == _CurWorkRow)
                        {
                            i = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            j = _CurEndCol;
                        }
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        i = Math.Min(_CurEndCol, _CurWorkCol);
                        j = Math.Max(_CurEndCol, _CurWorkCol);
                    }
                    else
                    {
                        if (k == _CurWorkRow)
                        {
                            j = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            i = _CurEndCol;
                        }
                    }
                    for (int tmpN = i; tmpN < j; tmpN++)
                    {
                        if (CharInfo[tmpN].Char_Font.Style != _DrawFont.Style)
                        {
                            CharInfo[tmpN].Char_Font = new Font(CharInfo[tmpN].Char_Font.OriginalFontName, CharInfo[tmpN].Char_Font.Size, _DrawFont.Style);
                            MeasureCharInfo(ref CharInfo[tmpN], _Draw_Obj.CharStr[k].Substring(tmpN, 1));
                        }
                    }
                }
                Rest_RangeCharInfo(minN);
                ComputerCaretPos();
                DrawAllString(minN);
                Draw_ViewByCurViewPos();
                OutScrBmp();
            }
        }
        //
        private void SelFontCol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Colour changes keep sizes, so unlike font changes they only redraw without
            // rewrapping.
            _Draw_FontCol = GetColValByIndex(SelFontCol.SelectedIndex);
            if (_RefCharInfo && (_CurSelSat > 0))
            {
                int i, j;
                int minN = Math.Min(_CurEndRow, _CurWorkRow);
                int maxN = Math.Max(_CurEndRow, _CurWorkRow);
                DrawObj.CharStruct[] CharInfo;
                for (int k = minN; k <= maxN; k++)
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharInfo.Length;
                    if (_CurEndRow > _CurWorkRow)
                    {
                        if (k == _CurWorkRow)
                        {
                            i = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            j = _CurEndCol;
                        }
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        i = Math.Min(_CurEndCol, _CurWorkCol);
                        j = Math.Max(_CurEndCol, _CurWorkCol);
                    }
                    else
                    {
                        if (k == _CurWorkRow)
                        {
                            j = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            i = _CurEndCol;
                        }
                    }
                    for (int tmpN = i; tmpN < j; tmpN++)
                    {
                        if (CharInfo[tmpN].Char_Col != _Draw_FontCol)
                        {
                            CharInfo[tmpN].Char_Col = _Draw_FontCol;
                        }
                    }
                }
                DrawAllString(minN);
                Draw_ViewByCurViewPos();
                OutScrBmp();
            }
        }
        //
        private void SelBackCol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Background colour of selected characters changes and rows are redrawn; sizes stay
            // the same.
            _Draw_BackCol = GetColValByIndex(SelBackCol.SelectedIndex);
            if (_RefCharInfo && (_CurSelSat > 0))
            {
                int i, j;
                int minN = Math.Min(_CurEndRow, _CurWorkRow);
                int maxN = Math.Max(_CurEndRow, _CurWorkRow);
                DrawObj.CharStruct[] CharInfo;
                for (int k = minN; k <= maxN; k++)
                {
                    CharInfo = (DrawObj.CharStruct[])_Draw_Obj.CharInfo[k];
                    i = 0;
                    j = CharInfo.Length;
                    if (_CurEndRow > _CurWorkRow)
                    {
                        if (k == _CurWorkRow)
                        {
                            i = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            j = _CurEndCol;
                        }
                    }
                    else if (_CurEndRow == _CurWorkRow)
                    {
                        i = Math.Min(_CurEndCol, _CurWorkCol);
                        j = Math.Max(_CurEndCol, _CurWorkCol);
                    }
                    else
                    {
                        if (k == _CurWorkRow)
                        {
                            j = _CurWorkCol;
                        }
                        if (k == _CurEndRow)
                        {
                            i = _CurEndCol;
                        }
                    }
                    for (int tmpN = i; tmpN < j; tmpN++)
                    {
                        if (CharInfo[tmpN].Back_Col != _Draw_BackCol)
                        {
                            CharInfo[tmpN].Back_Col = _Draw_BackCol;
                        }
                    }
                }
                DrawAllString(minN);
                Draw_ViewByCurViewPos();
                OutScrBmp();
            }
        }
        //
        private void ViewScrCmb_DropDown(object sender, EventArgs e)
        {
            // The list is rebuilt from the current screen count each time it opens, with the gate
            // down so clearing it doesn't switch screens.
            int oldN = _CurScrIndex + 1;
            _RefCharInfo = false;
            ViewScrCmb.Items.Clear();
            for (int i = 0; i < _Draw_Obj.AllPageN; i++)
            {
                ViewScrCmb.Items.Add(Convert.ToString(i + 1));
            }
            // If the current screen no longer exists, the index goes back to the first screen.
            if (oldN > _Draw_Obj.AllPageN)
            {
                _CurScrIndex = 0;
                oldN = 1;
            }
            _RefCharInfo = true;
        }
        //
        private void ViewScrCmb_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only user picks switch screens; programmatic selections pass with the gate down.
            if (_RefCharInfo == true)
            {
                if (Convert.ToInt32(ViewScrCmb.SelectedItem) != _CurScrIndex + 1)
                {
                    // Combo entries are 1-based, the screen index 0-based.
                    _CurScrIndex = Convert.ToInt32(ViewScrCmb.SelectedItem) - 1;
                    OutScrBmp();
                }
            }
            this.ActiveControl = null;
        }
        //
        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            //
            if (_Draw_Obj.RowScrSat != 0)
            {
                // RowScrSat only affects the output bitmap, so only OutScrBmp runs; the editing
                // view is unchanged.
                if (_Draw_Obj.RowScrSat == 1)
                {
                    toolStripButton11.Checked = false;
                }
                else if (_Draw_Obj.RowScrSat == 2)
                {
                    toolStripButton12.Checked = false;
                }
                toolStripButton10.Checked = true;
                _Draw_Obj.RowScrSat = 0;
                OutScrBmp();
            }
        }
        //
        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            // Selects RowScrSat 1 and regenerates the output.
            if (_Draw_Obj.RowScrSat != 1)
            {
                if (_Draw_Obj.RowScrSat == 0)
                {
                    toolStripButton10.Checked = false;
                }
                else if (_Draw_Obj.RowScrSat == 2)
                {
                    toolStripButton12.Checked = false;
                }
                toolStripButton11.Checked = true;
                _Draw_Obj.RowScrSat = 1;
                OutScrBmp();
            }
        }
        //
        private void toolStripButton12_Click(object sender, EventArgs e)
        {
            // Selects RowScrSat 2 and regenerates the output.
            if (_Draw_Obj.RowScrSat != 2)
            {
                if (_Draw_Obj.RowScrSat == 0)
                {
                    toolStripButton10.Checked = false;
                }
                else if (_Draw_Obj.RowScrSat == 1)
                {
                    toolStripButton11.Checked = false;
                }
                toolStripButton12.Checked = true;
                _Draw_Obj.RowScrSat = 2;
                OutScrBmp();
            }
        }
        //
        private void KTextViewEdit_MouseEnter(object sender, EventArgs e)
        {
            // I-beam pointer while the mouse is over the control, default pointer when it leaves.
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
        }
        //
        private void KTextViewEdit_MouseLeave(object sender, EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }
    }
}

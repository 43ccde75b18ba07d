/*
 * Lays out styled text in rows and renders it as bitmaps with a black background, sized to a fixed
 * output screen. It can return either one combined bitmap holding every screen or a single screen
 * cut from it. Edit lines held in CharStr and CharInfo, with one CharStruct per character, are
 * first re-flowed by Rest_RangeTmCharInfo into temporary rows that carry their own sizes and
 * stacked positions. ComputerPageN then counts the screens and sizes the combined bitmap; in split
 * multi-line mode it also records in _SeparRow which rows go on each screen. DrawAllBmpInfo paints
 * rows through DrawOneLinStr or, one screen at a time, through DrawMulLinStr, and DrawScrBmpInfo
 * copies a screen-sized window out of that result. Each drawing entry point re-runs the layout
 * first, so settings changed through the properties take effect on the next draw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;

namespace AldaVex
{
    [Serializable]
    public partial class DrawObj
    {
        /// <summary>
        /// Share of a row's spare height placed above a character whose PosSat is 0, which pushes
        /// shorter characters toward the row's bottom. For example, a row height of 32 and a
        /// character height of 16 give Convert.ToInt32(16 * 0.86) = 14 pixels down.
        /// </summary>
        private const float VerAlig_But = 0.86F;                 //内容是否靠近文字底端

        //绘制使用的结构体
        [Serializable]
        public struct CharStruct
        {
            public int SelSat;                   //字符挑选方式
            /// <summary>
            /// 0 makes the row drawing shift the character down by VerAlig_But of the row's spare
            /// height. Any other value draws it at the Y that layout gave it.
            /// </summary>
            public int PosSat;                   //字符在行中的垂直定位
            public int WordSpace;                //字间距
            /// <summary>
            /// Width sets how far layout advances along a row, and Height feeds the row height. Its
            /// size also bounds the background fill.
            /// </summary>
            public System.Drawing.Rectangle BackRect;   //字符区域
            /// <summary>
            /// Copied into the position arrays as the character's box. Its centre is the pivot when
            /// a vertical-font ideograph is rotated.
            /// </summary>
            public System.Drawing.Rectangle RingRect;   //字符区域
            /// <summary>
            /// Overwritten by layout with the character's X within its row and a Y of 0, so any
            /// value set by callers is replaced before drawing.
            /// </summary>
            public System.Drawing.Point DrawPos; //字符图像的绘制位置
            /// <summary>
            /// Color.Black means no background: the row drawing skips the fill for it, leaving the
            /// black that screens are cleared to.
            /// </summary>
            public System.Drawing.Color Back_Col;       //文字的背景色
            public System.Drawing.Color Char_Col;       //字符的颜色,设置颜色
            /// <summary>
            /// When GdiVerticalFont is set, characters in U+4E00 to U+9FA5 are drawn rotated a
            /// quarter turn; other characters stay upright.
            /// </summary>
            public System.Drawing.Font Char_Font;       //字体
        }

        /// <summary>
        /// Set by DrawScrBmpInfo to the screen it last drew, after an out-of-range index has been
        /// reset to 0. The parameterless GetScrBmpInfo reuses it.
        /// </summary>
        private int _CurScrIndex;                //当前输出屏的索引号

        /// <summary>
        /// Rows per screen in split multi-line mode, written by ComputerPageN. Screens are
        /// separated by ';' and each row index is followed by '/'. For example, "0/1/;2/" puts rows
        /// 0 and 1 on screen 0 and row 2 on screen 1.
        /// </summary>
        private string _SeparRow;                //分行显示索引
        //绘制对象基本状态
        private int _ColType;                    //颜色类型：单色、双色
        /// <summary>
        /// Reset to 1 by each relayout, then overwritten by ComputerPageN when there is text.
        /// </summary>
        private int _AllPageN;                   //在编辑行中总共有页数
        /// <summary>
        /// Counts the characters other than '\r' seen during relayout. A count of 0 makes every
        /// drawing method return a plain black screen.
        /// </summary>
        private int _AllStrNum;                  //在编辑行中总共有个字
        //输出定义
        private int _OutScrBmpW;                 //输出屏位图宽度
        private int _OutScrBmpH;                 //输出屏位图高度
        /// <summary>
        /// 0 places screens side by side along X. Any other value stacks them along Y and also
        /// makes relayout wrap rows at the screen width.
        /// </summary>
        private int _OutDirect;                  //输出方向
        /// <summary>
        /// Read only in multi-line mode, where it splits the rows into whole screens instead of
        /// drawing one tall strip.
        /// </summary>
        private bool _OutSeparScr;               //输出屏分离

        private bool _MulLine;                   //输出多行
        /// <summary>
        /// Extra pixels added between stacked rows when relayout computes each row's Y position.
        /// </summary>
        private int _LineSpac;                   //输出行距
        /// <summary>
        /// 1 centres each row horizontally within the screen width and 2 right-aligns it; other
        /// values leave the row at X 0.
        /// </summary>
        private int _LinSat;                     //横向对齐
        /// <summary>
        /// Vertical placement within a screen: 1 centres, 2 aligns to the bottom, and other values
        /// keep the top.
        /// </summary>
        private int _RowScrSat;                  //单行时的对齐方式

        private System.Drawing.Size[] _LinSize;     //行区域尺寸
        private System.Drawing.Point[] _LinPos;     //行显示位置
        /// <summary>
        /// Edit lines, parallel to _CharInfo. Entry k holds text whose characters are described
        /// one-to-one by the CharStruct[] at _CharInfo[k], and '\r' marks a paragraph end.
        /// </summary>
        private string[] _CharStr;               //字符内容
        /// <summary>
        /// Each element is a CharStruct[] that relayout indexes by character position. It must be
        /// at least as long as the matching _CharStr entry.
        /// </summary>
        private System.Collections.ArrayList _CharInfo;     //字符显示结构

        //临时变量
        private System.Drawing.Size[] _TmLinSize;     //行区域尺寸
        /// <summary>
        /// Top-left corner of each row in the stacked layout. X stays 0, and Y is the previous
        /// row's bottom plus _LineSpac.
        /// </summary>
        private System.Drawing.Point[] _TmLinPos;     //行显示位置
        /// <summary>
        /// Row text in which a paragraph end is stored as "\n". Each character, including that
        /// "\n", matches one entry of the row's _TmCharInfo array.
        /// </summary>
        private string[] _TmCharStr;               //字符内容
        private System.Collections.ArrayList _TmCharInfo;     //字符显示结构

        //------对象的属性-----------------------------------------------------------
        public DrawObj()
        {
            // Defaults are a 100 by 32 screen, vertical direction, single-line output, no line
            // spacing, left-aligned rows and vertically centred rows.
            _AllPageN =0;
            _AllStrNum =0;
            _OutScrBmpW =100;
            _OutScrBmpH = 32;
            _OutDirect = 1;
            _OutSeparScr = false;
            _MulLine =false;
            _LineSpac =0;
            _LinSat = 0;
            _RowScrSat = 1;

            // Starts with one empty edit line and an empty CharStruct array, so _CharStr and
            // _CharInfo have matching lengths and relayout can run before any text is set.
            _LinSize =new Size[1];
            _LinPos =new Point[1];
            _CharStr =new String[1];
            _CharStr[0]="";
            CharStruct[] ArrCharInfo = new CharStruct[] { };
            _CharInfo = new System.Collections.ArrayList(1);
            _CharInfo.Add(ArrCharInfo);
        }
        //当前输出屏的索引号
        private int CurScrIndex
        {
            get { return _CurScrIndex; }
        }
        //颜色类型
        public int ColType
        {
            get { return _ColType; }
            set { _ColType = value; }
        }
        //总共页数
        public int AllPageN
        {
            get { return _AllPageN; }
        }
        //字的个数
        public int AllStrNum
        {
            get { return _AllStrNum; }
        }
        //输出屏位图宽度
        public int OutScrBmpW
        {
            get { return _OutScrBmpW; }
            // Values of 5 or less become 5; for example, setting 0 stores 5.
            set { if (value >5)
                    _OutScrBmpW = value;
                else
                _OutScrBmpW =5; }
        }
        //输出屏位图高度
        public int OutScrBmpH
        {
            get { return _OutScrBmpH; }
            // Same lower bound of 5 as the width.
            set { if (value >5)
                    _OutScrBmpH = value;
                else
                _OutScrBmpH =5; }
        }
        //输出方向
        public int OutDirect
        {
            get { return _OutDirect; }
            set { _OutDirect = value; }
        }
        //输出屏分离
        public bool OutSeparScr
        {
            get { return _OutSeparScr; }
            set { _OutSeparScr = value; }
        }
        //输出多行
        public bool MulLine
        {
            get { return _MulLine; }
            set { _MulLine =value;}
        }
        //输出行距
        public int LineSpac
        {
            get { return _LineSpac; }
            set {_LineSpac = value;}
        }
        //单行其垂直对齐方式
        public int RowScrSat
        {
            get { return _RowScrSat; }
            set { _RowScrSat = value; }
        }
        /// <summary>
        /// Exposes _LinSat, the horizontal row alignment used by every paste step.
        /// </summary>
        public int LinSat
        {
            get { return _LinSat; }
            set { _LinSat = value; }
        }

        //行区域尺寸
        public System.Drawing.Size[] LinSize
        {
            get { return _LinSize; }
            set { _LinSize = value;}
        }
        //行显示位置
        public System.Drawing.Point[] LinPos
        {
            get { return _LinPos; }
            set { _LinPos = value;}
        }
        //字符内容
        public string[] CharStr
        {
            // Replacing CharStr or CharInfo takes effect on the next relayout. Callers must keep
            // the two collections the same length, with matching character counts per line.
            get { return _CharStr; }
            set { _CharStr = value; }
        }
        //字符显示结构
        public System.Collections.ArrayList CharInfo
        {
            get { return _CharInfo; }
            set { _CharInfo = value; }
        }
        //此方法用来生成一屏的显示位图
        //位图的宽和高最好比给出的要大，避免有些字的顶部或底部显示不全
        //合在一起的位图
        public bool GetAllBmpInfo(ref System.Drawing.Bitmap BmpInfo,ref System.Collections.ArrayList PosInfo)
        {
            // PosInfo is cleared and refilled with one Rectangle[] of character boxes per screen
            // in split multi-line mode, and per row in single-line vertical mode, where each row
            // is a screen. Other modes leave it empty, and with no text it is left exactly as
            // passed in.
            return DrawAllBmpInfo(ref BmpInfo,ref PosInfo);
        }
        //不带分屏的全部内容
        public bool GetAllBmpInfo(ref System.Drawing.Bitmap BmpInfo)
        {
            // Renders the same combined bitmap without collecting character boxes.
            return DrawAllBmpInfo(ref BmpInfo);
        }
        //单一屏的
        public bool GetScrBmpInfo(ref System.Drawing.Bitmap BmpInfo, int ScrIndex)
        {
            // Relays out and renders everything, then returns only the screen at ScrIndex. An
            // index at or beyond the page count falls back to screen 0.
            return DrawScrBmpInfo(ref BmpInfo, ScrIndex);
        }
        //单一屏的当前屏的内容
        public bool GetScrBmpInfo(ref System.Drawing.Bitmap BmpInfo)
        {
            // Draws the screen remembered from the last DrawScrBmpInfo call, which is 0 until a
            // screen has been drawn.
            return DrawScrBmpInfo(ref BmpInfo, _CurScrIndex);
        }
        //此方法刷新滚动屏的总页数
        public bool RefreshScrInfo()
        {
            //复位临时变量
            Rest_RangeTmCharInfo();
            //先判行的个数
            if (_AllStrNum == 0)
            {
                // With no text, relayout has already left one empty row and one page.
                _AllPageN =1;
            }
            else
            {
                // Called for its effects on _AllPageN and _SeparRow; the size it returns is
                // discarded.
                ComputerPageN();
            }
            return true;
        }
        //复位临时变量:把编辑行按输出屏重新排成临时行,编辑行不变
        private void Rest_RangeTmCharInfo()
        {
            int i, k, RowN, CharInfoLen, PosX;
            // Only single-line horizontal mode keeps every character on one row, ignoring both the
            // screen width and paragraph ends. Every other mode wraps.
            bool WrapRow = _MulLine || (_OutDirect != 0);      //单行左移时全部字符在一行
            CharStruct[] CharInfo, TmCharInfo;
            CharStruct TempStr;
            // The temporary rows are rebuilt from scratch on each call; the edit lines in _CharStr
            // and _CharInfo are only read.
            _TmLinPos = new Point[0];
            _TmLinSize = new Size[0];
            _TmCharStr = new String[0];
            _TmCharInfo = new System.Collections.ArrayList();
            // Recounted here; RefreshScrInfo and the drawing methods test it to detect the empty
            // case.
            _AllStrNum = 0;
            _AllPageN = 1;                  //没有字符时为一屏
            // Row 0 exists before any character, so a layout with no text still has one row for
            // page counting and drawing.
            AddNewTmLine();
            RowN = 0;
            PosX = 0;
            // PosX carries over between edit lines, so an edit line without a trailing '\r'
            // continues the current row instead of starting a new one.
            for (k = 0; k < _CharStr.Length; k++)
            {
                CharInfo = (CharStruct[])_CharInfo[k];
                for (i = 0; i < _CharStr[k].Length; i++)
                {
                    TempStr = CharInfo[i];
                    // '\r' is not counted as a character and cannot force a wrap, so a paragraph
                    // end stays on the row it closes.
                    if (_CharStr[k][i] != '\r')
                    {
                        _AllStrNum++;
                        //超出屏宽的字符换到下一行,每行至少一个字符
                        if (WrapRow && _TmCharStr[RowN] != "" && PosX + TempStr.BackRect.Width > _OutScrBmpW)
                        {
                            // Reached when the character would end past the screen width. With
                            // width 100 and 16-pixel characters, six fit (PosX 96) and the
                            // seventh, which would end at 112, opens row 1 at X 0. The
                            // non-empty-row test keeps a character wider than the screen from
                            // leaving an empty row before it.
                            AddNewTmLine();
                            RowN++;
                            PosX = 0;
                        }
                    }
                    // Character boxes become row-relative with Y 0; vertical placement inside the
                    // row is applied later, when the row is drawn.
                    TempStr.BackRect.Location = new Point(PosX, 0);
                    TempStr.RingRect.Location = new Point(PosX, 0);
                    TempStr.DrawPos = new Point(PosX, 0);
                    // The paragraph-end character also advances PosX, so its width and height
                    // count toward the row's size.
                    PosX += TempStr.BackRect.Width;
                    TmCharInfo = (CharStruct[])_TmCharInfo[RowN];
                    CharInfoLen = TmCharInfo.Length;
                    // Array.Resize produces a new array, so it is stored back into the ArrayList
                    // slot.
                    System.Array.Resize(ref TmCharInfo, CharInfoLen + 1);
                    TmCharInfo[CharInfoLen] = TempStr;
                    _TmCharInfo[RowN] = TmCharInfo;
                    // Row width is the running X end, and row height is the tallest character so
                    // far.
                    _TmLinSize[RowN] = new Size(PosX, Math.Max(_TmLinSize[RowN].Height, TempStr.BackRect.Height));
                    if (_CharStr[k][i] == '\r')         //段落结束,以"\n"保存
                    {
                        _TmCharStr[RowN] += "\n";
                        // In wrapping modes the paragraph end closes the row, and the next
                        // character starts a new row at X 0.
                        if (WrapRow)
                        {
                            AddNewTmLine();
                            RowN++;
                            PosX = 0;
                        }
                    }
                    else
                    {
                        _TmCharStr[RowN] += _CharStr[k].Substring(i, 1);
                    }
                }
            }
            //最末的空行不保留
            if (RowN > 0 && _TmCharStr[RowN] == "")
            {
                // A trailing '\r' in a wrapping mode leaves an empty last row. It is dropped
                // unless it is the only row.
                DeleteTmLine();
            }
            for (k = 0; k < _TmLinPos.Length; k++)
            {
                if (_TmLinSize[k].Width == 0)       //只有换行的行,位图宽度不能为0
                {
                    // A width of 0 occurs when there is no text at all, or when a row holds only a
                    // paragraph end whose box has zero width.
                    _TmLinSize[k].Width = 1;
                }
                if (k > 0)
                {
                    // Stacks rows downward. For example, two rows 14 high with _LineSpac 2 give Y
                    // 0 and 16, and a third row gets 32. Row 0 keeps the (0,0) it got from
                    // AddNewTmLine.
                    _TmLinPos[k] = new Point(0, _TmLinPos[k - 1].Y + _TmLinSize[k - 1].Height + _LineSpac);
                }
            }
        }

        //增加一个临时行
        private void AddNewTmLine()
        {
            // Grows the four parallel row collections by one together: empty text, zero size,
            // position (0,0) and an empty CharStruct array.
            int PosNums = _TmLinPos.Length;
            System.Array.Resize(ref _TmLinPos,PosNums+1);
            System.Array.Resize(ref _TmLinSize, PosNums+1);
            System.Array.Resize(ref _TmCharStr,PosNums+1);
            _TmCharStr[PosNums]="";
            CharStruct[] ArrCharInfo ={};
            _TmCharInfo.Add(ArrCharInfo);      //只保存最后项
        }
        //删除最末的一个临时行
        private void DeleteTmLine()
        {
            // Shrinks all four row collections by one, dropping the last row.
            int PosNums = _TmLinPos.Length;
            System.Array.Resize(ref _TmLinPos,PosNums-1);
            System.Array.Resize(ref _TmLinSize,PosNums-1);
            System.Array.Resize(ref _TmCharStr,PosNums-1);
            _TmCharInfo.Remove(_TmCharInfo[PosNums-1]);      //只保存最后项
        }
        //此方法用来计算总页数(多行时)
        private System.Drawing.Size ComputerPageN(ref System.Collections.ArrayList PosInfo)
        {
            // Cleared first so that the arrays added below line up by index with the screens that
            // DrawAllBmpInfo draws.
            PosInfo.Clear();
            int OutScrX, OutScrY;
            if (_MulLine) //目标是多行
            {
                int k;
                int PosNums = _TmLinPos.Length;
                if (_OutSeparScr)                       //是分屏
                {
                    _AllPageN = 0;
                    _SeparRow = "";
                    int RefY = 0;
                    //先判断分屏情况
                    for (k = 0; k < PosNums; k++)
                    {
                        // After the first row, a row starts a new screen when its bottom, measured
                        // from the top of the current screen's first row (RefY), passes the screen
                        // height. With height 32 and rows 14 high at Y 0, 16 and 32, row 1 ends at
                        // 30 and stays, while row 2 ends at 46 and opens screen 1, giving
                        // "0/1/;2/".
                        if (((_SeparRow != "") && ((_TmLinPos[k].Y + _TmLinSize[k].Height - RefY) > _OutScrBmpH)))
                        {                                    //分屏
                            RefY = _TmLinPos[k].Y;
                            _SeparRow = _SeparRow + ";" + System.Convert.ToString(k) + "/";
                        }
                        else                                 //不分屏
                        {
                            _SeparRow = _SeparRow + System.Convert.ToString(k) + "/";
                        }                        
                    }
                    // The page count is the number of ';'-separated groups.
                    string[] ScrRows = _SeparRow.Split(';');
                    _AllPageN = ScrRows.Length;
                    //计算屏的两个大小
                    if (_OutDirect == 0)     //横向滚动，竖向不变
                    {
                        OutScrY = _OutScrBmpH;
                        OutScrX = _AllPageN * _OutScrBmpW;
                    }
                    else                    //竖向滚动，横向不变
                    {
                        OutScrX = _OutScrBmpW;
                        OutScrY = _AllPageN * _OutScrBmpH;
                    }
                    //此时在分屏状态下的各屏的位置计算
                    for (k = 0; k < _AllPageN; k++)
                    {
                        // Drops the empty element left by the trailing '/', then takes the first
                        // and last row of the group. Groups hold consecutive rows, so this range
                        // covers the whole screen.
                        string[] Rows = ScrRows[k].Split('/');
                        if (Rows[Rows.Length - 1] == "")
                            System.Array.Resize(ref Rows, Rows.Length - 1);
                        int FirstRow = System.Convert.ToInt32(Rows[0]);
                        int LastRow = System.Convert.ToInt32(Rows[Rows.Length - 1]);
                        // Counts the visible characters on the screen. A wrapped row can hold a
                        // paragraph mark only as its last character, so a trailing "\n" is
                        // subtracted; for example, rows "AB\n" and "CD" give 4.
                        int CharNums = 0;
                        for (int j = FirstRow; j <= LastRow; j++)
                        {
                            int length = _TmCharStr[j].Length;
                            CharNums += length;
                            if (_TmCharStr[j].Substring(length - 1, 1) == "\n")
                                CharNums--;
                        }
                        // One zeroed box per visible character, filled in reading order by
                        // DrawMulLinStr when the screen is drawn.
                        System.Drawing.Rectangle[] ScrPos = new Rectangle[CharNums];
                        PosInfo.Add(ScrPos);
                    }
                    
                }
                else                                    //不分屏
                {
                    //计算屏的两个大小
                    OutScrX = _OutScrBmpW;
                    // The combined bitmap is as tall as the full stack of rows, and at least one
                    // screen tall.
                    OutScrY = _TmLinPos[PosNums-1].Y+_TmLinSize[PosNums-1].Height;
                    if (OutScrY < _OutScrBmpH)
                        OutScrY = _OutScrBmpH;
                    // Rounds up; for example, a stack height of 70 on a screen height of 32 gives
                    // (70 + 31) / 32 = 3 pages.
                    _AllPageN = (OutScrY + _OutScrBmpH - 1) / _OutScrBmpH;     //最后不满一屏也算一屏
                }
            }
            else                                    //不能多行
            {                
                if (_OutDirect == 0)     //横向滚动，竖向不变
                {
                    OutScrY = _OutScrBmpH;
                    OutScrX = _OutScrBmpW;
                    // The single row sets the width, which is at least one screen wide. For
                    // example, a row width of 250 on a screen width of 100 gives a bitmap 250 wide
                    // and (250 + 99) / 100 = 3 pages.
                    if (_TmLinSize[0].Width > OutScrX)
                        OutScrX = _TmLinSize[0].Width;
                    _AllPageN =(OutScrX+_OutScrBmpW-1)/_OutScrBmpW;     //最后不满一屏也算一屏
                }
                else                    //竖向滚动，横向不变
                {
                    // Each row becomes one screen, stacked vertically, so the page count equals
                    // the row count.
                    OutScrY = _OutScrBmpH*_TmLinPos.Length;
                    OutScrX = _OutScrBmpW;   
                    _AllPageN = _TmLinPos.Length;
                    //存储此时的位置信息
                    for (int k = 0; k < _AllPageN; k++)
                    {
                        // Sized by the row's full text length, which includes a trailing "\n" that
                        // DrawOneLinStr writes no box for.
                        System.Drawing.Rectangle[] ScrPos = new Rectangle[_TmCharStr[k].Length];
                        PosInfo.Add(ScrPos);
                    }
                }
            }
            // This is the size of the combined bitmap that DrawAllBmpInfo allocates.
            return new Size(OutScrX, OutScrY);
        }
        //计算总页数(不要求保存位置信息)
        private System.Drawing.Size ComputerPageN()
        {
            // Makes the same page and size decisions as the overload above and writes the same
            // _SeparRow, but allocates no character-box arrays.
            int OutScrX, OutScrY;
            if (_MulLine) //目标是多行
            {
                int k;
                int PosNums = _TmLinPos.Length;
                if (_OutSeparScr)                       //是分屏
                {
                    _AllPageN = 0;
                    _SeparRow = "";
                    int RefY = 0;
                    //先判断分屏情况
                    for (k = 0; k < PosNums; k++)
                    {
                        // Same screen-split rule as above. The _SeparRow built here is what
                        // DrawAllBmpInfo later splits into screens.
                        if (((_SeparRow != "") && ((_TmLinPos[k].Y + _TmLinSize[k].Height - RefY) > _OutScrBmpH)))
                        {                                    //分屏
                            RefY = _TmLinPos[k].Y;
                            _SeparRow = _SeparRow + ";" + System.Convert.ToString(k) + "/";
                        }
                        else                                 //不分屏
                        {
                            _SeparRow = _SeparRow + System.Convert.ToString(k) + "/";
                        }                        
                    }
                    string[] ScrRows = _SeparRow.Split(';');
                    _AllPageN = ScrRows.Length;
                    //计算屏的两个大小
                    if (_OutDirect == 0)     //横向滚动，竖向不变
                    {
                        OutScrY = _OutScrBmpH;
                        OutScrX = _AllPageN * _OutScrBmpW;
                    }
                    else                    //竖向滚动，横向不变
                    {
                        OutScrX = _OutScrBmpW;
                        OutScrY = _AllPageN * _OutScrBmpH;
                    }                   
                   
                }
                else                                    //不分屏
                {
                    //计算屏的两个大小
                    OutScrX = _OutScrBmpW;
                    OutScrY = _TmLinPos[PosNums-1].Y+_TmLinSize[PosNums-1].Height;
                    if (OutScrY < _OutScrBmpH)
                        OutScrY = _OutScrBmpH;
                    _AllPageN = (OutScrY + _OutScrBmpH - 1) / _OutScrBmpH;     //最后不满一屏也算一屏
                }
            }
            else                                    //不能多行
            {                
                if (_OutDirect == 0)     //横向滚动，竖向不变
                {
                    OutScrY = _OutScrBmpH;
                    OutScrX = _OutScrBmpW;
                    if (_TmLinSize[0].Width > OutScrX)
                        OutScrX = _TmLinSize[0].Width;
                    _AllPageN =(OutScrX+_OutScrBmpW-1)/_OutScrBmpW;     //最后不满一屏也算一屏
                }
                else                    //竖向滚动，横向不变
                {
                    OutScrY = _OutScrBmpH*_TmLinPos.Length;
                    OutScrX = _OutScrBmpW;   
                    _AllPageN = _TmLinPos.Length;
                }
            }
            return new Size(OutScrX, OutScrY);
        }
        //此方法绘制一行的图像，要求传出此行的位置数组
        //行的宽和高最好比给出的要大，避免有些字的顶部或底部显示不全
        private System.Drawing.Bitmap DrawOneLinStr(int LineN,ref System.Drawing.Rectangle[] LinRec,int RctSp)
        {
            // Draws one temporary row into a bitmap of exactly the row's size and writes each
            // visible character's box into LinRec, starting at index RctSp. RctSp is passed by
            // value, so callers count the written boxes themselves. The caller owns the returned
            // bitmap and disposes it.
            string Line = _TmCharStr[LineN];   //行内容
                //行信息
            CharStruct[] CharInfo = (CharStruct[])_TmCharInfo[LineN];
            //生成临时位图
            System.Drawing.Bitmap TmBmp = new System.Drawing.Bitmap(_TmLinSize[LineN].Width, _TmLinSize[LineN].Height);
            System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(TmBmp);
            // Single-bit, grid-fitted text with zero contrast gives glyph pixels that are either
            // fully set or untouched, without anti-aliased edges.
            MyGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            MyGraphics.TextContrast = 0;
            System.Drawing.Point DrawPos = new Point();
            System.Drawing.Color Char_Col, Back_Col;
            int LinHei = _TmLinSize[LineN].Height;
            //先绘制背景
            int k, j;
            j = Line.Length;
            // All backgrounds are filled before any glyph is drawn, so a neighbour's background
            // cannot cover part of a glyph that overhangs its own box.
            for (k = 0; k < j; k++)
            {
                DrawPos.X = CharInfo[k].DrawPos.X;
                    // The glyph pass below repeats this same offset, so each background and its
                    // glyph line up.
                    if (CharInfo[k].PosSat == 0)
                        DrawPos.Y = CharInfo[k].DrawPos.Y + System.Convert.ToInt32((LinHei - CharInfo[k].BackRect.Height) * VerAlig_But);
                    else
                        DrawPos.Y = CharInfo[k].DrawPos.Y;
    
                Back_Col = CharInfo[k].Back_Col;
                if (Back_Col != System.Drawing.Color.Black)        //有设置字符底色
                {
                    using (System.Drawing.SolidBrush BackBrush = new System.Drawing.SolidBrush(Back_Col))
                        MyGraphics.FillRectangle(BackBrush, DrawPos.X, DrawPos.Y, CharInfo[k].BackRect.Width, CharInfo[k].BackRect.Height);
                }
                // Boxes are recorded only for visible characters. The "\n" mark takes no slot, so
                // LinRec needs room for the row length minus that mark.
                if (Line.Substring(k, 1) != "\n")
                {
                    LinRec.SetValue(CharInfo[k].RingRect, RctSp);
                    // Offset changes the array element in place, adding the vertical placement; X
                    // already holds the row-relative position set by layout.
                    LinRec[RctSp].Offset(0, DrawPos.Y);
                    RctSp++;
                }
            }

            //再绘制字符
            for (k = 0; k < j; k++)
            {
                DrawPos.X = CharInfo[k].DrawPos.X;
                    if (CharInfo[k].PosSat == 0)
                        DrawPos.Y = CharInfo[k].DrawPos.Y + System.Convert.ToInt32((LinHei - CharInfo[k].BackRect.Height) * VerAlig_But);
                    else
                        DrawPos.Y = CharInfo[k].DrawPos.Y;
    
                Char_Col = CharInfo[k].Char_Col;
                // A vertical font rotates only CJK ideographs in U+4E00 to U+9FA5; other
                // characters, such as Latin letters, are drawn upright.
                if (CharInfo[k].Char_Font.GdiVerticalFont && (Line[k] >= 0x4E00) && (Line[k] <= 0x9FA5))
                {
                    // Moving the origin to the centre of the character's box before rotating makes
                    // the glyph turn about its own centre.
                    MyGraphics.TranslateTransform(DrawPos.X + CharInfo[k].RingRect.Width/2, DrawPos.Y + CharInfo[k].RingRect.Height/2);		  //转换坐标系绘图,由于坐标系转换,X和Y是反的
                    MyGraphics.RotateTransform(-90);			//逆时针旋转90度
                    // In the rotated frame, x runs along the original height, so drawing at
                    // (-Height/2, -Width/2) centres the glyph's box on the origin.
                    using (System.Drawing.SolidBrush CharBrush = new System.Drawing.SolidBrush(Char_Col))
                        MyGraphics.DrawString(Line.Substring(k, 1), CharInfo[k].Char_Font, CharBrush, -CharInfo[k].RingRect.Height/2, -CharInfo[k].RingRect.Width/2, System.Drawing.StringFormat.GenericTypographic);		//转换坐标系绘图
                    MyGraphics.ResetTransform();    //复位变换
                }
                else
                {
                    using (System.Drawing.SolidBrush CharBrush = new System.Drawing.SolidBrush(Char_Col))
                        MyGraphics.DrawString(Line.Substring(k, 1), CharInfo[k].Char_Font, CharBrush, DrawPos, System.Drawing.StringFormat.GenericTypographic);
                }
            }
            
            MyGraphics.Dispose();                   //释放此GDI+对象
            return TmBmp;
        }
        //绘制一行(不存储位置信息)
        private System.Drawing.Bitmap DrawOneLinStr(int LineN)
        {
            // Same drawing as the overload above, without recording any boxes. It is used wherever
            // positions are not returned.
            string Line = _TmCharStr[LineN];   //行内容
                //行信息
            CharStruct[] CharInfo = (CharStruct[])_TmCharInfo[LineN];
            //生成临时位图
            System.Drawing.Bitmap TmBmp = new System.Drawing.Bitmap(_TmLinSize[LineN].Width, _TmLinSize[LineN].Height);
            System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(TmBmp);
            MyGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            MyGraphics.TextContrast = 0;
            System.Drawing.Point DrawPos = new Point();
            System.Drawing.Color Char_Col, Back_Col;
            int LinHei = _TmLinSize[LineN].Height;
            //先绘制背景
            int k, j;
            j = Line.Length;
            for (k = 0; k < j; k++)
            {
                DrawPos.X = CharInfo[k].DrawPos.X;
                    if (CharInfo[k].PosSat == 0)
                        DrawPos.Y = CharInfo[k].DrawPos.Y + System.Convert.ToInt32((LinHei - CharInfo[k].BackRect.Height) * VerAlig_But);
                    else
                        DrawPos.Y = CharInfo[k].DrawPos.Y;
    
                Back_Col = CharInfo[k].Back_Col;
                if (Back_Col != System.Drawing.Color.Black)        //有设置字符底色
                {
                    using (System.Drawing.SolidBrush BackBrush = new System.Drawing.SolidBrush(Back_Col))
                        MyGraphics.FillRectangle(BackBrush, DrawPos.X, DrawPos.Y, CharInfo[k].BackRect.Width, CharInfo[k].BackRect.Height);
                }
            }
                    
            //再绘制字符
            for (k = 0; k < j; k++)
            {
                DrawPos.X = CharInfo[k].DrawPos.X;
                    if (CharInfo[k].PosSat == 0)
                        DrawPos.Y = CharInfo[k].DrawPos.Y + System.Convert.ToInt32((LinHei - CharInfo[k].BackRect.Height) * VerAlig_But);
                    else
                        DrawPos.Y = CharInfo[k].DrawPos.Y;
    
                Char_Col = CharInfo[k].Char_Col;
                if (CharInfo[k].Char_Font.GdiVerticalFont && (Line[k] >= 0x4E00) && (Line[k] <= 0x9FA5))
                {
                    MyGraphics.TranslateTransform(DrawPos.X + CharInfo[k].RingRect.Width/2, DrawPos.Y + CharInfo[k].RingRect.Height/2);		  //转换坐标系绘图,由于坐标系转换,X和Y是反的
                    MyGraphics.RotateTransform(-90);			//逆时针旋转90度
                    using (System.Drawing.SolidBrush CharBrush = new System.Drawing.SolidBrush(Char_Col))
                        MyGraphics.DrawString(Line.Substring(k, 1), CharInfo[k].Char_Font, CharBrush, -CharInfo[k].RingRect.Height/2, -CharInfo[k].RingRect.Width/2, System.Drawing.StringFormat.GenericTypographic);		//转换坐标系绘图
                    MyGraphics.ResetTransform();    //复位变换
                }
                else
                {
                    using (System.Drawing.SolidBrush CharBrush = new System.Drawing.SolidBrush(Char_Col))
                        MyGraphics.DrawString(Line.Substring(k, 1), CharInfo[k].Char_Font, CharBrush, DrawPos, System.Drawing.StringFormat.GenericTypographic);
                }
            }
            
            MyGraphics.Dispose();                   //释放此GDI+对象
            return TmBmp;
        }

        //将目标多行合并
        private System.Drawing.Bitmap DrawMulLinStr(string RowList, ref System.Drawing.Rectangle[] LinRec)
        {
            //行的范围
            int RowNums, FirstRow, LastRow,RowTalHei,MoveHei;
            //生成临时位图
            System.Drawing.Bitmap TmBmp = new System.Drawing.Bitmap(_OutScrBmpW, _OutScrBmpH);
            // Renders one screen, cleared to black, from a row list such as "0/1/" produced by
            // ComputerPageN, and fills LinRec with character boxes relative to this screen.
            System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(TmBmp);
            MyGraphics.Clear(Color.Black);//将底色去掉
            //处理行信息
            string[] Rows = RowList.Split('/');
            // The trailing '/' leaves an empty last element, which is removed before the first and
            // last rows are read.
            if (Rows[Rows.Length-1] == "")
                System.Array.Resize(ref Rows, Rows.Length-1);
            RowNums = Rows.Length;
            FirstRow = System.Convert.ToInt32(Rows[0]);
            LastRow = System.Convert.ToInt32(Rows[RowNums - 1]);
            //计算偏移之前的总高度  
            RowTalHei = _TmLinPos[LastRow].Y+_TmLinSize[LastRow].Height - _TmLinPos[FirstRow].Y;
            //计算偏移位置
            MoveHei = 0;
            // Offset for the whole block of rows. A screen height of 32 and a block height of 30
            // give 1 when centred and 2 when bottom-aligned. A block taller than the screen gets a
            // negative offset and is clipped by the screen bitmap.
            if (_RowScrSat == 0)
            {
            }
            else if (_RowScrSat == 1)
                MoveHei = (_OutScrBmpH - RowTalHei) / 2;
            else if (_RowScrSat == 2)
                MoveHei = _OutScrBmpH - RowTalHei;
            //图像部分
            System.Drawing.Bitmap TmLinBmp;
            //位图坐标
            int SourCoordX, SourCoordY, DestCoordX, DestCoordY, DestCutWid, DestCutHei;
            // Next free index in LinRec, carried across rows because DrawOneLinStr does not report
            // how many boxes it wrote.
            int LastRec = 0;                //最后一个矩形框
            for (int k = FirstRow; k <= LastRow; k++)
            {
                if (_TmCharStr[k] == "")        //空行除外
                    continue;
                // DrawOneLinStr writes this row's boxes from index LastRec onward, with positions
                // relative to the row.
                TmLinBmp = DrawOneLinStr(k,ref LinRec,LastRec);
                SourCoordX = 0;
                SourCoordY = 0;
                DestCoordX = 0;
                DestCoordY = 0;
                DestCutWid = TmLinBmp.Width;
                DestCutHei = TmLinBmp.Height;
                //先处理横向
                if (_LinSat == 1)
                    DestCoordX += (_OutScrBmpW - _TmLinSize[k].Width) / 2;
                else if (_LinSat == 2)
                    DestCoordX += _OutScrBmpW - _TmLinSize[k].Width;
                //放置好准备贴的图
                DestCoordY += MoveHei + _TmLinPos[k].Y - _TmLinPos[FirstRow].Y;
                    
                //这里处理矩形框的横向偏移
                int StartRec = LastRec;
                // Each visible character's box is shifted to where its row lands on the screen,
                // then clipped at the top and bottom edges. For example, Y -3 with height 14
                // becomes Y 0 with height 11, and on a 32-high screen a box at Y 25 with height 14
                // becomes height 7.
                int NumSt = _TmCharStr[k].Length;
                for (int j = 0; j < NumSt; j++)
                {
                    // Skips the paragraph mark exactly as DrawOneLinStr did, so StartRec walks
                    // over the same boxes that call wrote.
                    if (_TmCharStr[k].Substring(j, 1) == "\n")
                        continue;
                    LinRec[StartRec].Offset(DestCoordX, DestCoordY);
                    if (LinRec[StartRec].Y < 0)
                    {
                        LinRec[StartRec] = new System.Drawing.Rectangle(LinRec[StartRec].X, 0, LinRec[StartRec].Width, LinRec[StartRec].Height + LinRec[StartRec].Y);
                    }
                    if (LinRec[StartRec].Bottom > _OutScrBmpH)
                    {
                        LinRec[StartRec] = new System.Drawing.Rectangle(LinRec[StartRec].X, LinRec[StartRec].Y, LinRec[StartRec].Width, LinRec[StartRec].Height - (LinRec[StartRec].Bottom - _OutScrBmpH));
                    }
                    StartRec++;
                }
                // The next row's boxes start right after this row's boxes.
                LastRec = StartRec;
                //贴图
                MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei), 
                                                new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid ,DestCutHei),
                                                System.Drawing.GraphicsUnit.Pixel);
                TmLinBmp.Dispose();
            }
            MyGraphics.Dispose();                   //释放此GDI+对象
            return TmBmp;
        }
        //不保存位置信息
        private System.Drawing.Bitmap DrawMulLinStr(string RowList)
        {
            //行的范围
            int RowNums, FirstRow, LastRow, RowTalHei, MoveHei;
            //生成临时位图
            System.Drawing.Bitmap TmBmp = new System.Drawing.Bitmap(_OutScrBmpW, _OutScrBmpH);
            // Same screen composition as the overload above, without collecting boxes.
            System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(TmBmp);
            MyGraphics.Clear(Color.Black);//将底色去掉
            //处理行信息
            string[] Rows = RowList.Split('/');
            if (Rows[Rows.Length-1] == "")
                System.Array.Resize(ref Rows, Rows.Length-1);
            RowNums = Rows.Length;
            FirstRow = System.Convert.ToInt32(Rows[0]);
            LastRow = System.Convert.ToInt32(Rows[RowNums - 1]);
            //计算偏移之前的总高度  
            RowTalHei = _TmLinPos[LastRow].Y + _TmLinSize[LastRow].Height - _TmLinPos[FirstRow].Y;
            //计算偏移位置
            MoveHei = 0;
            if (_RowScrSat == 0)
            {
            }
            else if (_RowScrSat == 1)
                MoveHei = (_OutScrBmpH - RowTalHei) / 2;
            else if (_RowScrSat == 2)
                MoveHei = _OutScrBmpH - RowTalHei;
            //图像部分
            System.Drawing.Bitmap TmLinBmp;
            //位图坐标
            int SourCoordX, SourCoordY, DestCoordX, DestCoordY, DestCutWid, DestCutHei;
            for (int k = FirstRow; k <= LastRow; k++)
            {
                if (_TmCharStr[k] == "")        //空行除外
                    continue;
                TmLinBmp = DrawOneLinStr(k);
                SourCoordX = 0;
                SourCoordY = 0;
                DestCoordX = 0;
                DestCoordY = 0;
                DestCutWid = TmLinBmp.Width;
                DestCutHei = TmLinBmp.Height;
                //先处理横向
                if (_LinSat == 1)
                    DestCoordX += (_OutScrBmpW - _TmLinSize[k].Width) / 2;
                else if (_LinSat == 2)
                    DestCoordX += _OutScrBmpW - _TmLinSize[k].Width;
                //放置好准备贴的图
                DestCoordY += MoveHei + _TmLinPos[k].Y - _TmLinPos[FirstRow].Y;
                //贴图
                MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                System.Drawing.GraphicsUnit.Pixel);
                TmLinBmp.Dispose();
            }
            MyGraphics.Dispose();                   //释放此GDI+对象
            return TmBmp;
        }
        //此方法用来生成一屏的显示位图
        //位图的宽和高最好比给出的要大，避免有些字的顶部或底部显示不全
        //分散的屏
        private bool DrawScrBmpInfo(ref System.Drawing.Bitmap BmpInfo, int ScrIndex)
        {
            //临时位图,就是完整的一屏
            System.Drawing.Bitmap TmpBmp = null;    //DrawAllBmpInfo生成
            // Relays out and redraws the whole combined bitmap on every call, so the chosen screen
            // reflects the current settings.
            DrawAllBmpInfo(ref TmpBmp);
            //目标位图，长宽及底色变换
            BmpInfo = new System.Drawing.Bitmap(_OutScrBmpW,_OutScrBmpH);
            System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(BmpInfo);
            MyGraphics.Clear(Color.Black);//将底色去掉
            // With no text the result is a black screen, and _CurScrIndex is left unchanged.
            if (_AllStrNum == 0)	//0长度直接返回
            {
                MyGraphics.Dispose();
                TmpBmp.Dispose();
                return true;
            }
            else
            {
                // For example, with 3 pages an index of 3 or more shows screen 0.
                if (ScrIndex >= _AllPageN)   //该屏超过屏索引最大范围
                {
                    ScrIndex = 0;
                }
                if (_CurScrIndex != ScrIndex)
                {
                    _CurScrIndex = ScrIndex;
                }
                int xRef = 0;
                int yRef = 0;
                // Chooses the window origin in the combined bitmap. Split multi-line output with
                // _OutDirect 0 steps along X, and every other multi-line case steps along Y,
                // matching how DrawAllBmpInfo placed the screens. For example, index 2 on a 100 by
                // 32 screen reads from X 200 or from Y 64.
                if (_MulLine)                       //多行时 
                {
                    if ((_OutSeparScr) && (_OutDirect == 0))         //是分屏
                        xRef = ScrIndex * _OutScrBmpW;
                    else
                        yRef = ScrIndex * _OutScrBmpH;
                         
                }
                else                                //单行时
                {
                    // Single-line horizontal output reads along the one long row; vertical output
                    // reads the row stacked at that index.
                    if (_OutDirect == 0)     //横向滚动，竖向不变
                        xRef = ScrIndex * _OutScrBmpW;
                    else
                        yRef = ScrIndex * _OutScrBmpH;
                }
                //从已画好的TmpBmp里复制目标图像
                MyGraphics.DrawImage(TmpBmp, new System.Drawing.Rectangle(0, 0, _OutScrBmpW, _OutScrBmpH),
                                                new System.Drawing.Rectangle(xRef, yRef, _OutScrBmpW, _OutScrBmpH),
                                                System.Drawing.GraphicsUnit.Pixel);
            }
            MyGraphics.Dispose();
            TmpBmp.Dispose();
            return true;
        }
        //合在一起的屏
        private bool DrawAllBmpInfo(ref System.Drawing.Bitmap BmpInfo, ref System.Collections.ArrayList PosInfo)
        {
            //复位临时变量
            Rest_RangeTmCharInfo();
                
            int SourCoordX, SourCoordY, DestCoordX, DestCoordY, DestCutWid, DestCutHei;
            // Relayout has just run. With no text the result is a single black screen, and PosInfo
            // is not touched.
            if (_AllStrNum == 0)	//0长度直接返回
            {
                BmpInfo = new System.Drawing.Bitmap(_OutScrBmpW, _OutScrBmpH);
                System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(BmpInfo);
                MyGraphics.Clear(Color.Black);//将底色去掉
                MyGraphics.Dispose();
                return true;
            }
            //先判行的个数
            else
            {
                // Also rebuilds _SeparRow and allocates PosInfo's per-screen arrays, both of which
                // are used below.
                System.Drawing.Size OutScrSize = ComputerPageN(ref PosInfo);
                //重新计算总屏的大小
                BmpInfo = new System.Drawing.Bitmap(OutScrSize.Width, OutScrSize.Height);
                System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(BmpInfo);
                MyGraphics.Clear(System.Drawing.Color.Black);
                //图像部分
                System.Drawing.Bitmap TmLinBmp;
                if (_MulLine)                       //多行时 
                {
                    if (_OutSeparScr)                       //是分屏
                    {
                        // Screen k is drawn from the k-th row group and pasted at k screen widths
                        // or k screen heights, depending on the direction.
                        string[] ScrRows = _SeparRow.Split(';');
                        int ScrNums = ScrRows.Length;
                        //准备分屏之后的合并
                        if (_OutDirect == 0)     //横向排列
                        {
                            for (int k = 0; k < ScrNums; k++)
                            {
                                // TempPos refers to the same array held in PosInfo, so the boxes
                                // DrawMulLinStr writes end up in PosInfo. They stay relative to
                                // their own screen, not to the combined bitmap.
                                System.Drawing.Rectangle[] TempPos = (System.Drawing.Rectangle[])PosInfo[k];
                                //绘制显示矩阵
                                TmLinBmp = DrawMulLinStr(ScrRows[k],ref TempPos);
                                //贴图
                                MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(k*_OutScrBmpW, 0, _OutScrBmpW, _OutScrBmpH),
                                                                new System.Drawing.Rectangle(0, 0, _OutScrBmpW, _OutScrBmpH),
                                                                System.Drawing.GraphicsUnit.Pixel);
                                TmLinBmp.Dispose();
                            }
                        }
                        else                    //纵向排列
                        {
                            for (int k = 0; k < ScrNums; k++)
                            {
                                System.Drawing.Rectangle[] TempPos = (System.Drawing.Rectangle[])PosInfo[k];
                                //绘制显示矩阵
                                TmLinBmp = DrawMulLinStr(ScrRows[k],ref TempPos);
                                //贴图
                                MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(0, k*_OutScrBmpH, _OutScrBmpW, _OutScrBmpH),
                                                                new System.Drawing.Rectangle(0, 0, _OutScrBmpW, _OutScrBmpH),
                                                                System.Drawing.GraphicsUnit.Pixel);
                                TmLinBmp.Dispose();
                            }
                        }
                        MyGraphics.Dispose();
                    }
                    else                //不是分屏
                    {
                        // Rows are pasted at their stacked Y positions with horizontal alignment.
                        // No character boxes are collected in this mode.
                        int PosNums = _TmLinPos.Length;
                        for (int k = 0; k < PosNums; k++)
                        {
                            if (_TmCharStr[k] == "")        //空行除外
                                continue;
                            TmLinBmp = DrawOneLinStr(k);
                            SourCoordX = 0;
                            SourCoordY = 0;
                            DestCoordX = 0;
                            DestCoordY = 0;
                            DestCutWid = TmLinBmp.Width;
                            // A row taller than a screen is cut to the screen height.
                            DestCutHei = TmLinBmp.Height;
                            //这里只需要考虑单行时的对齐问题
                            if (TmLinBmp.Height > _OutScrBmpH)
                                DestCutHei = _OutScrBmpH;
                            // Vertical alignment applies only when there is a single row. Centring
                            // a 40-pixel row on a 32-pixel screen copies source rows 4 to 35,
                            // while a 20-pixel row is placed at Y 6.
                            if (PosNums == 1)        //单行时
                            {
                                if (_RowScrSat == 0)
                                {
                                }
                                else if (_RowScrSat == 1)
                                {
                                    if (TmLinBmp.Height > _OutScrBmpH)
                                        SourCoordY = (TmLinBmp.Height - _OutScrBmpH) / 2;
                                    else
                                        DestCoordY = (_OutScrBmpH - TmLinBmp.Height) / 2;
                                }
                                else if (_RowScrSat == 2)
                                {
                                    if (TmLinBmp.Height > _OutScrBmpH)
                                        SourCoordY = TmLinBmp.Height - _OutScrBmpH;
                                    else
                                        DestCoordY = _OutScrBmpH - TmLinBmp.Height;
                                }
                            }
                            //先处理横向
                            if (_LinSat == 1)
                                DestCoordX += (_OutScrBmpW - _TmLinSize[k].Width) / 2;
                            else if (_LinSat == 2)
                                DestCoordX += _OutScrBmpW - _TmLinSize[k].Width;
                            //放置好准备贴的图
                            DestCoordY += _TmLinPos[k].Y;
                           
                            MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                            new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                            System.Drawing.GraphicsUnit.Pixel);
                            TmLinBmp.Dispose();
                        }
                        MyGraphics.Dispose();
                    }
                }
                else                                //单行时
                {
                    //绘制标准屏点位图
                    if (_OutDirect == 0)     //横向滚动，竖向不变
                    {
                        // The single row is drawn once and pasted into a bitmap at least one
                        // screen wide.
                        TmLinBmp = DrawOneLinStr(0);
                        SourCoordX = 0;
                        SourCoordY = 0;
                        DestCoordX = 0;
                        DestCoordY = 0;
                        DestCutWid = TmLinBmp.Width;
                        DestCutHei = TmLinBmp.Height;
                        if (TmLinBmp.Height > _OutScrBmpH)
                            DestCutHei = _OutScrBmpH;
                        // Same vertical alignment rule as the single-row case in multi-line mode.
                        if (_RowScrSat == 0)
                        {
                        }
                        else if (_RowScrSat == 1)
                        {
                            if (TmLinBmp.Height > _OutScrBmpH)
                                SourCoordY = (TmLinBmp.Height - _OutScrBmpH) / 2;
                            else
                                DestCoordY = (_OutScrBmpH - TmLinBmp.Height) / 2;
                        }
                        else if (_RowScrSat == 2)
                        {
                            if (TmLinBmp.Height > _OutScrBmpH)
                                SourCoordY = TmLinBmp.Height - _OutScrBmpH;
                            else
                                DestCoordY = _OutScrBmpH - TmLinBmp.Height;
                        }
                        // Horizontal alignment applies only when the row fits within one screen. A
                        // wider row starts at X 0 and runs across the later pages.
                        if (TmLinBmp.Width < _OutScrBmpW)
                        {
                            if (_LinSat == 1)
                                DestCoordX += (_OutScrBmpW - _TmLinSize[0].Width) / 2;
                            else if (_LinSat == 2)
                                DestCoordX += _OutScrBmpW - _TmLinSize[0].Width;
                        }
                        MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                        new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                        System.Drawing.GraphicsUnit.Pixel);
                        MyGraphics.Dispose();
                        TmLinBmp.Dispose();
                    }
                    else                 //竖向滚动，横向不变,多行空行也要显示出来
                    {
                        // Each row fills its own screen slot at k times the screen height, empty
                        // rows included, so page indexes and row indexes match.
                        int PosNums = _TmLinPos.Length;
                        for (int k = 0; k < PosNums; k++)
                        {
                            System.Drawing.Rectangle[] TempPos = (System.Drawing.Rectangle[])PosInfo[k];
                            // Boxes start at index 0 of this row's own PosInfo array.
                            TmLinBmp = DrawOneLinStr(k,ref TempPos,0);
                            SourCoordX = 0;
                            SourCoordY = 0;
                            DestCoordX = 0;
                            DestCoordY = 0;
                            DestCutWid = TmLinBmp.Width;
                            DestCutHei = TmLinBmp.Height;
                            if (TmLinBmp.Height > _OutScrBmpH)
                                DestCutHei = _OutScrBmpH;
                            if (_RowScrSat == 0)
                            {
                            }
                            else if (_RowScrSat == 1)
                            {
                                if (TmLinBmp.Height > _OutScrBmpH)
                                    SourCoordY = (TmLinBmp.Height - _OutScrBmpH) / 2;
                                else
                                    DestCoordY = (_OutScrBmpH - TmLinBmp.Height) / 2;
                            }
                            else if (_RowScrSat == 2)
                            {
                                if (TmLinBmp.Height > _OutScrBmpH)
                                    SourCoordY = TmLinBmp.Height - _OutScrBmpH;
                                else
                                    DestCoordY = _OutScrBmpH - TmLinBmp.Height;
                            }
                            if (_LinSat == 1)
                                DestCoordX += (_OutScrBmpW - _TmLinSize[k].Width) / 2;
                            else if (_LinSat == 2)
                                DestCoordX += _OutScrBmpW - _TmLinSize[k].Width;
                            //矩阵范围数组
                            int RecNums = _TmCharStr[k].Length;
                            // Boxes are shifted by the row's placement inside its screen, minus
                            // any source crop, then clipped to the screen. Centring a 40-pixel row
                            // on a 32-pixel screen crops 4, so a box at Y 2 with height 36 becomes
                            // Y -2, then Y 0 with height 34, then height 32.
                            for (int i = 0; i < RecNums; i++)
                            {
                                TempPos[i].Offset(DestCoordX, DestCoordY-SourCoordY);
                                if (TempPos[i].Y < 0)
                                {
                                    TempPos[i] = new System.Drawing.Rectangle(TempPos[i].X, 0, TempPos[i].Width, TempPos[i].Height + TempPos[i].Y);
                                }
                                if (TempPos[i].Bottom > _OutScrBmpH)
                                {
                                    TempPos[i] = new System.Drawing.Rectangle(TempPos[i].X, TempPos[i].Y, TempPos[i].Width, TempPos[i].Height - (TempPos[i].Bottom - _OutScrBmpH));
                                }
                            }
                            // The screen offset is added only after the boxes were adjusted, so
                            // PosInfo boxes stay relative to their own screen.
                            DestCoordY += k * _OutScrBmpH;
                            MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                            new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                            System.Drawing.GraphicsUnit.Pixel);
                            TmLinBmp.Dispose();
                        }
                        MyGraphics.Dispose();
                    }
                }
            }
            return true;
        }
        //不保存位置信息
        private bool DrawAllBmpInfo(ref System.Drawing.Bitmap BmpInfo)
        {
            //复位临时变量
            Rest_RangeTmCharInfo();
            int SourCoordX, SourCoordY, DestCoordX, DestCoordY, DestCutWid, DestCutHei;
            // Same rendering as the overload above without character boxes. Here single-line
            // vertical output draws each row with the overload of DrawOneLinStr that records no
            // boxes.
            if (_AllStrNum == 0)	//0长度直接返回
            {
                BmpInfo = new System.Drawing.Bitmap(_OutScrBmpW, _OutScrBmpH);
                System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(BmpInfo);
                MyGraphics.Clear(Color.Black);//将底色去掉
                MyGraphics.Dispose();
                return true;
            }
            //先判行的个数
            else
            {
                // Also rebuilds _SeparRow, which the split-screen branch below reads.
                System.Drawing.Size OutScrSize = ComputerPageN();
                //重新计算总屏的大小
                BmpInfo = new System.Drawing.Bitmap(OutScrSize.Width, OutScrSize.Height);
                System.Drawing.Graphics MyGraphics = System.Drawing.Graphics.FromImage(BmpInfo);
                MyGraphics.Clear(System.Drawing.Color.Black);
                
                //图像部分
                System.Drawing.Bitmap TmLinBmp;
                if (_MulLine)                       //多行时 
                {
                    if (_OutSeparScr)                       //是分屏
                    {
                        string[] ScrRows = _SeparRow.Split(';');
                        int ScrNums = ScrRows.Length;
                        //准备分屏之后的合并
                        if (_OutDirect == 0)     //横向排列
                        {
                            for (int k = 0; k < ScrNums; k++)
                            {
                                //绘制显示矩阵
                                TmLinBmp = DrawMulLinStr(ScrRows[k]);
                                //贴图
                                MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(k*_OutScrBmpW, 0, _OutScrBmpW, _OutScrBmpH),
                                                                new System.Drawing.Rectangle(0, 0, _OutScrBmpW, _OutScrBmpH),
                                                                System.Drawing.GraphicsUnit.Pixel);
                                TmLinBmp.Dispose();
                            }
                        }
                        else                    //纵向排列
                        {
                            for (int k = 0; k < ScrNums; k++)
                            {
                                //绘制显示矩阵
                                TmLinBmp = DrawMulLinStr(ScrRows[k]);
                                //贴图
                                MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(0, k*_OutScrBmpH, _OutScrBmpW, _OutScrBmpH),
                                                                new System.Drawing.Rectangle(0, 0, _OutScrBmpW, _OutScrBmpH),
                                                                System.Drawing.GraphicsUnit.Pixel);
                                TmLinBmp.Dispose();
                            }
                        }
                        MyGraphics.Dispose();
                    }
                    else                //不是分屏
                    {
                        int PosNums = _TmLinPos.Length;
                        for (int k = 0; k < PosNums; k++)
                        {
                            if (_TmCharStr[k] == "")        //空行除外
                                continue;
                            TmLinBmp = DrawOneLinStr(k);
                            SourCoordX = 0;
                            SourCoordY = 0;
                            DestCoordX = 0;
                            DestCoordY = 0;
                            DestCutWid = TmLinBmp.Width;
                            DestCutHei = TmLinBmp.Height;
                            //这里只需要考虑单行时的对齐问题
                            if (TmLinBmp.Height > _OutScrBmpH)
                                DestCutHei = _OutScrBmpH;
                            if (PosNums == 1)        //单行时
                            {
                                if (_RowScrSat == 0)
                                {
                                }
                                else if (_RowScrSat == 1)
                                {
                                    if (TmLinBmp.Height > _OutScrBmpH)
                                        SourCoordY = (TmLinBmp.Height - _OutScrBmpH) / 2;
                                    else
                                        DestCoordY = (_OutScrBmpH - TmLinBmp.Height) / 2;
                                }
                                else if (_RowScrSat == 2)
                                {
                                    if (TmLinBmp.Height > _OutScrBmpH)
                                        SourCoordY = TmLinBmp.Height - _OutScrBmpH;
                                    else
                                        DestCoordY = _OutScrBmpH - TmLinBmp.Height;
                                }
                            }
                            //先处理横向
                            if (_LinSat == 1)
                                DestCoordX += (_OutScrBmpW - _TmLinSize[k].Width) / 2;
                            else if (_LinSat == 2)
                                DestCoordX += _OutScrBmpW - _TmLinSize[k].Width;
                            //放置好准备贴的图
                            DestCoordY += _TmLinPos[k].Y;
                                
                            MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                            new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                            System.Drawing.GraphicsUnit.Pixel);
                            TmLinBmp.Dispose();
                        }
                        MyGraphics.Dispose();
                    }
                }
                else                                //单行时
                {
                    //绘制标准屏点位图
                    if (_OutDirect == 0)     //横向滚动，竖向不变
                    {
                        TmLinBmp = DrawOneLinStr(0);
                        SourCoordX = 0;
                        SourCoordY = 0;
                        DestCoordX = 0;
                        DestCoordY = 0;
                        DestCutWid = TmLinBmp.Width;
                        DestCutHei = TmLinBmp.Height;
                        if (TmLinBmp.Height > _OutScrBmpH)
                            DestCutHei = _OutScrBmpH;
                        if (_RowScrSat == 0)
                        {
                        }
                        else if (_RowScrSat == 1)
                        {
                            if (TmLinBmp.Height > _OutScrBmpH)
                                SourCoordY = (TmLinBmp.Height - _OutScrBmpH) / 2;
                            else
                                DestCoordY = (_OutScrBmpH - TmLinBmp.Height) / 2;
                        }
                        else if (_RowScrSat == 2)
                        {
                            if (TmLinBmp.Height > _OutScrBmpH)
                                SourCoordY = TmLinBmp.Height - _OutScrBmpH;
                            else
                                DestCoordY = _OutScrBmpH - TmLinBmp.Height;
                        }
                        if (TmLinBmp.Width < _OutScrBmpW)
                        {
                            if (_LinSat == 1)
                                DestCoordX += (_OutScrBmpW - _TmLinSize[0].Width) / 2;
                            else if (_LinSat == 2)
                                DestCoordX += _OutScrBmpW - _TmLinSize[0].Width;
                        }
                        MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                        new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                        System.Drawing.GraphicsUnit.Pixel);
                        MyGraphics.Dispose();
                        TmLinBmp.Dispose();
                    }
                    else                 //竖向滚动，横向不变
                    {
                        int PosNums = _TmLinPos.Length;
                        for (int k = 0; k < PosNums; k++)
                        {
                            TmLinBmp = DrawOneLinStr(k);
                            SourCoordX = 0;
                            SourCoordY = 0;
                            DestCoordX = 0;
                            DestCoordY = 0;
                            DestCutWid = TmLinBmp.Width;
                            DestCutHei = TmLinBmp.Height;
                            if (TmLinBmp.Height > _OutScrBmpH)
                                DestCutHei = _OutScrBmpH;
                            if (_RowScrSat == 0)
                            {
                            }
                            else if (_RowScrSat == 1)
                            {
                                if (TmLinBmp.Height > _OutScrBmpH)
                                    SourCoordY = (TmLinBmp.Height - _OutScrBmpH) / 2;
                                else
                                    DestCoordY = (_OutScrBmpH - TmLinBmp.Height) / 2;
                            }
                            else if (_RowScrSat == 2)
                            {
                                if (TmLinBmp.Height > _OutScrBmpH)
                                    SourCoordY = TmLinBmp.Height - _OutScrBmpH;
                                else
                                    DestCoordY = _OutScrBmpH - TmLinBmp.Height;
                            }
                            if (_LinSat == 1)
                                DestCoordX += (_OutScrBmpW - _TmLinSize[k].Width) / 2;
                            else if (_LinSat == 2)
                                DestCoordX += _OutScrBmpW - _TmLinSize[k].Width;
                            // Each row's screen slot starts at k times the screen height.
                            DestCoordY += k * _OutScrBmpH;
                            MyGraphics.DrawImage(TmLinBmp, new System.Drawing.Rectangle(DestCoordX, DestCoordY, DestCutWid, DestCutHei),
                                                            new System.Drawing.Rectangle(SourCoordX, SourCoordY, DestCutWid, DestCutHei),
                                                            System.Drawing.GraphicsUnit.Pixel);
                            TmLinBmp.Dispose();
                        }
                        MyGraphics.Dispose();
                    }
                }
            }
            return true;
        }
    }
}

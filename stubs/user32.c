/* Stand-in for user32.dll, the Windows system library, which Linux lacks.
   Only the caret calls that KTextViewEdit imports: it keeps the caret's
   state (created, size, position, shown) and answers success; it draws nothing. */
static struct {
    int created, shown, width, height, x, y;
    void *owner;
} caret;

int CreateCaret(void *hWnd, void *hBitmap, int nWidth, int nHeight)
{
    caret.created = 1;
    caret.shown = 0;
    caret.owner = hWnd;
    caret.width = nWidth;
    caret.height = nHeight;
    return 1;
}

int ShowCaret(void *hWnd)
{
    caret.shown = caret.created;
    return 1;
}

int HideCaret(void *hWnd)
{
    caret.shown = 0;
    return 1;
}

int SetCaretPos(int x, int y)
{
    caret.x = x;
    caret.y = y;
    return 1;
}

int DestroyCaret(void)
{
    caret.created = 0;
    caret.shown = 0;
    caret.owner = 0;
    return 1;
}

/* Stand-in for imm32.dll, the Windows input method library, which Linux lacks.
   Only the calls that KTextViewEdit imports: one input context that keeps the
   composition window's position, and success for each call; no IME is shown. */
typedef struct { int x, y; } POINT;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { unsigned int dwStyle; POINT ptCurrentPos; RECT rcArea; } COMPOSITIONFORM;

static COMPOSITIONFORM composition;

void *ImmGetContext(void *hWnd)
{
    return &composition;
}

int ImmReleaseContext(void *hWnd, void *hIMC)
{
    return 1;
}

int ImmSetCompositionWindow(void *hIMC, const COMPOSITIONFORM *lpCompForm)
{
    *(COMPOSITIONFORM *)hIMC = *lpCompForm;
    return 1;
}

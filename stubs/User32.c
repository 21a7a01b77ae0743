/* Stand-in for Windows' User32.dll: MessageBox writes "[caption] text" to standard output and returns 1 (OK). */
#include <stdio.h>

int MessageBox(void *hwnd, const char *text, const char *caption, unsigned type)
{
    printf("[%s] %s\n", caption, text);
    fflush(stdout);
    return 1;
}

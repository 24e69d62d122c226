/* Stands in for the Windows console calls RGfioallenbradley's ConsoleWindow makes: kernel32 (AllocConsole,
   GetConsoleWindow) and user32 (ShowWindow). Built into libkernel32.so and libuser32.so beside
   the .exe. On Linux the process already has its terminal, which plays the console window: its
   handle is non-zero and allocating or showing it succeeds. */
#include <stdint.h>

int AllocConsole(void) { return 1; }

void *GetConsoleWindow(void) { return (void *)(intptr_t)1; }

int ShowWindow(void *hWnd, int nCmdShow) { (void)hWnd; (void)nCmdShow; return 1; }

/*
 * Stand-in for the USER32.DLL functions that the program calls, for Mono on Linux (mapped in
 * src/App.config). It stands for the desktop's window manager: Mono gives no window handle of
 * another process, so bringing the running copy forward returns without acting.
 */
#include <stdint.h>

uint32_t SetForegroundWindow(void *window)
{
	return 0;
}

uint32_t ShowWindow(void *window, int command)
{
	return 0;
}

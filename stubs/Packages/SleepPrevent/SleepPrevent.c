/* Stand-in for the SleepPrevent native plugin (a device call): keeping the display awake, and the native size of
   the screen. Nothing sleeps here, so the request is only kept; the screen is the one that the environment
   variable PROGRAM_SCREEN names as WIDTHxHEIGHT, else 1920x1080. Built into libSleepPrevent by Packages.csproj. */
#include <stdio.h>
#include <stdlib.h>

static int keepAwake;

void preventSleep(void) { keepAwake = 1; }
void allowSleep(void) { keepAwake = 0; }
int IsSleepPrevented(void) { return keepAwake; }

static int ScreenSize(int height)
{
    int w = 1920, h = 1080;
    const char *size = getenv("PROGRAM_SCREEN");
    if (size && sscanf(size, "%dx%d", &w, &h) != 2) { w = 1920; h = 1080; }
    return height ? h : w;
}

int GetScreenWidth(void) { return ScreenSize(0); }
int GetScreenHeight(void) { return ScreenSize(1); }

/*
 * Static pass-throughs to preventSleep and allowSleep in the native library SleepPrevent. Where
 * that library is absent, the calls throw DllNotFoundException.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SleepPreventer
{

    [DllImport("SleepPrevent")]
    private static extern void preventSleep();

    [DllImport("SleepPrevent")]
    private static extern void allowSleep();

    public static void PreventSleep()
    {
        preventSleep();
    }

    public static void AllowSleep()
    {
        allowSleep();
    }
}

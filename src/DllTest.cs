/*
 * Exposes the Win32 GetOpenFileName file-open dialog from Comdlg32 through P/Invoke, so it only
 * works on Windows; GetOpenFileName1 simply forwards the call.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DllTest {
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    public static bool GetOpenFileName1([In, Out] OpenFileName ofn)
    {
        return GetOpenFileName(ofn);
    }
}

// Stand-in for the Ixdalor SDK's native bridge: no native library here, so instantiating is a no-op and
// the converters read plain managed values.
using System;
using System.Runtime.InteropServices;

namespace Ixdalor
{
    public static class NDKPlugin
    {
        public static void EnsureInstantiated() { }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct CString
    {
        public IntPtr c_str;
        public IntPtr thisObj;
    }

    public static class Convert
    {
        public static string toCS_String(IntPtr cstr) => cstr == IntPtr.Zero ? null : Marshal.PtrToStringUTF8(cstr);
        public static int toCS_Integer(int value) => value;
        public static double toCS_Double(double value) => value;
        public static bool toCS_Bool(bool value) => value;
    }
}

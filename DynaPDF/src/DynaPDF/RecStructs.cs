/*
 * Sequential layout keeps field order for interop; TTextRecordW repeats TTextRecordA's three
 * fields and appends Width.
 */
using System;
using System.Runtime.InteropServices;

namespace DynaPDF
{

[StructLayout(LayoutKind.Sequential)]
public struct TTextRecordA
{
    public float Advance;
    public IntPtr Text;
    public int Length;
}


[StructLayout(LayoutKind.Sequential)]
public struct TTextRecordW
{
    public float Advance;
    public IntPtr Text;
    public int Length;
    public float Width;
}

}

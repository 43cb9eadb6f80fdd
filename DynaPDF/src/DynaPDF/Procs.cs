/*
 * Declares callback signatures through which native code passes graphics-state changes and text
 * output to managed code. Each callback takes an opaque Data pointer first, and most also take an
 * Object pointer, while colors, dash arrays and font names arrive as raw IntPtr values. The save
 * and restore callbacks return int, while the setters return void. A delegate instance handed to
 * native code has to stay referenced for as long as native code may call it, or the garbage
 * collector can reclaim it.
 */
using System;
using System.Runtime.InteropServices;

namespace DynaPDF
{
#pragma warning disable S101
public delegate int TRestoreGraphicState(IntPtr Data);
public delegate int TSaveGraphicState(IntPtr Data);
public delegate void TSetCharSpacing(IntPtr Data, IntPtr Object, double Value);
public delegate void TSetExtGState(IntPtr Data, IntPtr Object, ref TPDFExtGState2 GS);
public delegate void TSetFillColor(IntPtr Data, IntPtr Object, IntPtr Color, int NumComps, TExtColorSpace CS, IntPtr IColorSpace);
public delegate void TSetFont(IntPtr Data, IntPtr Object, TFontType Type, int Embedded, IntPtr FontName, TFStyle Style, double FontSize, IntPtr IFont);
public delegate void TSetLeading(IntPtr Data, IntPtr Object, double Value);
public delegate void TSetLineCapStyle(IntPtr Data, IntPtr Object, TLineCapStyle Style);
public delegate void TSetLineDashPattern(IntPtr Data, IntPtr Object, IntPtr Dash, int NumValues, int Phase);
/// <summary>
/// Matches TSetLineDashPattern except that Phase is a float instead of an int.
/// </summary>
public delegate void TSetLineDashPattern2(IntPtr Data, IntPtr Object, IntPtr Dash, int NumValues, float Phase);
public delegate void TSetLineJoinStyle(IntPtr Data, IntPtr Object, TLineJoinStyle Style);
public delegate void TSetLineWidth(IntPtr Data, IntPtr Object, double Value);
public delegate void TSetMiterLimit(IntPtr Data, IntPtr Object, double Value);
public delegate void TSetStrokeColor(IntPtr Data, IntPtr Object, IntPtr Color, int NumComps, TExtColorSpace CS, IntPtr IColorSpace);
public delegate void TSetTextDrawMode(IntPtr Data, IntPtr Object, TDrawMode Mode);
public delegate void TSetTextScale(IntPtr Data, IntPtr Object, double Value);
public delegate void TSetWordSpacing(IntPtr Data, IntPtr Object, double Value);
/// <summary>
/// SizeParamIndex = 4 makes the marshaler take Source's length from Count, the zero-based fifth
/// parameter.
/// </summary>
public delegate int TShowTextArrayA(IntPtr Data, IntPtr Object, ref TCTM Matrix, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] TTextRecordA[] Source, int Count, double Width);
/// <summary>
/// Index 4 is again Count here, so Source and Kerning are both marshaled with Count elements.
/// </summary>
public delegate int TShowTextArrayW(IntPtr Data, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] TTextRecordA[] Source, ref TCTM Matrix, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4)] TTextRecordW[] Kerning, int Count, double Width, int Decoded);
#pragma warning restore S101
}

/*
 * TGState is a plain struct, so assigning it copies every field, but ActiveFont stays a raw
 * pointer and DashPattern a shared string reference; colors and patterns are held as int values.
 */
using System;
using DynaPDF;

namespace IxveRa
{
public struct TGState
{
    public IntPtr ActiveFont;
    public float CharSpacing;
    public double FontSize;
    public TFontType FontType;
    public TCTM Matrix;
    public TDrawMode TextDrawMode;
    public float TextScale;
    public float WordSpacing;
    
    public int StrokeColor;
    public int FillColor;
    
    public int ClippingPath;
    public string DashPattern;
    public uint DashPhase;
    public int FillPattern;
    public TLineCapStyle LineCapStyle;
    public TLineJoinStyle LineJoinStyle;
    public float LineWidth;
    public int StrokePattern;
    public float SpaceWidth;
    public float ExtFillAlpha;
    public float ExtStrokeAlpha;
}
}

// Stand-in for the content-parse interface of DynaPDF's .NET interface (a commercial PDF library that
// no registry here serves): the callbacks that CPDF.ParseContent calls, and the error callback.
using System;

namespace DynaPDF
{
    public delegate int TErrorProc(IntPtr Data, int ErrCode, IntPtr ErrMessage, int ErrType);
    public delegate void TEndTemplate(IntPtr Data);
    public delegate void TMulMatrix(IntPtr Data, IntPtr Object, ref TCTM Matrix);
    public delegate void TEndPattern(IntPtr Data);
    public delegate int TMoveTo(IntPtr Data, IntPtr Object, double x, double y);
    public delegate int TLineTo(IntPtr Data, IntPtr Object, double x, double y);
    public delegate int TRectangle(IntPtr Data, IntPtr Object, double x, double y, double w, double h);
    public delegate void TEndMarkedContent(IntPtr Data, TPDFMarkedContentType Type, int Invisible);

    /// <summary>
    /// The callbacks of a content parse. A field left null is not called.
    /// </summary>
    public struct TPDFParseInterface
    {
        public TBeginTemplate BeginTemplate;
        public TEndTemplate EndTemplate;
        public TMulMatrix MulMatrix;
        public TRestoreGraphicState RestoreGraphicState;
        public TSaveGraphicState SaveGraphicState;
        public TSetCharSpacing SetCharSpacing;
        public TSetFont SetFont;
        public TSetTextScale SetTextScale;
        public TSetTextDrawMode SetTextDrawMode;
        public TSetWordSpacing SetWordSpacing;
        public TShowTextArrayW ShowTextArrayW;
        public TBeginPattern BeginPattern;
        public TEndPattern EndPattern;
        public TBezierTo1 BezierTo1;
        public TBezierTo2 BezierTo2;
        public TBezierTo3 BezierTo3;
        public TClipPath ClipPath;
        public TClosePath ClosePath;
        public TMoveTo MoveTo;
        public TLineTo LineTo;
        public TRectangle Rectangle;
        public TSetExtGState SetExtGState;
        public TSetFillColor SetFillColor;
        public TSetLineCapStyle SetLineCapStyle;
        public TSetLineDashPattern2 SetLineDashPattern2;
        public TSetLineJoinStyle SetLineJoinStyle;
        public TSetLineWidth SetLineWidth;
        public TSetMiterLimit SetMiterLimit;
        public TSetStrokeColor SetStrokeColor;
        public TBeginMarkedContent BeginMarkedContent;
        public TEndMarkedContent EndMarkedContent;
    }
}

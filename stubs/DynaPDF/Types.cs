// Stand-in for the part of DynaPDF's .NET interface (a commercial PDF library that no registry here
// serves) that the files in DynaPDF/ use and do not hold: the records, classes and enumerations
// below, each with only the members that those files and the CPDF stand-in use.
using System;
using System.Runtime.InteropServices;

namespace DynaPDF
{
    /// <summary>
    /// A text selection handed to the engine by reference; the engine alone reads or fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class TTextSelection
    {
    }

    /// <summary>
    /// Extra parameters of a content parse, handed to the engine by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class TContentParseParms
    {
    }

    /// <summary>
    /// The callbacks of a content parse, handed to the engine by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class TPDFParseCallbacks
    {
    }

    /// <summary>
    /// Optimize parameters as the caller gives them. ExcludeCS holds the handles of the colour
    /// spaces to leave alone.
    /// </summary>
    public class TOptimizeParams
    {
        public int[] ExcludeCS;
    }

    /// <summary>
    /// The marshalled form of TOptimizeParams. ExcludeCS points to ExcludeCSCount handles in native
    /// memory that CPDF.GetOptimizeParams allocates and the caller frees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class TOptimizeParams_I
    {
        public int ExcludeCSCount;
        public IntPtr ExcludeCS;
    }

    public enum TOptimizeFlags
    {
        ofDefault = 0
    }

    /// <summary>
    /// An area handed to the engine by reference; the engine alone reads it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TFltRect
    {
    }

    /// <summary>
    /// Two floats, 8 bytes a point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TFltPoint
    {
        public float x;
        public float y;
    }

    public struct TPDFRect
    {
        public double Left;
        public double Bottom;
        public double Right;
        public double Top;
    }

    public enum TDestType
    {
    }

    public enum TPatternType
    {
    }

    public enum TPDFMarkedContentType
    {
        /// <summary>A marked-content block that names a layer (/OC).</summary>
        mcOCG,
        /// <summary>Any other marked-content block.</summary>
        mcMC
    }

    /// <summary>
    /// The alphas of an extended graphics state; below 0 where the state does not set them.
    /// </summary>
    public struct TPDFExtGState2
    {
        public float StrokeAlpha;
        public float FillAlpha;
    }

    public enum TExtColorSpace
    {
        esDeviceGray,
        esDeviceRGB,
        esDeviceCMYK
    }

    /// <summary>
    /// The font's /Subtype.
    /// </summary>
    public enum TFontType
    {
        ftType0,
        ftType1,
        ftMMType1,
        ftTrueType,
        ftType3
    }

    public enum TFStyle
    {
        fsNone = 0,
        fsItalic = 0x01,
        fsBold = 0x02
    }

    /// <summary>
    /// The text rendering modes 0 to 7 in order; dmNone (7) only adds the text to the clipping path.
    /// </summary>
    public enum TDrawMode
    {
        dmNormal,
        dmStroke,
        dmFillStroke,
        dmInvisible,
        dmFillClip,
        dmStrokeClip,
        dmFillStrokeClip,
        dmNone
    }

    public enum TLineCapStyle
    {
        csButtCap,
        csRoundCap,
        csSquareCap
    }

    public enum TLineJoinStyle
    {
        jsMiterJoin,
        jsRoundJoin,
        jsBevelJoin
    }

    /// <summary>
    /// A font's names and metrics, in glyph space units (1000 to the em).
    /// </summary>
    public struct TPDFFontInfo
    {
        public string FontName;
        public string FontFamily;
        public float CapHeight;
        public float Ascent;
    }

    /// <summary>
    /// A layer (optional content group) of the document.
    /// </summary>
    public struct TPDFOCG
    {
        internal string m_Name;

        public string Name()
        {
            return m_Name ?? "";
        }
    }

    /// <summary>
    /// One range of the document's page labels: from the zero-based page StartRange on, pages are
    /// numbered from FirstPageNum in the numbering style Format (D, R, r, A, a; null for none),
    /// after Prefix.
    /// </summary>
    public struct TPDFPageLabel
    {
        public int StartRange;
        public string Format;
        public string Prefix;
        public int FirstPageNum;
    }

    [Flags]
    public enum TImportFlags
    {
        ifImportAll = 0x01,
        ifImportAsPage = 0x02
    }

    public enum TPwdType
    {
        ptOpen
    }

    public enum TPageBoundary
    {
        pbCropBox
    }

    public enum TParseFlags
    {
        pfNone = 0
    }
}

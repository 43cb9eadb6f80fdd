using DynaPDF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using static DynaPDF.CPDF;
using Color = System.Drawing.Color;

namespace IxveRa
{
    /// <summary>
    /// To use: set fileName, call getPdfInformation to load the document, then call parsePage for
    /// each page. Paths and texts are collected into ocgs, with one bucket per marked layer block
    /// plus the catch-all at index 0.
    /// </summary>
    public class ValmemexPdfExtractor
    {
        public string fileName { get; set; }
        public List<OCG> ocgs { get; set; }

        protected int m_Count;
        private string mCurrentLayer = "";
        private CPDF pdf;
        private TGState m_GState;
        private CStack m_Stack;

        private Path mCurrentPath;
        public OCG mCurrentOcg;
        private double pageRotation;
        private double pageWidthPts;
        private double pageHeightPts;

        private int pathId;
        public int page;
        private TPDFRect mCropBox;
        // The bucket and layer that enclose each open marked-content block.
        private Stack<(OCG, string)> mMarkedContent = new Stack<(OCG, string)>();

        public ValmemexPdfExtractor()
        {
            pdf = new DynaPDF.CPDF();

            m_GState.ActiveFont = IntPtr.Zero;
            m_GState.CharSpacing = 0;
            m_GState.FontSize = 1.0;
            m_GState.FontType = DynaPDF.TFontType.ftType1;
            m_GState.Matrix.a = 1.0;
            m_GState.Matrix.b = 0.0;
            m_GState.Matrix.c = 0.0;
            m_GState.Matrix.d = 1.0;
            m_GState.Matrix.x = 0.0;
            m_GState.Matrix.y = 0.0;
            m_GState.TextDrawMode = DynaPDF.TDrawMode.dmNormal;
            m_GState.TextScale = 100;
            m_GState.WordSpacing = 0;

            m_GState.FillColor = Color.Black.ToArgb();
            m_GState.StrokeColor = Color.Black.ToArgb();

            m_GState.StrokePattern = 0;
            m_GState.FillPattern = 0;

            m_GState.LineWidth = 0;
            m_GState.LineJoinStyle = DynaPDF.TLineJoinStyle.jsMiterJoin;
            m_GState.LineCapStyle = DynaPDF.TLineCapStyle.csButtCap;

            m_GState.DashPhase = 0;
            m_GState.DashPattern = "";

            m_GState.SpaceWidth = 0;
            m_GState.ExtStrokeAlpha = -1;
            m_GState.ExtFillAlpha = -1;

            m_Stack = new CStack();
            ocgs = new List<OCG>();
            // Index 0 must stay this catch-all bucket, because the marked-content handlers fall
            // back to ocgs[0] for content outside any layer.
            mCurrentOcg = new OCG( "NO OCG" );
            ocgs.Add( mCurrentOcg );
        }

        /// <summary>
        /// The value from ConvColor is treated as having red in its low byte. Color.FromArgb reads
        /// it with red and blue swapped, and the channels are put back in order. Three components
        /// are made fully opaque, while other counts keep the returned alpha byte. Example: rgb =
        /// 0x000000FF comes back as 0xFFFF0000, opaque red.
        /// </summary>
        private int convertColor( IntPtr colorPtr, int numComps, DynaPDF.TExtColorSpace CS, IntPtr IColorSpace )
        {
            uint rgb = pdf.ConvColor( colorPtr, numComps, CS, IColorSpace, DynaPDF.TExtColorSpace.esDeviceRGB );
            if (numComps == 1) // this is wrong, but not sure what's the best way to handle it.
            {
                return (int)rgb;
            }
            else if(numComps == 3)
            {
                Color c3 = System.Drawing.Color.FromArgb( (int)rgb );
                return System.Drawing.Color.FromArgb( 255, c3.B, c3.G, c3.R ).ToArgb();
            }
            else
            {
                // A zero result stays 0, which Path.isHidden reads as no colour.
                if (rgb == 0)
                {
                    return 0; // transparent
                }

                var color = System.Drawing.Color.FromArgb( (int)rgb );
                return System.Drawing.Color.FromArgb( color.A, color.B, color.G, color.R ).ToArgb();
            }
        }

        /// <summary>
        /// Returns the product that applies M2 first and then M1, in the row-vector form PDF uses.
        /// Example: with M1 = translate (10, 20) and M2 = scale 2, the result maps (1, 1) to (12,
        /// 22). Callers pass the current matrix as M1, so a new matrix acts inside it.
        /// </summary>
        private TCTM MulMatrix( TCTM M1, TCTM M2 )
        {
            TCTM M;
            M.a = M2.a * M1.a + M2.b * M1.c;
            M.b = M2.a * M1.b + M2.b * M1.d;
            M.c = M2.c * M1.a + M2.d * M1.c;
            M.d = M2.c * M1.b + M2.d * M1.d;
            M.x = M2.x * M1.a + M2.y * M1.c + M1.x;
            M.y = M2.x * M1.b + M2.y * M1.d + M1.y;
            return M;
        }

        /// <summary>
        /// Maps a point through M and then into the page's displayed orientation. Only 90, 180 and
        /// 270 are turned, and pageRotation must already be normalised by parsePage. Example at 90
        /// on a 612-point wide page: (100, 50) becomes (50, 512).
        /// </summary>
        private void Transform( TCTM M, ref double x, ref double y )
        {
            double _x = x;
            x = (_x * M.a) + (y * M.c) + M.x;
            y = (_x * M.b) + (y * M.d) + M.y;

            if (pageRotation != 0)
            {
                var X = x;
                var Y = y;

                if (this.pageRotation == 90)
                {
                    x = Y;
                    y = this.pageWidthPts - X;
                }
                else if (this.pageRotation == 180)
                {
                    x = this.pageWidthPts - X;
                    y = this.pageHeightPts - Y;
                }
                else if (this.pageRotation == 270)
                {
                    x = this.pageHeightPts - Y;
                    y = X;
                }
            }
        }

        /// <summary>
        /// Opens fileName, imports it into the new document and reads its layers and page labels.
        /// An empty name returns null. When the file cannot be opened, the method writes a message,
        /// waits for a character on console input and returns null.
        /// </summary>
        public PdfInformation getPdfInformation()
        {
            if (fileName == "")
            {
                return null;
            }

            pdf.SetOnErrorProc( IntPtr.Zero, PDFError );
            pdf.CreateNewPDF( null );
            pdf.SetImportFlags( TImportFlags.ifImportAll | TImportFlags.ifImportAsPage );
            if (pdf.OpenImportFile( fileName, TPwdType.ptOpen, null ) < 0)
            {
                Console.Write( "Input file \"" + fileName + "\" not found!\n" );
                Console.Read();
                return null;
            }
            else
            {
                pdf.ImportPDFFile( 1, 1, 1 );
                pdf.CloseImportFile();
                return new PdfInformation( pdf ) { fileName = fileName };
            }
        }

        private static int PDFError( IntPtr Data, int ErrCode, IntPtr ErrMessage, int ErrType )
        {
            Console.Write( "{0}\n", Marshal.PtrToStringAnsi( ErrMessage ) );
            return 0;
        }

        /// <summary>
        /// Parses one page and appends its paths and texts to the buckets in ocgs. Nothing is
        /// cleared between pages, so results from several calls accumulate.
        /// </summary>
        public void parsePage( int page )
        {
            this.page = page;

            // Path ids restart at zero on each page, so they are unique only within a page.
            pathId = 0;

            // Flattening first turns markup annotations and form fields into page content, so
            // ParseContent reports them along with everything else.
            pdf.FlattenAnnots( TAnnotFlattenFlags.affMarkupAnnots );
            pdf.FlattenForm();

            TPDFParseInterface pPI;
            pPI = new DynaPDF.TPDFParseInterface();
            pPI.BeginTemplate = parseBeginTemplate;
            pPI.EndTemplate = parseEndTemplate;
            pPI.MulMatrix = parseMulMatrix;
            pPI.RestoreGraphicState = parseRestoreGraphicState;
            pPI.SaveGraphicState = parseSaveGraphicState;
            pPI.SetCharSpacing = parseSetCharSpacing;
            pPI.SetFont = parseSetFont;
            pPI.SetTextScale = parseSetTextScale;
            pPI.SetTextDrawMode = parseSetTextDrawMode;
            pPI.SetWordSpacing = parseSetWordSpacing;
            pPI.ShowTextArrayW = parseShowTextArrayW;
            pPI.BeginPattern = parseBeginPattern;
            pPI.EndPattern = parseEndPattern;
            pPI.BezierTo1 = parseBezierTo1;
            pPI.BezierTo2 = parseBezierTo2;
            pPI.BezierTo3 = parseBezierTo3;
            pPI.ClipPath = parseClipPath;
            pPI.ClosePath = parseClosePath;
            pPI.MoveTo = parseMoveTo;
            pPI.LineTo = parseLineTo;
            pPI.Rectangle = parseRectangle;
            pPI.SetExtGState = parseSetExtGState;
            pPI.SetFillColor = parseSetFillColor;
            pPI.SetLineCapStyle = parseSetLineCapStyle;
            pPI.SetLineDashPattern2 = parseSetLineDashPattern2;
            pPI.SetLineJoinStyle = parseSetLineJoinStyle;
            pPI.SetLineWidth = parseSetLineWidth;
            pPI.SetMiterLimit = parseSetMiterLimit;
            pPI.SetStrokeColor = parseSetStrokeColor;
            pPI.BeginMarkedContent = parseBeginMarkedContent;
            pPI.EndMarkedContent = parseEndMarkedContent;
            // Init must run before parsing so no saved state or matrix from the previous page
            // carries in. It does not reset colours, alpha, line width, join, cap or dash, which
            // keep the values the previous page left.
            Init();
            pdf.EditPage( page );

            // Default Page Size in Points
            pageRotation = pdf.GetOrientation();
            // Brings the rotation into 0..359 so that Transform's exact comparisons can match. For
            // example, -90 becomes 270 and 450 becomes 90.
            if (pageRotation != 0)
            {
                while (pageRotation < 0)
                {
                    pageRotation += 360;
                }
                while (pageRotation >= 360)
                {
                    pageRotation -= 360;
                }
            }
            pageWidthPts = pdf.GetPageWidth();
            pageHeightPts = pdf.GetPageHeight();

            mCropBox = new TPDFRect();
            // The crop box must be read before ParseContent. Every callback subtracts its Left and
            // Bottom, so stored coordinates are relative to the crop box's lower-left corner, and
            // this happens after rotation.
            pdf.GetBBox( TPageBoundary.pbCropBox, ref mCropBox );

            pdf.ParseContent( IntPtr.Zero, ref pPI, TParseFlags.pfNone );

            pdf.EndPage();
        }

        public bool RestoreGState()
        {
            return m_Stack.Restore( ref m_GState );
        }

        public int SaveGState()
        {
            return m_Stack.Save( ref m_GState );
        }

        /// <summary>
        /// Pops every saved state, then resets the text state and sets the matrix to identity.
        /// </summary>
        public void Init()
        {
            while (RestoreGState()) ;

            m_Count = 0;
            m_GState.ActiveFont = IntPtr.Zero;
            m_GState.CharSpacing = 0;
            m_GState.FontSize = 1;
            m_GState.FontType = TFontType.ftType1;
            m_GState.Matrix.a = 1;
            m_GState.Matrix.b = 0;
            m_GState.Matrix.c = 0;
            m_GState.Matrix.d = 1;
            m_GState.Matrix.x = 0;
            m_GState.Matrix.y = 0;
            m_GState.TextDrawMode = TDrawMode.dmNormal;
            m_GState.TextScale = 100;
            m_GState.WordSpacing = 0;
        }


        /// <summary>
        /// The template matrix arrives as six doubles in a, b, c, d, x, y order and is folded into
        /// the current matrix. With no matrix, the state is unchanged. The state is saved first and
        /// parseEndTemplate restores it, so the template matrix ends with the template.
        /// </summary>
        int parseBeginTemplate( IntPtr Data, IntPtr Object, int Handle, ref TPDFRect BBox, IntPtr Matrix )
        {
            double[] v = new double[6];
            SaveGState();

            //not sure about the Template Matrix, need more clairity on this, but it seems to fix some text rotation problema.
            if (Matrix != IntPtr.Zero)
            {
                Marshal.Copy( Matrix, v, 0, 6 );
                TCTM M;
                M.a = v[0];
                M.b = v[1];
                M.c = v[2];
                M.d = v[3];
                M.x = v[4];
                M.y = v[5];
                m_GState.Matrix = MulMatrix( m_GState.Matrix, M );
            }

            Console.WriteLine( "parseBeginTemplate" );
            return 0;
        }

        void parseEndTemplate( IntPtr Data )
        {
            RestoreGState();
            Console.WriteLine( "parseEndTemplate" );
        }

        void parseMulMatrix( IntPtr Data, IntPtr Object, ref TCTM Matrix )
        {
            m_GState.Matrix = MulMatrix( m_GState.Matrix, Matrix );
        }

        int parseRestoreGraphicState( IntPtr Data )
        {
            // An unmatched restore finds the stack empty and leaves the current state as it is.
            RestoreGState();
            return 0;
        }

        int parseSaveGraphicState( IntPtr Data )
        {
            // Save's -1 on allocation failure is passed straight back to the parser.
            return SaveGState();
        }

        void parseSetCharSpacing( IntPtr Data, IntPtr Object, double Value )
        {
            m_GState.CharSpacing = (float)Value;
        }

        //to get fonts we need to call GetFontInfo (but only once per font.)
        void parseSetFont( IntPtr Data, IntPtr Object, TFontType Type, int Embedded, IntPtr FontName, TFStyle Style, double FontSize, IntPtr IFont )
        {
            TPDFFontInfo FI;
            FI = new TPDFFontInfo();
            pdf.GetFontInfo( IFont, ref FI );

            // ActiveFont is kept so parseShowTextArrayW can fetch metrics for the font in use.
            m_GState.ActiveFont = IFont;
            m_GState.FontSize = FontSize;
            m_GState.FontType = Type;

            //Calc SpaceWidth
            m_GState.SpaceWidth = (float)(pdf.GetSpaceWidth( IFont, FontSize ) * 0.5);
        }

        void parseSetTextDrawMode( IntPtr Data, IntPtr Object, TDrawMode Mode )
        {
            m_GState.TextDrawMode = Mode;
        }

        void parseSetTextScale( IntPtr Data, IntPtr Object, double Value )
        {
            m_GState.TextScale = (float)Value;
        }

        void parseSetWordSpacing( IntPtr Data, IntPtr Object, double Value )
        {
            m_GState.WordSpacing = (float)Value;
        }

        /// <summary>
        /// Builds one Text per call. Kerning and Source are read in parallel and must both hold
        /// Count records. The records' text is joined with newlines, and a record that fails to
        /// decode is skipped.
        /// </summary>
        int parseShowTextArrayW( IntPtr Data, TTextRecordA[] Source, ref TCTM Matrix, TTextRecordW[] Kerning, int Count, double Width, int Decoded )
        {
            try
            {
                String text = "";
                TPDFFontInfo fontInfo;
                /*
                 * Using the Kerning array is more reliable because it won't have characters that are artificially created from the underlying structure.
                 * The Source array still has infomation need. Or else characters like "│" were turning into "}".
                 * By combining my knowledge of both arrays I think I've got a pretty robust text field now.
                 */
                for (int i = 0; i < Count; i++)
                {
                    try {
                        TTextRecordW recordW = Kerning[i];
                        byte[] bytes = Encoding.Unicode.GetBytes( Marshal.PtrToStringUni( recordW.Text, recordW.Length ) );

                        TTextRecordA recordA = Source[i];
                        byte[] baBytes = Encoding.Unicode.GetBytes( Marshal.PtrToStringAnsi( recordA.Text, recordA.Length ) );

                        if (i > 0)
                        {
                            text += "\n";
                        }
                        text += UnicodeEncoding.Unicode.GetString( bytes );
                    }
                    catch(Exception)
                    {
                    }
                }

                fontInfo = new TPDFFontInfo();
                pdf.GetFontInfo( m_GState.ActiveFont, ref fontInfo );

                TCTM t = MulMatrix( m_GState.Matrix, Matrix );
                // Three points of the run in text space: the origin (0,0), the top of capitals (0,
                // y2) and the end of the run (Width, 0). Font metrics are per 1000 units.
                // CapHeight 700 at FontSize 12 gives y2 = 8.4. With CapHeight -200 and Ascent 900
                // it gives (900 + 200) * 12 / 1000 = 13.2.
                double x = 0, y = 0, x2 = 0;
                double y2, x3, y3;

                if (fontInfo.CapHeight < 0)
                {
                    y2 = (fontInfo.Ascent - fontInfo.CapHeight) * m_GState.FontSize / 1000;
                }
                else
                {
                    y2 = (fontInfo.CapHeight) * m_GState.FontSize / 1000;
                }
                x3 = Width;
                y3 = 0;

                Transform( t, ref x, ref y );
                Transform( t, ref x2, ref y2 );
                Transform( t, ref x3, ref y3 );

                x -= mCropBox.Left;
                x2 -= mCropBox.Left;
                x3 -= mCropBox.Left;
                y -= mCropBox.Bottom;
                y2 -= mCropBox.Bottom;
                y3 -= mCropBox.Bottom;

                Text textRun = new Text( text, x, y, x2, y2, x3, y3 ) { page = page };
                string name = fontInfo.FontName;
                // Strips a subset tag, so "ABCDEF+Name" becomes "Name". Only the part after the
                // first '+' and before any second one is kept.
                if (name.Contains( "+" ))
                {
                    name = name.Split( new string[] { "+" }, StringSplitOptions.None )[1];
                }
                textRun.fontName = name;
                textRun.fontFamily = fontInfo.FontFamily;
                textRun.stringWidth = Width;
                textRun.height = m_GState.FontSize;
                // This is the angle of the up vector, not the baseline: unrotated text gives
                // atan2(8.4, 0) = π/2.
                textRun.rotation = Math.Atan2( y2 - y, x2 - x );
                textRun.strokeColor = m_GState.FillColor; // Seems that the FillColor is what it used for drawing the text.
                textRun.isHidden = m_GState.TextDrawMode == TDrawMode.dmInvisible || m_GState.TextDrawMode == TDrawMode.dmNone;
                textRun.layer = mCurrentLayer;

                mCurrentOcg.texts.Add( textRun );
                if (mCurrentOcg.texts.Count == 99)
                    System.Console.WriteLine( "" );
            }
            catch(Exception e)
            {
                Console.WriteLine( "parseShowTextArrayW: text run dropped: " + e.Message );
            }
            // An exception outside the per-record loop drops the whole run and is written to the
            // console. 0 is still returned so parsing goes on.
            return 0;
        }

        int parseBeginMarkedContent( IntPtr Data, TPDFMarkedContentType Type, int Invisible, IntPtr Dict, int DictLen, IntPtr Object )
        {
            // TPDFMarkedContentType.mcOCG means this is a layer
            // TPDFMarkedContentType.mcMC means no layer. (it's just a marked group)
            mMarkedContent.Push( (mCurrentOcg, mCurrentLayer) );
            if (Type == TPDFMarkedContentType.mcOCG)
            {
                // Every start of an OCG block adds a new bucket. A layer entered several times
                // therefore appears as several OCG entries with the same name.
                int o = pdf.GetOCHandle( Object );
                TPDFOCG oc = new TPDFOCG();
                pdf.GetOCG( o, ref oc );

                mCurrentLayer = oc.Name();
                mCurrentOcg = new OCG( oc );
                ocgs.Add( mCurrentOcg );
            }
            // Plain marked content stays in the enclosing bucket and layer.
            return 0;
        }

        void parseEndMarkedContent( IntPtr Data, TPDFMarkedContentType Type, int Invisible )
        {
            // The end of a marked-content block returns to the bucket and layer that enclosed it.
            // An end with no open block returns to index 0 and an empty layer name.
            mCurrentLayer = "";
            mCurrentOcg = ocgs[0];
            if (mMarkedContent.Count > 0)
                (mCurrentOcg, mCurrentLayer) = mMarkedContent.Pop();
        }

        void parseSetLineWidth( IntPtr Data, IntPtr Object, double Value )
        {
            m_GState.LineWidth = (float)Value;
        }

        void parseSetMiterLimit( IntPtr Data, IntPtr Object, double Value )
        {
            Console.WriteLine( "parseSetMiterLimit" );
        }

        void parseSetLineJoinStyle( IntPtr Data, IntPtr Object, TLineJoinStyle Style )
        {
            m_GState.LineJoinStyle = Style;
        }

        void parseSetLineDashPattern2( IntPtr Data, IntPtr Object, IntPtr Dash, int NumValues, float Phase )
        {
            if (NumValues == 0)
            {
                m_GState.DashPattern = "";
            }
            else
            {
                float[] v = new float[NumValues];
                Marshal.Copy( Dash, v, 0, NumValues );
                // Values are joined with spaces in the current culture's number format, so {3,
                // 1.5} gives "3 1.5". The phase is truncated to a whole number: 2.7 becomes 2.
                m_GState.DashPattern = String.Join(" ", v );
            }

            m_GState.DashPhase = (UInt32)Phase;
            Console.WriteLine( "parseSetLineDashPattern2" );
        }

        void parseSetLineCapStyle( IntPtr Data, IntPtr Object, TLineCapStyle Style )
        {
            m_GState.LineCapStyle = Style;
            Console.WriteLine( "parseSetLineCapStyle" );
        }

        void parseSetStrokeColor( IntPtr Data, IntPtr Object, IntPtr colorPtr, int numComps, TExtColorSpace CS, IntPtr IColorSpace )
        {
            m_GState.StrokeColor = convertColor( colorPtr, numComps, CS, IColorSpace );
        }

        int parseBeginPattern( IntPtr Data, int Fill, int Handle, TPatternType Type, ref TPDFRect BBox, IntPtr Matrix, IntPtr XStep, IntPtr YStep )
        {
            Console.WriteLine( "parseBeginPattern" );
            return 0;
        }

        void parseEndPattern( IntPtr Data )
        {
            Console.WriteLine( "parseEndPattern" );
        }

        /// <summary>
        /// A curve whose second control point is its end point, so only the first control and the
        /// end are given.
        /// </summary>
        int parseBezierTo1( IntPtr Data, IntPtr Object, double x1, double y1, double x3, double y3 )
        {
            double cx1 = x1;
            double cy1 = y1;
            Transform( m_GState.Matrix, ref cx1, ref cy1 );

            double ex = x3;
            double ey = y3;
            Transform( m_GState.Matrix, ref ex, ref ey );

            double cx2 = ex;
            double cy2 = ey;

            cx1 -= mCropBox.Left;
            cx2 -= mCropBox.Left;
            ex -= mCropBox.Left;
            cy1 -= mCropBox.Bottom;
            cy2 -= mCropBox.Bottom;
            ey -= mCropBox.Bottom;

            Bezier b = new Bezier( cx1, cy1, cx2, cy2, ex, ey );

            mCurrentPath.segments.Add( b );

            return 0;
        }

        /// <summary>
        /// A curve whose first control point is taken from the end of the last stored segment.
        /// mCurrentPath must hold at least one segment.
        /// </summary>
        int parseBezierTo2( IntPtr Data, IntPtr Object, double x2, double y2, double x3, double y3 )
        {
            double cx2 = x2;
            double cy2 = y2;
            Transform( m_GState.Matrix, ref cx2, ref cy2 );

            double ex = x3;
            double ey = y3;
            Transform( m_GState.Matrix, ref ex, ref ey );

            // The last segment's end is stored relative to the crop box already.
            Segment last = mCurrentPath.segments[mCurrentPath.segments.Count - 1];
            double cx1 = last.x;
            double cy1 = last.y;

            cx2 -= mCropBox.Left;
            ex -= mCropBox.Left;
            cy2 -= mCropBox.Bottom;
            ey -= mCropBox.Bottom;

            Bezier b = new Bezier( cx1, cy1, cx2, cy2, ex, ey );

            mCurrentPath.segments.Add( b );

            return 0;
        }

        /// <summary>
        /// A full cubic, with both control points and the end given. The start is not stored; it is
        /// the end of the previous segment.
        /// </summary>
        int parseBezierTo3( IntPtr Data, IntPtr Object, double x1, double y1, double x2, double y2, double x3, double y3 )
        {
            double cx1 = x1;
            double cy1 = y1;
            Transform( m_GState.Matrix, ref cx1, ref cy1 );

            double cx2 = x2;
            double cy2 = y2;
            Transform( m_GState.Matrix, ref cx2, ref cy2 );

            double ex = x3;
            double ey = y3;
            Transform( m_GState.Matrix, ref ex, ref ey );

            cx1 -= mCropBox.Left;
            cx2 -= mCropBox.Left;
            ex -= mCropBox.Left;
            cy1 -= mCropBox.Bottom;
            cy2 -= mCropBox.Bottom;
            ey -= mCropBox.Bottom;

            Bezier b = new Bezier( cx1, cy1, cx2, cy2, ex, ey );

            mCurrentPath.segments.Add( b );

            return 0;
        }

        int parseClipPath(IntPtr Data, IntPtr Object, int EvenOdd, TPathFillMode Mode)
        {
            // Clipping paths are discarded and never stored as drawn geometry.
            this.mCurrentPath = null;
            return 0;
        }

        int parseClosePath( IntPtr Data, IntPtr Object, TPathFillMode Mode )
        {
            // if the Path is null we have already closed this path and we can skip actually storing it.
            if (mCurrentPath == null)
            {
                return 0;
            }
            else if (Mode == DynaPDF.TPathFillMode.fmNoFill) //fill the outline of the path (but not really)
            {
                // A path that ends with no painting is dropped and never stored.
                mCurrentPath = null;
                return 0;
            }
            else if (Mode == DynaPDF.TPathFillMode.fmClose) //draw a line between the last point and the first point
            {
                // In a filled in object it's common for a line to be drawn again between the first point and the last
                // point. Drawing these extra lines makes me do some weird stuff because the lines will over lap each other.
                // I compared the two segments and they were the exact same. It looks to me like the rendering specifications
                // require that the lines are drawn, but really they don't stack and make everything darker from a user stand point.
                // The current subpath starts at the last Move.
                Segment first = mCurrentPath.segments.FindLast( s => s.mType == Segment.SegmentType.Move );
                Segment last = mCurrentPath.segments[mCurrentPath.segments.Count - 1];
                if(!(last.x == first.x && last.y == first.y)) // if the two points are the same don't draw the line between them.
                {
                    mCurrentPath.segments.Add( Segment.Line( first.x, first.y ) );
                }
                // Closing a subpath does not end the path. It stays in mCurrentPath so later
                // segments join it, and it is stored only when a paint mode arrives.
                return 0;
            }
            else if (Mode == DynaPDF.TPathFillMode.fmFillNoClose || Mode == DynaPDF.TPathFillMode.fmFill)
            {
                // This section is being used to fix some unwrapped polygons that existed in the VALMEMEX tile. Not sure if this is relevant to all documents, but I can see that this does happen.
                int count = mCurrentPath.segments.Count;
                Double prevX = Double.NaN;
                Double prevY = Double.NaN;
                // Before every Move after the first, a Line back to the previous subpath's start
                // is inserted, which closes that subpath. Example: M(0,0) L(10,0) L(10,10)
                // M(20,20) L(30,20) gains L(0,0) just before M(20,20). The last subpath is not
                // closed here. Inserting at i shifts the Move to i + 1, so i and count are both
                // raised to keep the loop on that Move and covering the shifted tail.
                for (int i = 0; i < count; i++)
                {
                    Segment seg = mCurrentPath.segments[i];
                    if (seg.mType == Segment.SegmentType.Move)
                    {
                        if (i > 0)
                        {
                            if (!Double.IsNaN( prevX ) && !Double.IsNaN( prevY ))
                            {
                                mCurrentPath.segments.Insert( i, Segment.Line( prevX, prevY ) );
                                count = count + 1;
                                i = i + 1;
                            }
                        }
                        prevX = seg.x;
                        prevY = seg.y;
                    }
                }
            }

            // Every mode not handled above, fill modes included, reaches here. The path takes the
            // current graphic state and goes into the active layer bucket, then is cleared so the
            // next MoveTo opens a new Path.
            mCurrentPath.closeMode = Mode;
            mCurrentPath.page = page;
            mCurrentPath.fillColor = m_GState.FillColor;
            // An alpha below zero means no extended state has set it. Otherwise the 0..1 alpha
            // replaces the colour's alpha byte: 0.5 gives (byte)127.5 = 127.
            if(m_GState.ExtFillAlpha >= 0)
            {
                byte alpha = (byte)(255 * m_GState.ExtFillAlpha);
                Color c = Color.FromArgb( m_GState.FillColor );
                mCurrentPath.fillColor = Color.FromArgb( alpha, c.R, c.G, c.B ).ToArgb();
            }

            mCurrentPath.strokeColor = m_GState.StrokeColor;
            if(m_GState.ExtStrokeAlpha >= 0)
            {
                byte alpha = (byte)(255 * m_GState.ExtStrokeAlpha);
                Color c = Color.FromArgb( m_GState.StrokeColor );
                mCurrentPath.strokeColor = Color.FromArgb( alpha, c.R, c.G, c.B ).ToArgb();
            }
            mCurrentPath.lineWidth = m_GState.LineWidth;
            mCurrentPath.lineJoinStyle = m_GState.LineJoinStyle;
            mCurrentPath.lineCapStyle = m_GState.LineCapStyle;
            mCurrentPath.fillPattern = m_GState.FillPattern;
            mCurrentPath.dashPattern = m_GState.DashPattern;
            mCurrentPath.layer = mCurrentLayer;

            mCurrentOcg.lines.Add( mCurrentPath );
            mCurrentPath = null;
            return 0;
        }

        int parseMoveTo( IntPtr Data, IntPtr Object, double x, double y )
        {
            double _x = x;
            double _y = y;
            Transform( m_GState.Matrix, ref _x, ref _y );

            _x -= mCropBox.Left;
            _y -= mCropBox.Bottom;

            // The first MoveTo opens a Path. Later ones in the same path start a new subpath as
            // another Move segment.
            if (mCurrentPath == null)
            {
                mCurrentPath = new Path( _x, _y, pathId );
                pathId++;
            }
            else
            {
                mCurrentPath.segments.Add( new Segment( _x, _y ) );
            }

            return 0;
        }

        int parseLineTo( IntPtr Data, IntPtr Object, double x, double y )
        {
            double _x = x;
            double _y = y;
            Transform( m_GState.Matrix, ref _x, ref _y );

            _x -= mCropBox.Left;
            _y -= mCropBox.Bottom;

            // Needs an open path. A LineTo before any MoveTo, or after the path was stored or
            // dropped, throws here.
            mCurrentPath.segments.Add( Segment.Line( _x, _y ) );
            return 0;
        }

        int parseRectangle( IntPtr Data, IntPtr Object, double x, double y, double w, double h )
        {
            Console.WriteLine( "parseRectangle" );
            return 0;
        }

        void parseSetExtGState( IntPtr Data, IntPtr Object, ref TPDFExtGState2 GS )
        {
            /* at this point we have helped identify one of the reasons why text is being overwritten. 
            When GState changes at the MultiPlicity 1 to Multiplicity 3 area the stroke alpha increases.
            i can see that this would make our text's stroke/outline go from being totally transparent
            to totally visible.  We may want to be cautious with this; it seems reasonable to capture
            that reference, but it does make me worry about how other GState changes may be impacting
            text visibility.*/

            this.m_GState.ExtStrokeAlpha = GS.StrokeAlpha;
            this.m_GState.ExtFillAlpha = GS.FillAlpha;
            Console.WriteLine( "parseSetExtGState" );
        }

        void parseSetFillColor( IntPtr Data, IntPtr Object, IntPtr Color, int NumComps, TExtColorSpace CS, IntPtr IColorSpace )
        {
            m_GState.FillColor = this.convertColor( Color, NumComps, CS, IColorSpace );
        }
    }

    // data that's gathered from the source document that isn't import to display. Those structure that need to be reproducted will be elsewhere.
    public class PdfInformation
    {
        public string fileName { get; set; }
        public int pageCount { get; set; }
        public List<OCG> ocgs = new List<OCG>();
        public List<PdfPageInformation> pages = new List<PdfPageInformation>();

        CPDF pdf;
        public PdfInformation( DynaPDF.CPDF cpdf )
        {
            pdf = cpdf;
            pageCount = pdf.GetPageCount();

            getOcgs();
            getPageLabels();
        }

        private void getPageLabels()
        {
            int labelCount = pdf.GetPageLabelCount();

            for (int i = 0; i < labelCount; i++)
            {
                TPDFPageLabel pageLabel = new TPDFPageLabel();
                pdf.GetPageLabel( i, ref pageLabel );
            }
        }

        /// <summary>
        /// Only layers that GetOCG returns successfully are listed. These are the document's
        /// layers, separate from the per-page buckets the extractor builds.
        /// </summary>
        private void getOcgs()
        {
            int ocgCount = pdf.GetOCGCount();

            for (int i = 0; i < ocgCount; i++)
            {
                TPDFOCG ocg = new TPDFOCG();
                if (pdf.GetOCG( i, ref ocg ))
                {
                    ocgs.Add( new OCG( ocg ) );
                }
            }
        }
    }
    /*
     * A Segment is a primative structure in a path and is used to control how the path is drawn.
     */
    public class Segment
    {
        /// <summary>
        /// Move must stay the first member. The Segment constructor leaves mType at its default, so
        /// a plain new Segment(x, y), as used by Path and parseMoveTo, is a Move.
        /// </summary>
        public enum SegmentType
        {
            Move, Line, Bezier
        }

        public double x { get; set; }
        public double y { get; set; }
        public SegmentType mType;

        public override string ToString()
        {
            return String.Format("{0}", this.mType);
        }

        public Segment( double x, double y )
        {
            this.x = x;
            this.y = y;
        }

        public static Segment Line( double x, double y )
        {
            Segment s = new Segment( x, y );
            s.mType = SegmentType.Line;
            return s;
        }

        public static Segment Move( double x, double y )
        {
            Segment s = new Segment( x, y );
            s.mType = SegmentType.Move;
            return s;
        }
    }

    /// <summary>
    /// Stores only the two control points and the end point (in x, y). The start is the previous
    /// segment's end and must be passed to pointAt.
    /// </summary>
    public class Bezier : Segment
    {
        public double cx1, cy1, cx2, cy2;

        public Bezier( double x1, double y1, double x2, double y2, double x3, double y3 ) : base( x3, y3 )
        {
            mType = SegmentType.Bezier;
            this.cx1 = x1;
            this.cy1 = y1;
            this.cx2 = x2;
            this.cy2 = y2;
        }

        /// <summary>
        /// Returns numPts + 2 slots but fills only the samples strictly between 0 and 1, in steps
        /// of 1/numPts. The remaining slots stay at (0, 0). Example: numPts = 4 fills t = 0.25, 0.5
        /// and 0.75 and leaves three default points. Repeated addition of a step such as 1/3 can
        /// add one sample just below 1. numPts = 0 gives an infinite step and no samples.
        /// </summary>
        public Point[] points( int numPts, double x0, double y0 )
        {
            Point[] points = new Point[numPts + 2];
            double step = 1.0 / numPts;
            int j = 0;
            for (double i = step; i < 1.0; i += step)
            {
                points[j] = pointAt( i, x0, y0 );
                j++;
            }

            return points;
        }

        /// <summary>
        /// Cubic Bernstein form with (x0, y0) as the start, (cx1, cy1) and (cx2, cy2) as the
        /// controls and (x, y) as the end. t = 0 gives the start and t = 1 the end, and t = 0.5
        /// weights the four points 1/8, 3/8, 3/8 and 1/8.
        /// </summary>
        public Point pointAt( double t, double x0, double y0 )
        {
            double t2 = t * t;
            double t3 = t2 * t;

            double b0 = -1 * t3 + 3 * t2 - 3 * t + 1;
            double b1 = 3 * t3 - 6 * t2 + 3 * t;
            double b2 = -3 * t3 + 3 * t2;
            double b3 = t3;

            double newX = x0 * b0 + cx1 * b1 + cx2 * b2 + x * b3;
            double newY = y0 * b0 + cy1 * b1 + cy2 * b2 + y * b3;
            return new Point( newX, newY );
        }
    }

    public class Text
    {
        public double x, y, x2, y2, x3, y3, height, rotation, stringWidth;
        public String text = "";
        public String fontName = "";
        public String fontFamily = "";
        public int strokeColor;
        public int page;
        public bool isHidden;

        // these values are user set, and will be used when the output is being written
        public string layer = "";
        public String allocatedLayer = "";

        public Text( String text, double x, double y, double x2, double y2, double x3, double y3 )
        {
            this.text = text;
            if(text.Contains("Riser"))
            {
                System.Console.WriteLine( "" );
            }
            this.x = x;
            this.y = y;
            this.x2 = x2;
            this.y2 = y2;
            this.x3 = x3;
            this.y3 = y3;
        }
    }

    public class Path
    {
        public int page;
        public string dashPattern;
        public int fillColor;
        public int fillPattern;
        public TLineCapStyle lineCapStyle;
        public TLineJoinStyle lineJoinStyle;
        public float lineWidth;
        public int strokeColor;
        public bool isDashed;
        public int id;

        public TPathFillMode closeMode { get; set;    }

        // if both strokeColor and fillColor are 'nothing' then no one is going to see this and we should skip
        public bool isHidden
        {
            get
            {
                // 0 means zero alpha and zero channels. Opaque black is 0xFF000000, so black paths
                // stay visible.
                return this.fillColor == 0 && this.strokeColor == 0;
            }
        }

        public List<Segment> segments = new List<Segment>();
        public List<int> startIndexes = new List<int>();

        // these values are user set, and will be used when the output is being written
        public String layer = "";
        public String allocatedLayer = "";
        public String name = "";

        public Path( double x, double y, int id )
        {
            this.id = id;
            this.segments.Add( new Segment( x, y ) );
        }

        /// <summary>
        /// Copies style and naming only. Segments and startIndexes start empty, and the copy keeps
        /// the source id.
        /// </summary>
        public Path(Path source )
        {
            page = source.page;
            dashPattern = source.dashPattern;
            fillColor = source.fillColor;
            fillPattern = source.fillPattern;
            layer = source.layer;
            allocatedLayer = source.allocatedLayer;
            lineCapStyle = source.lineCapStyle;
            lineJoinStyle = source.lineJoinStyle;
            lineWidth = source.lineWidth;
            strokeColor = source.strokeColor;
            name = source.name;
            isDashed = source.isDashed;
            closeMode = source.closeMode;
            id = source.id;
        }
    }

    public class OCG
    {
        public String name { get; set; }
        public List<Path> lines = new List<Path>();
        public List<Text> texts = new List<Text>();
        public List<PathGeometry> pathGeometries = new List<PathGeometry>();

        public OCG( TPDFOCG ocg )
        {
            name = ocg.Name();
        }

        public OCG( string name )
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public class PdfPageInformation
    {
        public PdfPageInformation()
        {

        }
    }

    /// <summary>
    /// A stack of graphic-state snapshots. TGState is a value type, so each Save stores an
    /// independent copy.
    /// </summary>
    public class CStack
    {
        uint m_Capacity;
        uint m_Count;
        TGState[] m_Items;

        public bool Restore( ref TGState F )
        {
            // On an empty stack F is left unchanged and false is returned. Init relies on this to
            // stop its unwinding loop.
            if (m_Count > 0)
            {
                m_Count--;
                F = m_Items[m_Count];
                return true;
            }
            return false;
        }

        public int Save( ref TGState F )
        {
            // Grows 16 slots at a time. If the larger array cannot be allocated, the capacity is
            // put back and -1 is returned with nothing saved.
            if (m_Count == m_Capacity)
            {
                // last valid item = m_Count - 1
                // first item to be removed = m_Count
                m_Capacity += 16;
                try
                {
                    var arr = new TGState[m_Capacity];
                    if (m_Items != null)
                        m_Items.CopyTo( arr, 0 );
                    m_Items = arr;
                }
                catch
                {
                    m_Capacity -= 16;
                    return -1;
                }
            }

            m_Items[m_Count] = F;
            m_Count++;

            return 0;
        }
    }
}

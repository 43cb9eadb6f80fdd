// Part of the CPDF stand-in (see CPDF.cs), for DynaPDF's content parser: walks a page's content with
// PdfPig's interpreter and calls the parse-interface callbacks with the content's own operands,
// untransformed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Filters;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Geometry;
using UglyToad.PdfPig.Graphics;
using UglyToad.PdfPig.Graphics.Colors;
using UglyToad.PdfPig.Graphics.Operations;
using UglyToad.PdfPig.Graphics.Operations.ClippingPaths;
using UglyToad.PdfPig.Graphics.Operations.General;
using UglyToad.PdfPig.Graphics.Operations.MarkedContent;
using UglyToad.PdfPig.Graphics.Operations.PathConstruction;
using UglyToad.PdfPig.Graphics.Operations.SpecialGraphicsState;
using UglyToad.PdfPig.Graphics.Operations.TextShowing;
using UglyToad.PdfPig.Graphics.Operations.TextState;
using UglyToad.PdfPig.Outline.Destinations;
using UglyToad.PdfPig.Parser;
using UglyToad.PdfPig.Parser.Parts;
using UglyToad.PdfPig.PdfFonts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace DynaPDF
{
    /// <summary>
    /// PdfPig creates this factory itself, so CPDF.ParseContent hands it the parse through Start.
    /// </summary>
    internal sealed class ContentWalkFactory : BasePageFactory<ContentWalk>
    {
        [ThreadStatic] private static CPDF s_Owner;
        [ThreadStatic] private static IntPtr s_Data;
        [ThreadStatic] private static TPDFParseInterface s_Callbacks;

        public ContentWalkFactory(IPdfTokenScanner pdfScanner, IResourceStore resourceStore, ILookupFilterProvider filterProvider,
            IPageContentParser pageContentParser, ParsingOptions parsingOptions)
            : base(pdfScanner, resourceStore, filterProvider, pageContentParser, parsingOptions)
        {
        }

        internal static void Start(CPDF Owner, IntPtr Data, TPDFParseInterface Callbacks)
        {
            s_Owner = Owner;
            s_Data = Data;
            s_Callbacks = Callbacks;
        }

        protected override ContentWalk ProcessPage(int pageNumber, DictionaryToken dictionary, NamedDestinations namedDestinations,
            MediaBox mediaBox, CropBox cropBox, UserSpaceUnit userSpaceUnit, PageRotationDegrees rotation,
            TransformationMatrix initialMatrix, IReadOnlyList<IGraphicsStateOperation> operations)
        {
            var walk = new ContentWalk(s_Owner, s_Data, s_Callbacks, pageNumber, ResourceStore, PdfScanner, PageContentParser,
                FilterProvider, cropBox, userSpaceUnit, rotation, initialMatrix, ParsingOptions);
            return walk.Process(pageNumber, operations);
        }
    }

    internal sealed class ContentWalk : BaseStreamProcessor<ContentWalk>
    {
        private static readonly Dictionary<string, TPathFillMode> s_PaintModes = new Dictionary<string, TPathFillMode>
        {
            ["S"] = TPathFillMode.fmStrokeNoClose, ["s"] = TPathFillMode.fmStroke,
            ["f"] = TPathFillMode.fmFillNoClose, ["F"] = TPathFillMode.fmFillNoClose, ["f*"] = TPathFillMode.fmFillEvOddNoClose,
            ["B"] = TPathFillMode.fmFillStrokeNoClose, ["B*"] = TPathFillMode.fmFillStrokeEvOddNoClose,
            ["b"] = TPathFillMode.fmFillStroke, ["b*"] = TPathFillMode.fmFillStrokeEvOdd, ["n"] = TPathFillMode.fmNoFill
        };

        /// <summary>
        /// One string of a text-showing operator: its bytes as the content holds them, the TJ offset
        /// before it, its decoded text and the text matrix at its start and end.
        /// </summary>
        private sealed class TextRecord
        {
            public byte[] Source;
            public float Advance;
            public StringBuilder Text = new StringBuilder();
            public TransformationMatrix? Start;
            public TransformationMatrix End;
        }

        private readonly CPDF m_Owner;
        private readonly IntPtr m_Data;
        private readonly TPDFParseInterface m_PI;
        // The clipping rule that W (0) or W* (1) set for the next painting operator; -1 for none.
        private int m_Clip = -1;
        private readonly Stack<(TPDFMarkedContentType Type, int Invisible)> m_Marked = new Stack<(TPDFMarkedContentType, int)>();
        private List<TextRecord> m_Records;

        public ContentWalk(CPDF owner, IntPtr data, TPDFParseInterface callbacks, int pageNumber, IResourceStore resourceStore,
            IPdfTokenScanner pdfScanner, IPageContentParser pageContentParser, ILookupFilterProvider filterProvider, CropBox cropBox,
            UserSpaceUnit userSpaceUnit, PageRotationDegrees rotation, TransformationMatrix initialMatrix, ParsingOptions parsingOptions)
            : base(pageNumber, resourceStore, pdfScanner, pageContentParser, filterProvider, cropBox, userSpaceUnit, rotation, in initialMatrix, parsingOptions)
        {
            m_Owner = owner;
            m_Data = data;
            m_PI = callbacks;
        }

        public override ContentWalk Process(int pageNumberCurrent, IReadOnlyList<IGraphicsStateOperation> operations)
        {
            ProcessOperations(operations);
            return this;
        }

        /// <summary>
        /// Each operator runs in PdfPig, which keeps the graphics and text state, and is then reported.
        /// </summary>
        protected override void ProcessOperations(IReadOnlyList<IGraphicsStateOperation> operations)
        {
            foreach (IGraphicsStateOperation op in operations)
            {
                if (op is ShowText || op is ShowTextsWithPositioning || op is MoveToNextLineShowText || op is MoveToNextLineShowTextWithSpacing)
                {
                    ShowTextOperator(op);
                    continue;
                }
                op.Run(this);
                Report(op);
            }
        }

        private void Report(IGraphicsStateOperation op)
        {
            IntPtr obj = IntPtr.Zero;
            switch (op)
            {
                case Push _: m_PI.SaveGraphicState?.Invoke(m_Data); break;
                case Pop _: m_PI.RestoreGraphicState?.Invoke(m_Data); break;
                case ModifyCurrentTransformationMatrix cm:
                    var matrix = new TCTM { a = cm.Value[0], b = cm.Value[1], c = cm.Value[2], d = cm.Value[3], x = cm.Value[4], y = cm.Value[5] };
                    m_PI.MulMatrix?.Invoke(m_Data, obj, ref matrix);
                    break;
                case BeginNewSubpath m: m_PI.MoveTo?.Invoke(m_Data, obj, m.X, m.Y); break;
                case AppendStraightLineSegment l: m_PI.LineTo?.Invoke(m_Data, obj, l.X, l.Y); break;
                case AppendDualControlPointBezierCurve c: m_PI.BezierTo3?.Invoke(m_Data, obj, c.X1, c.Y1, c.X2, c.Y2, c.X3, c.Y3); break;
                case AppendStartControlPointBezierCurve v: m_PI.BezierTo2?.Invoke(m_Data, obj, v.X2, v.Y2, v.X3, v.Y3); break;
                case AppendEndControlPointBezierCurve y: m_PI.BezierTo1?.Invoke(m_Data, obj, y.X1, y.Y1, y.X3, y.Y3); break;
                case AppendRectangle re: m_PI.Rectangle?.Invoke(m_Data, obj, re.LowerLeftX, re.LowerLeftY, re.Width, re.Height); break;
                case CloseSubpath _: m_PI.ClosePath?.Invoke(m_Data, obj, TPathFillMode.fmClose); break;
                case ModifyClippingByNonZeroWindingIntersect _: m_Clip = 0; break;
                case ModifyClippingByEvenOddIntersect _: m_Clip = 1; break;
                case SetLineWidth w: m_PI.SetLineWidth?.Invoke(m_Data, obj, w.Width); break;
                case SetLineCap cap: m_PI.SetLineCapStyle?.Invoke(m_Data, obj, (TLineCapStyle)(int)cap.Cap); break;
                case SetLineJoin join: m_PI.SetLineJoinStyle?.Invoke(m_Data, obj, (TLineJoinStyle)(int)join.Join); break;
                case SetMiterLimit limit: m_PI.SetMiterLimit?.Invoke(m_Data, obj, limit.Limit); break;
                case SetLineDashPattern d:
                    float[] dash = d.Pattern.Array.Select(value => (float)value).ToArray();
                    Pinned(dash, p => m_PI.SetLineDashPattern2?.Invoke(m_Data, obj, p, dash.Length, d.Pattern.Phase));
                    break;
                case SetGraphicsStateParametersFromDictionary gs:
                    DictionaryToken state = ResourceStore.GetExtendedGraphicsStateDictionary(gs.Name);
                    var alphas = new TPDFExtGState2
                    {
                        StrokeAlpha = (float)(CPDF.Get<NumericToken>(state, "CA", PdfScanner)?.Double ?? -1),
                        FillAlpha = (float)(CPDF.Get<NumericToken>(state, "ca", PdfScanner)?.Double ?? -1)
                    };
                    m_PI.SetExtGState?.Invoke(m_Data, obj, ref alphas);
                    break;
                case SetFontAndSize tf: SetFont(tf.Font, tf.Size); break;
                case SetCharacterSpacing tc: m_PI.SetCharSpacing?.Invoke(m_Data, obj, tc.Spacing); break;
                case SetWordSpacing tw: m_PI.SetWordSpacing?.Invoke(m_Data, obj, tw.Spacing); break;
                case SetHorizontalScaling tz: m_PI.SetTextScale?.Invoke(m_Data, obj, tz.Scale); break;
                case SetTextRenderingMode tr: m_PI.SetTextDrawMode?.Invoke(m_Data, obj, (TDrawMode)(int)tr.Mode); break;
                case BeginMarkedContentWithProperties bdc when bdc.Name.Data == "OC":
                    IntPtr layer = m_Owner.OCGObject(bdc.Properties ?? ResourceStore.GetMarkedContentPropertiesDictionary(bdc.PropertyDictionaryName));
                    BeginMarkedContent(TPDFMarkedContentType.mcOCG, m_Owner.IsOCGOff(layer) ? 1 : 0, layer);
                    break;
                case BeginMarkedContentWithProperties _:
                case UglyToad.PdfPig.Graphics.Operations.MarkedContent.BeginMarkedContent _:
                    BeginMarkedContent(TPDFMarkedContentType.mcMC, 0, obj);
                    break;
                case UglyToad.PdfPig.Graphics.Operations.MarkedContent.EndMarkedContent _:
                    if (m_Marked.Count > 0)
                    {
                        var (type, invisible) = m_Marked.Pop();
                        m_PI.EndMarkedContent?.Invoke(m_Data, type, invisible);
                    }
                    break;
                default:
                    if (s_PaintModes.TryGetValue(op.Operator, out TPathFillMode mode))
                    {
                        Paint(mode);
                    }
                    else if (op.Operator is "G" or "RG" or "K" or "CS" or "SC" or "SCN")
                    {
                        ReportColor(GetCurrentState().CurrentStrokingColor, true);
                    }
                    else if (op.Operator is "g" or "rg" or "k" or "cs" or "sc" or "scn")
                    {
                        ReportColor(GetCurrentState().CurrentNonStrokingColor, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// After W or W*, the painting operator also reports the clipping path; n then paints nothing.
        /// </summary>
        private void Paint(TPathFillMode mode)
        {
            if (m_Clip < 0 || mode != TPathFillMode.fmNoFill)
                m_PI.ClosePath?.Invoke(m_Data, IntPtr.Zero, mode);
            if (m_Clip >= 0)
                m_PI.ClipPath?.Invoke(m_Data, IntPtr.Zero, m_Clip, mode);
            m_Clip = -1;
        }

        private void BeginMarkedContent(TPDFMarkedContentType type, int invisible, IntPtr obj)
        {
            m_Marked.Push((type, invisible));
            m_PI.BeginMarkedContent?.Invoke(m_Data, type, invisible, IntPtr.Zero, 0, obj);
        }

        /// <summary>
        /// Gray, RGB and CMYK colours are reported in their own components; any other colour as RGB.
        /// </summary>
        private void ReportColor(IColor color, bool stroke)
        {
            float[] components;
            TExtColorSpace space;
            switch (color)
            {
                case GrayColor gray: components = new[] { (float)gray.Gray }; space = TExtColorSpace.esDeviceGray; break;
                case CMYKColor cmyk: components = new[] { (float)cmyk.C, (float)cmyk.M, (float)cmyk.Y, (float)cmyk.K }; space = TExtColorSpace.esDeviceCMYK; break;
                case PatternColor _: return;
                default:
                    var (r, g, b) = color.ToRGBValues();
                    components = new[] { (float)r, (float)g, (float)b };
                    space = TExtColorSpace.esDeviceRGB;
                    break;
            }
            Pinned(components, p =>
            {
                if (stroke) m_PI.SetStrokeColor?.Invoke(m_Data, IntPtr.Zero, p, components.Length, space, IntPtr.Zero);
                else m_PI.SetFillColor?.Invoke(m_Data, IntPtr.Zero, p, components.Length, space, IntPtr.Zero);
            });
        }

        private void SetFont(NameToken name, double size)
        {
            IFont font = ResourceStore.GetFont(name);
            DictionaryToken dictionary = font.Details.FontDictionaryReference is IndirectReference reference
                ? DirectObjectFinder.Get<DictionaryToken>(reference, PdfScanner) : null;
            DictionaryToken descriptor = CPDF.Get<DictionaryToken>(dictionary, "FontDescriptor", PdfScanner);
            if (descriptor == null && CPDF.Get<ArrayToken>(dictionary, "DescendantFonts", PdfScanner) is ArrayToken descendants
                && DirectObjectFinder.TryGet(descendants.Data[0], PdfScanner, out DictionaryToken descendant))
                descriptor = CPDF.Get<DictionaryToken>(descendant, "FontDescriptor", PdfScanner);
            string fontName = font.Name?.Data ?? "";
            var metrics = Standard14.IsFontInStandard14(fontName) ? Standard14.GetAdobeFontMetrics(fontName) : null;
            var info = new TPDFFontInfo
            {
                FontName = fontName,
                FontFamily = CPDF.Get<IDataToken<string>>(descriptor, "FontFamily", PdfScanner)?.Data ?? metrics?.FamilyName ?? "",
                CapHeight = (float)(CPDF.Get<NumericToken>(descriptor, "CapHeight", PdfScanner)?.Double ?? metrics?.CapHeight ?? 0),
                Ascent = (float)(CPDF.Get<NumericToken>(descriptor, "Ascent", PdfScanner)?.Double ?? metrics?.Ascender ?? 0)
            };
            IntPtr handle = m_Owner.FontHandle(font, info, font.GetBoundingBox(' ').Width);

            Enum.TryParse("ft" + CPDF.Get<NameToken>(dictionary, "Subtype", PdfScanner)?.Data, out TFontType type);
            bool embedded = new[] { "FontFile", "FontFile2", "FontFile3" }.Any(key => descriptor?.ContainsKey(NameToken.Create(key)) == true);
            TFStyle style = (font.Details.IsBold ? TFStyle.fsBold : TFStyle.fsNone) | (font.Details.IsItalic ? TFStyle.fsItalic : TFStyle.fsNone);
            IntPtr ansiName = Marshal.StringToHGlobalAnsi(fontName);
            try
            {
                m_PI.SetFont?.Invoke(m_Data, IntPtr.Zero, type, embedded ? 1 : 0, ansiName, style, size, handle);
            }
            finally
            {
                Marshal.FreeHGlobal(ansiName);
            }
        }

        /// <summary>
        /// Tj, ', " and TJ each give one ShowTextArrayW call, with one record a string. Matrix is the
        /// text matrix at its start, and Width how far the text matrix moves along its x axis.
        /// </summary>
        private void ShowTextOperator(IGraphicsStateOperation op)
        {
            m_Records = new List<TextRecord>();
            switch (op)
            {
                case ShowText tj: m_Records.Add(new TextRecord { Source = Bytes(tj.Text, tj.Bytes) }); break;
                case MoveToNextLineShowText quote: m_Records.Add(new TextRecord { Source = Bytes(quote.Text, quote.Bytes) }); break;
                case MoveToNextLineShowTextWithSpacing quotes: m_Records.Add(new TextRecord { Source = Bytes(quotes.Text, quotes.Bytes) }); break;
            }
            op.Run(this);
            if (op is MoveToNextLineShowTextWithSpacing spacing)
            {
                m_PI.SetWordSpacing?.Invoke(m_Data, IntPtr.Zero, spacing.WordSpacing);
                m_PI.SetCharSpacing?.Invoke(m_Data, IntPtr.Zero, spacing.CharacterSpacing);
            }
            if (!(op is ShowTextsWithPositioning))
                EndRecord();

            List<TextRecord> records = m_Records;
            m_Records = null;
            if (records.Count == 0) return;
            TransformationMatrix start = records[0].Start.Value;
            var source = new TTextRecordA[records.Count];
            var kerning = new TTextRecordW[records.Count];
            var pins = new List<GCHandle>();
            try
            {
                for (int i = 0; i < records.Count; i++)
                {
                    char[] text = records[i].Text.ToString().ToCharArray();
                    pins.Add(GCHandle.Alloc(records[i].Source, GCHandleType.Pinned));
                    pins.Add(GCHandle.Alloc(text, GCHandleType.Pinned));
                    source[i] = new TTextRecordA { Advance = records[i].Advance, Text = pins[2 * i].AddrOfPinnedObject(), Length = records[i].Source.Length };
                    kerning[i] = new TTextRecordW
                    {
                        Advance = records[i].Advance, Text = pins[2 * i + 1].AddrOfPinnedObject(), Length = text.Length,
                        Width = (float)(TextX(start, records[i].End) - TextX(start, records[i].Start.Value))
                    };
                }
                var matrix = new TCTM { a = start.A, b = start.B, c = start.C, d = start.D, x = start.E, y = start.F };
                m_PI.ShowTextArrayW?.Invoke(m_Data, source, ref matrix, kerning, records.Count, TextX(start, TextMatrices.TextMatrix), 1);
            }
            finally
            {
                pins.ForEach(pin => pin.Free());
            }
        }

        // A string operand as the content holds it: PdfPig keeps either its bytes or its text.
        private static byte[] Bytes(string text, ReadOnlyMemory<byte> bytes)
        {
            return bytes.IsEmpty && text != null ? Encoding.Latin1.GetBytes(text) : bytes.ToArray();
        }

        // How far along start's x axis, in text space, the origin of matrix lies from start's.
        private static double TextX(TransformationMatrix start, TransformationMatrix matrix)
        {
            return ((matrix.E - start.E) * start.D - (matrix.F - start.F) * start.C) / (start.A * start.D - start.B * start.C);
        }

        private void EndRecord()
        {
            TextRecord record = m_Records[m_Records.Count - 1];
            record.End = TextMatrices.TextMatrix;
            record.Start ??= record.End;
        }

        /// <summary>
        /// A TJ array is shown one element at a time, so that each string becomes a record.
        /// </summary>
        public override void ShowPositionedText(IReadOnlyList<IToken> tokens)
        {
            float advance = 0;
            foreach (IToken token in tokens)
            {
                if (token is NumericToken number)
                {
                    advance += (float)number.Double;
                    base.ShowPositionedText(new[] { token });
                    continue;
                }
                byte[] bytes = token is HexToken hex ? hex.Bytes.ToArray() : ((StringToken)token).GetBytes();
                m_Records.Add(new TextRecord { Source = bytes, Advance = advance, Start = TextMatrices.TextMatrix });
                advance = 0;
                base.ShowPositionedText(new[] { token });
                EndRecord();
            }
        }

        public override void RenderGlyph(IFont font, CurrentGraphicsState currentState, double fontSize, double pointSize, int code,
            string unicode, long currentOffset, in TransformationMatrix renderingMatrix, in TransformationMatrix textMatrix,
            in TransformationMatrix transformationMatrix, CharacterBoundingBox characterBoundingBox)
        {
            if (m_Records == null || m_Records.Count == 0) return;
            TextRecord record = m_Records[m_Records.Count - 1];
            record.Start ??= textMatrix;
            record.Text.Append(unicode);
        }

        /// <summary>
        /// Do of a form: SaveGraphicState, BeginTemplate with the form's matrix, its content with its
        /// resources, EndTemplate and RestoreGraphicState.
        /// </summary>
        protected override void ProcessFormXObject(StreamToken formStream, NameToken xObjectName)
        {
            DictionaryToken form = formStream.StreamDictionary;
            double[] matrix = CPDF.Get<ArrayToken>(form, "Matrix", PdfScanner)?.Data.Select(v => ((NumericToken)v).Double).ToArray()
                ?? new double[] { 1, 0, 0, 1, 0, 0 };
            PdfRectangle bounds = CPDF.Rectangle(CPDF.Get<ArrayToken>(form, "BBox", PdfScanner), PdfScanner) ?? new PdfRectangle();
            var bbox = new TPDFRect { Left = bounds.Left, Bottom = bounds.Bottom, Right = bounds.Right, Top = bounds.Top };
            int handle = ResourceStore.TryGetXObjectReference(xObjectName, out IndirectReference reference) ? (int)reference.ObjectNumber : -1;
            DictionaryToken resources = CPDF.Get<DictionaryToken>(form, "Resources", PdfScanner);

            PushState();
            m_PI.SaveGraphicState?.Invoke(m_Data);
            Pinned(matrix, p => m_PI.BeginTemplate?.Invoke(m_Data, IntPtr.Zero, handle, ref bbox, p));
            if (resources != null) ResourceStore.LoadResourceDictionary(resources);
            ProcessOperations(GetFormOperations(formStream));
            if (resources != null) ResourceStore.UnloadResourceDictionary();
            m_PI.EndTemplate?.Invoke(m_Data);
            PopState();
            m_PI.RestoreGraphicState?.Invoke(m_Data);
        }

        private static void Pinned(Array array, Action<IntPtr> call)
        {
            GCHandle pin = GCHandle.Alloc(array, GCHandleType.Pinned);
            try
            {
                call(pin.AddrOfPinnedObject());
            }
            finally
            {
                pin.Free();
            }
        }

        // Path building, painting, images and shadings are reported above, not drawn.
        public override void BeginSubpath() { }
        public override PdfPoint? CloseSubpath() => null;
        public override void StrokePath(bool close) { }
        public override void FillPath(FillingRule fillingRule, bool close) { }
        public override void FillStrokePath(FillingRule fillingRule, bool close) { }
        public override void MoveTo(double x, double y) { }
        public override void BezierCurveTo(double x2, double y2, double x3, double y3) { }
        public override void BezierCurveTo(double x1, double y1, double x2, double y2, double x3, double y3) { }
        public override void LineTo(double x, double y) { }
        public override void Rectangle(double x, double y, double width, double height) { }
        public override void EndPath() { }
        public override void ClosePath() { }
        public override void ModifyClippingIntersect(FillingRule clippingRule) { }
        protected override void ClipToRectangle(PdfRectangle rectangle, FillingRule clippingRule) { }
        protected override void RenderXObjectImage(XObjectContentRecord xObjectContentRecord) { }
        protected override void RenderInlineImage(InlineImage inlineImage) { }
        public override void BeginMarkedContent(NameToken name, NameToken propertyDictionaryName, DictionaryToken properties) { }
        public override void EndMarkedContent() { }
        public override void PaintShading(NameToken shadingName) { }
    }
}

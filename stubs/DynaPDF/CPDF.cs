// Stand-in for CPDF, the main class of DynaPDF's .NET interface (a commercial PDF library that no
// registry here serves), with only the members that the files in DynaPDF/ call. It reads PDF files
// with PdfPig: a new document takes the pages, layers and page labels of an imported file, and
// ParseContent walks a page's content through ContentWalk. It never writes a PDF.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Parser.Parts;
using UglyToad.PdfPig.PdfFonts;
using UglyToad.PdfPig.Tokenization.Scanner;
using UglyToad.PdfPig.Tokens;

namespace DynaPDF
{
    public class CPDF
    {
        private static int s_Instances;
        private readonly IntPtr m_Instance = new IntPtr(Interlocked.Increment(ref s_Instances));
        private IntPtr m_ErrorData;
        private TErrorProc m_OnError;
        private PdfDocument m_Import;
        // The pages of the new document, each a page of an imported file.
        private readonly List<(PdfDocument Document, int Number)> m_Pages = new List<(PdfDocument, int)>();
        private Page m_EditPage;
        private PdfDocument m_EditDocument;
        private readonly List<(DictionaryToken Dictionary, string Name, bool Off)> m_OCGs = new List<(DictionaryToken, string, bool)>();
        private readonly List<TPDFPageLabel> m_PageLabels = new List<TPDFPageLabel>();
        // Font handles are indexes + 1 into these lists; the space width is for a font size of 1.
        private readonly List<IFont> m_Fonts = new List<IFont>();
        private readonly List<TPDFFontInfo> m_FontInfos = new List<TPDFFontInfo>();
        private readonly List<double> m_SpaceWidths = new List<double>();

        /// <summary>
        /// The handle that identifies this instance to the engine; never zero.
        /// </summary>
        public IntPtr GetPDFInstance()
        {
            return m_Instance;
        }

        /// <summary>
        /// Fills the marshalled form of Parms. ExcludeCS is copied to native memory, which the caller
        /// frees with Marshal.FreeHGlobal; with nothing to exclude it stays zero. Unicode is kept for
        /// the caller's signature: these parameters hold no strings.
        /// </summary>
        public void GetOptimizeParams(TOptimizeParams Parms, bool Unicode, ref TOptimizeParams_I Out)
        {
            Out = new TOptimizeParams_I();
            if (Parms != null && Parms.ExcludeCS != null && Parms.ExcludeCS.Length > 0)
            {
                Out.ExcludeCSCount = Parms.ExcludeCS.Length;
                Out.ExcludeCS = Marshal.AllocHGlobal(Parms.ExcludeCS.Length * sizeof(int));
                Marshal.Copy(Parms.ExcludeCS, 0, Out.ExcludeCS, Parms.ExcludeCS.Length);
            }
        }

        /// <summary>
        /// Errors are reported to ErrProc with Data, the message as an ANSI string.
        /// </summary>
        public void SetOnErrorProc(IntPtr Data, TErrorProc ErrProc)
        {
            m_ErrorData = Data;
            m_OnError = ErrProc;
        }

        /// <summary>
        /// Starts an empty document. OutPDF is not used: the stand-in writes no file.
        /// </summary>
        public bool CreateNewPDF(string OutPDF)
        {
            m_Pages.Clear();
            m_OCGs.Clear();
            m_PageLabels.Clear();
            m_EditPage = null;
            return true;
        }

        /// <summary>
        /// The stand-in always imports whole pages with the file's layers and page labels, which is
        /// what ifImportAll | ifImportAsPage ask for.
        /// </summary>
        public void SetImportFlags(TImportFlags Flags)
        {
        }

        /// <summary>
        /// Opens a PDF file for import; Password opens an encrypted one. Returns 0, or -1 when the
        /// file can't be opened, whose reason goes to the error callback.
        /// </summary>
        public int OpenImportFile(string FileName, TPwdType PwdType, string Password)
        {
            try
            {
                m_Import = PdfDocument.Open(FileName, new ParsingOptions { Password = Password });
                m_Import.AddPageFactory<ContentWalk, ContentWalkFactory>();
                return 0;
            }
            catch (Exception e)
            {
                IntPtr message = Marshal.StringToHGlobalAnsi(e.Message);
                try
                {
                    m_OnError?.Invoke(m_ErrorData, e.HResult, message, 0);
                }
                finally
                {
                    Marshal.FreeHGlobal(message);
                }
                return -1;
            }
        }

        /// <summary>
        /// Inserts every page of the import file before page DestPage (1-based) and takes over its
        /// layers and page labels. The pages keep their size: ScaleX and ScaleY are not applied.
        /// Returns the number of pages imported, or -1 with no import file open.
        /// </summary>
        public int ImportPDFFile(int DestPage, double ScaleX, double ScaleY)
        {
            if (m_Import == null) return -1;
            int at = Math.Clamp(DestPage - 1, 0, m_Pages.Count);
            for (int i = m_Import.NumberOfPages; i >= 1; i--)
                m_Pages.Insert(at, (m_Import, i));

            IPdfTokenScanner scanner = m_Import.Structure.TokenScanner;
            DictionaryToken catalog = m_Import.Structure.Catalog.CatalogDictionary;
            DictionaryToken properties = Get<DictionaryToken>(catalog, "OCProperties", scanner);
            ArrayToken off = Get<ArrayToken>(Get<DictionaryToken>(properties, "D", scanner), "OFF", scanner);
            foreach (IToken ocg in Get<ArrayToken>(properties, "OCGs", scanner)?.Data ?? new List<IToken>())
            {
                DirectObjectFinder.TryGet(ocg, scanner, out DictionaryToken dictionary);
                m_OCGs.Add((dictionary, Get<IDataToken<string>>(dictionary, "Name", scanner)?.Data, off != null && off.Data.Contains(ocg)));
            }
            AddPageLabels(Get<DictionaryToken>(catalog, "PageLabels", scanner), scanner);
            return m_Import.NumberOfPages;
        }

        // Walks the /PageLabels number tree: /Nums holds pairs of a start page and a label dictionary.
        private void AddPageLabels(DictionaryToken node, IPdfTokenScanner scanner)
        {
            ArrayToken nums = Get<ArrayToken>(node, "Nums", scanner);
            for (int i = 0; nums != null && i + 1 < nums.Length; i += 2)
            {
                DirectObjectFinder.TryGet(nums.Data[i + 1], scanner, out DictionaryToken label);
                m_PageLabels.Add(new TPDFPageLabel
                {
                    StartRange = ((NumericToken)nums.Data[i]).Int,
                    Format = Get<NameToken>(label, "S", scanner)?.Data,
                    Prefix = Get<IDataToken<string>>(label, "P", scanner)?.Data,
                    FirstPageNum = Get<NumericToken>(label, "St", scanner)?.Int ?? 1
                });
            }
            foreach (IToken kid in Get<ArrayToken>(node, "Kids", scanner)?.Data ?? new List<IToken>())
            {
                DirectObjectFinder.TryGet(kid, scanner, out DictionaryToken child);
                AddPageLabels(child, scanner);
            }
        }

        public bool CloseImportFile()
        {
            m_Import = null;
            return true;
        }

        public int GetPageCount()
        {
            return m_Pages.Count;
        }

        /// <summary>
        /// Opens page PageNum (1-based) for the page calls below.
        /// </summary>
        public bool EditPage(int PageNum)
        {
            if (PageNum < 1 || PageNum > m_Pages.Count) return false;
            m_EditDocument = m_Pages[PageNum - 1].Document;
            m_EditPage = m_EditDocument.GetPage(m_Pages[PageNum - 1].Number);
            return true;
        }

        public bool EndPage()
        {
            m_EditPage = null;
            return true;
        }

        /// <summary>
        /// The edited page's /Rotate in degrees.
        /// </summary>
        public int GetOrientation()
        {
            return m_EditPage.Rotation.Value;
        }

        /// <summary>
        /// The width of the edited page's media box, before rotation.
        /// </summary>
        public double GetPageWidth()
        {
            return PageBox("MediaBox").Value.Width;
        }

        public double GetPageHeight()
        {
            return PageBox("MediaBox").Value.Height;
        }

        /// <summary>
        /// The edited page's crop box, or its media box where it has none.
        /// </summary>
        public bool GetBBox(TPageBoundary Boundary, ref TPDFRect BBox)
        {
            PdfRectangle box = PageBox("CropBox") ?? PageBox("MediaBox").Value;
            BBox.Left = box.Left;
            BBox.Bottom = box.Bottom;
            BBox.Right = box.Right;
            BBox.Top = box.Top;
            return true;
        }

        // A box of the edited page, inherited from the page tree where the page has none.
        private PdfRectangle? PageBox(string Name)
        {
            IPdfTokenScanner scanner = m_EditDocument.Structure.TokenScanner;
            for (DictionaryToken node = m_EditPage.Dictionary; node != null; node = Get<DictionaryToken>(node, "Parent", scanner))
            {
                PdfRectangle? box = Rectangle(Get<ArrayToken>(node, Name, scanner), scanner);
                if (box != null) return box;
            }
            return null;
        }

        public int GetOCGCount()
        {
            return m_OCGs.Count;
        }

        /// <summary>
        /// Layer handles run from 0 to GetOCGCount() - 1.
        /// </summary>
        public bool GetOCG(int Handle, ref TPDFOCG OCG)
        {
            if (Handle < 0 || Handle >= m_OCGs.Count) return false;
            OCG.m_Name = m_OCGs[Handle].Name;
            return true;
        }

        /// <summary>
        /// The handle of the layer that a marked-content callback's Object names, or -1.
        /// </summary>
        public int GetOCHandle(IntPtr Object)
        {
            int handle = Object.ToInt32() - 1;
            return handle < m_OCGs.Count ? handle : -1;
        }

        /// <summary>
        /// The Object that marked-content callbacks pass for a layer's dictionary: its handle + 1, or
        /// zero when the dictionary is no layer of the document.
        /// </summary>
        internal IntPtr OCGObject(DictionaryToken Dictionary)
        {
            return new IntPtr(m_OCGs.FindIndex(o => Dictionary != null && Dictionary.Equals(o.Dictionary)) + 1);
        }

        internal bool IsOCGOff(IntPtr Object)
        {
            int handle = GetOCHandle(Object);
            return handle >= 0 && m_OCGs[handle].Off;
        }

        public int GetPageLabelCount()
        {
            return m_PageLabels.Count;
        }

        public bool GetPageLabel(int Index, ref TPDFPageLabel Label)
        {
            if (Index < 0 || Index >= m_PageLabels.Count) return false;
            Label = m_PageLabels[Index];
            return true;
        }

        /// <summary>
        /// The handle that SetFont callbacks pass for Font, registered on first use.
        /// </summary>
        internal IntPtr FontHandle(IFont Font, TPDFFontInfo Info, double SpaceWidth)
        {
            int index = m_Fonts.IndexOf(Font);
            if (index < 0)
            {
                m_Fonts.Add(Font);
                m_FontInfos.Add(Info);
                m_SpaceWidths.Add(SpaceWidth);
                index = m_Fonts.Count - 1;
            }
            return new IntPtr(index + 1);
        }

        /// <summary>
        /// Names and metrics of the font that a SetFont callback passed. An unknown handle gives
        /// empty names and zero metrics, and false.
        /// </summary>
        public bool GetFontInfo(IntPtr IFont, ref TPDFFontInfo F)
        {
            int index = IFont.ToInt32() - 1;
            bool known = index >= 0 && index < m_FontInfos.Count;
            F = known ? m_FontInfos[index] : new TPDFFontInfo { FontName = "", FontFamily = "" };
            return known;
        }

        /// <summary>
        /// The width of the font's space character at FontSize, in text space; 0 for an unknown handle.
        /// </summary>
        public double GetSpaceWidth(IntPtr IFont, double FontSize)
        {
            int index = IFont.ToInt32() - 1;
            return index >= 0 && index < m_SpaceWidths.Count ? m_SpaceWidths[index] * FontSize : 0;
        }

        /// <summary>
        /// Converts NumComps float components (0 to 1) of a gray, RGB or CMYK colour to RGB as
        /// blue &lt;&lt; 16 | green &lt;&lt; 8 | red, with 0 in the high byte. A count that doesn't
        /// fit SrcCS gives 0.
        /// </summary>
        public uint ConvColor(IntPtr Color, int NumComps, TExtColorSpace SrcCS, IntPtr IColorSpace, TExtColorSpace DestCS)
        {
            float[] c = new float[NumComps];
            Marshal.Copy(Color, c, 0, NumComps);
            double r, g, b;
            if (SrcCS == TExtColorSpace.esDeviceGray && NumComps == 1)
            {
                r = g = b = c[0];
            }
            else if (SrcCS == TExtColorSpace.esDeviceRGB && NumComps == 3)
            {
                r = c[0]; g = c[1]; b = c[2];
            }
            else if (SrcCS == TExtColorSpace.esDeviceCMYK && NumComps == 4)
            {
                r = (1 - c[0]) * (1 - c[3]); g = (1 - c[1]) * (1 - c[3]); b = (1 - c[2]) * (1 - c[3]);
            }
            else
            {
                return 0;
            }
            return Byte(b) << 16 | Byte(g) << 8 | Byte(r);
        }

        private static uint Byte(double v)
        {
            return (uint)Math.Round(Math.Clamp(v, 0, 1) * 255);
        }

        /// <summary>
        /// PdfPig can't flatten: the page is left as it is.
        /// </summary>
        public bool FlattenAnnots(TAnnotFlattenFlags Flags)
        {
            return true;
        }

        /// <summary>
        /// PdfPig can't flatten: the form is left as it is.
        /// </summary>
        public bool FlattenForm()
        {
            return true;
        }

        /// <summary>
        /// Walks the edited page's content in order and calls Stack's callbacks with Data; false with
        /// no page open.
        /// </summary>
        public bool ParseContent(IntPtr Data, ref TPDFParseInterface Stack, TParseFlags Flags)
        {
            if (m_EditPage == null) return false;
            ContentWalkFactory.Start(this, Data, Stack);
            try
            {
                m_EditDocument.GetPage<ContentWalk>(m_EditPage.Number);
            }
            finally
            {
                ContentWalkFactory.Start(null, IntPtr.Zero, default(TPDFParseInterface));
            }
            return true;
        }

        /// <summary>
        /// A rectangle array [x1 y1 x2 y2], resolved and normalised; null for no array.
        /// </summary>
        internal static PdfRectangle? Rectangle(ArrayToken Array, IPdfTokenScanner Scanner)
        {
            if (Array == null) return null;
            double[] v = Array.Data.Select(t => DirectObjectFinder.Get<NumericToken>(t, Scanner).Double).ToArray();
            return new PdfRectangle(Math.Min(v[0], v[2]), Math.Min(v[1], v[3]), Math.Max(v[0], v[2]), Math.Max(v[1], v[3]));
        }

        /// <summary>
        /// The entry Key of Dictionary, resolved; null where either is missing or of another type.
        /// </summary>
        internal static T Get<T>(DictionaryToken Dictionary, string Key, IPdfTokenScanner Scanner) where T : class, IToken
        {
            return Dictionary != null && Dictionary.TryGet(NameToken.Create(Key), out IToken token)
                && DirectObjectFinder.TryGet(token, Scanner, out T value) ? value : null;
        }
    }
}

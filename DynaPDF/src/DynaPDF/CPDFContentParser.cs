/*
 * Wraps one native content-parser context created from a CPDF instance and exposes its parse, text
 * search, extraction, selection, replacement, deletion and write-back entry points. The
 * constructor stores the CPDF's native instance handle and a new context handle, and almost every
 * call passes one or both of them to a single psr function, turning a nonzero int into true.
 * Native memory is handled in two places: the optimize parameters marshalled in the constructor
 * live until DoDispose frees them, while those built in WriteToPage are freed before it returns.
 * Text results come back as a native pointer plus a length and are copied into managed strings.
 */
using System;
using System.Runtime.InteropServices;
namespace DynaPDF
{
	public class CPDFContentParser : IDisposable
	{
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern void psrAbort(IntPtr Ctx);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrChangeAltFont(IntPtr IPDF, IntPtr Ctx, int Handle);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern void psrClearSelection(IntPtr Ctx);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern IntPtr psrCreateParserContext(IntPtr IPDF, TOptimizeFlags Flags, TOptimizeParams_I Parms);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrDeleteOperator(IntPtr Ctx, int Index);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrDeleteOperatorInObject(IntPtr Ctx, IntPtr ObjPtr, int Index);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern void psrDeleteParserContext(ref IntPtr Ctx);
		/// <summary>
		/// These two imports bind the same native psrDeleteText and differ only in how Area is
		/// passed: IntPtr lets callers pass IntPtr.Zero for no area, while ref TFltRect passes the
		/// address of a caller's rectangle. The ExtractText and FindText pairs below follow the
		/// same pattern.
		/// </summary>
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi, EntryPoint = "psrDeleteText")]
		private static extern int psrDeleteText1(IntPtr IPDF, IntPtr Ctx, IntPtr Area, TDeleteTextFlags Flags);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi, EntryPoint = "psrDeleteText")]
		private static extern int psrDeleteText2(IntPtr IPDF, IntPtr Ctx, ref TFltRect Area, TDeleteTextFlags Flags);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi, EntryPoint = "psrExtractText")]
		private static extern int psrExtractText1(IntPtr IPDF, IntPtr Ctx, TTextExtractionFlags Flags, IntPtr Area, ref IntPtr Text, ref int TextLen);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi, EntryPoint = "psrExtractText")]
		private static extern int psrExtractText2(IntPtr IPDF, IntPtr Ctx, TTextExtractionFlags Flags, ref TFltRect Area, ref IntPtr Text, ref int TextLen);
		/// <summary>
		/// CharSet.Unicode marshals Text as UTF-16, so the TextLen the wrappers pass, Text.Length,
		/// counts UTF-16 code units.
		/// </summary>
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Unicode, EntryPoint = "psrFindText")]
		private static extern int psrFindText1(IntPtr IPDF, IntPtr Ctx, IntPtr Area, TSearchType SearchType, TTextSelection Last, string Text, int TextLen, TTextSelection SelText);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Unicode, EntryPoint = "psrFindText")]
		private static extern int psrFindText2(IntPtr IPDF, IntPtr Ctx, ref TFltRect Area, TSearchType SearchType, TTextSelection Last, string Text, int TextLen, TTextSelection SelText);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrGetSelBBox(IntPtr IPDF, IntPtr Ctx, TTextSelection SelText, ref TBBox BBox);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrGetSelBBox2(IntPtr IPDF, TTextSelection SelText, IntPtr QuadPoint);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrGetSelText(IntPtr IPDF, TTextSelection SelText, ref IntPtr Text, ref int TextLen);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrParsePage(IntPtr IPDF, IntPtr Ctx, IntPtr UserData, TPDFParseCallbacks Funcs, int PageNum, TContentParseFlags Flags, TContentParseParms Parms, ref TContent Out);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Unicode)]
		private static extern int psrReplaceSelText(IntPtr IPDF, IntPtr Ctx, TReplaceTextFlags Flags, TTextSelection SelText, string Text, int TextLen);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern void psrReset(IntPtr Ctx);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Unicode)]
		private static extern int psrSetAltFontW(IntPtr IPDF, IntPtr Ctx, string Name, TFStyle Style, double Size, int Embed, TCodepage CP);
		[DllImport(m_DynaPDFLib, CharSet = CharSet.Ansi)]
		private static extern int psrWriteToPage(IntPtr IPDF, IntPtr Ctx, TOptimizeFlags Flags, TOptimizeParams_I Parms);
		/// <summary>
		/// Library name without extension; P/Invoke resolves it to the platform's file name when
		/// the first call is made.
		/// </summary>
		private const string m_DynaPDFLib = "dynapdf";
		/// <summary>
		/// Native parser context that every psr call except psrGetSelBBox2 and psrGetSelText
		/// receives; it is released in DoDispose.
		/// </summary>
		private IntPtr m_Ctx;
		private IntPtr m_Instance;
		private TOptimizeParams_I m_Parms;
		private CPDF m_PDF;
		public CPDFContentParser(CPDF PDFInst, TOptimizeFlags Flags, TOptimizeParams Parms)
		{
			this.m_Instance = PDFInst.GetPDFInstance();
			this.m_Parms = null;
			this.m_PDF = PDFInst;
			// Fills m_Parms from the managed Parms; its ExcludeCS buffer is freed in DoDispose,
			// not here.
			this.m_PDF.GetOptimizeParams(Parms, false, ref this.m_Parms);
			this.m_Ctx = CPDFContentParser.psrCreateParserContext(this.m_Instance, Flags, this.m_Parms);
			// A zero context means creation failed, and the constructor throws so no wrapper
			// exists without a context.
			if (this.m_Ctx == IntPtr.Zero)
			{
				throw new Exception("Out of Memory");
			}
		}
		~CPDFContentParser()
		{
			this.DoDispose();
		}
		public void Dispose()
		{
			this.DoDispose();
			// Dispose has already released the native resources, so the finalizer is suppressed
			// and does not run DoDispose again.
			GC.SuppressFinalize(this);
		}
		private void DoDispose()
		{
			 // Locks on the instance so that an explicit Dispose and the finalizer never free
			 // ExcludeCS or the context at the same time.
			 lock(this)
			{
				// ExcludeCS is released with FreeHGlobal. Clearing m_Parms afterwards makes a
				// second DoDispose skip this free.
				if (this.m_Parms != null && !this.m_Parms.ExcludeCS.Equals(IntPtr.Zero))
				{
					Marshal.FreeHGlobal(this.m_Parms.ExcludeCS);
				}
				this.m_Parms = null;
				if (this.m_Ctx != IntPtr.Zero)
				{
					CPDFContentParser.psrDeleteParserContext(ref this.m_Ctx);
				}
				// Drops the CPDF reference. After disposal WriteToPage dereferences a null m_PDF
				// and throws.
				this.m_PDF = null;
			}
		}
		public void Abort()
		{
			CPDFContentParser.psrAbort(this.m_Ctx);
		}
		public bool ChangeAltFont(int Handle)
		{
			return CPDFContentParser.psrChangeAltFont(this.m_Instance, this.m_Ctx, Handle) != 0;
		}
		public void ClearSelection()
		{
			CPDFContentParser.psrClearSelection(this.m_Ctx);
		}
		public bool DeleteOperator(int Index)
		{
			return CPDFContentParser.psrDeleteOperator(this.m_Ctx, Index) != 0;
		}
		public bool DeleteOperatorInObject(IntPtr ObjPtr, int Index)
		{
			return CPDFContentParser.psrDeleteOperatorInObject(this.m_Ctx, ObjPtr, Index) != 0;
		}
		public bool DeleteText(TDeleteTextFlags Flags)
		{
			// IntPtr.Zero stands for no area.
			return CPDFContentParser.psrDeleteText1(this.m_Instance, this.m_Ctx, IntPtr.Zero, Flags) != 0;
		}
		public bool DeleteText(ref TFltRect Area, TDeleteTextFlags Flags)
		{
			return CPDFContentParser.psrDeleteText2(this.m_Instance, this.m_Ctx, ref Area, Flags) != 0;
		}
		public bool ExtractText(TTextExtractionFlags Flags, ref string Text)
		{
			int textLen = 0;
			IntPtr textPtr = IntPtr.Zero;
			// Text is cleared first, so on failure the caller gets null rather than a stale value.
			Text = null;
			if (CPDFContentParser.psrExtractText1(this.m_Instance, this.m_Ctx, Flags, IntPtr.Zero, ref textPtr, ref textLen) != 0)
			{
				// Copies textLen UTF-16 characters from the native buffer. The buffer itself is
				// not freed here.
				Text = Marshal.PtrToStringUni(textPtr, textLen);
				return true;
			}
			return false;
		}
		public bool ExtractText2(TTextExtractionFlags Flags, ref TFltRect Area, ref string Text)
		{
			int textLen = 0;
			IntPtr textPtr = IntPtr.Zero;
			Text = null;
			if (CPDFContentParser.psrExtractText2(this.m_Instance, this.m_Ctx, Flags, ref Area, ref textPtr, ref textLen) != 0)
			{
				Text = Marshal.PtrToStringUni(textPtr, textLen);
				return true;
			}
			return false;
		}
		public bool FindText(TSearchType SearchType, TTextSelection Last, string Text, TTextSelection SelText)
		{
			// Text.Length is read before the native call, so a null Text throws
			// NullReferenceException.
			return CPDFContentParser.psrFindText1(this.m_Instance, this.m_Ctx, IntPtr.Zero, SearchType, Last, Text, Text.Length, SelText) != 0;
		}
		public bool FindText(ref TFltRect Area, TSearchType SearchType, TTextSelection Last, string Text, TTextSelection SelText)
		{
			return CPDFContentParser.psrFindText2(this.m_Instance, this.m_Ctx, ref Area, SearchType, Last, Text, Text.Length, SelText) != 0;
		}
		public bool GetSelBBox(TTextSelection SelText, ref TBBox BBox)
		{
			return CPDFContentParser.psrGetSelBBox(this.m_Instance, this.m_Ctx, SelText, ref BBox) != 0;
		}
		public bool GetSelBBox2(TTextSelection SelText, ref TFltPoint[] QuadPoint)
		{
			// A null array or one shorter than four is replaced. A longer array is kept, and only
			// its first four points are written.
			if (QuadPoint == null || QuadPoint.Length < 4)
			{
				QuadPoint = new TFltPoint[4];
			}
			// Scratch native buffer for exactly four points. Both branches free it.
			IntPtr buffer = Marshal.AllocHGlobal(4 * Marshal.SizeOf<TFltPoint>());
			IntPtr current = buffer;
			bool result;
			// Unlike GetSelBBox, this call takes only the instance and the selection, not the
			// parser context.
			if (CPDFContentParser.psrGetSelBBox2(this.m_Instance, SelText, current) != 0)
			{
				for (int i = 0; i < 4; i++)
				{
					// Each point is copied out and the cursor advanced by one structure size.
					QuadPoint[i] = Marshal.PtrToStructure<TFltPoint>(current);
					current += Marshal.SizeOf<TFltPoint>();
				}
				Marshal.FreeHGlobal(buffer);
				result = true;
			}
			else
			{
				Marshal.FreeHGlobal(buffer);
				result = false;
			}
			return result;
		}
		public bool GetSelText(TTextSelection SelText, ref string Text)
		{
			IntPtr textPtr = IntPtr.Zero;
			int textLen = 0;
			// On failure Text is left as the caller passed it, unlike ExtractText, which sets it
			// to null.
			if (CPDFContentParser.psrGetSelText(this.m_Instance, SelText, ref textPtr, ref textLen) != 0)
			{
				Text = Marshal.PtrToStringUni(textPtr, textLen);
				return true;
			}
			return false;
		}
		public bool ParsePage(int PageNum, TContentParseFlags Flags, ref TContent Out)
		{
			// Parses with no callbacks, zero user data and no parse parameters. The native side
			// fills Out with Count and the OP pointer.
			return CPDFContentParser.psrParsePage(this.m_Instance, this.m_Ctx, IntPtr.Zero, null, PageNum, Flags, null, ref Out) != 0;
		}
		public bool ParsePage(int PageNum, TContentParseFlags Flags, TContentParseParms Parms, ref TContent Out)
		{
			return CPDFContentParser.psrParsePage(this.m_Instance, this.m_Ctx, IntPtr.Zero, null, PageNum, Flags, Parms, ref Out) != 0;
		}
		public bool ReplaceSelText(TReplaceTextFlags Flags, TTextSelection SelText, string Text)
		{
			return CPDFContentParser.psrReplaceSelText(this.m_Instance, this.m_Ctx, Flags, SelText, Text, Text.Length) != 0;
		}
		public void Reset()
		{
			CPDFContentParser.psrReset(this.m_Ctx);
		}
		public int SetAltFont(string Name, TFStyle Style, double Size, bool Embed, TCodepage CP)
		{
			// Convert.ToInt32 maps true to 1 and false to 0. The native int result is returned
			// unchanged rather than converted to bool.
			return CPDFContentParser.psrSetAltFontW(this.m_Instance, this.m_Ctx, Name, Style, Size, Convert.ToInt32(Embed), CP);
		}
		public bool WriteToPage(TOptimizeFlags Flags, TOptimizeParams Parms)
		{
			bool result = false;
			// The parameters are marshalled fresh on every call and are independent of the m_Parms
			// set in the constructor.
			TOptimizeParams_I marshalledParms = null;
			try
			{
				this.m_PDF.GetOptimizeParams(Parms, false, ref marshalledParms);
				result = (CPDFContentParser.psrWriteToPage(this.m_Instance, this.m_Ctx, Flags, marshalledParms) != 0);
			}
			finally
			{
				// Runs in finally, so ExcludeCS is freed even if marshalling or the native call
				// throws.
				if (marshalledParms != null && !marshalledParms.ExcludeCS.Equals(IntPtr.Zero))
				{
					Marshal.FreeHGlobal(marshalledParms.ExcludeCS);
				}
			}
			return result;
		}
	}
}

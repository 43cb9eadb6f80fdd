/*
 * Declares the enumerations, plain structs and callback delegate signatures exchanged with the
 * native library. Enums without explicit values number their members from zero in declaration
 * order, and those integers are what cross the native boundary, so inserting or reordering a
 * member shifts every later value. Flag enums use distinct bit values that combine with |, and
 * their default value of 0 means no bit is set. Every delegate here takes an opaque IntPtr Data
 * first and returns int.
 */
using System;
using System.Runtime.InteropServices;
namespace DynaPDF
{
	public enum T3DActivationType
	{
		at3D_AppDefault,
		at3D_PageOpen,
		at3D_PageVisible,
		at3D_Explicit
	}
	public enum T3DDeActInstance
	{
		di3D_AppDefault,
		di3D_UnInstantiated,
		di3D_Instantiated,
		di3D_Live
	}
	public enum T3DDeActivateType
	{
		dt3D_AppDefault,
		dt3D_PageClosed,
		dt3D_PageInvisible,
		dt3D_Explicit
	}
	public enum T3DInstanceType
	{
		it3D_AppDefault,
		it3D_Instantiated,
		it3D_Live
	}
	/// <summary>
	/// Members are numbered 0 to 12, so lsNotSet is 12. A scheme added before it would change
	/// lsNotSet's value.
	/// </summary>
	public enum T3DLightingSheme
	{
		lsArtwork,
		lsBlue,
		lsCAD,
		lsCube,
		lsDay,
		lsHard,
		lsHeadlamp,
		lsNight,
		lsNoLights,
		lsPrimary,
		lsRed,
		lsWhite,
		lsNotSet
	}
	public enum T3DNamedAction
	{
		naDefault,
		naFirst,
		naLast,
		naNext,
		naPrevious
	}
	public enum T3DProjType
	{
		pt3DOrthographic,
		pt3DPerspective
	}
	/// <summary>
	/// rmNotSet is 15, the last value. Unlike TBlendMode, the not-set member here is not the
	/// default 0.
	/// </summary>
	public enum T3DRenderingMode
	{
		rmBoundingBox,
		rmHiddenWireframe,
		rmIllustration,
		rmShadedIllustration,
		rmShadedVertices,
		rmShadedWireframe,
		rmSolid,
		rmSolidOutline,
		rmSolidWireframe,
		rmTransparent,
		rmTranspBBox,
		rmTranspBBoxOutline,
		rmTranspWireframe,
		rmVertices,
		rmWireframe,
		rmNotSet
	}
	public enum T3DScaleType
	{
		st3DValue,
		st3DWidth,
		st3DHeight,
		st3DMin,
		st3DMax
	}
	public enum TAFDestObject
	{
		adAnnotation,
		adCatalog,
		adField,
		adImage,
		adPage,
		adTemplate
	}
	public enum TAFRelationship
	{
		arAssociated,
		arData,
		arSource,
		arSupplement,
		arAlternative,
		arFormData
	}
	public enum TActionType
	{
		atGoTo,
		atGoToR,
		atHide,
		atImportData,
		atJavaScript,
		atLaunch,
		atMovie,
		atNamed,
		atRendition,
		atReset,
		atSetOCGState,
		atSound,
		atSubmit,
		atThread,
		atTransition,
		atURI,
		atGoTo3DView,
		atGoToE,
		atRichMediaExec
	}
	public enum TAnnotColor
	{
		acBackColor,
		acBorderColor,
		acTextColor
	}
	/// <summary>
	/// Single bits that combine, e.g. afPrint | afReadOnly = 0x44. afNone sets no bit.
	/// </summary>
	public enum TAnnotFlags
	{
		afNone = 0,
		afInvisible = 1,
		afHidden = 2,
		afPrint = 4,
		afNoZoom = 8,
		afNoRotate = 0x10,
		afNoView = 0x20,
		afReadOnly = 0x40,
		afLocked = 0x80,
		afToggleNoView = 0x100,
		afLockedContents = 0x200,
	}
	/// <summary>
	/// affNonPDFA_4e (0x80) is declared out of bit order. Only the values count, and each member is
	/// still a distinct bit.
	/// </summary>
	public enum TAnnotFlattenFlags
	{
		affNone = 0,
		affUseViewState = 1,
		affMarkupAnnots = 2,
		affNonPDFA_1 = 4,
		affNonPDFA_2 = 8,
		affNonPDFA_4e = 0x80,
		affFormFields = 0x10,
		affUseFieldViewState = 0x20,
		affSigFields = 0x40,
		affKeepLinkAnnots = 0x1000,
		affKeepFileAttach = 0x2000,
		affKeepTextAnnots = 0x4000,
		affKeepEmptySigFields = 0x8000,
		affKeepUnsupportedAnnots = 0x10000,
		affPreserveZOrder = 0x400000,
	}
	public enum TAnnotIcon
	{
		aiComment,
		aiHelp,
		aiInsert,
		aiKey,
		aiNewParagraph,
		aiNote,
		aiParagraph
	}
	public enum TAnnotState
	{
		asNone,
		asAccepted,
		asRejected,
		asCancelled,
		asCompleted,
		asCreateReply
	}
	public enum TAnnotString
	{
		asAuthor,
		asContent,
		asName,
		asSubject,
		asRichStyle,
		asRichText
	}
	/// <summary>
	/// Numbering is positional: atWidget is 18 and atUnknown is 24, which sits in the middle, so it
	/// does not mark the end of the list.
	/// </summary>
	public enum TAnnotType
	{
		atCaret,
		atCircle,
		atFileLink,
		atFreeText,
		atHighlight,
		atInk,
		atLine,
		atPageLink,
		atPolygon,
		atPolyLine,
		atPopUp,
		atSquare,
		atSquiggly,
		atStamp,
		atStrikeOut,
		atText,
		atUnderline,
		atWebLink,
		atWidget,
		at3D,
		atSoundAnnot,
		atFileAttach,
		atRedact,
		atWatermark,
		atUnknown,
		atMovieAnnot,
		atPrinterMark,
		atProjection,
		atRichMedia,
		atScreen,
		atTrapNet
	}
	/// <summary>
	/// A delegate instance given to native code must stay referenced from managed code while native
	/// code may call it, or the garbage collector can reclaim it.
	/// </summary>
	public delegate int TApplyPattern(IntPtr Data, IntPtr Object, TPatternType Type, IntPtr Pattern);
	/// <summary>
	/// Filled in place by CPDFContentParser.GetSelBBox through its ref parameter.
	/// </summary>
	public struct TBBox
	{
		public float x1;
		public float y1;
		public float x2;
		public float y2;
	}
	public enum TBaseEncoding
	{
		beWinAnsi,
		beMacRoman,
		beMacExpert,
		beStandard
	}
	public delegate int TBeginLayer(IntPtr Data,  IntPtr OC, int InVisible);
	public delegate int TBeginMarkedContent(IntPtr Data, TPDFMarkedContentType Type, int Invisible, IntPtr Dict, int DictLen, IntPtr Object);
	public delegate int TBeginPattern(IntPtr Data, int Fill, int Handle, TPatternType Type, ref TPDFRect BBox, IntPtr Matrix, IntPtr XStep, IntPtr YStep);
	public delegate int TBeginTemplate(IntPtr Data, IntPtr Object, int Handle, ref TPDFRect BBox, IntPtr Matrix);
	/// <summary>
	/// The three Bezier callbacks differ in which control point is left out: TBezierTo1 has no
	/// x2/y2, TBezierTo2 has no x1/y1, and TBezierTo3 has all three points.
	/// </summary>
	public delegate int TBezierTo1(IntPtr Data, IntPtr Object, double x1, double y1, double x3, double y3);
	public delegate int TBezierTo2(IntPtr Data, IntPtr Object, double x2, double y2, double x3, double y3);
	public delegate int TBezierTo3(IntPtr Data, IntPtr Object, double x1, double y1, double x2, double y2, double x3, double y3);
	/// <summary>
	/// bmNotSet is 0, so default(TBlendMode) means not set.
	/// </summary>
	public enum TBlendMode
	{
		bmNotSet,
		bmNormal,
		bmColor,
		bmColorBurn,
		bmColorDodge,
		bmDarken,
		bmDifference,
		bmExclusion,
		bmHardLight,
		bmHue,
		bmLighten,
		bmLuminosity,
		bmMultiply,
		bmOverlay,
		bmSaturation,
		bmScreen,
		bmSoftLight
	}
	/// <summary>
	/// Bit values, so bmsItalic | bmsBold gives 3.
	/// </summary>
	public enum TBmkStyle
	{
		bmsNormal = 0,
		bmsItalic = 1,
		bmsBold = 2,
	}
	public struct TBookmark
	{
		public uint Color;
		public int DestPage;
		public TPDFRect DestPos;
		public TDestType DestType;
		public bool Open;
		public int Parent;
		public TBmkStyle Style;
		public string Title;
	}
	public enum TBorderEffect
	{
		beSolid,
		beCloudy1,
		beCloudy2
	}
	public enum TBorderStyle
	{
		bsSolid,
		bsBevelled,
		bsInset,
		bsUnderline,
		bsDashed
	}
	public enum TBtnCaptionPos
	{
		bcpCaptionOnly = 0,
		bcpImageOnly = 1,
		bcpCaptionBelow = 2,
		bcpCaptionAbove = 3,
		bcpCaptionRight = 4,
		bcpCaptionLeft = 5,
		bcpCaptionOver = 6,
	}
	public enum TButtonState
	{
		bsUp = 0,
		bsDown = 1,
		bsRollOver = 2,
	}
	public struct TCIDMetric
	{
		public float Width;
		public float x;
		public float y;
	}
	public struct TCTM
	{
		public double a;
		public double b;
		public double c;
		public double d;
		public double x;
		public double y;
	}
	/// <summary>
	/// Horizontal and vertical names share values: coLeft and coTop are both 0, and coRight and
	/// coBottom are both 1. The value alone cannot tell them apart, and Enum.ToString may return
	/// either name.
	/// </summary>
	public enum TCellAlign
	{
		coLeft = 0,
		coTop = 0,
		coRight = 1,
		coBottom = 1,
		coCenter = 2
	}
	public enum TCellContType
	{
		cctText,
		cctImage,
		cctTable,
		cctTemplate,
		cctAction
	}
	public enum TCellSide
	{
		csLeft = 0,
		csBottom = 1,
		csRight = 2,
		csTop = 3,
	}
	public enum TCheckBoxChar
	{
		ccCheck = 0,
		ccCircle = 1,
		ccCross1 = 2,
		ccCross2 = 3,
		ccCross3 = 4,
		ccCross4 = 5,
		ccDiamond = 6,
		ccSquare = 7,
		ccStar = 8,
	}
	public enum TCheckBoxState
	{
		cbUnknown,
		cbChecked,
		cbUnChecked
	}
	/// <summary>
	/// Backed by uint because coResetAnnotAppearance, 0x80000000, does not fit in int.
	/// </summary>
	public enum TCheckOptions: uint
	{
		coDefault = 1114111,
		coEmbedSubsets = 1,
		coDeleteTransferFuncs = 2,
		coDeleteMultiMediaContents = 4,
		coDeleteActionsAndScripts = 8,
		coDeleteInvRenderingIntent = 0x10,
		coFlattenFormFields = 0x20,
		coReplaceV4ICCProfiles = 0x40,
		coDeleteEmbeddedFiles = 0x80,
		coDeleteOPIComments = 0x100,
		coDeleteSignatures = 0x200,
		coDeletePostscript = 0x400,
		coDeleteAlternateImages = 0x800,
		coReComprJPEG2000Images = 0x1000,
		coResolveOverprint = 0x2000,
		coMakeLayerVisible = 0x4000,
		coDeleteAppEvents = 0x8000,
		coReplCCITTFaxWithFlate = 0x10000,
		coApplyExportState = 0x20000,
		coApplyPrintState = 0x40000,
		coDeleteReplies = 0x80000,
		coDeleteHalftones = 0x100000,
		coFlattenLayers = 0x200000,
		coDeletePresentation = 0x400000,
		coCheckImages = 0x800000,
		coDeleteDamagedImages = 0x1000000,
		coRepairDamagedImages = 0x2000000,
		coNoFontEmbedding = 0x10000000,
		coFlushPages = 0x20000000,
		coAllowDeviceSpaces = 0x40000000,
		coResetAnnotAppearance = 0x80000000,

		/// <summary>
		/// coDefault_PDFA_3 and coDefault_PDFA_4 have the same value, so they cannot be told apart
		/// at run time, and converting either back to a name may give either one.
		/// </summary>
		coDefault_Normalize = 0x50000000,
		coDefault_PDFA_1 = 0x30FFFF,
		coDefault_PDFA_2 = 0x50EFFF,
		coDefault_PDFA_3 = 0x50EF7F,
		coDefault_PDFA_4 = 0x50EF7F,
	}
	public delegate int TClipPath(IntPtr Data, IntPtr Object, int EvenOdd, TPathFillMode Mode);
	public enum TClippingMode
	{
		cmEvenOdd,
		cmWinding
	}
	public delegate int TClosePath(IntPtr Data, IntPtr Object, TPathFillMode Mode);
	/// <summary>
	/// Positional numbering gives cp1250 = 0 and cpUnicode = 39. This is the value
	/// CPDFContentParser.SetAltFont passes as CP.
	/// </summary>
	public enum TCodepage
	{
		cp1250,
		cp1251,
		cp1252,
		cp1253,
		cp1254,
		cp1255,
		cp1256,
		cp1257,
		cp1258,
		cp8859_2,
		cp8859_3,
		cp8859_4,
		cp8859_5,
		cp8859_6,
		cp8859_7,
		cp8859_8,
		cp8859_9,
		cp8859_10,
		cp8859_13,
		cp8859_14,
		cp8859_15,
		cp8859_16,
		cpSymbol,
		cp437,
		cp737,
		cp775,
		cp850,
		cp852,
		cp855,
		cp857,
		cp860,
		cp861,
		cp862,
		cp863,
		cp864,
		cp865,
		cp866,
		cp869,
		cp874,
		cpUnicode,
		cpCJK_Big5_Uni,
		cpCJK_EUC_JP_Uni,
		cpCJK_EUC_KR_Uni,
		cpCJK_EUC_TW_Uni,
		cpCJK_GBK_Uni,
		cpCJK_GB12345_Uni,
		cpCJK_HZ_Uni,
		cpCJK_2022_CN_Uni,
		cpCJK_2022_JP_Uni,
		cpCJK_2022_KR_Uni,
		cpCJK_646_CN_Uni,
		cpCJK_646_JP_Uni,
		cpCJK_IR_165_Uni,
		cpCJK_932_Uni,
		cpCJK_949_Uni,
		cpCJK_950_Uni,
		cpCJK_JOHAB_Uni,
		cpShiftJIS,
		cpBig5,
		cpGB2312,
		cpWansung,
		cpJohab,
		cpMacRoman,
		cpAdobeStd,
		cpInternal,
		cpGlyphIndexes,
		cpPDFDocEnc,
		cpExtCMap,
		cpDingbats,
		cpMacExpert,
		cpRoman8
	}
	public enum TColColumnType
	{
		cisCreationDate,
		cisDescription,
		cisFileName,
		cisModDate,
		cisSize,
		cisCustomDate,
		cisCustomNumber,
		cisCustomString
	}
	public enum TColView
	{
		civNotSet,
		civDetails,
		civTile,
		civHidden
	}
	/// <summary>
	/// Members take 0, 1 and 2 by position. ccfBW_To_Gray is 0, which is also the default value.
	/// </summary>
	public enum TColorConvFlags: uint
	{
		ccfBW_To_Gray,
		ccfRGB_To_Gray,
		ccfToGrayAdjust
	}
	public enum TColorMode
	{
		cmFill,
		cmStroke,
		cmFillStroke
	}
	public enum TColumnAdjust
	{
		coaUniqueWidth,
		coaAdjLeft,
		coaAdjRight
	}
	/// <summary>
	/// cbfParseAllImages, 0xE, equals cbfParse1BitImages | cbfParseGrayImages | cbfParseColorImages
	/// (2 + 4 + 8) and does not include cbfIgnoreWhiteAreas.
	/// </summary>
	public enum TCompBBoxFlags: uint
	{
		cbfNone = 0,
		cbfIgnoreWhiteAreas = 1,
		cbfParse1BitImages = 2,
		cbfParseGrayImages = 4,
		cbfParseColorImages = 8,
		cbfParseAllImages = 0xE
	}
	/// <summary>
	/// cfFlate through cfNone take 0 to 9. The members from 4096 up are single bits above that
	/// range, so OR-ing them onto one of 0 to 9 leaves that value readable in the low bits.
	/// </summary>
	public enum TCompressionFilter
	{
		cfFlate,
		cfJPEG,
		cfCCITT3,
		cfCCITT4,
		cfLZW,
		cfLZWBW,
		cfFlateBW,
		cfJP2K,
		cfJBIG2,
		cfNone,
		cfDitherFloydSteinberg = 4096,
		cfConvGrayToOtsu = 8192,
		cfOrderedDithering = 0x4000,
		cfIgnoreICCProfile = 0x8000,
		cfPresLosslessFilter = 0x10000,
		cfPresLossyFilter = 0x20000,
	}
	public enum TCompressionLevel
	{
		clNone,
		clDefault,
		clFastest,
		clMax
	}
	public enum TConformanceType
	{
		ctPDFA_1b_2005,
		ctNormalize,
		ctPDFA_2b,
		ctPDFA_3b,
		ctZUGFeRD_Basic,
		ctZUGFeRD_Comfort,
		ctZUGFeRD_Extended,
		ctZUGFeRD2_Minimum,
		ctZUGFeRD2_Basic,
		ctZUGFeRD2_Basic_WL,
		ctZUGFeRD2_Comfort,
		ctZUGFeRD2_Extended,
		ctFacturX_Minimum,
		ctFacturX_Basic,
		ctFacturX_Basic_WL,
		ctFacturX_Comfort,
		ctFacturX_Extended,
		ctFacturX_XRechnung,
		ctPDFA_2u,
		ctPDFA_3u,
		ctPDFA_4,
		ctPDFA_4e,
		ctPDFA_4f
	}
	/// <summary>
	/// Filled by CPDFContentParser.ParsePage through its ref Out parameter.
	/// </summary>
	public struct TContent
	{
		public int Count;
		public IntPtr OP;
	}
	/// <summary>
	/// Pack=1 puts Param right after the one-byte OP with no padding, so Marshal.SizeOf gives 5
	/// with 4-byte pointers and 9 with 8-byte pointers.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct TContentOP
	{
		public byte OP;
		public IntPtr Param;
	}
	/// <summary>
	/// Powers of two that combine, e.g. cpfComputeBBox | cpfSkipText = 1 + 8192 = 8193. cpfDefault
	/// sets none.
	/// </summary>
	public enum TContentParseFlags
	{
		cpfDefault = 0,
		cpfComputeBBox = 1,
		cpfFlattenLayers = 2,
		cpfSkipInvisibleObjects = 4,
		cpfFullRecursive = 8,
		cpfNoInlineTemplate = 16,
		cpfCalcDeviceColors = 32,
		cpfImidiateMode = 64,
		cpfNewLinkNames = 128,
		cpfEnableTextSelection = 256,
		cpfInitMatrix = 512,
		cpfSkipClipPaths = 1024,
		cpfSkipImages = 2048,
		cpfSkipShadings = 4096,
		cpfSkipText = 8192,
		cpfSkipVector = 16384,
	}
	public enum TDateType
	{
		dtCreationDate,
		dtModDate
	}
	public enum TDecSeparator
	{
		dsCommaDot,
		dsNoneDot,
		dsDotComma,
		dsNoneComma,
		dsQuoteDot
	}
	public enum TDecodeFilter
	{
		dfNone,
		dfASCII85Decode,
		dfASCIIHexDecode,
		dfCCITTFaxDecode,
		dfDCTDecode,
		dfFlateDecode,
		dfJBIG2Decode,
		dfJPXDecode,
		dfLZWDecode,
		dfRunLengthDecode
	}
	/// <summary>
	/// dcAllCont, 31, is the sum of the five content bits 1 to 16. dcBoth, 0x30000000, is
	/// dcForeGround | dcBackGround. The two groups use separate bits, so a value from one can be
	/// OR-ed with a value from the other.
	/// </summary>
	public enum TDeleteContent
	{
		dcText = 1,
		dcImage = 2,
		dcTemplate = 4,
		dcTable = 8,
		dcAction = 16,
		dcAllCont = 31,
		dcForeGround = 0x10000000,
		dcBackGround = 0x20000000,
		dcBoth = 0x30000000,
	}
	/// <summary>
	/// Only one member, 0, which is what callers of CPDFContentParser.DeleteText pass.
	/// </summary>
	public enum TDeleteTextFlags
	{
		dtfDefault = 0
	}
}

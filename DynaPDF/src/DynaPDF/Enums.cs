/*
 * Declares the integer option sets of the DynaPDF namespace. Some are plain choices numbered in
 * sequence from 0, where one value is picked. Others are bit flags whose powers of two are
 * combined with bitwise OR and tested with AND. A few members are themselves unions of other bits,
 * such as masks and "all" values, so testing one bit can match more than one name.
 */
namespace DynaPDF
{

/// <summary>
/// Values run 0 to 0x0B in sequence rather than as single bits, so a mode is picked, not ORed:
/// fmFillStroke (5) | fmFillEvOdd (6) gives 7, which is already fmFillStrokeEvOdd.
/// </summary>
public enum TPathFillMode
{
    fmFillNoClose = 0x00,
    fmStrokeNoClose = 0x01,
    fmFillStrokeNoClose = 0x02,
    fmFill = 0x03,
    fmStroke = 0x04,
    fmFillStroke = 0x05,
    fmFillEvOdd = 0x06,
    fmFillStrokeEvOdd = 0x07,
    fmFillEvOddNoClose = 0x08,
    fmFillStrokeEvOddNoClose = 0x09,
    fmNoFill = 0x0A,
    fmClose = 0x0B
}

public enum TReplaceImageFlags
{
    /// <summary>
    /// rifDefault is implicitly 0, meaning no flag; the rest are single bits, so 0x01 | 0x08 = 0x09
    /// combines rifDeleteAltImages and rifDeleteSoftMask.
    /// </summary>
    rifDefault,
    rifDeleteAltImages = 0x01,
    rifDeleteMetadata = 0x02,
    rifDeleteOCG = 0x04,
    rifDeleteSoftMask = 0x08
};


public enum TReplaceTextFlags
{
    rtfDefault
};


public enum TRestrictions
{
    rsDenyNothing = 0x000,
    /// <summary>
    /// 0xF3C is the OR of rsPrint through rsPrintHighRes (0x3C + 0xF00); it leaves out
    /// rsExlMetadata and rsEmbFilesOnly, which must be added separately.
    /// </summary>
    rsDenyAll = 0xF3C,
    rsPrint = 0x004,
    rsModify = 0x008,
    rsCopyObj = 0x010,
    rsAddObj = 0x020,
    rsFillInFormFields = 0x100,
    rsExtractObj = 0x200,
    rsAssemble = 0x400,
    rsPrintHighRes = 0x800,
    rsExlMetadata = 0x1000,
    rsEmbFilesOnly = 0x2000,
};


/// <summary>
/// Numbered in sequence from rsApproved = 0 to rsUserDefined = 14; it shares the rs prefix with
/// TRestrictions, but the separate enum types keep qualified names apart.
/// </summary>
public enum TRubberStamp
{
    rsApproved,
    rsAsIs,
    rsConfidential,
    rsDepartmental,
    rsDraft,
    rsExperimental,
    rsExpired,
    rsFinal,
    rsForComment,
    rsForPublicRelease,
    rsNotApproved,
    rsNotForPublicRelease,
    rsSold,
    rsTopSecret,
    rsUserDefined
};


public enum TSearchType
{
    stDefault,
    /// <summary>
    /// stDefault, stWholeWord and stCaseInSensitive take 0, 1 and 2 implicitly, so every nonzero
    /// member is a distinct bit and 1 | 2 = 3 asks for both.
    /// </summary>
    stWholeWord,
    stCaseInSensitive,
    stMatchAlways = 4,
    stSearchAsIs = 8
};


/// <summary>
/// sotDefault is 0 and the other five are single bits, so selecting all of them gives 0x1F.
/// </summary>
public enum TSelectObjType
{
    sotDefault,
    sotAnnotation = 0x01,
    sotFormField = 0x02,
    sotImage = 0x04,
    sotText = 0x08,
    sotVector = 0x10
}


public enum TShadingType
{
    /// <summary>
    /// stUnknown takes 0, so the remaining members 1 to 7 follow the order of the PDF shading
    /// types.
    /// </summary>
    stUnknown,
    stFunctionBased,
    stAxial,
    stRadial,
    stFreeFormGouraud,
    stLatticeFormGouraud,
    stCoonsPatch,
    stTensorProduct
};


public enum TSoftMaskType
{
    smtAlpha,
    smtLuminosity
};


public enum TSpoolConvFlags
{
    spcDefault,
    spcIgnorePaperFormat = 0x01,
    spcDontAddMargins = 0x02,
    spcLoadSpoolFontsOnly = 0x04,
    spcFlushPages = 0x08
};


public enum TStdPattern
{
    spHorizontal,
    spVertical,
    spRDiagonal,
    spLDiagonal,
    spCross,
    spDiaCross
};


public enum TSubmitFlags
{
    sfNone = 0x00,
    sfExlude = 0x01,
    sfInclNoValFields = 0x02,
    sfHTML = 0x04,
    sfGetMethod = 0x08,
    sfSubmCoords = 0x10,
    /// <summary>
    /// sfXML is 0x24 and includes sfHTML's 0x04 bit, so (flags &amp; sfHTML) != 0 is also true for
    /// XML; test XML with (flags &amp; sfXML) == sfXML.
    /// </summary>
    sfXML = 0x04 | 0x20,
    sfInclAppSaves = 0x40,
    sfInclAnnots = 0x80,
    sfPDF = 0x100,
    sfCanonicalFormat = 0x200,
    sfExlNonUserAnnots = 0x400,
    sfExlFKey = 0x800,
    sfEmbedForm = 0x2000,
};


public enum TTabOrder
{
    toRow,
    toColumn,
    toStructure,
    toNone
};


public enum TTableBoxProperty
{
    tbpBorderWidth,
    tbpCellSpacing,
    tbpCellPadding
};


public enum TTableColor
{
    tcBackColor,
    tcBorderColor,
    tcGridHorzColor,
    tcGridVertColor,
    tcImageColor,
    tcTextColor
};


public enum TTableFlags
{
    tfDefault,
    tfStatic = 0x01,
    tfHeaderRow = 0x02,
    tfNoLineBreak = 0x04,
    tfScaleToRect = 0x08,
    tfUseImageCS = 0x10,
    tfAddFlags = 0x20,
    tfFixedTextHeight = 0x40
};


public enum TTextAlign
{
    taLeft,
    taCenter,
    taRight,
    taJustify,
    /// <summary>
    /// taPlainText sits at 0x10000000, far above the alignments 0 to 3, so it stays separable when
    /// ORed with one: taCenter | taPlainText = 0x10000001.
    /// </summary>
    taPlainText = 0x10000000
}


public enum TTextExtractionFlags
{
    tefDefault,
    tefSortTextX = 0x01,
    tefSortTextY = 0x02,
    /// <summary>
    /// tefSortTextXY equals tefSortTextX | tefSortTextY (0x01 | 0x02).
    /// </summary>
    tefSortTextXY = 0x03,
    tefDeleteOverlappingText = 0x04,
    tefNoHeuristic = 0x08
};


public enum TTilingType
{
    ttConstSpacing,
    ttNoDistortion,
    ttFastConstSpacing
}


/// <summary>
/// Each member is one bit of a 32-bit mask, so several ranges are reported together by ORing them.
/// </summary>
public enum TUnicodeRange1
{
    urBasicLatin = 0x00000001,
    urLatin1Supplement = 0x00000002,
    urLatinExtendedA = 0x00000004,
    urLatinExtendedB = 0x00000008,
    urIPAExtensions = 0x00000010,
    urSpacingModifierLetters = 0x00000020,
    urCombiningDiacriticalMarks = 0x00000040,
    urGreekandCoptic = 0x00000080,
    urCoptic = 0x00000100,
    urCyrillic = 0x00000200,
    urArmenian = 0x00000400,
    urHebrew = 0x00000800,
    urVai = 0x00001000,
    urArabic = 0x00002000,
    urNKo = 0x00004000,
    urDevanagari = 0x00008000,
    urBengali = 0x00010000,
    urGurmukhi = 0x00020000,
    urGujarati = 0x00040000,
    urOriya = 0x00080000,
    urTamil = 0x00100000,
    urTelugu = 0x00200000,
    urKannada = 0x00400000,
    urMalayalam = 0x00800000,
    urThai = 0x01000000,
    urLao = 0x02000000,
    urGeorgian = 0x04000000,
    urBalinese = 0x08000000,
    urHangulJamo = 0x10000000,
    urLatinExtendedAdditional = 0x20000000,
    urGreekExtended = 0x40000000,
    /// <summary>
    /// The unchecked cast is needed because 0x80000000 exceeds int.MaxValue; the member becomes
    /// int.MinValue (-2147483648), so a check such as value &gt; 0 fails for it.
    /// </summary>
    urGeneralPunctuation = unchecked((int)0x80000000)
}


public enum TUnicodeRange2
{
    urSuperscriptsAndSubscripts = 0x00000001,
    urCurrencySymbols = 0x00000002,
    urCombDiacritMarksForSymbols = 0x00000004,
    urLetterlikeSymbols = 0x00000008,
    urNumberForms = 0x00000010,
    urArrows = 0x00000020,
    urMathematicalOperators = 0x00000040,
    urMiscellaneousTechnical = 0x00000080,
    urControlPictures = 0x00000100,
    urOpticalCharacterRecognition = 0x00000200,
    urEnclosedAlphanumerics = 0x00000400,
    urBoxDrawing = 0x00000800,
    urBlockElements = 0x00001000,
    urGeometricShapes = 0x00002000,
    urMiscellaneousSymbols = 0x00004000,
    urDingbats = 0x00008000,
    urCJKSymbolsAndPunctuation = 0x00010000,
    urHiragana = 0x00020000,
    urKatakana = 0x00040000,
    urBopomofo = 0x00080000,
    urHangulCompatibilityJamo = 0x00100000,
    urPhagsPa = 0x00200000,
    urEnclosedCJKLettersAndMonths = 0x00400000,
    urCJKCompatibility = 0x00800000,
    urHangulSyllables = 0x01000000,
    urNonPlane0 = 0x02000000,
    urPhoenician = 0x04000000,
    urCJKUnifiedIdeographs = 0x08000000,
    urPrivateUseAreaPlane0 = 0x10000000,
    urCJKStrokes = 0x20000000,
    urAlphabeticPresentationForms = 0x40000000,
    urArabicPresentationFormsA = unchecked((int)0x80000000)
}


public enum TUnicodeRange3
{
    urCombiningHalfMarks = 0x00000001,
    urVerticalForms = 0x00000002,
    urSmallFormVariants = 0x00000004,
    urArabicPresentationFormsB = 0x00000008,
    urHalfwidthAndFullwidthForms = 0x00000010,
    urSpecials = 0x00000020,
    urTibetan = 0x00000040,
    urSyriac = 0x00000080,
    urThaana = 0x00000100,
    urSinhala = 0x00000200,
    urMyanmar = 0x00000400,
    urEthiopic = 0x00000800,
    urCherokee = 0x00001000,
    urUnifiedCanadianAboriginal = 0x00002000,
    urOgham = 0x00004000,
    urRunic = 0x00008000,
    urKhmer = 0x00010000,
    urMongolian = 0x00020000,
    urBraillePatterns = 0x00040000,
    urYiSyllables = 0x00080000,
    urTagalog = 0x00100000,
    urOldItalic = 0x00200000,
    urGothic = 0x00400000,
    urDeseret = 0x00800000,
    urMusicalSymbols = 0x01000000,
    urMathematicalAlphanumeric = 0x02000000,
    urPrivateUsePlane15 = 0x04000000,
    urVariationSelectors = 0x08000000,
    urTags = 0x10000000,
    urLimbu = 0x20000000,
    urTaiLe = 0x40000000,
    urNewTaiLue = unchecked((int)0x80000000)
}


/// <summary>
/// Holds 27 single bits, 0x1 through 0x04000000; no member uses 0x08000000 or higher.
/// </summary>
public enum TUnicodeRange4
{
    urBuginese = 0x00000001,
    urGlagolitic = 0x00000002,
    urTifinagh = 0x00000004,
    urYijingHexagramSymbols = 0x00000008,
    urSylotiNagri = 0x00000010,
    urLinearBSyllabary = 0x00000020,
    urAncientGreekNumbers = 0x00000040,
    urUgaritic = 0x00000080,
    urOldPersian = 0x00000100,
    urShavian = 0x00000200,
    urOsmanya = 0x00000400,
    urCypriotSyllabary = 0x00000800,
    urKharoshthi = 0x00001000,
    urTaiXuanJingSymbols = 0x00002000,
    urCuneiform = 0x00004000,
    urCountingRodNumerals = 0x00008000,
    urSundanese = 0x00010000,
    urLepcha = 0x00020000,
    urOlChiki = 0x00040000,
    urSaurashtra = 0x00080000,
    urKayahLi = 0x00100000,
    urRejang = 0x00200000,
    urCham = 0x00400000,
    urAncientSymbols = 0x00800000,
    urPhaistosDisc = 0x01000000,
    urCarian = 0x02000000,
    urDominoTiles = 0x04000000
}


public enum TUpdBmkAction
{
    /// <summary>
    /// 0 means no action; the other members are separate bits that can be ORed together.
    /// </summary>
    ubaDoNothing = 0x00,

    ubaOpenPage = 0x01,
    ubaPageScale = 0x02,
    ubaZoom = 0x04,
    ubaUpdScrollBars = 0x08,

    ubaExecAction = 0x10
}


public enum TUpdScrollbar
{
    usbNoUpdate = 0x00,
    usbVertRange = 0x01,
    usbVertScrollPos = 0x02,
    usbHorzRange = 0x04,
    usbHorzScrollPos = 0x08,
    /// <summary>
    /// 0x0F is the OR of the four scroll bits above.
    /// </summary>
    usbUpdateAll = 0x0F,

    usbCursorHandNormal = 0x10,
    usbCursorHandClosed = 0x20,
    usbCursorHandPoint = 0x40,
    usbCursorIBeam = 0x80,

    /// <summary>
    /// The low nibble holds scroll updates and the high nibble the cursor: 0x23 &amp; usbUpdateAll
    /// gives 0x03 (vertical range and position), and 0x23 &amp; usbCursorMask gives 0x20
    /// (usbCursorHandClosed).
    /// </summary>
    usbCursorMask = 0xF0
}


public enum TViewPrefAddVal
{
    avNone = 0,
    avNonFullScrUseNone = 1 << 0,
    avNonFullScrUseOutlines = 1 << 1,
    avNonFullScrUseThumbs = 1 << 2,
    /// <summary>
    /// This member uses bit 10, placed after the print-box bits 5 to 9.
    /// </summary>
    avNonFullScrUseOC = 1 << 10,

    avDirectionL2R = 1 << 3,
    avDirectionR2L = 1 << 4,

    avViewPrintArtBox = 1 << 5,
    avViewPrintBleedBox = 1 << 6,
    avViewPrintCropBox = 1 << 7,
    avViewPrintMediaBox = 1 << 8,
    avViewPrintTrimBox = 1 << 9,

    /// <summary>
    /// AV_NON_FULL_SRC_MASK covers avNonFullScrUseNone, avNonFullScrUseOutlines and
    /// avNonFullScrUseThumbs; OC lies outside it.
    /// </summary>
    AV_NON_FULL_SRC_MASK = avNonFullScrUseNone | avNonFullScrUseOutlines | avNonFullScrUseThumbs,
    /// <summary>
    /// Equals 0x18, bits 3 and 4.
    /// </summary>
    AV_DIRECTION_MASK = avDirectionL2R | avDirectionR2L,
    /// <summary>
    /// Equals 0x3E0, bits 5 to 9, so value &amp; AV_VIEW_PRINT_MASK isolates the chosen box.
    /// </summary>
    AV_VIEW_PRINT_MASK = avViewPrintArtBox | avViewPrintBleedBox | avViewPrintCropBox | avViewPrintMediaBox | avViewPrintTrimBox
}


public enum TViewerPreference
{
    /// <summary>
    /// Members are powers of two from 1 to 2048, so preferences are combined with OR.
    /// </summary>
    vpUseNone = 0,
    vpHideToolBar = 1,
    vpHideMenuBar = 2,
    vpHideWindowUI = 4,
    vpFitWindow = 8,
    vpCenterWindow = 16,
    vpDisplayDocTitle = 32,
    vpNonFullScrPageMode = 64,
    vpDirection = 128,
    vpViewArea = 256,
    vpViewClip = 512,
    vpPrintArea = 1024,
    vpPrintClip = 2048
}

}

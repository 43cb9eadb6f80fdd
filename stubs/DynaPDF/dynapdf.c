/*
 * Plain stand-in for DynaPDF's native engine (libdynapdf), a commercial PDF editing engine that is
 * not rebuilt here. It exports the psr* functions that CPDFContentParser imports, with the same
 * signatures: a parser context is created and freed, and every other call does nothing and answers
 * 0 ("nothing found / not done").
 */
#include <stdint.h>
#include <stdlib.h>

void *psrCreateParserContext(void *IPDF, int Flags, void *Parms)
{
    return calloc(1, 16);
}

/* Frees the context and clears the caller's pointer, so a second delete is skipped. */
void psrDeleteParserContext(void **Ctx)
{
    free(*Ctx);
    *Ctx = NULL;
}

void psrAbort(void *Ctx) {}
void psrClearSelection(void *Ctx) {}
void psrReset(void *Ctx) {}
int psrChangeAltFont(void *IPDF, void *Ctx, int Handle) { return 0; }
int psrDeleteOperator(void *Ctx, int Index) { return 0; }
int psrDeleteOperatorInObject(void *Ctx, void *ObjPtr, int Index) { return 0; }
int psrDeleteText(void *IPDF, void *Ctx, void *Area, int Flags) { return 0; }
int psrExtractText(void *IPDF, void *Ctx, int Flags, void *Area, uint16_t **Text, int *TextLen) { return 0; }
int psrFindText(void *IPDF, void *Ctx, void *Area, int SearchType, void *Last, const uint16_t *Text, int TextLen, void *SelText) { return 0; }
int psrGetSelBBox(void *IPDF, void *Ctx, void *SelText, void *BBox) { return 0; }
int psrGetSelBBox2(void *IPDF, void *SelText, void *QuadPoint) { return 0; }
int psrGetSelText(void *IPDF, void *SelText, uint16_t **Text, int *TextLen) { return 0; }
int psrParsePage(void *IPDF, void *Ctx, void *UserData, void *Funcs, int PageNum, int Flags, void *Parms, void *Out) { return 0; }
int psrReplaceSelText(void *IPDF, void *Ctx, int Flags, void *SelText, const uint16_t *Text, int TextLen) { return 0; }
int psrSetAltFontW(void *IPDF, void *Ctx, const uint16_t *Name, int Style, double Size, int Embed, int CP) { return 0; }
int psrWriteToPage(void *IPDF, void *Ctx, int Flags, void *Parms) { return 0; }

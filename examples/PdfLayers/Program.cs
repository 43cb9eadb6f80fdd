/*
 * Takes one PDF path, prints its page count and layer names, and parses pages 1 to pageCount in
 * turn. It then prints each layer's path and text counts and every text with its page and
 * position. It returns 1 for wrong arguments or null information.
 */
using System;
using IxveRa;

// Usage: PdfLayers FILE.pdf
if (args.Length != 1)
{
    Console.WriteLine("usage: PdfLayers FILE.pdf");
    return 1;
}
var extractor = new ValmemexPdfExtractor { fileName = args[0] };
PdfInformation info = extractor.getPdfInformation();
if (info == null) return 1;

Console.WriteLine($"{info.fileName}: {info.pageCount} pages, layers: {string.Join(", ", info.ocgs)}");
for (int page = 1; page <= info.pageCount; page++)
    extractor.parsePage(page);
foreach (OCG ocg in extractor.ocgs)
{
    Console.WriteLine($"{ocg.name}: {ocg.lines.Count} paths, {ocg.texts.Count} texts");
    foreach (Text text in ocg.texts)
        Console.WriteLine($"  page {text.page}: \"{text.text}\" at ({text.x:0.##}, {text.y:0.##})");
}
return 0;

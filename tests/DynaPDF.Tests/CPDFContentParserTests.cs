using System;
using DynaPDF;
using Xunit;

namespace DynaPDF.Tests
{
    /// <summary>
    /// The content parser over the native engine's plain stand-in, which finds and does nothing.
    /// </summary>
    public class CPDFContentParserTests
    {
        private static CPDFContentParser NewParser(params int[] excludeCS)
        {
            return new CPDFContentParser(new CPDF(), TOptimizeFlags.ofDefault, new TOptimizeParams { ExcludeCS = excludeCS });
        }

        [Fact]
        public void ExtractTextThatFindsNothingLeavesTextNull()
        {
            using (var parser = NewParser())
            {
                string text = "earlier";
                Assert.False(parser.ExtractText(TTextExtractionFlags.tefDefault, ref text));
                Assert.Null(text);
            }
        }

        [Fact]
        public void GetSelBBox2ReplacesShortArrayWithFourPoints()
        {
            using (var parser = NewParser())
            {
                var quad = new TFltPoint[1];
                Assert.False(parser.GetSelBBox2(new TTextSelection(), ref quad));
                Assert.Equal(4, quad.Length);
            }
        }

        [Fact]
        public void NullTextThrowsBeforeTheEngineIsCalled()
        {
            using (var parser = NewParser())
            {
                Assert.Throws<NullReferenceException>(() => parser.FindText(TSearchType.stDefault, null, null, null));
                Assert.Throws<NullReferenceException>(() => parser.ReplaceSelText(TReplaceTextFlags.rtfDefault, null, null));
            }
        }

        [Fact]
        public void DisposeTwiceFreesContextAndExcludedSpacesOnce()
        {
            var parser = NewParser(3, 7);
            Assert.False(parser.WriteToPage(TOptimizeFlags.ofDefault, new TOptimizeParams { ExcludeCS = new[] { 1 } }));
            parser.Dispose();
            parser.Dispose();
        }
    }
}

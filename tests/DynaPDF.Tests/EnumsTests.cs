using DynaPDF;
using Xunit;

namespace DynaPDF.Tests
{
    public class EnumsTests
    {
        [Fact]
        public void NonFullScreenMaskKeepsOutlinesModeOnly()
        {
            var value = TViewPrefAddVal.avNonFullScrUseOutlines | TViewPrefAddVal.avDirectionR2L | TViewPrefAddVal.avViewPrintCropBox;

            Assert.Equal(TViewPrefAddVal.avNonFullScrUseOutlines, value & TViewPrefAddVal.AV_NON_FULL_SRC_MASK);
        }
    }
}

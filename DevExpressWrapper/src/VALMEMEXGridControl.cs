/*
 * Derives from the DevExpress WPF grid control and adds no members or behavior of its own.
 */
using DevExpress.Xpf.Grid;

namespace DevExpressWrapper
{
    public class VALMEMEXGridControl : GridControl
    {
        public VALMEMEXGridControl()
        {
        }
    }
}

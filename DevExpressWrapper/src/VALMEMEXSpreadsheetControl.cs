/*
 * Derives from the DevExpress WPF spreadsheet control; its empty constructor only runs the base
 * constructor.
 */
using DevExpress.Xpf.Spreadsheet;

namespace DevExpressWrapper
{
    public class VALMEMEXSpreadsheetControl : SpreadsheetControl
    {
        public VALMEMEXSpreadsheetControl()
        {
        }
    }
}

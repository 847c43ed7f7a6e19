using System;
using System.Windows.Forms;

namespace BelsaNor
{
    /// <summary>
    /// The export options dialog: format, destination and the options the export reads; OK runs Export_Operation.
    /// </summary>
    public class ExportFileDialogMain : Form
    {
        public ExportFileDialogMain()
        {
            throw new NotImplementedException("Export the checked folders: ExportFileDialogMain, Export_Operation's run, and the writers behind it");
        }
    }
}

/*
 * Prints a string on a named printer in 9-point monospace type: doPrint keeps the text in a field
 * for the PrintPage handler, which draws it inside the page's margin bounds.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace ValteVel
{
    class PrintText
    {
        private string text;

        public void doPrint(string printer, string text)
        {
            this.text = text;
            using (PrintDocument document = new PrintDocument())
            {
                document.PrinterSettings.PrinterName = printer;
                document.PrintPage += PrintPage;
                document.Print();
            }
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            using (Font font = new Font(FontFamily.GenericMonospace, 9))
            {
                e.Graphics.DrawString(text, font, Brushes.Black, e.MarginBounds);
            }
        }
    }
}

/*
 * Holds one label template and prints it on a TSC printer through the native TSCLib.dll, whose
 * functions are declared in BaseTSCPrint. TSCBarcodePrint opens the port named by PrintName, sets
 * up the page, clears the buffer and draws each text word. It then draws the QR codes, or the 1D
 * barcodes if there are no QR codes, prints PrintQty copies and closes the port.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Printer
{
    /// <summary>
    /// 标签模型
    /// </summary>
    public class PrintBarcode
    {
        public string StationName { get; set; }

        public string PrintName { get; set; }

        public int PrintQty { get; set; }

        public Common.PrintSetup printSetup { get; set; }

        public List<Common.PrintWord> printWords { get; set; }

        public List<Common.PrintCode> printCodes { get; set; }

        public List<Common.PrintCodeType> printCodeTypes { get; set; }

        public List<Common.Print2DCode> print2DCodes { get; set; }

        public List<Common.Print2DCodeType> print2DCodeTypes { get; set; }

        public void TSCBarcodePrint()
        {
            try
            {
                BaseTSCPrint.openport(PrintName);
                if (printSetup != null)
                {
                    BaseTSCPrint.setup(printSetup.Width, printSetup.Height, printSetup.Speed, printSetup.Density, printSetup.Sensor, printSetup.Vertical, printSetup.Pchar);
                }
                else
                {
                    // These fallback setup values are used when the template has no PrintSetup.
                    BaseTSCPrint.setup("76", "38", "4", "8", "0", "3", "0");
                }
                BaseTSCPrint.clearbuffer();


                if (printWords != null)
                {
                    foreach (Common.PrintWord word in printWords)
                    {
                        BaseTSCPrint.windowsfont(word.X, word.Y, word.FontHeight, word.Rotation, word.FontStype, word.FontUnderLine, word.FaceName, word.Content);
                    }
                }
                // QR codes take precedence, so a template that has any 2D codes prints none of its
                // 1D barcodes.
                if (print2DCodes != null && print2DCodes.Count > 0)
                {
                    foreach (Common.Print2DCode code in print2DCodes)
                    {
                        string barcodeorder = string.Empty;
                        // Builds a raw QRCODE command with Code inserted inside quotes. For
                        // example, X 10, Y 20, Height 4 and Code A,B give QRCODE
                        // 10,20,L,4,A,0,M2,S3,"A,B".
                        barcodeorder = string.Format("QRCODE {0},{1},L,{2},A,0,M2,S3,\"{3}\"", code.X, code.Y, code.Height, code.Code);
                        BaseTSCPrint.sendcommand(barcodeorder);
                    }
                }
                else if (printCodes != null && printCodes.Count > 0)
                {
                    foreach (Common.PrintCode code in printCodes)
                    {
                        BaseTSCPrint.barcode(code.X, code.Y, code.CodeType, code.Height, code.Readable, code.Rotation, code.Narrow, code.Wide, code.Code);
                    }
                }
                // Prints the buffered label with PrintQty passed as the second argument.
                BaseTSCPrint.printlabel("1", PrintQty.ToString());
                BaseTSCPrint.closeport();

            }
            catch
            {
                // Rethrows so that the caller's catch logs the failure.
                throw;
            }

        }
    }


    /// <summary>
    /// Static P/Invoke entry points into TSCLib.dll. All arguments are strings except in
    /// windowsfont, which takes integer positions and styles, and each function returns an int
    /// status that this code does not check.
    /// </summary>
    public class BaseTSCPrint
    {
        #region TSC扩展

        [DllImport("TSCLib.dll")]
        public static extern int openport(string port);

        [DllImport("TSCLib.dll")]
        public static extern int closeport();

        [DllImport("TSCLib.dll")]
        public static extern int about();

        [DllImport("TSCLib.dll")]
        public static extern int setup(string width, string height, string speed, string density, string sensor, string vertical, string pchar);

        [DllImport("TSCLib.dll")]
        public static extern int clearbuffer();

        [DllImport("TSCLib.dll")]
        public static extern int barcode(string x, string y, string codeType, string height, string readable, string rotation, string narrow, string wide, string code);

        [DllImport("TSCLib.dll")]
        public static extern int printerfont(string x, string y, string fontName, string rotation, string xmul, string ymul, string content);

        [DllImport("TSCLib.dll")]
        public static extern int windowsfont(int x, int y, int fontHeight, int rotation,
            int fontStyle, int fontUnderline, string faceName, string content);

        [DllImport("TSCLib.dll")]
        public static extern int sendcommand(string command);

        [DllImport("TSCLib.dll")]
        public static extern int downloadpcx(string a, string b);

        [DllImport("TSCLib.dll")]
        public static extern int printlabel(string a, string b);

        [DllImport("TSCLib.dll")]
        public static extern int formfeed();

        [DllImport("TSCLib.dll")]
        public static extern int nobackfeed();
        #endregion

    }
}

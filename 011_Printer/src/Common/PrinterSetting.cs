/*
 * Loads label print layouts from AutoFlowPrintSettings.xml in an XML folder under
 * Veltevex.AssemblyDirectory, then picks the layout for a normal station and the layout for its
 * error station. The constructor stores both station names and calls GetPrinterSetting. That
 * method turns each label element into a PrintBarcode that holds a PrintSetup and lists of
 * PrintWord, PrintCode, PrintCodeType, Print2DCode and Print2DCodeType items, and then searches
 * the parsed list by StationName. Callers read the three public fields afterwards. A parse failure
 * is logged, not thrown, and leaves the station lookups unset.
 */
using System.Xml;
using System.Collections.Generic;
using RedisService;
using System.Linq;
using System;
using FormSystem.Common;

namespace Printer.Common
{
    public class PrinterSetting
    {
        /// <summary>
        /// Layout whose StationName equals the station name given to the constructor. It is null
        /// when no layout matches or when loading failed before the lookup ran.
        /// </summary>
        public PrintBarcode printBarcode;
        /// <summary>
        /// Same lookup as printBarcode, keyed on the error station name, so the file needs a second
        /// label element whose StationName is that name.
        /// </summary>
        public PrintBarcode printErrorBarcode;
        /// <summary>
        /// Starts empty and non-null. GetPrinterSetting replaces it, so a failure part-way through
        /// leaves the layouts read up to that point.
        /// </summary>
        public List<PrintBarcode> printBarcodes = new List<PrintBarcode>();
        /// <summary>
        /// These defaults are overwritten by the only constructor before any lookup, so the lookups
        /// use the caller's names.
        /// </summary>
        private string StationName = "Scale01";
        private string StationErrorName = "Scale01Error";

        public PrinterSetting(string stationName, string stationErrorName)
        {
            try
            {
                StationName = stationName;
                StationErrorName = stationErrorName;

                // Parsing and lookup happen here, once. The class has no other public way to
                // reload, so a changed file needs a new PrinterSetting.
                GetPrinterSetting();
            }
            catch (Exception ex)
            {
                // Anything thrown here is written to the readme log under "Printer" and swallowed,
                // so callers always get an object and must check its fields for null.
                Log.GetIns().WriteReadmeLog(new System.Collections.ArrayList { ex.Message }, Log.LogType.Default, "Printer");
            }
        }

        private void GetPrinterSetting()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The path is joined with a backslash. A missing or malformed file throws into the
                // catch below, which leaves printBarcodes empty and both lookups null.
                doc.Load(Veltevex.AssemblyDirectory + @"\XML\AutoFlowPrintSettings.xml");
                // GetElementsByTagName finds PrintSetting elements at any depth under the root, in
                // document order.
                foreach (XmlNode node in doc.DocumentElement.GetElementsByTagName("PrintSetting"))
                {
                    // The list is replaced for each PrintSetting element, so after the loop only
                    // the labels of the last one remain.
                    printBarcodes = new List<PrintBarcode>();
                    // Each child of a PrintSetting is cast to XmlElement, so it must be an
                    // element. An XML comment at this level makes the cast throw and ends the
                    // whole load.
                    foreach (XmlNode childNode in ((XmlElement)node).ChildNodes)
                    {
                        // This local hides the printBarcode field inside the loop. The field is
                        // set only by the lookup after the loop.
                        PrintBarcode printBarcode = new PrintBarcode();
                        printBarcode.printSetup = new PrintSetup();
                        printBarcode.printWords = new List<PrintWord>();
                        printBarcode.printCodes = new List<PrintCode>();
                        printBarcode.printCodeTypes = new List<PrintCodeType>();
                        printBarcode.print2DCodes = new List<Print2DCode>();
                        printBarcode.print2DCodeTypes = new List<Print2DCodeType>();
                        // GetAttribute returns an empty string for an absent attribute, so absent
                        // names become empty strings rather than null.
                        printBarcode.PrintName = ((XmlElement)childNode).GetAttribute("PrintName");
                        printBarcode.StationName = ((XmlElement)childNode).GetAttribute("StationName");
                        // PrintQty must be integer text. An absent or non-numeric value makes
                        // int.Parse throw, which stops parsing and skips both station lookups.
                        printBarcode.PrintQty = int.Parse(((XmlElement)childNode).GetAttribute("PrintQty"));
                        // Children are dispatched by node name. Unknown names and non-element
                        // nodes such as comments fall to the default case and are skipped, because
                        // the casts happen only inside the cases.
                        foreach (XmlNode attribute in ((XmlElement)childNode).ChildNodes)
                        {
                            switch (attribute.Name)
                            {
                                // Setup values stay raw strings. If a label has several PrintSetup
                                // elements, the later one overwrites every setup value, and an
                                // attribute absent there becomes an empty string.
                                case "PrintSetup":
                                    printBarcode.printSetup.Width = ((XmlElement)attribute).GetAttribute("Width");
                                    printBarcode.printSetup.Height = ((XmlElement)attribute).GetAttribute("Height");
                                    printBarcode.printSetup.Speed = ((XmlElement)attribute).GetAttribute("Speed");
                                    printBarcode.printSetup.Density = ((XmlElement)attribute).GetAttribute("Density");
                                    printBarcode.printSetup.Sensor = ((XmlElement)attribute).GetAttribute("Sensor");
                                    printBarcode.printSetup.Vertical = ((XmlElement)attribute).GetAttribute("Vertical");
                                    printBarcode.printSetup.Pchar = ((XmlElement)attribute).GetAttribute("Pchar");
                                    break;
                                case "PrintWord":
                                    // The six numeric attributes go through int.Parse, so each
                                    // must be present and numeric. One bad value aborts the load
                                    // just as a bad PrintQty does.
                                    PrintWord w = new PrintWord
                                    {
                                        X = int.Parse(((XmlElement)attribute).GetAttribute("X")),
                                        Y = int.Parse(((XmlElement)attribute).GetAttribute("Y")),
                                        FontHeight = int.Parse(((XmlElement)attribute).GetAttribute("FontHeight")),
                                        Rotation = int.Parse(((XmlElement)attribute).GetAttribute("Rotation")),
                                        FontStype = int.Parse(((XmlElement)attribute).GetAttribute("FontStype")),
                                        FontUnderLine = int.Parse(((XmlElement)attribute).GetAttribute("FontUnderLine")),
                                        FaceName = ((XmlElement)attribute).GetAttribute("FaceName"),
                                        Content = ((XmlElement)attribute).GetAttribute("Content"),
                                        Text = ((XmlElement)attribute).GetAttribute("Text"),
                                        Key = ((XmlElement)attribute).GetAttribute("Key")
                                    };
                                    printBarcode.printWords.Add(w);
                                    break;
                                case "PrintCode":
                                    // Barcode attributes are copied as strings without parsing, so
                                    // no value here can stop the load.
                                    PrintCode pc = new PrintCode();
                                    pc.X = ((XmlElement)attribute).GetAttribute("X");
                                    pc.Y = ((XmlElement)attribute).GetAttribute("Y");
                                    pc.CodeType = ((XmlElement)attribute).GetAttribute("CodeType");
                                    pc.Height = ((XmlElement)attribute).GetAttribute("Height");
                                    pc.Readable = ((XmlElement)attribute).GetAttribute("Readable");
                                    pc.Rotation = ((XmlElement)attribute).GetAttribute("Rotation");
                                    pc.Narrow = ((XmlElement)attribute).GetAttribute("Narrow");
                                    pc.Wide = ((XmlElement)attribute).GetAttribute("Wide");
                                    pc.Text = ((XmlElement)attribute).GetAttribute("Text");
                                    pc.Code = ((XmlElement)attribute).GetAttribute("Code");
                                    printBarcode.printCodes.Add(pc);
                                    break;
                                case "PrintCodeType":
                                    // A flag is true only for the exact text "Y". Values such as
                                    // "y", "Yes" or an absent attribute give false. Length and
                                    // Order must be integers.
                                    PrintCodeType pct = new PrintCodeType
                                    {
                                        BarcodeFlag = ((XmlElement)attribute).GetAttribute("BarcodeFlag") == "Y" ? true : false,
                                        Format = ((XmlElement)attribute).GetAttribute("Format"),
                                        Length = int.Parse(((XmlElement)attribute).GetAttribute("Length")),
                                        Order = int.Parse(((XmlElement)attribute).GetAttribute("Order")),
                                        Text = ((XmlElement)attribute).GetAttribute("Text"),
                                        Type = ((XmlElement)attribute).GetAttribute("Type"),
                                        ValidFlag = ((XmlElement)attribute).GetAttribute("ValidFlag") == "Y" ? true : false
                                    };
                                    printBarcode.printCodeTypes.Add(pct);
                                    break;
                                case "Print2DCode":
                                    Print2DCode twoDCode = new Print2DCode();
                                    twoDCode.X = ((XmlElement)attribute).GetAttribute("X");
                                    twoDCode.Y = ((XmlElement)attribute).GetAttribute("Y");
                                    twoDCode.Height = ((XmlElement)attribute).GetAttribute("Height");
                                    twoDCode.Code = ((XmlElement)attribute).GetAttribute("Code");
                                    printBarcode.print2DCodes.Add(twoDCode);
                                    break;
                                case "Print2DCodeType":
                                    Print2DCodeType twoDCodeType = new Print2DCodeType();
                                    // Order and Length are parsed as integers and abort the load
                                    // on bad text, like the other numeric fields. ValidFlag
                                    // follows the same exact-"Y" rule as PrintCodeType.
                                    twoDCodeType.Order = int.Parse(((XmlElement)attribute).GetAttribute("Order"));
                                    twoDCodeType.ValidFlag = ((XmlElement)attribute).GetAttribute("ValidFlag") == "Y" ? true : false;
                                    twoDCodeType.Length = int.Parse(((XmlElement)attribute).GetAttribute("Length"));
                                    twoDCodeType.Format = ((XmlElement)attribute).GetAttribute("Format");
                                    twoDCodeType.Type = ((XmlElement)attribute).GetAttribute("Type");
                                    twoDCodeType.Text = ((XmlElement)attribute).GetAttribute("Text");
                                    printBarcode.print2DCodeTypes.Add(twoDCodeType);
                                    break;
                                default: break;
                            }
                        }
                        // A label is added only after all its children parse, so a failing label
                        // never enters the list, though the labels before it stay.
                        printBarcodes.Add(printBarcode);
                    }
                }
                // String == compares ordinally and case-sensitively, and FirstOrDefault takes the
                // earliest match. For example, with labels "Scale01Error" then "Scale01" and the
                // names "Scale01" and "Scale01Error", printBarcode gets the second label and
                // printErrorBarcode gets the first.
                printBarcode = printBarcodes.Where(n => n.StationName == StationName).FirstOrDefault();
                printErrorBarcode = printBarcodes.Where(n => n.StationName == StationErrorName).FirstOrDefault();
            }
            catch (Exception ex)
            {
                // Load errors end here and go to the error log. Nothing is rethrown, so the
                // constructor's own catch never sees them.
                Log.GetIns().WriteErrorLog(ex);
            }
        }
    }

    /// <summary>
    /// Printer-wide settings of one label, kept as the raw attribute strings.
    /// </summary>
    public class PrintSetup
    {
        public string Width { get; set; }
        public string Height { get; set; }
        public string Speed { get; set; }
        public string Density { get; set; }
        public string Sensor { get; set; }
        public string Vertical { get; set; }
        public string Pchar { get; set; }
    }

    /// <summary>
    /// One text item on a label. Position, font height, rotation, style and underline are integers
    /// parsed from the file, while face name, content, text and key stay strings.
    /// </summary>
    public class PrintWord
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int FontHeight { get; set; }
        public int Rotation { get; set; }
        public int FontStype { get; set; }
        public int FontUnderLine { get; set; }
        public string FaceName { get; set; }
        public string Content { get; set; }
        public string Text { get; set; }
        public string Key { get; set; }
    }

    /// <summary>A 1D barcode on a label; values stay the strings of the layout file.</summary>
    public class PrintCode
    {
        public string X { get; set; }
        public string Y { get; set; }
        public string CodeType { get; set; }
        public string Height { get; set; }
        public string Readable { get; set; }
        public string Rotation { get; set; }
        public string Narrow { get; set; }
        public string Wide { get; set; }
        public string Text { get; set; }
        public string Code { get; set; }
    }

    /// <summary>One part of a 1D barcode's content, in Order, Length long.</summary>
    public class PrintCodeType
    {
        public bool BarcodeFlag { get; set; }
        public bool ValidFlag { get; set; }
        public string Format { get; set; }
        public string Text { get; set; }
        public string Type { get; set; }
        public int Length { get; set; }
        public int Order { get; set; }
    }

    /// <summary>A QR code on a label.</summary>
    public class Print2DCode
    {
        public string X { get; set; }
        public string Y { get; set; }
        public string Height { get; set; }
        public string Code { get; set; }
    }

    /// <summary>One part of a QR code's content, in Order, Length long.</summary>
    public class Print2DCodeType
    {
        public int Order { get; set; }
        public int Length { get; set; }
        public bool ValidFlag { get; set; }
        public string Format { get; set; }
        public string Type { get; set; }
        public string Text { get; set; }
    }
}

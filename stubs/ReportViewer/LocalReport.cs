// Stand-in for the ReportViewer WinForms control: the local report, its data sources and
// parameters, and the checks of a report definition (see ReportViewer.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Imitates a locally processed report. A definition comes from a path, read on first use, or
    /// from a stream, and Parse checks it as it loads. SetParameters accepts only the names that
    /// the definition declares. CheckReadyToRender then requires a data source for every dataset
    /// and a value for every parameter that has no default. Rejections are raised as
    /// LocalProcessingException.
    /// </summary>
    public class LocalProcessingException : Exception
    {
        public LocalProcessingException(string message) : base("An error occurred during local report processing. " + message) { }
    }

    public class ReportDataSource
    {
        public ReportDataSource() { }
        public ReportDataSource(string name, object dataSourceValue) { Name = name; Value = dataSourceValue; }
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource> { }

    public class ReportParameter
    {
        /// <summary>
        /// Only this single-value constructor exists here; the real ReportParameter also has
        /// constructors taking just a name or an array of values.
        /// </summary>
        public ReportParameter(string name, string value) { Name = name; Values.Add(value); }
        public string Name { get; set; }
        public System.Collections.Specialized.StringCollection Values { get; } = new System.Collections.Specialized.StringCollection();
    }

    /// <summary>A report processed on this machine from a definition file or stream.</summary>
    public class LocalReport
    {
        static readonly Regex Identifier = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");
        static readonly Regex Reference = new Regex(@"\b(Fields|Parameters|ReportItems)!(\w*)");
        string reportPath;
        XDocument definition;
        readonly Dictionary<string, string> parameterValues = new Dictionary<string, string>();

        public string DisplayName { get; set; }
        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        /// <summary>The definition file; it is read when the report is first processed.</summary>
        public string ReportPath
        {
            get { return reportPath; }
            set { reportPath = value; definition = null; parameterValues.Clear(); }
        }

        /// <summary>The definition that was loaded (stand-in only: what the viewer was given).</summary>
        public XDocument Definition
        {
            get
            {
                if (definition == null && reportPath != null)
                {
                    if (!File.Exists(reportPath)) throw new LocalProcessingException("The report definition for report '" + reportPath + "' has not been specified. Could not find file '" + reportPath + "'.");
                    using (var s = File.OpenRead(reportPath)) definition = Parse(s, reportPath);
                }
                return definition;
            }
        }

        /// <summary>The parameter values set so far, by name (stand-in only: what the viewer was given).</summary>
        public IReadOnlyDictionary<string, string> ParameterValues { get { return parameterValues; } }

        public void LoadReportDefinition(Stream stream)
        {
            reportPath = null;
            parameterValues.Clear();
            definition = Parse(stream, DisplayName);
        }

        public void SetParameters(ReportParameter parameter) { SetParameters(new[] { parameter }); }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            var declared = Declared();
            foreach (var p in parameters)
            {
                if (!declared.Contains(p.Name)) throw new LocalProcessingException("An attempt was made to set a report parameter '" + p.Name + "' that is not defined in this report.");
                // Only the first value is kept, and a parameter with no values is stored as null,
                // while the real viewer keeps every value of a multi-value parameter.
                parameterValues[p.Name] = p.Values.Count > 0 ? p.Values[0] : null;
            }
        }

        /// <summary>Throws what the real viewer reports when it processes a report that cannot run.</summary>
        internal void CheckReadyToRender()
        {
            var doc = Definition;
            if (doc == null) throw new LocalProcessingException("The report definition for report '" + DisplayName + "' has not been specified.");
            XNamespace ns = doc.Root.Name.Namespace;
            foreach (var set in doc.Descendants(ns + "DataSet"))
            {
                string name = (string)set.Attribute("Name");
                if (!DataSources.Any(d => d.Name == name)) throw new LocalProcessingException("A data source instance has not been supplied for the data source '" + name + "'.");
            }
            foreach (var p in doc.Descendants(ns + "ReportParameter"))
                if (p.Element(ns + "DefaultValue") == null && !parameterValues.ContainsKey((string)p.Attribute("Name")))
                    throw new LocalProcessingException("One or more parameters required to run the report have not been specified.");
        }

        HashSet<string> Declared()
        {
            var doc = Definition;
            if (doc == null) throw new LocalProcessingException("The report definition for report '" + DisplayName + "' has not been specified.");
            return new HashSet<string>(doc.Descendants(doc.Root.Name.Namespace + "ReportParameter").Select(p => (string)p.Attribute("Name")));
        }

        /// <summary>
        /// Reads a definition and checks it as the real processor compiles it: RDL in the report
        /// definition namespace; datasets, fields, parameters and report items named as identifiers,
        /// each name once (a field once in its dataset); every field with its DataField; every Fields!, Parameters! and ReportItems!
        /// reference naming a declared one; every tablix with as many cells in each row and members
        /// in its hierarchies as it has columns and rows.
        /// </summary>
        static XDocument Parse(Stream stream, string report)
        {
            XDocument doc;
            try { doc = XDocument.Load(stream); }
            catch (XmlException ex) { throw Invalid(report, ex.Message); }
            XNamespace ns = doc.Root.Name.Namespace;
            if (doc.Root.Name.LocalName != "Report" || !ns.NamespaceName.StartsWith("http://schemas.microsoft.com/sqlserver/reporting/") || !ns.NamespaceName.EndsWith("/reportdefinition"))
                throw Invalid(report, "The root element is not a Report in the report definition namespace.");

            var fields = new HashSet<string>(doc.Descendants(ns + "Fields").SelectMany(f => Names(report, f.Elements(ns + "Field"), "field")));
            var parameters = Names(report, doc.Descendants(ns + "ReportParameter"), "report parameter");
            Names(report, doc.Descendants(ns + "DataSet"), "data set");
            var items = Names(report, doc.Descendants(ns + "ReportItems").Concat(doc.Descendants(ns + "CellContents")).SelectMany(e => e.Elements()), "report item");
            foreach (var f in doc.Descendants(ns + "Field"))
                if (string.IsNullOrEmpty((string)f.Element(ns + "DataField")) && f.Element(ns + "Value") == null)
                    throw Invalid(report, "The field '" + (string)f.Attribute("Name") + "' has no DataField.");

            foreach (var text in doc.Descendants().Where(e => !e.HasElements && e.Value.TrimStart().StartsWith("=")))
                foreach (Match m in Reference.Matches(text.Value))
                {
                    var known = m.Groups[1].Value == "Fields" ? fields : m.Groups[1].Value == "Parameters" ? parameters : items;
                    if (!known.Contains(m.Groups[2].Value))
                        throw Invalid(report, "The expression '" + text.Value + "' of '" + text.Name.LocalName + "' refers to the " + m.Groups[1].Value + " '" + m.Groups[2].Value + "', which the report does not declare.");
                }

            foreach (var tablix in doc.Descendants(ns + "Tablix"))
            {
                string name = (string)tablix.Attribute("Name");
                var body = tablix.Element(ns + "TablixBody");
                int columns = body.Element(ns + "TablixColumns").Elements(ns + "TablixColumn").Count();
                var rows = body.Element(ns + "TablixRows").Elements(ns + "TablixRow").ToList();
                if (rows.Any(r => r.Element(ns + "TablixCells").Elements(ns + "TablixCell").Count() != columns))
                    throw Invalid(report, "The tablix '" + name + "' has an incorrect number of TablixCells.");
                if (Members(tablix, ns + "TablixColumnHierarchy") != columns || Members(tablix, ns + "TablixRowHierarchy") != rows.Count)
                    throw Invalid(report, "The tablix '" + name + "' has an incorrect number of TablixMembers.");
            }
            return doc;
        }

        static int Members(XElement tablix, XName hierarchy)
        {
            XNamespace ns = hierarchy.Namespace;
            return tablix.Element(hierarchy).Element(ns + "TablixMembers").Elements(ns + "TablixMember").Count();
        }

        static HashSet<string> Names(string report, IEnumerable<XElement> elements, string kind)
        {
            var names = new HashSet<string>();
            foreach (var e in elements)
            {
                string name = (string)e.Attribute("Name");
                if (name == null || !Identifier.IsMatch(name)) throw Invalid(report, "The Name '" + name + "' of a " + kind + " is not a valid identifier.");
                if (!names.Add(name)) throw Invalid(report, "The " + kind + " name '" + name + "' is used more than once.");
            }
            return names;
        }

        static LocalProcessingException Invalid(string report, string detail)
        {
            return new LocalProcessingException("The definition of the report '" + report + "' is invalid. " + detail);
        }
    }
}

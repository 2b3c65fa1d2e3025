/*
 * Supplies the captions for the WinForms ReportViewer by implementing IReportViewerMessages with
 * fixed strings, mostly Chinese labels for toolbar buttons, tooltips and menu items. Each getter
 * returns a literal, so the texts cannot change at run time, and showing another language means
 * editing this class. A number of members return their own property name as the text instead of a
 * label.
 */
using Microsoft.Reporting.WinForms;

namespace FormSystem.Common
{
    public class ReportViewMessageClass : IReportViewerMessages
    {
        public string FoundResultText { get; }
        /// <summary>
        /// A command's tooltip and menu item return the same text, as these two do. Change both so
        /// the button and the menu stay consistent.
        /// </summary>
        public string BackButtonToolTip { get { return "返回"; } }
        public string BackMenuItemText { get { return "返回"; } }
        public string ChangeCredentialsText { get { return "Add your custom text here."; } }
        /// <summary>
        /// The page navigation texts read current page, first page, last page, next page and
        /// previous page.
        /// </summary>
        public string CurrentPageTextBoxToolTip { get { return "当前页"; } }
        public string DocumentMapButtonToolTip { get { return "文档结构"; } }
        public string DocumentMapMenuItemText { get { return "文档结构"; } }
        public string ExportButtonToolTip { get { return "导出"; } }
        public string ExportMenuItemText { get { return "导出"; } }
        /// <summary>
        /// This member and others such as NoMoreMatches, NullValueText, PasswordPrompt and
        /// SelectAll return their own name, so that name is what the user sees.
        /// </summary>
        public string FalseValueText { get { return "FalseValueText"; } }
        public string FindButtonText { get { return "查找"; } }
        public string FindButtonToolTip { get { return "查找"; } }
        public string FindNextButtonText { get { return "下一个"; } }
        public string FindNextButtonToolTip { get { return "下一个"; } }
        public string FirstPageButtonToolTip { get { return "首页"; } }
        public string LastPageButtonToolTip { get { return "最后一页"; } }
        public string NextPageButtonToolTip { get { return "下一页"; } }
        public string NoMoreMatches { get { return "NoMoreMatches"; } }
        public string NullCheckBoxText { get { return "NullCheckBoxText"; } }
        public string NullCheckBoxToolTip { get { return "NullCheckBoxToolTip"; } }
        public string NullValueText { get { return "NullValueText"; } }
        /// <summary>
        /// Returns a bare slash rather than a word.
        /// </summary>
        public string PageOf { get { return "/"; } }
        public string PageSetupButtonToolTip { get { return "页面设置"; } }
        public string PageSetupMenuItemText { get { return "页面设置"; } }
        public string ParameterAreaButtonToolTip { get { return "ParameterAreaButtonToolTip"; } }
        public string PasswordPrompt { get { return "PasswordPrompt"; } }
        public string PreviousPageButtonToolTip { get { return "上一页"; } }
        public string PrintButtonToolTip { get { return "打印"; } }
        public string PrintLayoutButtonToolTip { get { return "打印布局"; } }
        public string PrintLayoutMenuItemText { get { return "打印布局"; } }
        public string PrintMenuItemText { get { return "打印"; } }
        /// <summary>
        /// Progress text while a report is being generated. The export, find, print, print layout,
        /// page setup, refresh and stop captions above and below follow the tooltip and menu
        /// pairing.
        /// </summary>
        public string ProgressText { get { return "正在生成报表"; } }
        public string RefreshButtonToolTip { get { return "刷新"; } }
        public string RefreshMenuItemText { get { return "刷新"; } }
        public string SearchTextBoxToolTip { get { return "搜索"; } }
        public string SelectAValue { get { return "SelectAValue"; } }
        public string SelectAll { get { return "SelectAll"; } }
        public string StopButtonToolTip { get { return "停止"; } }
        public string StopMenuItemText { get { return "停止"; } }
        public string TextNotFound { get { return "Add your custom text here."; } }
        public string TotalPagesToolTip { get { return "全部页"; } }
        public string TrueValueText { get { return "Add your custom text here."; } }
        public string UserNamePrompt { get { return "Add your custom text here."; } }
        public string ViewReportButtonText { get { return "Add your custom text here."; } }
        public string ViewReportButtonToolTip { get { return "Add your custom text here."; } }
        public string ZoomControlToolTip { get { return "Add your custom text here."; } }
        public string ZoomMenuItemText { get { return "Add your custom text here."; } }
        /// <summary>
        /// The two zoom choices read "page width" and "whole page".
        /// </summary>
        public string ZoomToPageWidth { get { return "页宽"; } }
        public string ZoomToWholePage { get { return "整页"; } }
    }
}

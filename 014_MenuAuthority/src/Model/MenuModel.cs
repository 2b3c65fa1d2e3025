/*
 * Plain data record for one menu entry; every field, SortNo included, is a string, so any numeric
 * meaning is parsed by the code that reads it.
 */
namespace MenuAuthority.Model
{
    public class MenuModel
    {
        public string FatherID { get; set; } //父級菜單ID
        public string MenuName { get; set; } //菜單名稱
        public string MenuText { get; set; } //菜單顯示文本
        public string SortNo { get; set; } //排序碼
        public string TargetForm { get; set; } //目標窗口
        public string TargetFormParameter { get; set; } //目標窗口參數
        public string ClickEventParameter { get; set; } //關聯事件ID
        public string MenuType { get; set; } //菜單類型
    }
}

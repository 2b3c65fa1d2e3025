using System;
using System.Collections.Generic;
namespace MenuAuthority.Model
{
    /// <summary>
    /// Each flag and Sort is a value type, so a new instance starts with IsValid, IsDefaultDisplay
    /// and IsDefaultEnable false and Sort at 0 until they are set.
    /// </summary>
    public class MenuMode
    {
        /// <summary>
        /// MenuNo
        /// </summary>        
        public string MenuNo { get; set; }
        /// <summary>
        /// ParentMenuNo
        /// </summary>        
        public string ParentMenuNo { get; set; }
        /// <summary>
        /// MenuText
        /// </summary>        
        public string MenuText { get; set; }
        /// <summary>
        /// WordCode
        /// </summary>        
        public string WordCode { get; set; }
        /// <summary>
        /// IsValid
        /// </summary>        
        public bool IsValid { get; set; }
        /// <summary>
        /// IsDefaultDisplay
        /// </summary>        
        public bool IsDefaultDisplay { get; set; }
        /// <summary>
        /// IsDefaultEnable
        /// </summary>        
        public bool IsDefaultEnable { get; set; }
        /// <summary>
        /// Sort
        /// </summary>        
        public int Sort { get; set; }        
        /// <summary>
        /// Type
        /// </summary>        
        public MenuType Type { get; set; }
    }

    public class AuthModel
    {
        public string AuthNo { get; set; }
        public string DefaultText { get; set; }
        public string WordCode { get; set; }
        public string ParentNo { get; set; }
        /// <summary>
        /// This list holds the same type, so permissions can nest to any depth. It starts null, so
        /// code that walks the tree must allow leaves to hold null.
        /// </summary>
        public List<AuthModel> ListChildAuth { get; set; }
    }
}

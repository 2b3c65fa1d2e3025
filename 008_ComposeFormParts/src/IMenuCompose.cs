/*
 * Holds the user's name and number and offers overridable methods for building a WPF Menu, logging
 * in and looking up permissions or menu items, all empty or returning null here. It also has three
 * events, raised through its public methods, that tell subscribers about a permission check, a
 * menu click or a language choice.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace ComponentParts
{
    public class IMenuCompose
    {
        public string IUserName { get; set; }
        public string IUserNo { get; set; }
        #region 定义菜单参数传递类
        public delegate void DelegEvent(object obj);
        public event DelegEvent AuthCheckDelegentEvent;
        public event DelegEvent MenuClickDelegentEvent;
        public event DelegEvent LanguageDelegentEvent;

        public IMenuCompose()//构造函数
        {

        }
        #endregion
        /// <summary>
        /// ref lets an override replace the caller's Menu instance, not just fill it.
        /// </summary>
        public virtual void IGenerateMenu(ref Menu mRoot)
        {

        }

        /// <summary>登陆</summary>
        public virtual void ILogin()
        {

        }

        public virtual void ILogin(string UserName, ref bool isLogin)
        {

        }

        public void ISetAuthCheckDelegentEvent()
        {
            // Raises the event with a null argument; with no subscriber the call does nothing.
            AuthCheckDelegentEvent?.Invoke(null);
        }

        public void ISetMenuClickDelegentEvent(string MenuNo)
        {
            MenuClickDelegentEvent?.Invoke(MenuNo); //调用委托事件MenuClickDelegentEvent
        }

        /// <summary>傳出語言選項</summary>
        /// <param name="Lan"></param>
        public void ISetLanguageDelegentEvent(string Lan)
        {
            LanguageDelegentEvent?.Invoke(Lan);
        }

        public virtual List<string> IGetAuthByMenuNo(string MenuNo)
        {
            return null;
        }

        public virtual MenuItem IGetMenu(string pMenuNo)
        {
            try
            {
                return default(MenuItem);
            }
            catch
            {
                throw;
            }
        }
    }
}

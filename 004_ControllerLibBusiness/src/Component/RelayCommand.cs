/*
 * Wraps an action and an optional predicate as a WPF ICommand so view models can bind methods to
 * controls. CanExecute asks the predicate, or answers true when none was given, and
 * CanExecuteChanged is forwarded to CommandManager.RequerySuggested so WPF re-queries it after
 * input and focus changes.
 */
using System;
using System.Windows.Input;

namespace ControllerLib.Business.Component
{
    /// <summary>
    /// MVVM下代理Command命令
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> m_execute;

        private readonly Predicate<object> m_canExecute;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="execute">绑定方法</param>
        public RelayCommand(Action<object> execute)
        {
            // The action must be non-null; a null one throws NullReferenceException when Execute
            // runs.
            m_execute = execute;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="execute">绑定方法</param>
        /// <param name="canExecute">绑定方法是否可执行</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// 命令是否可执行
        /// </summary>
        /// <param name="parameter">参数</param>
        /// <returns>true可执行，fasle不可执行</returns>
        public bool CanExecute(object parameter)
        {
            if (m_canExecute == null)
                return true;

            return m_canExecute(parameter);
        }

        /// <summary>
        /// 是否可执行委托事件
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to the static RequerySuggested event, so this class has no way to raise
            // it; code that changes the predicate's inputs outside input events can call
            // CommandManager.InvalidateRequerySuggested.
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="parameter">参数</param>
        public void Execute(object parameter)
        {
            m_execute(parameter);
        }
    }
}

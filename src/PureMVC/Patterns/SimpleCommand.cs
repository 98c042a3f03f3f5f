using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// A base <c>ICommand</c> implementation.
    /// </summary>
    /// <remarks>
    /// Your subclass should override the <c>Execute</c>
    /// method where your business logic will handle the <c>INotification</c>.
    /// </remarks>
    /// <see>Controller</see>
    /// <see>Notifier</see>
    public class SimpleCommand : Notifier, ICommand
    {
        /// <summary>
        /// Fulfill the use-case initiated by the given <c>INotification</c>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// In the Command Pattern, an application use-case typically
        /// begins with some user action, which results in an <c>INotification</c> being broadcast, which
        /// is handled by business logic in the <c>Execute</c> method
        /// of an <c>ICommand</c>.</para>
        /// </remarks>
        public virtual void Execute(INotification notification)
        {
        }
    }
}

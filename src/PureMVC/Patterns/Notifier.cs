using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// A base <c>INotifier</c> implementation.
    /// </summary>
    /// <remarks>
    /// <p><c>MacroCommand</c>, <c>SimpleCommand</c>, <c>Mediator</c>  and <c>Proxy</c> 
    /// all have a need to sendNotification.</p>
    /// <p>Notifier is one of two classes your model, view or controller instances can safely extend, depending 
    /// upon whether you need the NotifierPattern or not. It provides a <c>sendNotification</c> method that 
    /// forwards to the <c>IFacade</c> instance.</p>
    /// </remarks>
    /// <see>SimpleCommand</see>
    /// <see>MacroCommand</see>
    /// <see>Mediator</see>
    /// <see>Facade</see>
    public class Notifier : INotifier
    {
        /// <summary>
        /// The <c>IFacade</c> instance I send Notifications to
        /// </summary>
        private IFacade m_facade = PureMVC.Patterns.Facade.Instance;

        /// <summary>
        /// All overloads forward to the facade captured when this object was constructed.
        /// </summary>
        public virtual void SendNotification(string notificationName)
        {
            m_facade.SendNotification(notificationName);
        }

        public virtual void SendNotification(string notificationName, object body)
        {
            m_facade.SendNotification(notificationName, body);
        }

        public virtual void SendNotification(string notificationName, object body, string type)
        {
            m_facade.SendNotification(notificationName, body, type);
        }

        /// <summary>
        /// Gives subclasses the same facade instance that the SendNotification overloads use, fixed
        /// from Facade.Instance at construction.
        /// </summary>
        protected IFacade Facade
        {
            get
            {
                return m_facade;
            }
        }
    }
}

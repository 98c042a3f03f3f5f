using System;
using System.Collections.Generic;
using PureMVC.Interfaces;

namespace PureMVC.Patterns
{
    /// <summary>
    /// A base <c>ICommand</c> implementation that executes other <c>ICommand</c>s.
    /// </summary>
    /// <remarks>
    ///  <para>
    /// An <c>MacroCommand</c> maintains an list of
    /// <c>ICommand</c> Class references called <i>SubCommands</i>.
    /// </para>
    /// <para>
    /// When <c>Execute</c> is called, the <c>MacroCommand</c>
    /// instantiates and calls <c>Execute</c> on each of its <i>SubCommands</i>
    /// in turn. Each <i>SubCommand</i> will be passed a reference to the original
    /// <c>INotification</c> that was passed to the <c>MacroCommand</c>'s
    /// <c>Execute</c> method.</para>
    /// <para>
    /// Unlike <c>SimpleCommand</c>, your subclass
    /// should not override <c>Execute</c>, but instead, should 
    /// override the <c>InitializeMacroCommand</c> method,
    /// calling <c>AddSubCommand</c> once for each <i>SubCommand</i>
    /// to be executed.</para>
    /// </remarks>
    /// <seealso>Controller.registerCommand</seealso>
    public class MacroCommand : Notifier, ICommand
    {
        /// <summary>
        /// A list of command references
        /// </summary>
        /// <remarks>
        /// <para>May contains null entries.</para>
        /// </remarks>
        private IList<Type> m_subCommands;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <remarks>
        /// <para>
        /// You should not need to define a constructor,
        /// instead, override the <c>InitializeMacroCommand</c>
        /// method.
        /// </para>
        /// <para>
        /// If your subclass does define a constructor, be 
        /// sure to call <c>base()</c>.</para>
        /// </remarks>
        public MacroCommand()
        {
            // The list must exist before InitializeMacroCommand runs, since AddSubCommand adds to
            // it.
            m_subCommands = new List<Type>();
            // Virtual call from the base constructor: the override runs before any subclass
            // constructor body.
            InitializeMacroCommand();
        }

        /// <summary>
        /// Execute this <c>MacroCommand</c>'s <i>SubCommands</i>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The <i>SubCommands</i> will be called in First In/First Out(FIFO) order.</para>
        /// </remarks>
        public virtual void Execute(INotification notification)
        {
            // Entries are consumed as they run, so a second Execute on the same instance does
            // nothing; a sub-command that throws stays at the head of the list.
            while (m_subCommands.Count > 0)
            {
                Type commandType = m_subCommands[0];
                // Needs a parameterless constructor; a new instance is made per run, and types
                // that are not ICommand are created but not executed.
                var commandInstance = Activator.CreateInstance(commandType);
                if (commandInstance is ICommand)
                {
                    ((ICommand)commandInstance).Execute(notification);
                }
                m_subCommands.RemoveAt(0);
            }
        }

        /// <summary>
        /// Initialize the <c>MacroCommand</c>.
        /// </summary>
        /// <remarks>
        /// In your subclass, override this method to
        /// initialize the <c>MacroCommand</c>'s
        /// subCommand list with <c>ICommand</c> references
        /// (Class references).
        /// </remarks>
        protected virtual void InitializeMacroCommand()
        {
        }

        /// <summary>
        /// Add an <i>SubCommand</i> to this <c>MacroCommand</c>.
        /// </summary>
        /// <remarks>
        /// <para>
        /// <c>ICommand</c>s will be executed in the order in which
        /// they are added.</para>
        /// </remarks>
        protected void AddSubCommand(Type commandType)
        {
            m_subCommands.Add(commandType);
        }
    }
}

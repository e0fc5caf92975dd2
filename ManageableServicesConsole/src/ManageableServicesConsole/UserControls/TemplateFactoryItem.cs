using System;
using System.Activities.Presentation;

namespace ManageableServicesConsole.UserControls
{
    /// <summary>
    /// Designer context item that carries additional data, such as a connection string 
    /// and the type to instantiate as the editor.
    /// </summary>
    public class TemplateFactoryItem : ContextItem
    {
        // every information that we need
        string m_connectionString;
        /// <summary>
        /// Stored as a type rather than an instance; nothing here checks that it is a usable editor
        /// type.
        /// </summary>
        Type m_editor;

        /// <summary>
        /// This is a required getter-property. It simply returns the type of our class here.
        /// </summary>
        public sealed override Type ItemType
        {
            get
            {
                // The context item collection keys items by this type, so returning the concrete
                // class lets the item be looked up and replaced by its own type.
                return typeof(TemplateFactoryItem);
            }
        }

        /// <summary>
        /// Simple property with the possibility to get and set a connection string
        /// </summary>
        public string ConnectionString
        {
            get { return m_connectionString; }
            set { m_connectionString = value; }
        }

        /// <summary>
        /// Simple property with the possibility to get and set the type that shall be instantiated as the editor
        /// </summary>
        public Type Editor
        {
            get { return m_editor; }
            set { m_editor = value; }
        }
    }
}

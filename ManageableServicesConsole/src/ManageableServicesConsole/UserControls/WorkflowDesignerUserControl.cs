/*
 * Hosts a Windows Workflow Foundation designer inside a Windows Forms control by putting the
 * designer's WPF view in an ElementHost that fills the control. Construction registers the
 * standard activity designer metadata and then shows a designer loaded with a minimal empty
 * activity. Each time Xaml is set, a new WorkflowDesigner is created, configured from
 * DesignerReadOnly, FactoryContextItem and ReferencedAssemblies as they stand at that moment,
 * loaded with the text and swapped into the host. Reading Xaml flushes the current designer and
 * returns its text, and GetErrorMessage reads an error item from that designer's context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Activities.Presentation;
using System.Activities.Presentation.Toolbox;
using System.Activities.Presentation.Hosting;
using System.Activities.Core.Presentation;
using System.Security.Permissions;
using System.Reflection;
using System.Activities;
using ManageableServicesConsole.UserControls;

namespace ManageableServicesConsole.UserControls
{
    public sealed class WorkflowDesignerUserControl : System.Windows.Forms.UserControl
    {
        // All variables
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        bool m_designerReadOnly;

        //State
        WorkflowDesigner wd = null;

        public WorkflowDesignerUserControl()
        {
            //
            // elementHost1
            // 
            elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            elementHost1.AllowDrop = true;
            elementHost1.Cursor = Cursors.Default;
            elementHost1.Dock = DockStyle.Fill;
            elementHost1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            elementHost1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            elementHost1.Location = new System.Drawing.Point(0, 0);
            elementHost1.Name = "elementHost1";
            elementHost1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            elementHost1.Size = new System.Drawing.Size(560, 394);
            elementHost1.TabIndex = 0;
            elementHost1.TabStop = false;
            elementHost1.Text = "elementHost1";
            //
            // WorkflowDesignerUserControl
            //
            this.Controls.Add(elementHost1);
            // The first designer is built right after this, before any caller can set the flag, so
            // it starts editable.
            this.DesignerReadOnly = false;
            // Registration has to come before the first Load so that the standard activities are
            // shown with their designers.
            this.RegisterMetadata();
            // Passing null makes AddDesigner fall back to DefaultXamlActivity, so Xaml can be read
            // right after construction.
            this.AddDesigner(null);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.UnloadWorkflow();
            }
            base.Dispose(disposing);
        }

        public string Xaml
        {
            get
            {
                // Flush writes the designer's current state into Text.
                this.wd.Flush();
                return this.wd.Text;
            }
            set
            {
                // This builds a whole new designer instead of reloading the current one, so
                // context items set on the earlier designer are not carried over.
                this.LoadWorkflow(value);
            }
        }

        /// <summary>
        /// Put into the context items of each designer created afterwards.
        /// </summary>
        public TemplateFactoryItem FactoryContextItem { get; set; }

        /// <summary>
        /// The assemblies that each designer created afterwards offers to its expressions.
        /// </summary>
        public IList<AssemblyName> ReferencedAssemblies { get; set; }

        /// <summary>
        /// Resolves the designer's error item type by its full assembly-qualified name and reads
        /// its Message property through reflection. Returns an empty string when the context lookup
        /// yields null.
        /// </summary>
        public string GetErrorMessage()
        {

            Type type = Type.GetType("System.Activities.Presentation.View.ErrorItem, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");

            Object obj = wd.Context.Items.GetValue(type);
            
            return (obj != null) ? (string)type.GetProperty("Message").GetValue(obj, null) : string.Empty;
        }

        /// <summary>
        /// This value is read only when a designer is created, so changing it affects the designer
        /// made by the next Xaml assignment, not the one on screen.
        /// </summary>
        public bool DesignerReadOnly
        {
            get
            {
                return this.m_designerReadOnly;
            }
            set
            {
                this.m_designerReadOnly = value;
            }
        }

        //Cleanup code
        internal void UnloadWorkflow()
        {
        }

        //Designer wrapper code
        private void LoadWorkflow(string xaml)
        {
            this.AddDesigner(xaml);
        }

        private void RegisterMetadata()
        {
            DesignerMetadata dm = new DesignerMetadata();
            dm.Register();
        }

        private void AddDesigner(string xaml)
        {
            this.wd = new System.Activities.Presentation.WorkflowDesigner();
            this.wd.Context.Items.GetValue<ReadOnlyState>().IsReadOnly = this.DesignerReadOnly;
            if (this.FactoryContextItem != null)
                this.wd.Context.Items.SetValue(this.FactoryContextItem);
            if (this.ReferencedAssemblies != null)
                this.wd.Context.Items.SetValue(new AssemblyContextControlItem { ReferencedAssemblyNames = this.ReferencedAssemblies });

            // Both null and empty text load the default activity.
            if (string.IsNullOrEmpty(xaml))
            {
                xaml = this.DefaultXamlActivity;
            }

            this.wd.Text = xaml;
            this.wd.Load();

            Grid.SetColumn(wd.View, 1);
            System.Windows.UIElement view = wd.View;
            view.IsEnabled = true;
            view.IsHitTestVisible = true;

            // Assigning Child replaces the previous designer's view in the host.
            this.elementHost1.Child = view;
        }

        /// <summary>
        /// A minimal XAML Activity with no body and the class name EmptyActivity, declaring the
        /// activities, XAML and VisualBasic settings namespaces.
        /// </summary>
        private string DefaultXamlActivity
        {
            get
            {
                return "<Activity "
                + "x:Class='EmptyActivity' " +
                "mva:VisualBasic.Settings='Assembly references and imported namespaces serialized as XML namespaces' " +
                "xmlns='http://schemas.microsoft.com/netfx/2009/xaml/activities' " +
                "xmlns:mva='clr-namespace:Microsoft.VisualBasic.Activities;assembly=System.Activities' " +
                "xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' " +
                "/>";
            }
        }
    }
}

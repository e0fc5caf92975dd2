/*
 * Embeds an XmlNotepadForm in a user control as a borderless, non-top-level child that fills the
 * control, and exposes the form so callers can drive the editor.
 */
using System.Windows.Forms;
using Microsoft.XmlNotepad;

namespace ManageableServicesConsole.UserControls
{
    /// <summary>
    /// Hosts the XML editor form as a child control.
    /// </summary>
    public class XmlNotepadPanelControl : UserControl
    {
        private readonly XmlNotepadForm xmlNotepadForm;

        public XmlNotepadPanelControl()
        {
            // A form can be added to Controls only when TopLevel is false.
            this.xmlNotepadForm = new XmlNotepadForm { TopLevel = false, FormBorderStyle = FormBorderStyle.None, Dock = DockStyle.Fill, Visible = true };
            this.Controls.Add(this.xmlNotepadForm);
        }

        public XmlNotepadForm XmlNotepadForm
        {
            get { return this.xmlNotepadForm; }
        }
    }
}

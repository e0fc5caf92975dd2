/*
 * A WinForms tester that turns the XML typed in the request box into a WCF Message and sends it to
 * the address chosen in one of two combo boxes. The message version comes from the namespaces of
 * the request's Envelope and Action elements. The binding is a config-named CustomBinding chosen
 * by URI scheme. Fire sends one-way inside a TransactionScope and reports a timestamped line.
 * Invoke sends request-reply and shows the reply as indented XML, coloured by rewriting the status
 * box's RTF.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Transactions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Message = System.ServiceModel.Channels.Message;

namespace WcfClient1 {
	public partial class Form1 : Form {
		public Form1() {
			InitializeComponent();
			// InitializeComponent must run first because it fills the combo items; index 0 would
			// throw on an empty list.
			comboBoxAddressFire.SelectedIndex = 0;
			comboBoxAddressInvoke.SelectedIndex = 0;
		} //Form1

		/// <summary>
		/// The status box starts red so any error text appears red; it turns blue only after Send
		/// returns. scope.Complete is reached only on success, so on any exception the scope is
		/// disposed uncompleted and the transaction is rolled back.
		/// </summary>
		private void buttonFire_Click(object sender, EventArgs e) {
			dynamic channel = null;
			ChannelFactory<IOutputChannel> cf = null;
			richTextBoxStatus.Clear();
			richTextBoxStatus.ForeColor = Color.Red;
			try {
				using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required)) {
					using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(richTextBoxRequest.Text))) {
						XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(ms, new XmlDictionaryReaderQuotas());
						MessageVersion messageVersion = GetMessageVersion(richTextBoxRequest.Text);
						Message message = Message.CreateMessage(reader, int.MaxValue, messageVersion);
						EndpointAddress address = new EndpointAddress(comboBoxAddressFire.Text);
						CustomBinding binding = new CustomBinding(address.Uri.Scheme == "net.wf" ? "wfAgentBinding" : "customHttpSoap12");
						cf = new ChannelFactory<IOutputChannel>(binding, address);
						channel = cf.CreateChannel();
						(channel as IOutputChannel).Send(message);
						((IClientChannel)channel).Close();
						cf.Close();
						richTextBoxStatus.ForeColor = Color.Blue;
						richTextBoxStatus.AppendText(string.Format("[{0}] Message has been sent", DateTime.Now.ToLongTimeString()));
					}
					scope.Complete();
				} //using
			} catch (CommunicationException cex) {
				// A faulted channel cannot be closed cleanly, so it is aborted; otherwise it is
				// closed unless it is already closed. The factory is aborted afterwards.
				if ((channel != null) && (channel is IOutputChannel)) {
					if ((channel as IOutputChannel).State == CommunicationState.Faulted)
						(channel as IOutputChannel).Abort();
					else if ((channel as IOutputChannel).State != CommunicationState.Closed)
						(channel as IOutputChannel).Close();
				}
				if (cf != null)
					cf.Abort();
				richTextBoxStatus.AppendText(cex.Message);
			} catch (Exception ex) {
				// Aborting the factory aborts the channel it made as well.
				if (cf != null)
					cf.Abort();
				richTextBoxStatus.AppendText(ex.Message);
			}
		} //buttonFire_Click

		/// <summary>
		/// Works like buttonFire_Click but uses request-reply, has no transaction scope, and has a
		/// single catch that tidies up the channel and factory for every exception type.
		/// </summary>
		private void buttonInvoke_Click(object sender, EventArgs e) {
			dynamic channel = null;
			ChannelFactory<IRequestChannel> cf = null;
			richTextBoxStatus.Clear();
			richTextBoxStatus.ForeColor = Color.Red;
			try {
				using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(richTextBoxRequest.Text))) {
					XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(ms, new XmlDictionaryReaderQuotas());
					MessageVersion messageVersion = GetMessageVersion(richTextBoxRequest.Text);
					Message messageOut = Message.CreateMessage(reader, int.MaxValue, messageVersion);
					EndpointAddress address = new EndpointAddress(comboBoxAddressInvoke.Text);
					CustomBinding binding = new CustomBinding(address.Uri.Scheme == "net.wf" ? "wfAgentBinding" : "customHttpSoap12");
					cf = new ChannelFactory<IRequestChannel>(binding, address);
					channel = cf.CreateChannel();
					Message result = (channel as IRequestChannel).Request(messageOut);
					((IClientChannel)channel).Close();
					cf.Close();
					// AddColouredText clears the box itself, so the reply replaces any earlier
					// status text.
					AddColouredText(richTextBoxStatus, MessageToString(result));
				} // using memory stream
			} catch (Exception ex) {
				if ((channel != null) && (channel is IRequestChannel)) {
					if ((channel as IRequestChannel).State == CommunicationState.Faulted)
						(channel as IRequestChannel).Abort();
					else if ((channel as IRequestChannel).State != CommunicationState.Closed)
						(channel as IRequestChannel).Close();
				}
				if (cf != null)
					cf.Abort();
				richTextBoxStatus.AppendText(ex.Message);
			}
		} //buttonInvoke_Click

		/// <summary>
		/// Writes the whole message, envelope, headers and body, as indented XML with an XML
		/// declaration. Writing reads the message, so one Message can be turned into a string only
		/// once.
		/// </summary>
		private string MessageToString(Message message) {
			StringWriter sw = new StringWriter();
			using (XmlTextWriter tw = new XmlTextWriter(sw)) {
				tw.Formatting = Formatting.Indented;
				using (XmlDictionaryWriter dictWriter = XmlDictionaryWriter.CreateDictionaryWriter(tw)) {
					dictWriter.WriteStartDocument();
					message.WriteMessage(dictWriter);
					dictWriter.WriteEndDocument();
					dictWriter.Flush();
				}
			}
			return sw.ToString();
		} //MessageToString

		/// <summary>
		/// Empty text gives null, and malformed XML throws XmlException, which the click handlers
		/// catch and show in the status box.
		/// </summary>
		private MessageVersion GetMessageVersion(string xmltext) {
			if (string.IsNullOrEmpty(xmltext)) {
				return null;
			}
			XElement root = XElement.Parse(xmltext);
			return GetMessageVersion(root);
		} //GetMessageVersion

		/// <summary>
		/// Returns a version only when both the envelope namespace and the Action element's
		/// namespace are known, otherwise null; a request without an Action element uses no
		/// addressing. For example, SOAP 1.2 with WS-Addressing 1.0 gives Soap12WSAddressing10.
		/// </summary>
		private static MessageVersion GetMessageVersion(XElement root) {
			// find the outermost envelope, either default or local name case
			XElement envelope = root.DescendantsAndSelf().FirstOrDefault(e => e.Name.LocalName == "Envelope");
			if (envelope != null) {
				var envNS = envelope.Name.NamespaceName;
				// find the outermost qualified Action element and pull the namespace off the name of that element
				XElement action = envelope.Descendants().FirstOrDefault(e => e.Name.LocalName == "Action") ?? new XElement(XName.Get("Action", "http://schemas.microsoft.com/ws/2005/05/addressing/none"));
				if (action != null) {
					string addressingNS = action.Name.NamespaceName;
					// An envelope or Action element with no namespace yields null.
					if (!string.IsNullOrEmpty(envNS) && !string.IsNullOrEmpty(addressingNS)) {
						EnvelopeVersion envVersion = null;
						if (envNS == "http://schemas.xmlsoap.org/soap/envelope/") {
							envVersion = EnvelopeVersion.Soap11;
						} else if (envNS == "http://www.w3.org/2003/05/soap-envelope") {
							envVersion = EnvelopeVersion.Soap12;
						} else if (envNS == "http://schemas.microsoft.com/ws/2005/05/envelope/none") {
							envVersion = EnvelopeVersion.None;
						}
						// An unrecognised envelope namespace falls through to null. Example: a
						// SOAP 1.1 envelope with an Action in the 2004/08 namespace gives
						// Soap11WSAddressingAugust2004.
						if (envVersion != null) {
							AddressingVersion addressingVersion = null;
							if (addressingNS == "http://www.w3.org/2005/08/addressing") {
								addressingVersion = AddressingVersion.WSAddressing10;
							} else if (addressingNS == "http://schemas.xmlsoap.org/ws/2004/08/addressing") {
								addressingVersion = AddressingVersion.WSAddressingAugust2004;
							} else if (addressingNS == "http://schemas.microsoft.com/ws/2005/05/addressing/none") {
								addressingVersion = AddressingVersion.None;
							}
							if (addressingVersion != null) {
								return MessageVersion.CreateVersion(envVersion, addressingVersion);
							}
						}
					}
				}
			}
			return null;
		} //GetMessageVersion

		/// <summary>
		/// Renders the text once to get the box's own RTF, then edits that RTF string. Colour 1
		/// colours element names, 2 colours comment text and 3 colours brackets; \cf0 returns to
		/// the default colour.
		/// </summary>
		private void AddColouredText(RichTextBox richTextBox1, string strTextToAdd) {
			richTextBox1.Clear();
			richTextBox1.AppendText(strTextToAdd);
			string rtf = richTextBox1.Rtf;

			richTextBox1.Clear();
			int colorTableIndex = rtf.IndexOf("colortbl;");
			if (colorTableIndex != -1) {
				int firstIndex = rtf.IndexOf('}', colorTableIndex);
				// Replaces the existing colour table entries up to its closing brace. Here index 1
				// is pure red, while the inserted table below makes it dark red.
				rtf = rtf.Remove(colorTableIndex, firstIndex - colorTableIndex);
				rtf = rtf.Insert(colorTableIndex, "colortbl ;\\red255\\green0\\blue0;\\red0\\green128\\blue0;\\red0\\green0\\blue255;}");
			} else {
				int rtfIndex = rtf.IndexOf("\\rtf");
				int insertionIndex = rtf.IndexOf('{', rtfIndex);
				if (insertionIndex == -1) {
					insertionIndex = rtf.IndexOf('}', rtfIndex) - 1;
				}

				rtf = rtf.Insert(insertionIndex, "{\\colortbl ;\\red128\\green0\\blue0;\\red0\\green128\\blue0;\\red0\\green0\\blue255;}");
			}

			// Each insertion shifts the string, so i jumps past the added control words. Example:
			// "<a>" becomes "\cf3 <\cf1 a\cf3 >\cf0 ".
			for (int i = 0; i < rtf.Length; i++) {
				if (rtf[i] == '<') {
					// For "<!--", \cf2 is placed after the four opening characters, so the comment
					// body is green.
					if (rtf[i + 1] == '!')
						rtf = rtf.Insert(i + 4, @"\cf2 ");
					else
						rtf = rtf.Insert(i + 1, @"\cf1 ");
					rtf = rtf.Insert(i, @"\cf3 ");
					i = i + 6;
				} else if (rtf[i] == '>') {
					rtf = rtf.Insert(i + 1, @"\cf0 ");
					// For "-->", \cf3 goes before both dashes, so the whole closer is blue; the
					// larger jump of 8 covers the extra offset.
					if (rtf[i - 1] == '-') {
						rtf = rtf.Insert(i - 2, @"\cf3 ");
						i = i + 8;
					} else {
						rtf = rtf.Insert(i, @"\cf3 ");
						i = i + 6;
					}
				}
			}
			richTextBox1.Rtf = rtf;
		} //AddColouredText
	} //class
} //namespace

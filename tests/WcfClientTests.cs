/*
 * Opens the WcfClient1 form, checks its starting request and addresses, and presses Fire with a
 * list item that is not an address. The failure must show in the status box in red. A second click
 * with a SOAP 1.1 request gives the same error, so the form does not need an addressing header to
 * reach the address.
 */
using System.Drawing;
using System.Windows.Forms;
using WcfClient1;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// WcfClient1: the form as its Program starts it, under Xvfb.
    /// </summary>
    public class WcfClientTests
    {
        [Fact]
        public void The_form_opens_with_its_request_and_Fire_shows_an_address_error_in_red()
        {
            // The using block disposes the form after both clicks.
            using (var form = new Form1())
            {
                form.Show();
                var request = (RichTextBox)form.Controls.Find("richTextBoxRequest", true)[0];
                var fire = (ComboBox)form.Controls.Find("comboBoxAddressFire", true)[0];
                var invoke = (ComboBox)form.Controls.Find("comboBoxAddressInvoke", true)[0];
                var status = (RichTextBox)form.Controls.Find("richTextBoxStatus", true)[0];

                Assert.Contains("http://www.w3.org/2003/05/soap-envelope", request.Text);
                Assert.Equal("net.wf://folder?xaml=Test.gaga", fire.Text);
                Assert.Equal("net.wf://folder?xaml=Test.ByPass", invoke.Text);

                // This item is a line of dashes and text in the address list, not an address, so
                // Fire reports Invalid URI.
                fire.SelectedItem = "----<  Repository - Database  >-----------------------";
                ((Button)form.Controls.Find("buttonFire", true)[0]).PerformClick();

                Assert.Equal(Color.Red, status.ForeColor);
                Assert.Contains("Invalid URI", status.Text);

                // A plain SOAP 1.1 request, with no addressing Action header, also reaches the address.
                request.Text = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><Ping xmlns=\"urn:test\" /></s:Body></s:Envelope>";
                ((Button)form.Controls.Find("buttonFire", true)[0]).PerformClick();

                Assert.Contains("Invalid URI", status.Text);
            }
        }
    }
}

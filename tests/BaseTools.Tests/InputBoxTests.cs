/*
 * Drives the modal InputBox from a Windows Forms timer that fires while Show is blocking, fills in
 * or closes the form, and checks what Show returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BaseTools.Dialog;
using Xunit;

namespace BaseTools.Tests
{
    public class InputBoxTests
    {
        /// <summary>
        /// Runs show while a timer answers the dialog once it is open.
        /// </summary>
        static string Answer(Func<string> show, Action<Form, TextBox> answer)
        {
            // Ticks arrive through the message loop the modal dialog runs, so the handler acts
            // while show() is still waiting; ticks before the form opens do nothing.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += (sender, e) =>
                {
                    if (Application.OpenForms.Count == 0) { return; }
                    timer.Stop();
                    Form form = Application.OpenForms[0];
                    // The form is expected to hold exactly one text box.
                    answer(form, form.Controls.OfType<TextBox>().Single());
                };
                timer.Start();
                return show();
            }
        }

        [Fact]
        public void OkGivesTheTextAndCancelOrCloseGivesNull()
        {
            string title = null, start = null;
            Assert.Equal("typed", Answer(() => InputBox.Show("Title", "Prompt?"), (form, box) =>
            {
                title = form.Text;
                start = box.Text;
                box.Text = "typed";
                ((Button)form.AcceptButton).PerformClick();
            }));
            Assert.Equal("Title", title);
            // With no default the box starts empty.
            Assert.Equal("", start);

            Assert.Equal("default", Answer(() => InputBox.Show("T", "P", "default"),
                (form, box) => ((Button)form.AcceptButton).PerformClick()));
            // Cancel gives null even when a default was shown, and closing the form also gives
            // null, discarding typed text.
            Assert.Null(Answer(() => InputBox.Show("T", "P", "default"),
                (form, box) => ((Button)form.CancelButton).PerformClick()));
            Assert.Null(Answer(() => InputBox.Show("T", "P"), (form, box) =>
            {
                box.Text = "lost";
                form.Close();
            }));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BaseTools.Dialog {
    /// <summary>
    /// Builds a throwaway modal form on each call and disposes it; nothing is kept between calls.
    /// </summary>
    public static class InputBox {
        /// <summary>
        /// Shows an input dialog, with the specified title and asking the specified prompt text. returns the input string, or null if user pressed cancel
        /// </summary>
        /// <param name="title">The title of the Dialog</param>
        /// <param name="promptText">The text to aks the user</param>
        public static string Show(string title, string promptText) {
            // An empty default leaves the text box blank.
            return Show(title, promptText, "");
        }

        /// <summary>
        /// Shows an input dialog, with the specified title and asking the specified prompt text. returns the input string, or null if user pressed cancel
        /// </summary>
        /// <param name="title">The title of the Dialog</param>
        /// <param name="promptText">The text to aks the user</param>
        /// <param name="defaultvalue">The prefilled text on the textbox</param>
        public static string Show(string title, string promptText, string defaultvalue) {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = defaultvalue;

            buttonOk.Text = "OK";
            buttonCancel.Text = "Cancel";
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            // Fixed pixel layout for a 396 by 107 client area; the label autosizes afterwards.
            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 40, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            // Right anchor lets the text box stretch if the form is widened below.
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);

            // Size must be set before the controls are added so their anchors measure from this
            // width.
            form.ClientSize = new System.Drawing.Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // Widens the form to fit a long prompt, keeping at least 300 pixels; e.g. a label
            // ending at 450 gives 460.
            form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter confirms and Escape cancels.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            string text = textBox.Text;
            form.Dispose();
            // Closing the window or pressing Cancel both yield null, so callers can tell cancel
            // from an empty entry.
            if(dialogResult != DialogResult.OK) return null;
            return text;
        }
    }
}

using System.Drawing;
using System.Windows.Forms;

namespace AxLDD2
{
    public class InputBoxFormResult
    {
        public bool OK;
        public string Text;
    }

    /// <summary>
    /// Modal dialog asking for one line of text: Enter accepts it, Escape cancels.
    /// </summary>
    class InputBoxForm : Form
    {
        private TextBox textBox = new TextBox();

        private InputBoxForm(string prompt, string title, string defaultValue)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(480, 100);

            Label label = new Label { Text = prompt, Location = new Point(10, 10), AutoSize = true };
            textBox.Text = defaultValue;
            textBox.SetBounds(10, 35, 460, 20);
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(310, 65) };
            Button cancelButton = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, Location = new Point(395, 65) };

            Controls.AddRange(new Control[] { label, textBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public static InputBoxFormResult Show(string prompt, string title, string defaultValue)
        {
            using (InputBoxForm form = new InputBoxForm(prompt, title, defaultValue))
            {
                InputBoxFormResult result = new InputBoxFormResult();
                result.OK = form.ShowDialog() == DialogResult.OK;
                result.Text = form.textBox.Text;
                return result;
            }
        }
    }
}

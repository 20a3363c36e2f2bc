using System.Drawing;
using System.Windows.Forms;
using ArchsimLib;
using ShoeboxerLib;

namespace Shoeboxer
{
    /// <summary>
    /// The Group Buildings settings window: ShoeboxerLib's building editor with OK and Cancel. OK
    /// writes the edits into the builder's settings object; Cancel leaves it unchanged.
    /// </summary>
    public class SB_BuilderParamInput : Form
    {
        public SB_BuilderParamInput(ref BuilderSettingsContainer setCont, Library library)
        {
            var settings = setCont;
            var editor = new userControlBuilding { Dock = DockStyle.Fill };
            editor.setSettings(settings, library);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => editor.getSettings(ref settings);
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(editor);
            Controls.Add(bar);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = "Building settings";
            ClientSize = new Size(435, 571);
        }
    }
}

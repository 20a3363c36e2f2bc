/*
 * Shows an always-on-top tool window with one progress bar, which callers advance in ten steps
 * with UpdateBar and dismiss with TryClose.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ShoeboxerLib
{
    public class OutForm2 : Form
    {
        private IContainer components;
        public ProgressBar progressBar1;

        public OutForm2()
        {
            this.InitializeComponent();
            // The range is set after InitializeComponent because that call creates progressBar1.
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = 10;
        }

        private void OutForm_Load(object sender, EventArgs e)
        {
        }

        public void UpdateBar()
        {
            // With the range 0 to 10, the eleventh call finds Value at 10 and returns.
            if (this.progressBar1.Value >= this.progressBar1.Maximum)
                return;
            ++this.progressBar1.Value;
            // This decrement and the next increment cancel out, so each call raises Value by one.
            --this.progressBar1.Value;
            ++this.progressBar1.Value;
        }

        public void TryClose()
        {
            try
            {
                // Any exception from Close is swallowed.
                this.Close();
            }
            catch
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OutForm2));
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();
            this.progressBar1.AccessibleDescription = "";
            this.progressBar1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.progressBar1.Location = new Point(0, 0);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new Size(346, 28);
            this.progressBar1.TabIndex = 0;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(346, 28);
            this.Controls.Add((Control)this.progressBar1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Name = nameof(OutForm2);
            this.Text = "Simulation Running...";
            this.TopMost = true;
            this.Load += new EventHandler(this.OutForm_Load);
            this.ResumeLayout(false);
        }
    }
}

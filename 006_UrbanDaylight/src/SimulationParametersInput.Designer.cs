namespace UrbanDaylight
{
    partial class SimulationParametersInput
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.button_PARAMOK = new System.Windows.Forms.Button();
            this.groupBoxRadParams = new System.Windows.Forms.GroupBox();
            this.label_AR = new System.Windows.Forms.Label();
            this.textBox_AR = new System.Windows.Forms.TextBox();
            this.label_AS = new System.Windows.Forms.Label();
            this.label_AD = new System.Windows.Forms.Label();
            this.textBox_AS = new System.Windows.Forms.TextBox();
            this.textBox_AD = new System.Windows.Forms.TextBox();
            this.label_AA = new System.Windows.Forms.Label();
            this.label_AB = new System.Windows.Forms.Label();
            this.textBox_AA = new System.Windows.Forms.TextBox();
            this.textBox_AB = new System.Windows.Forms.TextBox();
            this.groupBoxSimParams = new System.Windows.Forms.GroupBox();
            this.label_STOP = new System.Windows.Forms.Label();
            this.label_START = new System.Windows.Forms.Label();
            this.textBox_STOP = new System.Windows.Forms.TextBox();
            this.textBox_START = new System.Windows.Forms.TextBox();
            this.groupBoxSteps = new System.Windows.Forms.GroupBox();
            this.checkBoxLockSolver = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.groupBoxClimate = new System.Windows.Forms.GroupBox();
            this.textBoxWeatherPath = new System.Windows.Forms.TextBox();
            this.label_Reset = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxProjDir = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBoxRadParams.SuspendLayout();
            this.groupBoxSimParams.SuspendLayout();
            this.groupBoxSteps.SuspendLayout();
            this.groupBoxClimate.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_PARAMOK
            // 
            this.button_PARAMOK.Location = new System.Drawing.Point(13, 447);
            this.button_PARAMOK.Name = "button_PARAMOK";
            this.button_PARAMOK.Size = new System.Drawing.Size(243, 28);
            this.button_PARAMOK.TabIndex = 88;
            this.button_PARAMOK.Text = "OK";
            this.button_PARAMOK.UseVisualStyleBackColor = true;
            this.button_PARAMOK.Click += new System.EventHandler(this.button_PARAMOK_Click);
            // 
            // groupBoxRadParams
            // 
            this.groupBoxRadParams.Controls.Add(this.label_AR);
            this.groupBoxRadParams.Controls.Add(this.textBox_AR);
            this.groupBoxRadParams.Controls.Add(this.label_AS);
            this.groupBoxRadParams.Controls.Add(this.label_AD);
            this.groupBoxRadParams.Controls.Add(this.textBox_AS);
            this.groupBoxRadParams.Controls.Add(this.textBox_AD);
            this.groupBoxRadParams.Controls.Add(this.label_AA);
            this.groupBoxRadParams.Controls.Add(this.label_AB);
            this.groupBoxRadParams.Controls.Add(this.textBox_AA);
            this.groupBoxRadParams.Controls.Add(this.textBox_AB);
            this.groupBoxRadParams.Location = new System.Drawing.Point(12, 210);
            this.groupBoxRadParams.Name = "groupBoxRadParams";
            this.groupBoxRadParams.Size = new System.Drawing.Size(244, 161);
            this.groupBoxRadParams.TabIndex = 137;
            this.groupBoxRadParams.TabStop = false;
            this.groupBoxRadParams.Text = "Radiance Prameters";
            // 
            // label_AR
            // 
            this.label_AR.AutoSize = true;
            this.label_AR.Location = new System.Drawing.Point(201, 100);
            this.label_AR.Name = "label_AR";
            this.label_AR.Size = new System.Drawing.Size(22, 14);
            this.label_AR.TabIndex = 140;
            this.label_AR.Text = "AR";
            // 
            // textBox_AR
            // 
            this.textBox_AR.Location = new System.Drawing.Point(11, 100);
            this.textBox_AR.Name = "textBox_AR";
            this.textBox_AR.Size = new System.Drawing.Size(107, 20);
            this.textBox_AR.TabIndex = 139;
            this.textBox_AR.Text = "256";
            // 
            // label_AS
            // 
            this.label_AS.AutoSize = true;
            this.label_AS.Location = new System.Drawing.Point(202, 76);
            this.label_AS.Name = "label_AS";
            this.label_AS.Size = new System.Drawing.Size(22, 14);
            this.label_AS.TabIndex = 138;
            this.label_AS.Text = "AS";
            // 
            // label_AD
            // 
            this.label_AD.AutoSize = true;
            this.label_AD.Location = new System.Drawing.Point(201, 50);
            this.label_AD.Name = "label_AD";
            this.label_AD.Size = new System.Drawing.Size(22, 14);
            this.label_AD.TabIndex = 137;
            this.label_AD.Text = "AD";
            // 
            // textBox_AS
            // 
            this.textBox_AS.Location = new System.Drawing.Point(11, 76);
            this.textBox_AS.Name = "textBox_AS";
            this.textBox_AS.Size = new System.Drawing.Size(107, 20);
            this.textBox_AS.TabIndex = 136;
            this.textBox_AS.Text = "512";
            // 
            // textBox_AD
            // 
            this.textBox_AD.Location = new System.Drawing.Point(11, 50);
            this.textBox_AD.Name = "textBox_AD";
            this.textBox_AD.Size = new System.Drawing.Size(107, 20);
            this.textBox_AD.TabIndex = 135;
            this.textBox_AD.Text = "1024";
            // 
            // label_AA
            // 
            this.label_AA.AutoSize = true;
            this.label_AA.Location = new System.Drawing.Point(202, 125);
            this.label_AA.Name = "label_AA";
            this.label_AA.Size = new System.Drawing.Size(23, 14);
            this.label_AA.TabIndex = 134;
            this.label_AA.Text = "AA";
            // 
            // label_AB
            // 
            this.label_AB.AutoSize = true;
            this.label_AB.Location = new System.Drawing.Point(202, 26);
            this.label_AB.Name = "label_AB";
            this.label_AB.Size = new System.Drawing.Size(22, 14);
            this.label_AB.TabIndex = 133;
            this.label_AB.Text = "AB";
            // 
            // textBox_AA
            // 
            this.textBox_AA.Location = new System.Drawing.Point(11, 125);
            this.textBox_AA.Name = "textBox_AA";
            this.textBox_AA.Size = new System.Drawing.Size(107, 20);
            this.textBox_AA.TabIndex = 132;
            this.textBox_AA.Text = "0.2";
            // 
            // textBox_AB
            // 
            this.textBox_AB.Location = new System.Drawing.Point(11, 26);
            this.textBox_AB.Name = "textBox_AB";
            this.textBox_AB.Size = new System.Drawing.Size(107, 20);
            this.textBox_AB.TabIndex = 131;
            this.textBox_AB.Text = "3";
            // 
            // groupBoxSimParams
            // 
            this.groupBoxSimParams.Controls.Add(this.label_STOP);
            this.groupBoxSimParams.Controls.Add(this.label_START);
            this.groupBoxSimParams.Controls.Add(this.textBox_STOP);
            this.groupBoxSimParams.Controls.Add(this.textBox_START);
            this.groupBoxSimParams.Location = new System.Drawing.Point(12, 124);
            this.groupBoxSimParams.Name = "groupBoxSimParams";
            this.groupBoxSimParams.Size = new System.Drawing.Size(244, 86);
            this.groupBoxSimParams.TabIndex = 138;
            this.groupBoxSimParams.TabStop = false;
            this.groupBoxSimParams.Text = "Simulation Parameters";
            // 
            // label_STOP
            // 
            this.label_STOP.AutoSize = true;
            this.label_STOP.Location = new System.Drawing.Point(185, 53);
            this.label_STOP.Name = "label_STOP";
            this.label_STOP.Size = new System.Drawing.Size(34, 14);
            this.label_STOP.TabIndex = 126;
            this.label_STOP.Text = "STOP";
            // 
            // label_START
            // 
            this.label_START.AutoSize = true;
            this.label_START.Location = new System.Drawing.Point(181, 27);
            this.label_START.Name = "label_START";
            this.label_START.Size = new System.Drawing.Size(40, 14);
            this.label_START.TabIndex = 125;
            this.label_START.Text = "START";
            // 
            // textBox_STOP
            // 
            this.textBox_STOP.Location = new System.Drawing.Point(11, 51);
            this.textBox_STOP.Name = "textBox_STOP";
            this.textBox_STOP.Size = new System.Drawing.Size(107, 20);
            this.textBox_STOP.TabIndex = 124;
            this.textBox_STOP.Text = "8760";
            // 
            // textBox_START
            // 
            this.textBox_START.Location = new System.Drawing.Point(11, 25);
            this.textBox_START.Name = "textBox_START";
            this.textBox_START.Size = new System.Drawing.Size(107, 20);
            this.textBox_START.TabIndex = 123;
            this.textBox_START.Text = "0";
            // 
            // groupBoxSteps
            // 
            this.groupBoxSteps.Controls.Add(this.checkBoxLockSolver);
            this.groupBoxSteps.Controls.Add(this.checkBox3);
            this.groupBoxSteps.Controls.Add(this.checkBox2);
            this.groupBoxSteps.Controls.Add(this.checkBox1);
            this.groupBoxSteps.Location = new System.Drawing.Point(12, 370);
            this.groupBoxSteps.Name = "groupBoxSteps";
            this.groupBoxSteps.Size = new System.Drawing.Size(244, 71);
            this.groupBoxSteps.TabIndex = 139;
            this.groupBoxSteps.TabStop = false;
            this.groupBoxSteps.Text = "Simulation Steps";
            // 
            // checkBoxLockSolver
            // 
            this.checkBoxLockSolver.AutoSize = true;
            this.checkBoxLockSolver.Location = new System.Drawing.Point(12, 47);
            this.checkBoxLockSolver.Name = "checkBoxLockSolver";
            this.checkBoxLockSolver.Size = new System.Drawing.Size(174, 18);
            this.checkBoxLockSolver.TabIndex = 138;
            this.checkBoxLockSolver.Text = "Lock interface while simulating";
            this.checkBoxLockSolver.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new System.Drawing.Point(154, 23);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new System.Drawing.Size(62, 18);
            this.checkBox3.TabIndex = 137;
            this.checkBox3.Text = "Impulse";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new System.Drawing.Point(80, 23);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(58, 18);
            this.checkBox2.TabIndex = 136;
            this.checkBox2.Text = "Rtrace";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(12, 23);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(48, 18);
            this.checkBox1.TabIndex = 135;
            this.checkBox1.Text = "Files";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // groupBoxClimate
            // 
            this.groupBoxClimate.Controls.Add(this.textBoxWeatherPath);
            this.groupBoxClimate.Location = new System.Drawing.Point(12, 66);
            this.groupBoxClimate.Name = "groupBoxClimate";
            this.groupBoxClimate.Size = new System.Drawing.Size(244, 57);
            this.groupBoxClimate.TabIndex = 140;
            this.groupBoxClimate.TabStop = false;
            this.groupBoxClimate.Text = "Climate Data";
            // 
            // textBoxWeatherPath
            // 
            this.textBoxWeatherPath.Location = new System.Drawing.Point(6, 21);
            this.textBoxWeatherPath.Name = "textBoxWeatherPath";
            this.textBoxWeatherPath.Size = new System.Drawing.Size(232, 20);
            this.textBoxWeatherPath.TabIndex = 137;
            this.textBoxWeatherPath.Click += new System.EventHandler(this.textBox1_Click);
            this.textBoxWeatherPath.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // label_Reset
            // 
            this.label_Reset.AutoSize = true;
            this.label_Reset.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.label_Reset.Location = new System.Drawing.Point(208, 406);
            this.label_Reset.Name = "label_Reset";
            this.label_Reset.Size = new System.Drawing.Size(0, 14);
            this.label_Reset.TabIndex = 142;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.textBoxProjDir);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(244, 51);
            this.groupBox1.TabIndex = 142;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Project Directory";
            // 
            // textBoxProjDir
            // 
            this.textBoxProjDir.Location = new System.Drawing.Point(6, 20);
            this.textBoxProjDir.Name = "textBoxProjDir";
            this.textBoxProjDir.Size = new System.Drawing.Size(232, 20);
            this.textBoxProjDir.TabIndex = 124;
            this.textBoxProjDir.Text = "C:\\UD\\temp";
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "EPW files|*.epw";
            // 
            // SimulationParametersInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 486);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_Reset);
            this.Controls.Add(this.groupBoxClimate);
            this.Controls.Add(this.groupBoxSteps);
            this.Controls.Add(this.groupBoxSimParams);
            this.Controls.Add(this.groupBoxRadParams);
            this.Controls.Add(this.button_PARAMOK);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "SimulationParametersInput";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.SimulationParametersInput_Load);
            this.groupBoxRadParams.ResumeLayout(false);
            this.groupBoxRadParams.PerformLayout();
            this.groupBoxSimParams.ResumeLayout(false);
            this.groupBoxSimParams.PerformLayout();
            this.groupBoxSteps.ResumeLayout(false);
            this.groupBoxSteps.PerformLayout();
            this.groupBoxClimate.ResumeLayout(false);
            this.groupBoxClimate.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button button_PARAMOK;
        private System.Windows.Forms.GroupBox groupBoxRadParams;
        private System.Windows.Forms.Label label_AR;
        private System.Windows.Forms.TextBox textBox_AR;
        private System.Windows.Forms.Label label_AS;
        private System.Windows.Forms.Label label_AD;
        private System.Windows.Forms.TextBox textBox_AS;
        private System.Windows.Forms.TextBox textBox_AD;
        private System.Windows.Forms.Label label_AA;
        private System.Windows.Forms.Label label_AB;
        private System.Windows.Forms.TextBox textBox_AA;
        private System.Windows.Forms.TextBox textBox_AB;
        private System.Windows.Forms.GroupBox groupBoxSimParams;
        private System.Windows.Forms.GroupBox groupBoxSteps;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.Label label_STOP;
        private System.Windows.Forms.Label label_START;
        private System.Windows.Forms.TextBox textBox_STOP;
        private System.Windows.Forms.TextBox textBox_START;
        private System.Windows.Forms.GroupBox groupBoxClimate;
        private System.Windows.Forms.Label label_Reset;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxProjDir;
        private System.Windows.Forms.CheckBox checkBoxLockSolver;
        private System.Windows.Forms.TextBox textBoxWeatherPath;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}

namespace UrbanDaylight
{
    partial class OutdoorSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button_PARAMOK = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_SENOFF = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_RADRES = new System.Windows.Forms.TextBox();
            this.label_ENVR = new System.Windows.Forms.Label();
            this.textBox_MESHRES = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxTCOLD = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxTHOT = new System.Windows.Forms.TextBox();
            this.label_STOP = new System.Windows.Forms.Label();
            this.label_START = new System.Windows.Forms.Label();
            this.textBox_STOP = new System.Windows.Forms.TextBox();
            this.textBox_START = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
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
            this.groupBoxClimate = new System.Windows.Forms.GroupBox();
            this.textBoxWeatherPath = new System.Windows.Forms.TextBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.textBoxProjDir = new System.Windows.Forms.TextBox();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBoxClimate.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_PARAMOK
            // 
            this.button_PARAMOK.Location = new System.Drawing.Point(12, 473);
            this.button_PARAMOK.Name = "button_PARAMOK";
            this.button_PARAMOK.Size = new System.Drawing.Size(244, 28);
            this.button_PARAMOK.TabIndex = 78;
            this.button_PARAMOK.Text = "OK";
            this.button_PARAMOK.UseVisualStyleBackColor = true;
            this.button_PARAMOK.Click += new System.EventHandler(this.button_PARAMOK_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.textBox_SENOFF);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBox_RADRES);
            this.groupBox1.Controls.Add(this.label_ENVR);
            this.groupBox1.Controls.Add(this.textBox_MESHRES);
            this.groupBox1.Location = new System.Drawing.Point(12, 128);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(244, 93);
            this.groupBox1.TabIndex = 83;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Geometry";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(170, 69);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 88;
            this.label2.Text = "Sensor Ofset";
            // 
            // textBox_SENOFF
            // 
            this.textBox_SENOFF.Location = new System.Drawing.Point(9, 64);
            this.textBox_SENOFF.Margin = new System.Windows.Forms.Padding(2);
            this.textBox_SENOFF.Name = "textBox_SENOFF";
            this.textBox_SENOFF.Size = new System.Drawing.Size(38, 20);
            this.textBox_SENOFF.TabIndex = 87;
            this.textBox_SENOFF.Text = "1";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(158, 45);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 13);
            this.label1.TabIndex = 86;
            this.label1.Text = "Rad Resolution";
            // 
            // textBox_RADRES
            // 
            this.textBox_RADRES.Location = new System.Drawing.Point(9, 41);
            this.textBox_RADRES.Margin = new System.Windows.Forms.Padding(2);
            this.textBox_RADRES.Name = "textBox_RADRES";
            this.textBox_RADRES.Size = new System.Drawing.Size(38, 20);
            this.textBox_RADRES.TabIndex = 85;
            this.textBox_RADRES.Text = "0";
            // 
            // label_ENVR
            // 
            this.label_ENVR.AutoSize = true;
            this.label_ENVR.Location = new System.Drawing.Point(152, 22);
            this.label_ENVR.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label_ENVR.Name = "label_ENVR";
            this.label_ENVR.Size = new System.Drawing.Size(86, 13);
            this.label_ENVR.TabIndex = 84;
            this.label_ENVR.Text = "Mesh Resolution";
            // 
            // textBox_MESHRES
            // 
            this.textBox_MESHRES.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBox_MESHRES.Location = new System.Drawing.Point(9, 18);
            this.textBox_MESHRES.Margin = new System.Windows.Forms.Padding(2);
            this.textBox_MESHRES.Name = "textBox_MESHRES";
            this.textBox_MESHRES.Size = new System.Drawing.Size(38, 22);
            this.textBox_MESHRES.TabIndex = 83;
            this.textBox_MESHRES.Text = "2";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.textBoxTCOLD);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxTHOT);
            this.groupBox2.Controls.Add(this.label_STOP);
            this.groupBox2.Controls.Add(this.label_START);
            this.groupBox2.Controls.Add(this.textBox_STOP);
            this.groupBox2.Controls.Add(this.textBox_START);
            this.groupBox2.Location = new System.Drawing.Point(12, 232);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox2.Size = new System.Drawing.Size(244, 105);
            this.groupBox2.TabIndex = 84;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Time Frame";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(200, 81);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(38, 13);
            this.label4.TabIndex = 75;
            this.label4.Text = "T Cold";
            // 
            // textBoxTCOLD
            // 
            this.textBoxTCOLD.Location = new System.Drawing.Point(9, 81);
            this.textBoxTCOLD.Name = "textBoxTCOLD";
            this.textBoxTCOLD.Size = new System.Drawing.Size(38, 20);
            this.textBoxTCOLD.TabIndex = 74;
            this.textBoxTCOLD.Text = "8760";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(204, 60);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(34, 13);
            this.label3.TabIndex = 73;
            this.label3.Text = "T Hot";
            // 
            // textBoxTHOT
            // 
            this.textBoxTHOT.Location = new System.Drawing.Point(9, 59);
            this.textBoxTHOT.Name = "textBoxTHOT";
            this.textBoxTHOT.Size = new System.Drawing.Size(38, 20);
            this.textBoxTHOT.TabIndex = 72;
            this.textBoxTHOT.Text = "8760";
            // 
            // label_STOP
            // 
            this.label_STOP.AutoSize = true;
            this.label_STOP.Location = new System.Drawing.Point(209, 39);
            this.label_STOP.Name = "label_STOP";
            this.label_STOP.Size = new System.Drawing.Size(29, 13);
            this.label_STOP.TabIndex = 71;
            this.label_STOP.Text = "Stop";
            // 
            // label_START
            // 
            this.label_START.AutoSize = true;
            this.label_START.Location = new System.Drawing.Point(209, 18);
            this.label_START.Name = "label_START";
            this.label_START.Size = new System.Drawing.Size(29, 13);
            this.label_START.TabIndex = 70;
            this.label_START.Text = "Start";
            // 
            // textBox_STOP
            // 
            this.textBox_STOP.Location = new System.Drawing.Point(9, 37);
            this.textBox_STOP.Name = "textBox_STOP";
            this.textBox_STOP.Size = new System.Drawing.Size(38, 20);
            this.textBox_STOP.TabIndex = 69;
            this.textBox_STOP.Text = "8760";
            // 
            // textBox_START
            // 
            this.textBox_START.Location = new System.Drawing.Point(9, 15);
            this.textBox_START.Name = "textBox_START";
            this.textBox_START.Size = new System.Drawing.Size(38, 20);
            this.textBox_START.TabIndex = 68;
            this.textBox_START.Text = "0";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label_AR);
            this.groupBox3.Controls.Add(this.textBox_AR);
            this.groupBox3.Controls.Add(this.label_AS);
            this.groupBox3.Controls.Add(this.label_AD);
            this.groupBox3.Controls.Add(this.textBox_AS);
            this.groupBox3.Controls.Add(this.textBox_AD);
            this.groupBox3.Controls.Add(this.label_AA);
            this.groupBox3.Controls.Add(this.label_AB);
            this.groupBox3.Controls.Add(this.textBox_AA);
            this.groupBox3.Controls.Add(this.textBox_AB);
            this.groupBox3.Location = new System.Drawing.Point(12, 341);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox3.Size = new System.Drawing.Size(244, 127);
            this.groupBox3.TabIndex = 85;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Radiance Parameters";
            // 
            // label_AR
            // 
            this.label_AR.AutoSize = true;
            this.label_AR.Location = new System.Drawing.Point(212, 80);
            this.label_AR.Name = "label_AR";
            this.label_AR.Size = new System.Drawing.Size(22, 13);
            this.label_AR.TabIndex = 87;
            this.label_AR.Text = "AR";
            // 
            // textBox_AR
            // 
            this.textBox_AR.Location = new System.Drawing.Point(9, 79);
            this.textBox_AR.Name = "textBox_AR";
            this.textBox_AR.Size = new System.Drawing.Size(38, 20);
            this.textBox_AR.TabIndex = 86;
            this.textBox_AR.Text = "256";
            // 
            // label_AS
            // 
            this.label_AS.AutoSize = true;
            this.label_AS.Location = new System.Drawing.Point(213, 60);
            this.label_AS.Name = "label_AS";
            this.label_AS.Size = new System.Drawing.Size(21, 13);
            this.label_AS.TabIndex = 85;
            this.label_AS.Text = "AS";
            // 
            // label_AD
            // 
            this.label_AD.AutoSize = true;
            this.label_AD.Location = new System.Drawing.Point(212, 41);
            this.label_AD.Name = "label_AD";
            this.label_AD.Size = new System.Drawing.Size(22, 13);
            this.label_AD.TabIndex = 84;
            this.label_AD.Text = "AD";
            // 
            // textBox_AS
            // 
            this.textBox_AS.Location = new System.Drawing.Point(9, 58);
            this.textBox_AS.Name = "textBox_AS";
            this.textBox_AS.Size = new System.Drawing.Size(38, 20);
            this.textBox_AS.TabIndex = 83;
            this.textBox_AS.Text = "512";
            // 
            // textBox_AD
            // 
            this.textBox_AD.Location = new System.Drawing.Point(9, 38);
            this.textBox_AD.Name = "textBox_AD";
            this.textBox_AD.Size = new System.Drawing.Size(38, 20);
            this.textBox_AD.TabIndex = 82;
            this.textBox_AD.Text = "1024";
            // 
            // label_AA
            // 
            this.label_AA.AutoSize = true;
            this.label_AA.Location = new System.Drawing.Point(213, 99);
            this.label_AA.Name = "label_AA";
            this.label_AA.Size = new System.Drawing.Size(21, 13);
            this.label_AA.TabIndex = 81;
            this.label_AA.Text = "AA";
            // 
            // label_AB
            // 
            this.label_AB.AutoSize = true;
            this.label_AB.Location = new System.Drawing.Point(213, 21);
            this.label_AB.Name = "label_AB";
            this.label_AB.Size = new System.Drawing.Size(21, 13);
            this.label_AB.TabIndex = 80;
            this.label_AB.Text = "AB";
            // 
            // textBox_AA
            // 
            this.textBox_AA.Location = new System.Drawing.Point(9, 99);
            this.textBox_AA.Name = "textBox_AA";
            this.textBox_AA.Size = new System.Drawing.Size(38, 20);
            this.textBox_AA.TabIndex = 79;
            this.textBox_AA.Text = "0.2";
            // 
            // textBox_AB
            // 
            this.textBox_AB.Location = new System.Drawing.Point(9, 18);
            this.textBox_AB.Name = "textBox_AB";
            this.textBox_AB.Size = new System.Drawing.Size(38, 20);
            this.textBox_AB.TabIndex = 78;
            this.textBox_AB.Text = "8";
            // 
            // groupBoxClimate
            // 
            this.groupBoxClimate.Controls.Add(this.textBoxWeatherPath);
            this.groupBoxClimate.Location = new System.Drawing.Point(12, 66);
            this.groupBoxClimate.Name = "groupBoxClimate";
            this.groupBoxClimate.Size = new System.Drawing.Size(244, 57);
            this.groupBoxClimate.TabIndex = 143;
            this.groupBoxClimate.TabStop = false;
            this.groupBoxClimate.Text = "Climate Data";
            // 
            // textBoxWeatherPath
            // 
            this.textBoxWeatherPath.Location = new System.Drawing.Point(6, 19);
            this.textBoxWeatherPath.Name = "textBoxWeatherPath";
            this.textBoxWeatherPath.Size = new System.Drawing.Size(232, 20);
            this.textBoxWeatherPath.TabIndex = 137;
            this.textBoxWeatherPath.Click += new System.EventHandler(this.textBox1_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.textBoxProjDir);
            this.groupBox4.Location = new System.Drawing.Point(12, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(244, 51);
            this.groupBox4.TabIndex = 144;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Project Directory";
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
            // OutdoorSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 513);
            this.Controls.Add(this.groupBoxClimate);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.button_PARAMOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "OutdoorSettingsForm";
            this.Text = "Outdoor Settings";
            this.Load += new System.EventHandler(this.OutdoorSettingsForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBoxClimate.ResumeLayout(false);
            this.groupBoxClimate.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button button_PARAMOK;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_SENOFF;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_RADRES;
        private System.Windows.Forms.Label label_ENVR;
        private System.Windows.Forms.TextBox textBox_MESHRES;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label_STOP;
        private System.Windows.Forms.Label label_START;
        private System.Windows.Forms.TextBox textBox_STOP;
        private System.Windows.Forms.TextBox textBox_START;
        private System.Windows.Forms.GroupBox groupBox3;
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
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxTHOT;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxTCOLD;
        private System.Windows.Forms.GroupBox groupBoxClimate;
        private System.Windows.Forms.TextBox textBoxWeatherPath;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox textBoxProjDir;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
    }
}

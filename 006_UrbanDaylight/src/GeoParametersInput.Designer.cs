namespace UrbanDaylight
{
    partial class GeoParametersInput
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeoParametersInput));
            this.button_PARAMOK = new System.Windows.Forms.Button();
            this.tabPageBuilding = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBox_WWRW = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_WWRE = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_WWRS = new System.Windows.Forms.TextBox();
            this.checkBox_F2F_strict = new System.Windows.Forms.CheckBox();
            this.label_RADPARAMS = new System.Windows.Forms.Label();
            this.label_WWR = new System.Windows.Forms.Label();
            this.label_F2F = new System.Windows.Forms.Label();
            this.textBox_WWRN = new System.Windows.Forms.TextBox();
            this.textBox_F2F = new System.Windows.Forms.TextBox();
            this.tabControlBuilder = new System.Windows.Forms.TabControl();
            this.tabPageDaylight = new System.Windows.Forms.TabPage();
            this.comboBoxOCCschedule = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.textBox_LUXMAX = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.textBox_LUXTARGET = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label_BLSC = new System.Windows.Forms.Label();
            this.label_BLND = new System.Windows.Forms.Label();
            this.textBox_BLSC = new System.Windows.Forms.TextBox();
            this.textBox_BLND = new System.Windows.Forms.TextBox();
            this.tabPageMeshing = new System.Windows.Forms.TabPage();
            this.label_SIMPARAM = new System.Windows.Forms.Label();
            this.label_FLRR = new System.Windows.Forms.Label();
            this.label_ENVRS = new System.Windows.Forms.Label();
            this.textBox_FLRR = new System.Windows.Forms.TextBox();
            this.textBox_ENVRS = new System.Windows.Forms.TextBox();
            this.label_ENVR = new System.Windows.Forms.Label();
            this.textBox_ENVR = new System.Windows.Forms.TextBox();
            this.tabPageBuilding.SuspendLayout();
            this.tabControlBuilder.SuspendLayout();
            this.tabPageDaylight.SuspendLayout();
            this.tabPageMeshing.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_PARAMOK
            // 
            this.button_PARAMOK.Location = new System.Drawing.Point(1, 335);
            this.button_PARAMOK.Name = "button_PARAMOK";
            this.button_PARAMOK.Size = new System.Drawing.Size(337, 32);
            this.button_PARAMOK.TabIndex = 3;
            this.button_PARAMOK.Text = "OK";
            this.button_PARAMOK.UseVisualStyleBackColor = true;
            this.button_PARAMOK.Click += new System.EventHandler(this.button_PARAMOK_Click);
            // 
            // tabPageBuilding
            // 
            this.tabPageBuilding.Controls.Add(this.label4);
            this.tabPageBuilding.Controls.Add(this.label3);
            this.tabPageBuilding.Controls.Add(this.textBox_WWRW);
            this.tabPageBuilding.Controls.Add(this.label2);
            this.tabPageBuilding.Controls.Add(this.textBox_WWRE);
            this.tabPageBuilding.Controls.Add(this.label1);
            this.tabPageBuilding.Controls.Add(this.textBox_WWRS);
            this.tabPageBuilding.Controls.Add(this.checkBox_F2F_strict);
            this.tabPageBuilding.Controls.Add(this.label_RADPARAMS);
            this.tabPageBuilding.Controls.Add(this.label_WWR);
            this.tabPageBuilding.Controls.Add(this.label_F2F);
            this.tabPageBuilding.Controls.Add(this.textBox_WWRN);
            this.tabPageBuilding.Controls.Add(this.textBox_F2F);
            this.tabPageBuilding.Location = new System.Drawing.Point(4, 23);
            this.tabPageBuilding.Name = "tabPageBuilding";
            this.tabPageBuilding.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageBuilding.Size = new System.Drawing.Size(329, 303);
            this.tabPageBuilding.TabIndex = 0;
            this.tabPageBuilding.Text = "Building";
            this.tabPageBuilding.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(20, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(89, 14);
            this.label4.TabIndex = 59;
            this.label4.Text = "Floor Subdivision";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(77, 218);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 14);
            this.label3.TabIndex = 58;
            this.label3.Text = "West";
            // 
            // textBox_WWRW
            // 
            this.textBox_WWRW.Location = new System.Drawing.Point(18, 216);
            this.textBox_WWRW.Name = "textBox_WWRW";
            this.textBox_WWRW.Size = new System.Drawing.Size(48, 20);
            this.textBox_WWRW.TabIndex = 57;
            this.textBox_WWRW.Text = "1.0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(77, 190);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(28, 14);
            this.label2.TabIndex = 56;
            this.label2.Text = "East";
            // 
            // textBox_WWRE
            // 
            this.textBox_WWRE.Location = new System.Drawing.Point(18, 188);
            this.textBox_WWRE.Name = "textBox_WWRE";
            this.textBox_WWRE.Size = new System.Drawing.Size(48, 20);
            this.textBox_WWRE.TabIndex = 55;
            this.textBox_WWRE.Text = "1.0";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(77, 162);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 14);
            this.label1.TabIndex = 54;
            this.label1.Text = "South";
            // 
            // textBox_WWRS
            // 
            this.textBox_WWRS.Location = new System.Drawing.Point(18, 160);
            this.textBox_WWRS.Name = "textBox_WWRS";
            this.textBox_WWRS.Size = new System.Drawing.Size(48, 20);
            this.textBox_WWRS.TabIndex = 53;
            this.textBox_WWRS.Text = "1.0";
            // 
            // checkBox_F2F_strict
            // 
            this.checkBox_F2F_strict.AutoSize = true;
            this.checkBox_F2F_strict.Location = new System.Drawing.Point(24, 77);
            this.checkBox_F2F_strict.Name = "checkBox_F2F_strict";
            this.checkBox_F2F_strict.Size = new System.Drawing.Size(74, 18);
            this.checkBox_F2F_strict.TabIndex = 48;
            this.checkBox_F2F_strict.Text = "F2F_strict";
            this.checkBox_F2F_strict.UseVisualStyleBackColor = true;
            // 
            // label_RADPARAMS
            // 
            this.label_RADPARAMS.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_RADPARAMS.AutoSize = true;
            this.label_RADPARAMS.Location = new System.Drawing.Point(20, 106);
            this.label_RADPARAMS.Name = "label_RADPARAMS";
            this.label_RADPARAMS.Size = new System.Drawing.Size(119, 14);
            this.label_RADPARAMS.TabIndex = 46;
            this.label_RADPARAMS.Text = "Facade Opening Ratios";
            // 
            // label_WWR
            // 
            this.label_WWR.AutoSize = true;
            this.label_WWR.Location = new System.Drawing.Point(77, 134);
            this.label_WWR.Name = "label_WWR";
            this.label_WWR.Size = new System.Drawing.Size(33, 14);
            this.label_WWR.TabIndex = 45;
            this.label_WWR.Text = "North";
            // 
            // label_F2F
            // 
            this.label_F2F.AutoSize = true;
            this.label_F2F.Location = new System.Drawing.Point(77, 50);
            this.label_F2F.Name = "label_F2F";
            this.label_F2F.Size = new System.Drawing.Size(106, 14);
            this.label_F2F.TabIndex = 44;
            this.label_F2F.Text = "Floor2Floor Distance";
            // 
            // textBox_WWRN
            // 
            this.textBox_WWRN.Location = new System.Drawing.Point(18, 132);
            this.textBox_WWRN.Name = "textBox_WWRN";
            this.textBox_WWRN.Size = new System.Drawing.Size(48, 20);
            this.textBox_WWRN.TabIndex = 41;
            this.textBox_WWRN.Text = "1.0";
            // 
            // textBox_F2F
            // 
            this.textBox_F2F.Location = new System.Drawing.Point(22, 47);
            this.textBox_F2F.Name = "textBox_F2F";
            this.textBox_F2F.Size = new System.Drawing.Size(49, 20);
            this.textBox_F2F.TabIndex = 40;
            this.textBox_F2F.Text = "3.0";
            // 
            // tabControlBuilder
            // 
            this.tabControlBuilder.Controls.Add(this.tabPageBuilding);
            this.tabControlBuilder.Controls.Add(this.tabPageDaylight);
            this.tabControlBuilder.Controls.Add(this.tabPageMeshing);
            this.tabControlBuilder.Location = new System.Drawing.Point(1, 3);
            this.tabControlBuilder.Name = "tabControlBuilder";
            this.tabControlBuilder.SelectedIndex = 0;
            this.tabControlBuilder.Size = new System.Drawing.Size(337, 330);
            this.tabControlBuilder.TabIndex = 36;
            // 
            // tabPageDaylight
            // 
            this.tabPageDaylight.Controls.Add(this.comboBoxOCCschedule);
            this.tabPageDaylight.Controls.Add(this.label9);
            this.tabPageDaylight.Controls.Add(this.label10);
            this.tabPageDaylight.Controls.Add(this.textBox_LUXMAX);
            this.tabPageDaylight.Controls.Add(this.label6);
            this.tabPageDaylight.Controls.Add(this.label8);
            this.tabPageDaylight.Controls.Add(this.textBox_LUXTARGET);
            this.tabPageDaylight.Controls.Add(this.label5);
            this.tabPageDaylight.Controls.Add(this.label_BLSC);
            this.tabPageDaylight.Controls.Add(this.label_BLND);
            this.tabPageDaylight.Controls.Add(this.textBox_BLSC);
            this.tabPageDaylight.Controls.Add(this.textBox_BLND);
            this.tabPageDaylight.Location = new System.Drawing.Point(4, 23);
            this.tabPageDaylight.Name = "tabPageDaylight";
            this.tabPageDaylight.Size = new System.Drawing.Size(329, 303);
            this.tabPageDaylight.TabIndex = 3;
            this.tabPageDaylight.Text = "Daylight";
            this.tabPageDaylight.UseVisualStyleBackColor = true;
            // 
            // comboBoxOCCschedule
            // 
            this.comboBoxOCCschedule.FormattingEnabled = true;
            this.comboBoxOCCschedule.Location = new System.Drawing.Point(10, 267);
            this.comboBoxOCCschedule.Name = "comboBoxOCCschedule";
            this.comboBoxOCCschedule.Size = new System.Drawing.Size(314, 22);
            this.comboBoxOCCschedule.TabIndex = 84;
            // 
            // label9
            // 
            this.label9.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(8, 239);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(75, 14);
            this.label9.TabIndex = 83;
            this.label9.Text = "Occ Schedule";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(80, 71);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(120, 14);
            this.label10.TabIndex = 82;
            this.label10.Text = "Tolerable maximum [lux]";
            // 
            // textBox_LUXMAX
            // 
            this.textBox_LUXMAX.Location = new System.Drawing.Point(10, 67);
            this.textBox_LUXMAX.Name = "textBox_LUXMAX";
            this.textBox_LUXMAX.Size = new System.Drawing.Size(53, 20);
            this.textBox_LUXMAX.TabIndex = 81;
            this.textBox_LUXMAX.Text = "10000";
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(7, 12);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(86, 14);
            this.label6.TabIndex = 80;
            this.label6.Text = "Target Illuminace";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(80, 43);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(115, 14);
            this.label8.TabIndex = 78;
            this.label8.Text = "Target illuminance [lux]";
            // 
            // textBox_LUXTARGET
            // 
            this.textBox_LUXTARGET.Location = new System.Drawing.Point(10, 41);
            this.textBox_LUXTARGET.Name = "textBox_LUXTARGET";
            this.textBox_LUXTARGET.Size = new System.Drawing.Size(53, 20);
            this.textBox_LUXTARGET.TabIndex = 76;
            this.textBox_LUXTARGET.Text = "500";
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 144);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(119, 14);
            this.label5.TabIndex = 75;
            this.label5.Text = "Facade Opening Ratios";
            // 
            // label_BLSC
            // 
            this.label_BLSC.AutoSize = true;
            this.label_BLSC.Location = new System.Drawing.Point(82, 199);
            this.label_BLSC.Name = "label_BLSC";
            this.label_BLSC.Size = new System.Drawing.Size(84, 14);
            this.label_BLSC.TabIndex = 74;
            this.label_BLSC.Text = "Blind cut off [%]";
            // 
            // label_BLND
            // 
            this.label_BLND.AutoSize = true;
            this.label_BLND.Location = new System.Drawing.Point(80, 173);
            this.label_BLND.Name = "label_BLND";
            this.label_BLND.Size = new System.Drawing.Size(89, 14);
            this.label_BLND.TabIndex = 73;
            this.label_BLND.Text = "Pull blinds at [lux]";
            // 
            // textBox_BLSC
            // 
            this.textBox_BLSC.Location = new System.Drawing.Point(10, 199);
            this.textBox_BLSC.Name = "textBox_BLSC";
            this.textBox_BLSC.Size = new System.Drawing.Size(53, 20);
            this.textBox_BLSC.TabIndex = 72;
            this.textBox_BLSC.Text = "0.7";
            // 
            // textBox_BLND
            // 
            this.textBox_BLND.Location = new System.Drawing.Point(10, 173);
            this.textBox_BLND.Name = "textBox_BLND";
            this.textBox_BLND.Size = new System.Drawing.Size(53, 20);
            this.textBox_BLND.TabIndex = 71;
            this.textBox_BLND.Text = "20000";
            // 
            // tabPageMeshing
            // 
            this.tabPageMeshing.Controls.Add(this.label_SIMPARAM);
            this.tabPageMeshing.Controls.Add(this.label_FLRR);
            this.tabPageMeshing.Controls.Add(this.label_ENVRS);
            this.tabPageMeshing.Controls.Add(this.textBox_FLRR);
            this.tabPageMeshing.Controls.Add(this.textBox_ENVRS);
            this.tabPageMeshing.Controls.Add(this.label_ENVR);
            this.tabPageMeshing.Controls.Add(this.textBox_ENVR);
            this.tabPageMeshing.Location = new System.Drawing.Point(4, 23);
            this.tabPageMeshing.Name = "tabPageMeshing";
            this.tabPageMeshing.Size = new System.Drawing.Size(329, 303);
            this.tabPageMeshing.TabIndex = 4;
            this.tabPageMeshing.Text = "Meshing";
            this.tabPageMeshing.UseVisualStyleBackColor = true;
            // 
            // label_SIMPARAM
            // 
            this.label_SIMPARAM.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_SIMPARAM.AutoSize = true;
            this.label_SIMPARAM.Location = new System.Drawing.Point(17, 13);
            this.label_SIMPARAM.Name = "label_SIMPARAM";
            this.label_SIMPARAM.Size = new System.Drawing.Size(105, 14);
            this.label_SIMPARAM.TabIndex = 66;
            this.label_SIMPARAM.Text = "Meshing Parameters";
            // 
            // label_FLRR
            // 
            this.label_FLRR.AutoSize = true;
            this.label_FLRR.Location = new System.Drawing.Point(80, 98);
            this.label_FLRR.Name = "label_FLRR";
            this.label_FLRR.Size = new System.Drawing.Size(84, 14);
            this.label_FLRR.TabIndex = 65;
            this.label_FLRR.Text = "Floor Resolution";
            // 
            // label_ENVRS
            // 
            this.label_ENVRS.AutoSize = true;
            this.label_ENVRS.Location = new System.Drawing.Point(80, 69);
            this.label_ENVRS.Name = "label_ENVRS";
            this.label_ENVRS.Size = new System.Drawing.Size(98, 14);
            this.label_ENVRS.TabIndex = 64;
            this.label_ENVRS.Text = "Rad File Resolution";
            // 
            // textBox_FLRR
            // 
            this.textBox_FLRR.Location = new System.Drawing.Point(16, 95);
            this.textBox_FLRR.Name = "textBox_FLRR";
            this.textBox_FLRR.Size = new System.Drawing.Size(49, 20);
            this.textBox_FLRR.TabIndex = 63;
            this.textBox_FLRR.Text = "2.0";
            // 
            // textBox_ENVRS
            // 
            this.textBox_ENVRS.Location = new System.Drawing.Point(16, 66);
            this.textBox_ENVRS.Name = "textBox_ENVRS";
            this.textBox_ENVRS.Size = new System.Drawing.Size(49, 20);
            this.textBox_ENVRS.TabIndex = 62;
            this.textBox_ENVRS.Text = "0";
            // 
            // label_ENVR
            // 
            this.label_ENVR.AutoSize = true;
            this.label_ENVR.Location = new System.Drawing.Point(80, 40);
            this.label_ENVR.Name = "label_ENVR";
            this.label_ENVR.Size = new System.Drawing.Size(104, 14);
            this.label_ENVR.TabIndex = 61;
            this.label_ENVR.Text = "Envelope Resolution";
            // 
            // textBox_ENVR
            // 
            this.textBox_ENVR.Location = new System.Drawing.Point(16, 37);
            this.textBox_ENVR.Name = "textBox_ENVR";
            this.textBox_ENVR.Size = new System.Drawing.Size(49, 20);
            this.textBox_ENVR.TabIndex = 60;
            this.textBox_ENVR.Text = "2";
            // 
            // GeoParametersInput
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(339, 370);
            this.Controls.Add(this.tabControlBuilder);
            this.Controls.Add(this.button_PARAMOK);
            this.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "GeoParametersInput";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.SimulationParametersInput_Load);
            this.tabPageBuilding.ResumeLayout(false);
            this.tabPageBuilding.PerformLayout();
            this.tabControlBuilder.ResumeLayout(false);
            this.tabPageDaylight.ResumeLayout(false);
            this.tabPageDaylight.PerformLayout();
            this.tabPageMeshing.ResumeLayout(false);
            this.tabPageMeshing.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button button_PARAMOK;
        private System.Windows.Forms.TabPage tabPageBuilding;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.CheckBox checkBox_F2F_strict;
        private System.Windows.Forms.Label label_F2F;
        private System.Windows.Forms.TextBox textBox_F2F;
        private System.Windows.Forms.TabControl tabControlBuilder;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox_WWRW;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_WWRE;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_WWRS;
        private System.Windows.Forms.Label label_RADPARAMS;
        private System.Windows.Forms.Label label_WWR;
        private System.Windows.Forms.TextBox textBox_WWRN;
        private System.Windows.Forms.TabPage tabPageDaylight;
        private System.Windows.Forms.TabPage tabPageMeshing;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox_LUXTARGET;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label_BLSC;
        private System.Windows.Forms.Label label_BLND;
        private System.Windows.Forms.TextBox textBox_BLSC;
        private System.Windows.Forms.TextBox textBox_BLND;
        private System.Windows.Forms.Label label_SIMPARAM;
        private System.Windows.Forms.Label label_FLRR;
        private System.Windows.Forms.Label label_ENVRS;
        private System.Windows.Forms.TextBox textBox_FLRR;
        private System.Windows.Forms.TextBox textBox_ENVRS;
        private System.Windows.Forms.Label label_ENVR;
        private System.Windows.Forms.TextBox textBox_ENVR;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBox_LUXMAX;
        private System.Windows.Forms.ComboBox comboBoxOCCschedule;
        private System.Windows.Forms.Label label9;
    }
}

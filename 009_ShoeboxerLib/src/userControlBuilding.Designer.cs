using System.Drawing;
using System.Windows.Forms;

namespace ShoeboxerLib
{
    partial class userControlBuilding
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControlBuilder;
        private System.Windows.Forms.TabPage tabPageBuilding;
        private System.Windows.Forms.TextBox textBox_perimOffset;
        private System.Windows.Forms.CheckBox checkBox_F2F_strict;
        private System.Windows.Forms.Label label_RADPARAMS;
        private System.Windows.Forms.Label label_F2F;
        private System.Windows.Forms.TextBox textBox_F2F;
        private System.Windows.Forms.TabPage tabPageGlazing;
        private ArchsimLib.userControlWindows windows1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TabPage tabPageMaterials;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxSBsamples;
        private System.Windows.Forms.TextBox textBoxWWRARR;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TabPage tabPageMeshing;
        private System.Windows.Forms.Label label_SIMPARAM;
        private System.Windows.Forms.Label label_ENVRS;
        private System.Windows.Forms.TextBox textBox_ENVRS;
        private System.Windows.Forms.Label label_ENVR;
        private System.Windows.Forms.TextBox textBox_ENVR;
        private System.Windows.Forms.Label label_FLRR;
        private System.Windows.Forms.TextBox textBox_FLRR;
        private ArchsimLib.userControlMaterials2 materials1;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.TextBox textBox5;
        private System.Windows.Forms.TabPage tabPageLoads;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private ArchsimLib.userControlLoads loadsPERIM;
        private System.Windows.Forms.TabPage tabPage2;
        private ArchsimLib.userControlLoads loadsCORE;
        private System.Windows.Forms.TabPage tabPageConditioning;
        private System.Windows.Forms.TabControl tabControlConditioningZones;
        private System.Windows.Forms.TabPage tabPagePerim;
        private ArchsimLib.userControlConditioning conditioningPERIM;
        private System.Windows.Forms.TabPage tabPageCore;
        private ArchsimLib.userControlConditioning conditioningCORE;
        private ArchsimLib.userControlMass massUserControl2;
        private ArchsimLib.userControlMass massUserControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxFDIST;
        private System.Windows.Forms.TextBox textBoxSBsamplesW;
        private System.Windows.Forms.TextBox textBoxSBsamplesS;
        private System.Windows.Forms.TextBox textBoxSBsamplesE;
        private System.Windows.Forms.TextBox textBoxWWRARR_E;
        private System.Windows.Forms.TextBox textBoxWWRARR_W;
        private System.Windows.Forms.TextBox textBoxWWRARR_S;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TextBox textBox_coreDepth;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.TextBox textBox_rWidth;
        private System.Windows.Forms.TabPage tabPageVent;
        private System.Windows.Forms.TabControl tabControlPerim;
        private System.Windows.Forms.TabPage tabPage3;
        private ArchsimLib.userControlVentilationSettings userControlVentPerim;
        private System.Windows.Forms.TabPage tabPage4;
        private ArchsimLib.userControlVentilationSettings userControlVentCore;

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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tabControlBuilder = new TabControl();
            tabPageBuilding = new TabPage();
            textBoxWWRARR_W = new TextBox();
            textBoxWWRARR_S = new TextBox();
            textBoxWWRARR_E = new TextBox();
            textBoxSBsamplesW = new TextBox();
            textBoxSBsamplesS = new TextBox();
            textBoxSBsamplesE = new TextBox();
            label1 = new Label();
            textBoxFDIST = new TextBox();
            label32 = new Label();
            textBox_coreDepth = new TextBox();
            label31 = new Label();
            textBox_rWidth = new TextBox();
            textBox5 = new TextBox();
            label21 = new Label();
            textBox4 = new TextBox();
            label20 = new Label();
            textBoxWWRARR = new TextBox();
            label4 = new Label();
            textBoxSBsamples = new TextBox();
            label11 = new Label();
            textBox_perimOffset = new TextBox();
            checkBox_F2F_strict = new CheckBox();
            label_RADPARAMS = new Label();
            label_F2F = new Label();
            textBox_F2F = new TextBox();
            tabPageGlazing = new TabPage();
            windows1 = new ArchsimLib.userControlWindows();
            label5 = new Label();
            tabPageMeshing = new TabPage();
            label_SIMPARAM = new Label();
            label_FLRR = new Label();
            label_ENVRS = new Label();
            textBox_FLRR = new TextBox();
            textBox_ENVRS = new TextBox();
            label_ENVR = new Label();
            textBox_ENVR = new TextBox();
            tabPageMaterials = new TabPage();
            materials1 = new ArchsimLib.userControlMaterials2();
            massUserControl2 = new ArchsimLib.userControlMass();
            massUserControl1 = new ArchsimLib.userControlMass();
            label13 = new Label();
            label9 = new Label();
            tabPageLoads = new TabPage();
            tabControl1 = new TabControl();
            tabPage1 = new TabPage();
            loadsPERIM = new ArchsimLib.userControlLoads();
            tabPage2 = new TabPage();
            loadsCORE = new ArchsimLib.userControlLoads();
            tabPageConditioning = new TabPage();
            tabControlConditioningZones = new TabControl();
            tabPagePerim = new TabPage();
            conditioningPERIM = new ArchsimLib.userControlConditioning();
            tabPageCore = new TabPage();
            conditioningCORE = new ArchsimLib.userControlConditioning();
            tabPageVent = new TabPage();
            tabControlPerim = new TabControl();
            tabPage3 = new TabPage();
            userControlVentPerim = new ArchsimLib.userControlVentilationSettings();
            tabPage4 = new TabPage();
            userControlVentCore = new ArchsimLib.userControlVentilationSettings();
            tbDxShd = new TextBox();
            tbDyShd = new TextBox();
            label2 = new Label();
            label3 = new Label();
            tabControlBuilder.SuspendLayout();
            tabPageBuilding.SuspendLayout();
            tabPageGlazing.SuspendLayout();
            tabPageMeshing.SuspendLayout();
            tabPageMaterials.SuspendLayout();
            tabPageLoads.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPageConditioning.SuspendLayout();
            tabControlConditioningZones.SuspendLayout();
            tabPagePerim.SuspendLayout();
            tabPageCore.SuspendLayout();
            tabPageVent.SuspendLayout();
            tabControlPerim.SuspendLayout();
            tabPage3.SuspendLayout();
            tabPage4.SuspendLayout();
            SuspendLayout();
            // 
            // tabControlBuilder
            // 
            tabControlBuilder.Controls.Add(tabPageBuilding);
            tabControlBuilder.Controls.Add(tabPageGlazing);
            tabControlBuilder.Controls.Add(tabPageMeshing);
            tabControlBuilder.Controls.Add(tabPageMaterials);
            tabControlBuilder.Controls.Add(tabPageLoads);
            tabControlBuilder.Controls.Add(tabPageConditioning);
            tabControlBuilder.Controls.Add(tabPageVent);
            tabControlBuilder.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tabControlBuilder.Location = new Point(3, 3);
            tabControlBuilder.Name = "tabControlBuilder";
            tabControlBuilder.SelectedIndex = 0;
            tabControlBuilder.Size = new Size(428, 529);
            tabControlBuilder.TabIndex = 37;
            // 
            // tabPageBuilding
            // 
            tabPageBuilding.Controls.Add(label3);
            tabPageBuilding.Controls.Add(label2);
            tabPageBuilding.Controls.Add(tbDyShd);
            tabPageBuilding.Controls.Add(tbDxShd);
            tabPageBuilding.Controls.Add(textBoxWWRARR_W);
            tabPageBuilding.Controls.Add(textBoxWWRARR_S);
            tabPageBuilding.Controls.Add(textBoxWWRARR_E);
            tabPageBuilding.Controls.Add(textBoxSBsamplesW);
            tabPageBuilding.Controls.Add(textBoxSBsamplesS);
            tabPageBuilding.Controls.Add(textBoxSBsamplesE);
            tabPageBuilding.Controls.Add(label1);
            tabPageBuilding.Controls.Add(textBoxFDIST);
            tabPageBuilding.Controls.Add(label32);
            tabPageBuilding.Controls.Add(textBox_coreDepth);
            tabPageBuilding.Controls.Add(label31);
            tabPageBuilding.Controls.Add(textBox_rWidth);
            tabPageBuilding.Controls.Add(textBox5);
            tabPageBuilding.Controls.Add(label21);
            tabPageBuilding.Controls.Add(textBox4);
            tabPageBuilding.Controls.Add(label20);
            tabPageBuilding.Controls.Add(textBoxWWRARR);
            tabPageBuilding.Controls.Add(label4);
            tabPageBuilding.Controls.Add(textBoxSBsamples);
            tabPageBuilding.Controls.Add(label11);
            tabPageBuilding.Controls.Add(textBox_perimOffset);
            tabPageBuilding.Controls.Add(checkBox_F2F_strict);
            tabPageBuilding.Controls.Add(label_RADPARAMS);
            tabPageBuilding.Controls.Add(label_F2F);
            tabPageBuilding.Controls.Add(textBox_F2F);
            tabPageBuilding.Location = new Point(4, 23);
            tabPageBuilding.Name = "tabPageBuilding";
            tabPageBuilding.Padding = new Padding(3);
            tabPageBuilding.Size = new Size(420, 502);
            tabPageBuilding.TabIndex = 0;
            tabPageBuilding.Text = "Bldg";
            tabPageBuilding.UseVisualStyleBackColor = true;
            tabPageBuilding.Click += tabPageBuilding_Click;
            // 
            // textBoxWWRARR_W
            // 
            textBoxWWRARR_W.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxWWRARR_W.Location = new Point(319, 284);
            textBoxWWRARR_W.Name = "textBoxWWRARR_W";
            textBoxWWRARR_W.Size = new Size(95, 20);
            textBoxWWRARR_W.TabIndex = 86;
            textBoxWWRARR_W.Text = "0.4";
            // 
            // textBoxWWRARR_S
            // 
            textBoxWWRARR_S.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxWWRARR_S.Location = new Point(216, 284);
            textBoxWWRARR_S.Name = "textBoxWWRARR_S";
            textBoxWWRARR_S.Size = new Size(95, 20);
            textBoxWWRARR_S.TabIndex = 85;
            textBoxWWRARR_S.Text = "0.4";
            // 
            // textBoxWWRARR_E
            // 
            textBoxWWRARR_E.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxWWRARR_E.Location = new Point(113, 284);
            textBoxWWRARR_E.Name = "textBoxWWRARR_E";
            textBoxWWRARR_E.Size = new Size(95, 20);
            textBoxWWRARR_E.TabIndex = 84;
            textBoxWWRARR_E.Text = "0.4";
            // 
            // textBoxSBsamplesW
            // 
            textBoxSBsamplesW.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxSBsamplesW.Location = new Point(319, 243);
            textBoxSBsamplesW.Name = "textBoxSBsamplesW";
            textBoxSBsamplesW.Size = new Size(95, 20);
            textBoxSBsamplesW.TabIndex = 83;
            textBoxSBsamplesW.Text = "4";
            // 
            // textBoxSBsamplesS
            // 
            textBoxSBsamplesS.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxSBsamplesS.Location = new Point(218, 243);
            textBoxSBsamplesS.Name = "textBoxSBsamplesS";
            textBoxSBsamplesS.Size = new Size(93, 20);
            textBoxSBsamplesS.TabIndex = 82;
            textBoxSBsamplesS.Text = "4";
            // 
            // textBoxSBsamplesE
            // 
            textBoxSBsamplesE.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxSBsamplesE.Location = new Point(113, 243);
            textBoxSBsamplesE.Name = "textBoxSBsamplesE";
            textBoxSBsamplesE.Size = new Size(95, 20);
            textBoxSBsamplesE.TabIndex = 81;
            textBoxSBsamplesE.Text = "4";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label1.Location = new Point(52, 123);
            label1.Name = "label1";
            label1.Size = new Size(203, 14);
            label1.TabIndex = 78;
            label1.Text = "Facade sampling distance [m]";
            label1.Click += label1_Click;
            // 
            // textBoxFDIST
            // 
            textBoxFDIST.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxFDIST.Location = new Point(12, 120);
            textBoxFDIST.Name = "textBoxFDIST";
            textBoxFDIST.Size = new Size(37, 20);
            textBoxFDIST.TabIndex = 77;
            textBoxFDIST.Text = "1";
            textBoxFDIST.TextChanged += textBoxFDIST_TextChanged;
            // 
            // label32
            // 
            label32.AutoSize = true;
            label32.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label32.Location = new Point(52, 57);
            label32.Name = "label32";
            label32.Size = new Size(140, 14);
            label32.TabIndex = 76;
            label32.Text = "Core zone depth [m]";
            // 
            // textBox_coreDepth
            // 
            textBox_coreDepth.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_coreDepth.Location = new Point(12, 54);
            textBox_coreDepth.Name = "textBox_coreDepth";
            textBox_coreDepth.Size = new Size(37, 20);
            textBox_coreDepth.TabIndex = 75;
            textBox_coreDepth.Text = "3.0";
            // 
            // label31
            // 
            label31.AutoSize = true;
            label31.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label31.Location = new Point(52, 13);
            label31.Name = "label31";
            label31.Size = new Size(161, 14);
            label31.TabIndex = 74;
            label31.Text = "Typical room width [m]";
            // 
            // textBox_rWidth
            // 
            textBox_rWidth.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_rWidth.Location = new Point(12, 10);
            textBox_rWidth.Name = "textBox_rWidth";
            textBox_rWidth.Size = new Size(37, 20);
            textBox_rWidth.TabIndex = 73;
            textBox_rWidth.Text = "3.0";
            // 
            // textBox5
            // 
            textBox5.Enabled = false;
            textBox5.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox5.Location = new Point(7, 457);
            textBox5.Name = "textBox5";
            textBox5.Size = new Size(399, 20);
            textBox5.TabIndex = 70;
            textBox5.Text = "0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8";
            // 
            // label21
            // 
            label21.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label21.AutoSize = true;
            label21.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label21.Location = new Point(9, 441);
            label21.Name = "label21";
            label21.Size = new Size(189, 14);
            label21.TabIndex = 69;
            label21.Text = "Vertical shading depth [m]";
            // 
            // textBox4
            // 
            textBox4.Enabled = false;
            textBox4.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox4.Location = new Point(7, 418);
            textBox4.Name = "textBox4";
            textBox4.Size = new Size(399, 20);
            textBox4.TabIndex = 68;
            textBox4.Text = "0.2, 0.3, 0.4, 0.5, 0.6, 0.7, 0.8";
            // 
            // label20
            // 
            label20.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label20.AutoSize = true;
            label20.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label20.Location = new Point(9, 402);
            label20.Name = "label20";
            label20.Size = new Size(203, 14);
            label20.TabIndex = 67;
            label20.Text = "Horizontal shading depth [m]";
            // 
            // textBoxWWRARR
            // 
            textBoxWWRARR.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxWWRARR.Location = new Point(10, 284);
            textBoxWWRARR.Name = "textBoxWWRARR";
            textBoxWWRARR.Size = new Size(95, 20);
            textBoxWWRARR.TabIndex = 66;
            textBoxWWRARR.Text = "0.4";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label4.Location = new Point(9, 226);
            label4.Name = "label4";
            label4.Size = new Size(189, 14);
            label4.TabIndex = 65;
            label4.Text = "Shoebox samples NESW [int]";
            // 
            // textBoxSBsamples
            // 
            textBoxSBsamples.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBoxSBsamples.Location = new Point(12, 243);
            textBoxSBsamples.Name = "textBoxSBsamples";
            textBoxSBsamples.Size = new Size(93, 20);
            textBoxSBsamples.TabIndex = 64;
            textBoxSBsamples.Text = "4";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label11.Location = new Point(52, 35);
            label11.Name = "label11";
            label11.Size = new Size(175, 14);
            label11.TabIndex = 61;
            label11.Text = "Perimeter zone depth [m]";
            // 
            // textBox_perimOffset
            // 
            textBox_perimOffset.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_perimOffset.Location = new Point(12, 32);
            textBox_perimOffset.Name = "textBox_perimOffset";
            textBox_perimOffset.Size = new Size(37, 20);
            textBox_perimOffset.TabIndex = 60;
            textBox_perimOffset.Text = "6.0";
            // 
            // checkBox_F2F_strict
            // 
            checkBox_F2F_strict.AutoSize = true;
            checkBox_F2F_strict.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            checkBox_F2F_strict.Location = new Point(285, 95);
            checkBox_F2F_strict.Name = "checkBox_F2F_strict";
            checkBox_F2F_strict.Size = new Size(96, 18);
            checkBox_F2F_strict.TabIndex = 48;
            checkBox_F2F_strict.Text = "F2F_strict";
            checkBox_F2F_strict.UseVisualStyleBackColor = true;
            // 
            // label_RADPARAMS
            // 
            label_RADPARAMS.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label_RADPARAMS.AutoSize = true;
            label_RADPARAMS.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label_RADPARAMS.Location = new Point(9, 266);
            label_RADPARAMS.Name = "label_RADPARAMS";
            label_RADPARAMS.Size = new Size(217, 14);
            label_RADPARAMS.TabIndex = 46;
            label_RADPARAMS.Text = "Parametric opening ratios NESW";
            // 
            // label_F2F
            // 
            label_F2F.AutoSize = true;
            label_F2F.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label_F2F.Location = new Point(52, 95);
            label_F2F.Name = "label_F2F";
            label_F2F.Size = new Size(196, 14);
            label_F2F.TabIndex = 44;
            label_F2F.Text = "Floor to floor distance [m]";
            // 
            // textBox_F2F
            // 
            textBox_F2F.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_F2F.Location = new Point(12, 92);
            textBox_F2F.Name = "textBox_F2F";
            textBox_F2F.Size = new Size(37, 20);
            textBox_F2F.TabIndex = 40;
            textBox_F2F.Text = "3.0";
            // 
            // tabPageGlazing
            // 
            tabPageGlazing.Controls.Add(windows1);
            tabPageGlazing.Controls.Add(label5);
            tabPageGlazing.Location = new Point(4, 23);
            tabPageGlazing.Name = "tabPageGlazing";
            tabPageGlazing.Size = new Size(420, 502);
            tabPageGlazing.TabIndex = 3;
            tabPageGlazing.Text = "Glazing";
            tabPageGlazing.UseVisualStyleBackColor = true;
            // 
            // windows1
            // 
            windows1.BackColor = Color.Transparent;
            windows1.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            windows1.Location = new Point(3, 3);
            windows1.Name = "windows1";
            windows1.Size = new Size(400, 401);
            windows1.TabIndex = 76;
            // 
            // label5
            // 
            label5.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label5.AutoSize = true;
            label5.Font = new Font("Courier New", 9.75F, FontStyle.Underline, GraphicsUnit.Point, 0);
            label5.Location = new Point(5, 115);
            label5.Name = "label5";
            label5.Size = new Size(0, 16);
            label5.TabIndex = 75;
            // 
            // tabPageMeshing
            // 
            tabPageMeshing.Controls.Add(label_SIMPARAM);
            tabPageMeshing.Controls.Add(label_FLRR);
            tabPageMeshing.Controls.Add(label_ENVRS);
            tabPageMeshing.Controls.Add(textBox_FLRR);
            tabPageMeshing.Controls.Add(textBox_ENVRS);
            tabPageMeshing.Controls.Add(label_ENVR);
            tabPageMeshing.Controls.Add(textBox_ENVR);
            tabPageMeshing.Location = new Point(4, 23);
            tabPageMeshing.Name = "tabPageMeshing";
            tabPageMeshing.Size = new Size(420, 502);
            tabPageMeshing.TabIndex = 4;
            tabPageMeshing.Text = "Mesh";
            tabPageMeshing.UseVisualStyleBackColor = true;
            // 
            // label_SIMPARAM
            // 
            label_SIMPARAM.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label_SIMPARAM.AutoSize = true;
            label_SIMPARAM.Font = new Font("Courier New", 8.25F, FontStyle.Underline, GraphicsUnit.Point, 0);
            label_SIMPARAM.Location = new Point(13, 10);
            label_SIMPARAM.Name = "label_SIMPARAM";
            label_SIMPARAM.Size = new Size(133, 14);
            label_SIMPARAM.TabIndex = 66;
            label_SIMPARAM.Text = "Meshing Parameters";
            // 
            // label_FLRR
            // 
            label_FLRR.AutoSize = true;
            label_FLRR.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label_FLRR.Location = new Point(112, 79);
            label_FLRR.Name = "label_FLRR";
            label_FLRR.Size = new Size(119, 14);
            label_FLRR.TabIndex = 65;
            label_FLRR.Text = "Floor Resolution";
            // 
            // label_ENVRS
            // 
            label_ENVRS.AutoSize = true;
            label_ENVRS.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label_ENVRS.Location = new Point(112, 56);
            label_ENVRS.Name = "label_ENVRS";
            label_ENVRS.Size = new Size(140, 14);
            label_ENVRS.TabIndex = 64;
            label_ENVRS.Text = "Rad File Resolution";
            // 
            // textBox_FLRR
            // 
            textBox_FLRR.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_FLRR.Location = new Point(12, 76);
            textBox_FLRR.Name = "textBox_FLRR";
            textBox_FLRR.Size = new Size(94, 20);
            textBox_FLRR.TabIndex = 63;
            textBox_FLRR.Text = "2.0";
            // 
            // textBox_ENVRS
            // 
            textBox_ENVRS.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_ENVRS.Location = new Point(12, 53);
            textBox_ENVRS.Name = "textBox_ENVRS";
            textBox_ENVRS.Size = new Size(94, 20);
            textBox_ENVRS.TabIndex = 62;
            textBox_ENVRS.Text = "0";
            // 
            // label_ENVR
            // 
            label_ENVR.AutoSize = true;
            label_ENVR.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label_ENVR.Location = new Point(112, 33);
            label_ENVR.Name = "label_ENVR";
            label_ENVR.Size = new Size(140, 14);
            label_ENVR.TabIndex = 61;
            label_ENVR.Text = "Envelope Resolution";
            // 
            // textBox_ENVR
            // 
            textBox_ENVR.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            textBox_ENVR.Location = new Point(12, 30);
            textBox_ENVR.Name = "textBox_ENVR";
            textBox_ENVR.Size = new Size(94, 20);
            textBox_ENVR.TabIndex = 60;
            textBox_ENVR.Text = "2";
            // 
            // tabPageMaterials
            // 
            tabPageMaterials.Controls.Add(materials1);
            tabPageMaterials.Controls.Add(massUserControl2);
            tabPageMaterials.Controls.Add(massUserControl1);
            tabPageMaterials.Controls.Add(label13);
            tabPageMaterials.Controls.Add(label9);
            tabPageMaterials.Location = new Point(4, 23);
            tabPageMaterials.Name = "tabPageMaterials";
            tabPageMaterials.Padding = new Padding(3);
            tabPageMaterials.Size = new Size(420, 502);
            tabPageMaterials.TabIndex = 1;
            tabPageMaterials.Text = "Mat";
            tabPageMaterials.UseVisualStyleBackColor = true;
            // 
            // materials1
            // 
            materials1.BackColor = Color.Transparent;
            materials1.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            materials1.Location = new Point(0, 0);
            materials1.Name = "materials1";
            materials1.Size = new Size(400, 248);
            materials1.TabIndex = 82;
            // 
            // massUserControl2
            // 
            massUserControl2._groupName = "CORE MASS";
            massUserControl2.BackColor = Color.Transparent;
            massUserControl2.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            massUserControl2.Location = new Point(0, 350);
            massUserControl2.Name = "massUserControl2";
            massUserControl2.Size = new Size(400, 77);
            massUserControl2.TabIndex = 81;
            // 
            // massUserControl1
            // 
            massUserControl1._groupName = "PERIMETER MASS";
            massUserControl1.BackColor = Color.Transparent;
            massUserControl1.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            massUserControl1.Location = new Point(0, 278);
            massUserControl1.Name = "massUserControl1";
            massUserControl1.Size = new Size(400, 70);
            massUserControl1.TabIndex = 80;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Font = new Font("Courier New", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label13.Location = new Point(155, 147);
            label13.Name = "label13";
            label13.Size = new Size(0, 16);
            label13.TabIndex = 78;
            // 
            // label9
            // 
            label9.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            label9.AutoSize = true;
            label9.Font = new Font("Courier New", 9.75F, FontStyle.Underline, GraphicsUnit.Point, 0);
            label9.Location = new Point(9, 161);
            label9.Name = "label9";
            label9.Size = new Size(0, 16);
            label9.TabIndex = 57;
            // 
            // tabPageLoads
            // 
            tabPageLoads.Controls.Add(tabControl1);
            tabPageLoads.Location = new Point(4, 23);
            tabPageLoads.Name = "tabPageLoads";
            tabPageLoads.Size = new Size(420, 502);
            tabPageLoads.TabIndex = 6;
            tabPageLoads.Text = "Loads";
            tabPageLoads.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Location = new Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new Size(420, 502);
            tabControl1.TabIndex = 1;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(loadsPERIM);
            tabPage1.Location = new Point(4, 23);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new Size(412, 475);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "Perimeter";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // loadsPERIM
            // 
            loadsPERIM.Font = new Font("Consolas", 8.25F);
            loadsPERIM.Location = new Point(0, 0);
            loadsPERIM.Name = "loadsPERIM";
            loadsPERIM.Size = new Size(400, 459);
            loadsPERIM.TabIndex = 0;
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(loadsCORE);
            tabPage2.Location = new Point(4, 23);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Size = new Size(412, 475);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Core";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // loadsCORE
            // 
            loadsCORE.Font = new Font("Consolas", 8.25F);
            loadsCORE.Location = new Point(0, 0);
            loadsCORE.Name = "loadsCORE";
            loadsCORE.Size = new Size(400, 448);
            loadsCORE.TabIndex = 1;
            // 
            // tabPageConditioning
            // 
            tabPageConditioning.Controls.Add(tabControlConditioningZones);
            tabPageConditioning.Location = new Point(4, 23);
            tabPageConditioning.Name = "tabPageConditioning";
            tabPageConditioning.Size = new Size(420, 502);
            tabPageConditioning.TabIndex = 7;
            tabPageConditioning.Text = "HVAC";
            tabPageConditioning.UseVisualStyleBackColor = true;
            // 
            // tabControlConditioningZones
            // 
            tabControlConditioningZones.Controls.Add(tabPagePerim);
            tabControlConditioningZones.Controls.Add(tabPageCore);
            tabControlConditioningZones.Location = new Point(0, 0);
            tabControlConditioningZones.Name = "tabControlConditioningZones";
            tabControlConditioningZones.SelectedIndex = 0;
            tabControlConditioningZones.Size = new Size(420, 499);
            tabControlConditioningZones.TabIndex = 0;
            // 
            // tabPagePerim
            // 
            tabPagePerim.Controls.Add(conditioningPERIM);
            tabPagePerim.Location = new Point(4, 23);
            tabPagePerim.Name = "tabPagePerim";
            tabPagePerim.Padding = new Padding(3);
            tabPagePerim.Size = new Size(412, 472);
            tabPagePerim.TabIndex = 0;
            tabPagePerim.Text = "Perimeter";
            tabPagePerim.UseVisualStyleBackColor = true;
            // 
            // conditioningPERIM
            // 
            conditioningPERIM.Location = new Point(0, 0);
            conditioningPERIM.Margin = new Padding(3, 2, 3, 2);
            conditioningPERIM.Name = "conditioningPERIM";
            conditioningPERIM.Size = new Size(400, 455);
            conditioningPERIM.TabIndex = 0;
            // 
            // tabPageCore
            // 
            tabPageCore.Controls.Add(conditioningCORE);
            tabPageCore.Location = new Point(4, 23);
            tabPageCore.Name = "tabPageCore";
            tabPageCore.Padding = new Padding(3);
            tabPageCore.Size = new Size(412, 472);
            tabPageCore.TabIndex = 1;
            tabPageCore.Text = "Core";
            tabPageCore.UseVisualStyleBackColor = true;
            // 
            // conditioningCORE
            // 
            conditioningCORE.Location = new Point(0, 0);
            conditioningCORE.Margin = new Padding(3, 2, 3, 2);
            conditioningCORE.Name = "conditioningCORE";
            conditioningCORE.Size = new Size(400, 457);
            conditioningCORE.TabIndex = 0;
            // 
            // tabPageVent
            // 
            tabPageVent.Controls.Add(tabControlPerim);
            tabPageVent.Location = new Point(4, 23);
            tabPageVent.Name = "tabPageVent";
            tabPageVent.Padding = new Padding(3);
            tabPageVent.Size = new Size(420, 502);
            tabPageVent.TabIndex = 8;
            tabPageVent.Text = "Vent";
            tabPageVent.UseVisualStyleBackColor = true;
            // 
            // tabControlPerim
            // 
            tabControlPerim.Controls.Add(tabPage3);
            tabControlPerim.Controls.Add(tabPage4);
            tabControlPerim.Location = new Point(0, 2);
            tabControlPerim.Name = "tabControlPerim";
            tabControlPerim.SelectedIndex = 0;
            tabControlPerim.Size = new Size(420, 499);
            tabControlPerim.TabIndex = 1;
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(userControlVentPerim);
            tabPage3.Location = new Point(4, 23);
            tabPage3.Name = "tabPage3";
            tabPage3.Padding = new Padding(3);
            tabPage3.Size = new Size(412, 472);
            tabPage3.TabIndex = 0;
            tabPage3.Text = "Perimeter";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // userControlVentPerim
            // 
            userControlVentPerim.Location = new Point(9, 5);
            userControlVentPerim.Margin = new Padding(3, 2, 3, 2);
            userControlVentPerim.Name = "userControlVentPerim";
            userControlVentPerim.Size = new Size(400, 353);
            userControlVentPerim.TabIndex = 0;
            // 
            // tabPage4
            // 
            tabPage4.Controls.Add(userControlVentCore);
            tabPage4.Location = new Point(4, 23);
            tabPage4.Name = "tabPage4";
            tabPage4.Padding = new Padding(3);
            tabPage4.Size = new Size(412, 472);
            tabPage4.TabIndex = 1;
            tabPage4.Text = "Core";
            tabPage4.UseVisualStyleBackColor = true;
            // 
            // userControlVentCore
            // 
            userControlVentCore.Location = new Point(6, 5);
            userControlVentCore.Margin = new Padding(3, 2, 3, 2);
            userControlVentCore.Name = "userControlVentCore";
            userControlVentCore.Size = new Size(400, 353);
            userControlVentCore.TabIndex = 1;
            // 
            // tbDxShd
            // 
            tbDxShd.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tbDxShd.Location = new Point(12, 146);
            tbDxShd.Name = "tbDxShd";
            tbDxShd.Size = new Size(37, 20);
            tbDxShd.TabIndex = 87;
            tbDxShd.Text = "1";
            // 
            // tbDyShd
            // 
            tbDyShd.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            tbDyShd.Location = new Point(12, 172);
            tbDyShd.Name = "tbDyShd";
            tbDyShd.Size = new Size(37, 20);
            tbDyShd.TabIndex = 88;
            tbDyShd.Text = "1";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label2.Location = new Point(55, 149);
            label2.Name = "label2";
            label2.Size = new Size(77, 14);
            label2.TabIndex = 89;
            label2.Text = "dx Shading";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new Font("Courier New", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            label3.Location = new Point(55, 175);
            label3.Name = "label3";
            label3.Size = new Size(77, 14);
            label3.TabIndex = 90;
            label3.Text = "dy Shading";
            // 
            // userControlBuilding
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabControlBuilder);
            Name = "userControlBuilding";
            Size = new Size(435, 535);
            Load += Building_Load;
            tabControlBuilder.ResumeLayout(false);
            tabPageBuilding.ResumeLayout(false);
            tabPageBuilding.PerformLayout();
            tabPageGlazing.ResumeLayout(false);
            tabPageGlazing.PerformLayout();
            tabPageMeshing.ResumeLayout(false);
            tabPageMeshing.PerformLayout();
            tabPageMaterials.ResumeLayout(false);
            tabPageMaterials.PerformLayout();
            tabPageLoads.ResumeLayout(false);
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPageConditioning.ResumeLayout(false);
            tabControlConditioningZones.ResumeLayout(false);
            tabPagePerim.ResumeLayout(false);
            tabPageCore.ResumeLayout(false);
            tabPageVent.ResumeLayout(false);
            tabControlPerim.ResumeLayout(false);
            tabPage3.ResumeLayout(false);
            tabPage4.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
        private Label label2;
        private Label label3;
        private TextBox tbDyShd;
        private TextBox tbDxShd;
    }
}

namespace Taltalia {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    
    public partial class Form1 {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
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
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            mCSGL12Control1 = new CSGL12.CSGL12Control();
            invalidtimer = new System.Windows.Forms.Timer(components);
            menuStrip1 = new MenuStrip();
            dateiToolStripMenuItem = new ToolStripMenuItem();
            öffnenToolStripMenuItem = new ToolStripMenuItem();
            showToolStripMenuItem = new ToolStripMenuItem();
            transferModifierToolStripMenuItem = new ToolStripMenuItem();
            viewToolStripMenuItem = new ToolStripMenuItem();
            freeToolStripMenuItem = new ToolStripMenuItem();
            xToolStripMenuItem = new ToolStripMenuItem();
            yToolStripMenuItem = new ToolStripMenuItem();
            zToolStripMenuItem = new ToolStripMenuItem();
            axisViewToolStripMenuItem = new ToolStripMenuItem();
            slicingToolStripMenuItem = new ToolStripMenuItem();
            manualSlicingToolStripMenuItem = new ToolStripMenuItem();
            flipAxisToolStripMenuItem = new ToolStripMenuItem();
            flipXToolStripMenuItem = new ToolStripMenuItem();
            flipYToolStripMenuItem = new ToolStripMenuItem();
            flipZToolStripMenuItem = new ToolStripMenuItem();
            dViewToolStripMenuItem = new ToolStripMenuItem();
            shaderToolStripMenuItem = new ToolStripMenuItem();
            compositingToolStripMenuItem = new ToolStripMenuItem();
            averagingToolStripMenuItem = new ToolStripMenuItem();
            flipControlToolStripMenuItem = new ToolStripMenuItem();
            verticalToolStripMenuItem = new ToolStripMenuItem();
            horizontalToolStripMenuItem = new ToolStripMenuItem();
            trackBar1 = new TrackBar();
            volumeToolStripMenuItem = new ToolStripMenuItem();
            interpolationToolStripMenuItem = new ToolStripMenuItem();
            linearToolStripMenuItem = new ToolStripMenuItem();
            nearestToolStripMenuItem = new ToolStripMenuItem();
            menuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // mCSGL12Control1
            // 
            this.mCSGL12Control1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.mCSGL12Control1.BackColor = System.Drawing.SystemColors.Control;
            this.mCSGL12Control1.Location = new System.Drawing.Point(12, 27);
            this.mCSGL12Control1.Name = "mCSGL12Control1";
            this.mCSGL12Control1.Size = new System.Drawing.Size(640, 466);
            this.mCSGL12Control1.TabIndex = 0;
            this.mCSGL12Control1.Text = "CSGL12Control1";
            // 
            // invalidtimer
            // 
            invalidtimer.Interval = 40;
            invalidtimer.Tick += new System.EventHandler(this.invalidtimer_Tick);
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new ToolStripItem[] {
            dateiToolStripMenuItem,
            showToolStripMenuItem,
            viewToolStripMenuItem,
            axisViewToolStripMenuItem,
            dViewToolStripMenuItem,
            volumeToolStripMenuItem});
            menuStrip1.Location = new Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(664, 24);
            menuStrip1.TabIndex = 1;
            menuStrip1.Text = "menuStrip1";
            // 
            // dateiToolStripMenuItem
            // 
            dateiToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            öffnenToolStripMenuItem});
            dateiToolStripMenuItem.Name = "dateiToolStripMenuItem";
            dateiToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            dateiToolStripMenuItem.Text = "File";
            // 
            // öffnenToolStripMenuItem
            // 
            öffnenToolStripMenuItem.Name = "öffnenToolStripMenuItem";
            öffnenToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            öffnenToolStripMenuItem.Text = "Open";
            öffnenToolStripMenuItem.Click += new System.EventHandler(this.öffnenToolStripMenuItem_Click);
            // 
            // showToolStripMenuItem
            // 
            showToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            transferModifierToolStripMenuItem});
            showToolStripMenuItem.Name = "showToolStripMenuItem";
            showToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            showToolStripMenuItem.Text = "Show";
            // 
            // transferModifierToolStripMenuItem
            // 
            transferModifierToolStripMenuItem.Name = "transferModifierToolStripMenuItem";
            transferModifierToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            transferModifierToolStripMenuItem.Text = "Transfer modifier";
            transferModifierToolStripMenuItem.Click += new System.EventHandler(this.transferModifierToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            freeToolStripMenuItem,
            xToolStripMenuItem,
            yToolStripMenuItem,
            zToolStripMenuItem});
            viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            viewToolStripMenuItem.Text = "View";
            // 
            // freeToolStripMenuItem
            // 
            freeToolStripMenuItem.Checked = true;
            freeToolStripMenuItem.CheckState = CheckState.Checked;
            freeToolStripMenuItem.Name = "freeToolStripMenuItem";
            freeToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            freeToolStripMenuItem.Text = "3D";
            // 
            // xToolStripMenuItem
            // 
            xToolStripMenuItem.Name = "xToolStripMenuItem";
            xToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            xToolStripMenuItem.Text = "X axis";
            // 
            // yToolStripMenuItem
            // 
            yToolStripMenuItem.Name = "yToolStripMenuItem";
            yToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            yToolStripMenuItem.Text = "Y axis";
            // 
            // zToolStripMenuItem
            // 
            zToolStripMenuItem.Name = "zToolStripMenuItem";
            zToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            zToolStripMenuItem.Text = "Z axis";
            // 
            // axisViewToolStripMenuItem
            // 
            axisViewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            slicingToolStripMenuItem,
            flipAxisToolStripMenuItem});
            axisViewToolStripMenuItem.Name = "axisViewToolStripMenuItem";
            axisViewToolStripMenuItem.Size = new System.Drawing.Size(68, 20);
            axisViewToolStripMenuItem.Text = "Axis View";
            // 
            // slicingToolStripMenuItem
            // 
            slicingToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            manualSlicingToolStripMenuItem});
            slicingToolStripMenuItem.Name = "slicingToolStripMenuItem";
            slicingToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            slicingToolStripMenuItem.Text = "Slicing";
            // 
            // manualSlicingToolStripMenuItem
            // 
            manualSlicingToolStripMenuItem.Name = "manualSlicingToolStripMenuItem";
            manualSlicingToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
            manualSlicingToolStripMenuItem.Text = "Manual slicing";
            // 
            // flipAxisToolStripMenuItem
            // 
            flipAxisToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            flipXToolStripMenuItem,
            flipYToolStripMenuItem,
            flipZToolStripMenuItem});
            flipAxisToolStripMenuItem.Name = "flipAxisToolStripMenuItem";
            flipAxisToolStripMenuItem.Size = new System.Drawing.Size(115, 22);
            flipAxisToolStripMenuItem.Text = "Flip axis";
            // 
            // flipXToolStripMenuItem
            // 
            flipXToolStripMenuItem.CheckOnClick = true;
            flipXToolStripMenuItem.Name = "flipXToolStripMenuItem";
            flipXToolStripMenuItem.Size = new System.Drawing.Size(81, 22);
            flipXToolStripMenuItem.Text = "X";
            // 
            // flipYToolStripMenuItem
            // 
            flipYToolStripMenuItem.CheckOnClick = true;
            flipYToolStripMenuItem.Name = "flipYToolStripMenuItem";
            flipYToolStripMenuItem.Size = new System.Drawing.Size(81, 22);
            flipYToolStripMenuItem.Text = "Y";
            // 
            // flipZToolStripMenuItem
            // 
            flipZToolStripMenuItem.CheckOnClick = true;
            flipZToolStripMenuItem.Name = "flipZToolStripMenuItem";
            flipZToolStripMenuItem.Size = new System.Drawing.Size(81, 22);
            flipZToolStripMenuItem.Text = "Z";
            // 
            // dViewToolStripMenuItem
            // 
            dViewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            shaderToolStripMenuItem,
            flipControlToolStripMenuItem});
            dViewToolStripMenuItem.Name = "dViewToolStripMenuItem";
            dViewToolStripMenuItem.Size = new System.Drawing.Size(61, 20);
            dViewToolStripMenuItem.Text = "3D View";
            // 
            // shaderToolStripMenuItem
            // 
            shaderToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            compositingToolStripMenuItem,
            averagingToolStripMenuItem});
            shaderToolStripMenuItem.Name = "shaderToolStripMenuItem";
            shaderToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            shaderToolStripMenuItem.Text = "Shader";
            // 
            // compositingToolStripMenuItem
            // 
            compositingToolStripMenuItem.Checked = true;
            compositingToolStripMenuItem.CheckState = CheckState.Checked;
            compositingToolStripMenuItem.Name = "compositingToolStripMenuItem";
            compositingToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            compositingToolStripMenuItem.Text = "Compositing";
            compositingToolStripMenuItem.Click += new System.EventHandler(this.compositingToolStripMenuItem_Click);
            // 
            // averagingToolStripMenuItem
            // 
            averagingToolStripMenuItem.Name = "averagingToolStripMenuItem";
            averagingToolStripMenuItem.Size = new System.Drawing.Size(143, 22);
            averagingToolStripMenuItem.Text = "Averaging";
            averagingToolStripMenuItem.Click += new System.EventHandler(this.averagingToolStripMenuItem_Click);
            // 
            // flipControlToolStripMenuItem
            // 
            flipControlToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            verticalToolStripMenuItem,
            horizontalToolStripMenuItem});
            flipControlToolStripMenuItem.Name = "flipControlToolStripMenuItem";
            flipControlToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
            flipControlToolStripMenuItem.Text = "Flip control";
            // 
            // verticalToolStripMenuItem
            // 
            verticalToolStripMenuItem.CheckOnClick = true;
            verticalToolStripMenuItem.Name = "verticalToolStripMenuItem";
            verticalToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            verticalToolStripMenuItem.Text = "vertical";
            verticalToolStripMenuItem.Click += new System.EventHandler(this.verticalToolStripMenuItem_Click);
            // 
            // horizontalToolStripMenuItem
            // 
            horizontalToolStripMenuItem.CheckOnClick = true;
            horizontalToolStripMenuItem.Name = "horizontalToolStripMenuItem";
            horizontalToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
            horizontalToolStripMenuItem.Text = "horizontal";
            horizontalToolStripMenuItem.Click += new System.EventHandler(this.horizontalToolStripMenuItem_Click);
            // 
            // trackBar1
            // 
            trackBar1.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            trackBar1.Location = new System.Drawing.Point(12, 448);
            trackBar1.Name = "trackBar1";
            trackBar1.Size = new System.Drawing.Size(640, 45);
            trackBar1.TabIndex = 2;
            trackBar1.Visible = false;
            // 
            // volumeToolStripMenuItem
            // 
            volumeToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            interpolationToolStripMenuItem});
            volumeToolStripMenuItem.Name = "volumeToolStripMenuItem";
            volumeToolStripMenuItem.Size = new System.Drawing.Size(60, 20);
            volumeToolStripMenuItem.Text = "Volume";
            // 
            // interpolationToolStripMenuItem
            // 
            interpolationToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
            linearToolStripMenuItem,
            nearestToolStripMenuItem});
            interpolationToolStripMenuItem.Name = "interpolationToolStripMenuItem";
            interpolationToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            interpolationToolStripMenuItem.Text = "Interpolation";
            // 
            // linearToolStripMenuItem
            // 
            linearToolStripMenuItem.Checked = true;
            linearToolStripMenuItem.CheckOnClick = true;
            linearToolStripMenuItem.CheckState = CheckState.Checked;
            linearToolStripMenuItem.Name = "linearToolStripMenuItem";
            linearToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            linearToolStripMenuItem.Text = "Linear";
            linearToolStripMenuItem.Click += new System.EventHandler(this.linearToolStripMenuItem_Click);
            // 
            // nearestToolStripMenuItem
            // 
            nearestToolStripMenuItem.CheckOnClick = true;
            nearestToolStripMenuItem.Name = "nearestToolStripMenuItem";
            nearestToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            nearestToolStripMenuItem.Text = "Nearest";
            nearestToolStripMenuItem.Click += new System.EventHandler(this.nearestToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(664, 505);
            Controls.Add(trackBar1);
            Controls.Add(mCSGL12Control1);
            Controls.Add(menuStrip1);
            MainMenuStrip = menuStrip1;
            Name = "Form1";
            Text = "Taltalia";
            this.Load += new System.EventHandler(this.Form1_Load);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private CSGL12.CSGL12Control mCSGL12Control1;
        private Timer invalidtimer;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem dateiToolStripMenuItem;
        private ToolStripMenuItem öffnenToolStripMenuItem;
        private ToolStripMenuItem showToolStripMenuItem;
        private ToolStripMenuItem transferModifierToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem yToolStripMenuItem;
        private ToolStripMenuItem zToolStripMenuItem;
        private ToolStripMenuItem xToolStripMenuItem;
        private TrackBar trackBar1;
        private ToolStripMenuItem freeToolStripMenuItem;
        private ToolStripMenuItem axisViewToolStripMenuItem;
        private ToolStripMenuItem slicingToolStripMenuItem;
        private ToolStripMenuItem manualSlicingToolStripMenuItem;
        private ToolStripMenuItem flipAxisToolStripMenuItem;
        private ToolStripMenuItem flipXToolStripMenuItem;
        private ToolStripMenuItem flipYToolStripMenuItem;
        private ToolStripMenuItem flipZToolStripMenuItem;
        private ToolStripMenuItem dViewToolStripMenuItem;
        private ToolStripMenuItem shaderToolStripMenuItem;
        private ToolStripMenuItem compositingToolStripMenuItem;
        private ToolStripMenuItem averagingToolStripMenuItem;
        private ToolStripMenuItem flipControlToolStripMenuItem;
        private ToolStripMenuItem verticalToolStripMenuItem;
        private ToolStripMenuItem horizontalToolStripMenuItem;
        private ToolStripMenuItem volumeToolStripMenuItem;
        private ToolStripMenuItem interpolationToolStripMenuItem;
        private ToolStripMenuItem linearToolStripMenuItem;
        private ToolStripMenuItem nearestToolStripMenuItem;
    }
}

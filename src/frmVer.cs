using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Dokobell
{
    /// <summary>
    /// バージョン情報（どこでも発車ベル）
    /// </summary>
    public class frmVer : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public frmVer()
        {
            InitializeComponent();
        }

        //ウィンドウズが破棄するのでオーバーライド
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.PictureBox pictIcon;
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.Label labelW;
        private System.Windows.Forms.LinkLabel linkWebURL;
        private System.Windows.Forms.LinkLabel linkMailAd;
        private System.Windows.Forms.Label labelM;
        private System.Windows.Forms.Button btnOK;
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmVer));
            this.pictIcon = new System.Windows.Forms.PictureBox();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelW = new System.Windows.Forms.Label();
            this.linkWebURL = new System.Windows.Forms.LinkLabel();
            this.linkMailAd = new System.Windows.Forms.LinkLabel();
            this.labelM = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // pictIcon
            // 
            this.pictIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictIcon.Image")));
            this.pictIcon.Location = new System.Drawing.Point(16, 16);
            this.pictIcon.Name = "pictIcon";
            this.pictIcon.Size = new System.Drawing.Size(48, 48);
            this.pictIcon.TabIndex = 0;
            this.pictIcon.TabStop = false;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelTitle.Location = new System.Drawing.Point(84, 24);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(171, 24);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "どこでも発車ベル";
            // 
            // labelVersion
            // 
            this.labelVersion.Location = new System.Drawing.Point(92, 56);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(248, 12);
            this.labelVersion.TabIndex = 2;
            this.labelVersion.Text = "--Automatic--";
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelCopyright
            // 
            this.labelCopyright.Location = new System.Drawing.Point(92, 72);
            this.labelCopyright.Name = "labelCopyright";
            this.labelCopyright.Size = new System.Drawing.Size(248, 12);
            this.labelCopyright.TabIndex = 3;
            this.labelCopyright.Text = "Copyright (C) ...";
            this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelW
            // 
            this.labelW.AutoSize = true;
            this.labelW.Location = new System.Drawing.Point(22, 104);
            this.labelW.Name = "labelW";
            this.labelW.Size = new System.Drawing.Size(52, 12);
            this.labelW.TabIndex = 4;
            this.labelW.Text = "Web Site:";
            // 
            // linkWebURL
            // 
            this.linkWebURL.ActiveLinkColor = System.Drawing.Color.RoyalBlue;
            this.linkWebURL.AutoSize = true;
            this.linkWebURL.Location = new System.Drawing.Point(78, 104);
            this.linkWebURL.Name = "linkWebURL";
            this.linkWebURL.Size = new System.Drawing.Size(264, 12);
            this.linkWebURL.TabIndex = 5;
            this.linkWebURL.TabStop = true;
            this.linkWebURL.Text = "http://bellmaker.example/software/";
            this.linkWebURL.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWebURL_LinkClicked);
            // 
            // linkMailAd
            // 
            this.linkMailAd.ActiveLinkColor = System.Drawing.Color.RoyalBlue;
            this.linkMailAd.AutoSize = true;
            this.linkMailAd.Location = new System.Drawing.Point(78, 118);
            this.linkMailAd.Name = "linkMailAd";
            this.linkMailAd.Size = new System.Drawing.Size(129, 12);
            this.linkMailAd.TabIndex = 7;
            this.linkMailAd.TabStop = true;
            this.linkMailAd.Text = "author@bellmaker.example";
            this.linkMailAd.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkMailAd_LinkClicked);
            // 
            // labelM
            // 
            this.labelM.AutoSize = true;
            this.labelM.Location = new System.Drawing.Point(22, 118);
            this.labelM.Name = "labelM";
            this.labelM.Size = new System.Drawing.Size(28, 12);
            this.labelM.TabIndex = 6;
            this.labelM.Text = "Mail:";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(136, 159);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(89, 21);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // frmVer
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.ClientSize = new System.Drawing.Size(359, 200);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.linkMailAd);
            this.Controls.Add(this.labelM);
            this.Controls.Add(this.linkWebURL);
            this.Controls.Add(this.labelW);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.pictIcon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVer";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "バージョン情報";
            this.Load += new System.EventHandler(this.frmVer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Passes the same address that the link label shows.
        /// </summary>
        private void linkWebURL_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            //ウェブサイトを開く
            OpenLink("http://bellmaker.example/software/");
        }

        private void linkMailAd_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            //Eメールのデフォルトアプリケーションを開く
            OpenLink("mailto:author@bellmaker.example");
        }

        /// <summary>
        /// On Unix the address is handed to xdg-open. Elsewhere, Process.Start with a bare address
        /// lets the shell pick the default browser or mail program.
        /// </summary>
        private static void OpenLink(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono on Unix does not hand the address on by itself
                System.Diagnostics.Process.Start("xdg-open", target);
            }
            else
            {
                System.Diagnostics.Process.Start(target);
            }
        }

        /// <summary>
        /// The version is shown as major plus minor / 100 with two decimals, so file version 1.5
        /// displays "Version 1.05" and 2.12 displays "Version 2.12".
        /// </summary>
        private void frmVer_Load(object sender, System.EventArgs e)
        {
            //このアセンブリの情報
            System.Diagnostics.FileVersionInfo info =
                System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            //バージョン
            labelVersion.Text = @"Version " + ((float)info.FileMajorPart + (float)info.FileMinorPart / 100d).ToString("0.00");

            //著作権情報
            System.Reflection.AssemblyCopyrightAttribute copyrightInfo =
                (System.Reflection.AssemblyCopyrightAttribute)System.Attribute.GetCustomAttribute(
                System.Reflection.Assembly.GetExecutingAssembly(),
                typeof(System.Reflection.AssemblyCopyrightAttribute));

            // The text comes from the assembly's AssemblyCopyright attribute and replaces the
            // placeholder set in InitializeComponent.
            labelCopyright.Text = copyrightInfo.Copyright;
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            Close();
        }
    }
}

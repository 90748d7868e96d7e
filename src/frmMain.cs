/*
 * Main window of the departure-bell app: an external switch, read through the serial port's DSR
 * line, or the on-screen ON/OFF buttons drive two sound players. Switching on plays the melody
 * player, which is set to repeat; switching off stops it and plays the door-closing announcement
 * player. The melody, CD-track and door lists are filled from three ini readers, and a sound
 * group, stored as an ini section, pairs a melody name with a door name. The form restores its
 * selections, intervals and port from the program ini in Load and writes them back in FormClosed
 * unless the memory lock option is "true". While the external switch is used, minimizing hides the
 * window behind a tray icon whose context menu mirrors the combo boxes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Media;
using System.Reflection;
using System.Windows.Forms;
 
namespace Dokobell
{
	/// <summary>
	/// どこでも発車ベル メインフォーム
	/// </summary>
	public class frmMain : Form
	{
		/// <summary>
		/// Holds the tray icon and its context menu, which InitializeComponent creates with this
		/// container, so Dispose releases them through it.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private Label labelMel;
		private Panel pnlSystem;
		private GroupBox grpIntv;
		private CheckBox chkUseCD;
		private ComboBox cmbMelody;
		private Button btnEditMel;
		private Button btnEditDor;
		private ComboBox cmbDoor;
		private Label labelDor;
		private Label labelLine;
		private NumericBox txtIntvBM;
		private Label labelIntvBM;
		private Label labelSwchSt;
		private Label labelSwch;
		private ComboBox cmbSerial;
		private Label labelSerial;
		private CheckBox chkSerial;
		private Label labelIntvBDMS;
		private NumericBox txtIntvBD;
		private Label labelIntvBD;
		private Label labelIntvBMMS;
		private Button btnOffBtn;
		private Button btnOnBtn;
		private Label labelSwLbl;
		private Button btnVer;
		private ComboBox cmbSoundGrp;
		private Label labelSoundGrp;
		/// <summary>
		/// Shares its position with cmbMelody; chkUseCD_CheckedChanged shows exactly one of the
		/// two, together with the matching tray menu item.
		/// </summary>
		private ComboBox cmbMelCD;
		private Button btnSaveGrp;
		private Button btnDelGrp;
		private NotifyIcon notifyIconDoko;
		/// <summary>
		/// A 0-by-2, read-only box with a 1-point font; entering it presses whichever switch button
		/// is currently enabled, see txtDummy_Enter.
		/// </summary>
		private TextBox txtDummy;
		/// <summary>
		/// Configured with Repeat = true in InitializeComponent, unlike soundPlayerDor.
		/// </summary>
		private SoundPlayer soundPlayerMel;
		private SoundPlayer soundPlayerDor;
		private DkblSerialPort dkblSerialPortDoko;
		/// <summary>
		/// The three ini readers are set to the MELINI, DORINI and MELCDINI types in
		/// InitializeComponent; they fill the lists and supply each entry's file name and time
		/// range.
		/// </summary>
		private IniFileDkbl iniFileDkblMel;
		private IniFileDkbl iniFileDkblDor;
		private IniFileDkbl iniFileDkblMelCD;
		private ContextMenuStrip contextMenuStripDoko;
		private ToolStripMenuItem menuItemSoundGrp;
		private ToolStripMenuItem menuItemMelody;
		private ToolStripMenuItem menuItemMelCD;
		private ToolStripMenuItem menuItemDoor;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem menuItemExit;
		private ToolStripMenuItem menuItemDispWindow;
		private ToolStripSeparator toolStripSeparator2;
		/// <summary>
		/// Set only by swchOn and swchOff; the apply methods read it to restart the melody at once
		/// when the selection changes while the switch is on.
		/// </summary>
		private bool swchState;  // フットスイッチの状態
		/// <summary>
		/// Name of the group last applied, loaded or saved, or empty for none; it is the default
		/// text offered by the save-group dialog.
		/// </summary>
		private string lastSelectedSoundGrp = string.Empty;
		#region フォームの作成
		/// <summary>
		/// 発車ベル本体フォーム
		/// </summary>
		public frmMain()
		{
			// All wiring of controls to handlers happens here; settings are not loaded until the
			// Load event.
			InitializeComponent();
		}

		/// <summary>
		/// 使用しているすべてのリソースをクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			// components is null only if InitializeComponent never ran.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナで使用されます。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
			this.labelMel = new System.Windows.Forms.Label();
			this.pnlSystem = new System.Windows.Forms.Panel();
			this.txtDummy = new System.Windows.Forms.TextBox();
			this.btnOffBtn = new System.Windows.Forms.Button();
			this.btnOnBtn = new System.Windows.Forms.Button();
			this.labelSwLbl = new System.Windows.Forms.Label();
			this.labelSwchSt = new System.Windows.Forms.Label();
			this.labelSwch = new System.Windows.Forms.Label();
			this.cmbSerial = new System.Windows.Forms.ComboBox();
			this.labelSerial = new System.Windows.Forms.Label();
			this.chkSerial = new System.Windows.Forms.CheckBox();
			this.grpIntv = new System.Windows.Forms.GroupBox();
			this.labelIntvBDMS = new System.Windows.Forms.Label();
			this.txtIntvBD = new Dokobell.NumericBox();
			this.labelIntvBD = new System.Windows.Forms.Label();
			this.labelIntvBMMS = new System.Windows.Forms.Label();
			this.txtIntvBM = new Dokobell.NumericBox();
			this.labelIntvBM = new System.Windows.Forms.Label();
			this.chkUseCD = new System.Windows.Forms.CheckBox();
			this.cmbMelody = new System.Windows.Forms.ComboBox();
			this.btnEditMel = new System.Windows.Forms.Button();
			this.btnEditDor = new System.Windows.Forms.Button();
			this.cmbDoor = new System.Windows.Forms.ComboBox();
			this.labelDor = new System.Windows.Forms.Label();
			this.labelLine = new System.Windows.Forms.Label();
			this.btnVer = new System.Windows.Forms.Button();
			this.cmbSoundGrp = new System.Windows.Forms.ComboBox();
			this.labelSoundGrp = new System.Windows.Forms.Label();
			this.cmbMelCD = new System.Windows.Forms.ComboBox();
			this.btnSaveGrp = new System.Windows.Forms.Button();
			this.btnDelGrp = new System.Windows.Forms.Button();
			this.notifyIconDoko = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuStripDoko = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemSoundGrp = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemMelody = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemMelCD = new System.Windows.Forms.ToolStripMenuItem();
			this.menuItemDoor = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemDispWindow = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuItemExit = new System.Windows.Forms.ToolStripMenuItem();
			this.soundPlayerMel = new Dokobell.SoundPlayer();
			this.soundPlayerDor = new Dokobell.SoundPlayer();
			this.dkblSerialPortDoko = new Dokobell.DkblSerialPort();
			this.iniFileDkblMel = new Dokobell.IniFileDkbl();
			this.iniFileDkblDor = new Dokobell.IniFileDkbl();
			this.iniFileDkblMelCD = new Dokobell.IniFileDkbl();
			this.pnlSystem.SuspendLayout();
			this.grpIntv.SuspendLayout();
			this.contextMenuStripDoko.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelMel
			// 
			this.labelMel.AutoSize = true;
			this.labelMel.Location = new System.Drawing.Point(22, 24);
			this.labelMel.Name = "labelMel";
			this.labelMel.Size = new System.Drawing.Size(130, 12);
			this.labelMel.TabIndex = 1;
			this.labelMel.Text = "発車ベル・メロディー名(&M):";
			// 
			// pnlSystem
			// 
			this.pnlSystem.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.pnlSystem.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pnlSystem.Controls.Add(this.txtDummy);
			this.pnlSystem.Controls.Add(this.btnOffBtn);
			this.pnlSystem.Controls.Add(this.btnOnBtn);
			this.pnlSystem.Controls.Add(this.labelSwLbl);
			this.pnlSystem.Controls.Add(this.labelSwchSt);
			this.pnlSystem.Controls.Add(this.labelSwch);
			this.pnlSystem.Controls.Add(this.cmbSerial);
			this.pnlSystem.Controls.Add(this.labelSerial);
			this.pnlSystem.Controls.Add(this.chkSerial);
			this.pnlSystem.Location = new System.Drawing.Point(288, 16);
			this.pnlSystem.Name = "pnlSystem";
			this.pnlSystem.Size = new System.Drawing.Size(161, 193);
			this.pnlSystem.TabIndex = 8;
			// 
			// txtDummy
			// 
			this.txtDummy.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.txtDummy.Font = new System.Drawing.Font("MS UI Gothic", 1F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.txtDummy.Location = new System.Drawing.Point(137, 88);
			this.txtDummy.Margin = new System.Windows.Forms.Padding(0);
			this.txtDummy.Name = "txtDummy";
			this.txtDummy.ReadOnly = true;
			this.txtDummy.Size = new System.Drawing.Size(0, 2);
			this.txtDummy.TabIndex = 4;
			this.txtDummy.TabStop = false;
			this.txtDummy.Enter += new System.EventHandler(this.txtDummy_Enter);
			// 
			// btnOffBtn
			// 
			this.btnOffBtn.Enabled = false;
			this.btnOffBtn.Location = new System.Drawing.Point(96, 129);
			this.btnOffBtn.Name = "btnOffBtn";
			this.btnOffBtn.Size = new System.Drawing.Size(41, 41);
			this.btnOffBtn.TabIndex = 6;
			this.btnOffBtn.Text = "OFF";
			this.btnOffBtn.UseVisualStyleBackColor = true;
			this.btnOffBtn.Click += new System.EventHandler(this.btnOffBtn_Click);
			// 
			// btnOnBtn
			// 
			this.btnOnBtn.Location = new System.Drawing.Point(96, 88);
			this.btnOnBtn.Name = "btnOnBtn";
			this.btnOnBtn.Size = new System.Drawing.Size(41, 41);
			this.btnOnBtn.TabIndex = 5;
			this.btnOnBtn.Text = "ON";
			this.btnOnBtn.UseVisualStyleBackColor = true;
			this.btnOnBtn.Click += new System.EventHandler(this.btnOnBtn_Click);
			// 
			// labelSwLbl
			// 
			this.labelSwLbl.AutoSize = true;
			this.labelSwLbl.Location = new System.Drawing.Point(86, 72);
			this.labelSwLbl.Name = "labelSwLbl";
			this.labelSwLbl.Size = new System.Drawing.Size(58, 12);
			this.labelSwLbl.TabIndex = 3;
			this.labelSwLbl.Text = "スイッチ(&W):";
			// 
			// labelSwchSt
			// 
			this.labelSwchSt.AutoSize = true;
			this.labelSwchSt.Font = new System.Drawing.Font("MS UI Gothic", 20.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			this.labelSwchSt.Location = new System.Drawing.Point(19, 120);
			this.labelSwchSt.Name = "labelSwchSt";
			this.labelSwchSt.Size = new System.Drawing.Size(61, 27);
			this.labelSwchSt.TabIndex = 8;
			this.labelSwchSt.Text = "OFF";
			// 
			// labelSwch
			// 
			this.labelSwch.AutoEllipsis = true;
			this.labelSwch.Location = new System.Drawing.Point(22, 96);
			this.labelSwch.Name = "labelSwch";
			this.labelSwch.Size = new System.Drawing.Size(53, 32);
			this.labelSwch.TabIndex = 7;
			this.labelSwch.Text = "スイッチの状態:";
			// 
			// cmbSerial
			// 
			this.cmbSerial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSerial.Enabled = false;
			this.cmbSerial.FormattingEnabled = true;
			this.cmbSerial.Location = new System.Drawing.Point(80, 32);
			this.cmbSerial.Name = "cmbSerial";
			this.cmbSerial.Size = new System.Drawing.Size(65, 20);
			this.cmbSerial.TabIndex = 2;
			this.cmbSerial.SelectedIndexChanged += new System.EventHandler(this.cmbSerial_SelectedIndexChanged);
			// 
			// labelSerial
			// 
			this.labelSerial.AutoSize = true;
			this.labelSerial.Enabled = false;
			this.labelSerial.Location = new System.Drawing.Point(22, 36);
			this.labelSerial.Name = "labelSerial";
			this.labelSerial.Size = new System.Drawing.Size(50, 12);
			this.labelSerial.TabIndex = 1;
			this.labelSerial.Text = "ポート(&P):";
			// 
			// chkSerial
			// 
			this.chkSerial.AutoSize = true;
			this.chkSerial.Location = new System.Drawing.Point(15, 13);
			this.chkSerial.Name = "chkSerial";
			this.chkSerial.Size = new System.Drawing.Size(126, 16);
			this.chkSerial.TabIndex = 0;
			this.chkSerial.Text = "外部スイッチを使う(&U)";
			this.chkSerial.UseVisualStyleBackColor = true;
			this.chkSerial.CheckedChanged += new System.EventHandler(this.chkSerial_CheckedChanged);
			// 
			// grpIntv
			// 
			this.grpIntv.Controls.Add(this.labelIntvBDMS);
			this.grpIntv.Controls.Add(this.txtIntvBD);
			this.grpIntv.Controls.Add(this.labelIntvBD);
			this.grpIntv.Controls.Add(this.labelIntvBMMS);
			this.grpIntv.Controls.Add(this.txtIntvBM);
			this.grpIntv.Controls.Add(this.labelIntvBM);
			this.grpIntv.Location = new System.Drawing.Point(40, 184);
			this.grpIntv.Name = "grpIntv";
			this.grpIntv.Size = new System.Drawing.Size(225, 129);
			this.grpIntv.TabIndex = 7;
			this.grpIntv.TabStop = false;
			this.grpIntv.Text = "空白時間";
			// 
			// labelIntvBDMS
			// 
			this.labelIntvBDMS.AutoSize = true;
			this.labelIntvBDMS.Location = new System.Drawing.Point(175, 92);
			this.labelIntvBDMS.Name = "labelIntvBDMS";
			this.labelIntvBDMS.Size = new System.Drawing.Size(31, 12);
			this.labelIntvBDMS.TabIndex = 5;
			this.labelIntvBDMS.Text = "ミリ秒";
			// 
			// txtIntvBD
			// 
			this.txtIntvBD.Location = new System.Drawing.Point(121, 90);
			this.txtIntvBD.Name = "txtIntvBD";
			this.txtIntvBD.Size = new System.Drawing.Size(48, 19);
			this.txtIntvBD.TabIndex = 4;
			this.txtIntvBD.Text = "0";
			this.txtIntvBD.TextChanged += new System.EventHandler(this.txtIntvBD_TextChanged);
			this.txtIntvBD.Leave += new System.EventHandler(this.txtIntvBD_Leave);
			// 
			// labelIntvBD
			// 
			this.labelIntvBD.AutoSize = true;
			this.labelIntvBD.Location = new System.Drawing.Point(22, 75);
			this.labelIntvBD.Name = "labelIntvBD";
			this.labelIntvBD.Size = new System.Drawing.Size(108, 12);
			this.labelIntvBD.TabIndex = 3;
			this.labelIntvBD.Text = "ドア閉め放送の前(&T):";
			// 
			// labelIntvBMMS
			// 
			this.labelIntvBMMS.AutoSize = true;
			this.labelIntvBMMS.Location = new System.Drawing.Point(175, 42);
			this.labelIntvBMMS.Name = "labelIntvBMMS";
			this.labelIntvBMMS.Size = new System.Drawing.Size(31, 12);
			this.labelIntvBMMS.TabIndex = 2;
			this.labelIntvBMMS.Text = "ミリ秒";
			// 
			// txtIntvBM
			// 
			this.txtIntvBM.Location = new System.Drawing.Point(121, 40);
			this.txtIntvBM.Name = "txtIntvBM";
			this.txtIntvBM.Size = new System.Drawing.Size(48, 19);
			this.txtIntvBM.TabIndex = 1;
			this.txtIntvBM.Text = "0";
			this.txtIntvBM.TextChanged += new System.EventHandler(this.txtIntvBM_TextChanged);
			this.txtIntvBM.Leave += new System.EventHandler(this.txtIntvBM_Leave);
			// 
			// labelIntvBM
			// 
			this.labelIntvBM.AutoSize = true;
			this.labelIntvBM.Location = new System.Drawing.Point(22, 26);
			this.labelIntvBM.Name = "labelIntvBM";
			this.labelIntvBM.Size = new System.Drawing.Size(138, 12);
			this.labelIntvBM.TabIndex = 0;
			this.labelIntvBM.Text = "発車ベル・メロディーの前(&S):";
			// 
			// chkUseCD
			// 
			this.chkUseCD.AutoSize = true;
			this.chkUseCD.Location = new System.Drawing.Point(184, 23);
			this.chkUseCD.Name = "chkUseCD";
			this.chkUseCD.Size = new System.Drawing.Size(84, 16);
			this.chkUseCD.TabIndex = 0;
			this.chkUseCD.Text = "CDを使う(&C)";
			this.chkUseCD.UseVisualStyleBackColor = true;
			this.chkUseCD.CheckedChanged += new System.EventHandler(this.chkUseCD_CheckedChanged);
			// 
			// cmbMelody
			// 
			this.cmbMelody.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMelody.FormattingEnabled = true;
			this.cmbMelody.Location = new System.Drawing.Point(48, 40);
			this.cmbMelody.Name = "cmbMelody";
			this.cmbMelody.Size = new System.Drawing.Size(217, 20);
			this.cmbMelody.TabIndex = 2;
			this.cmbMelody.SelectionChangeCommitted += new System.EventHandler(this.cmbMelody_SelectionChangeCommitted);
			// 
			// btnEditMel
			// 
			this.btnEditMel.Location = new System.Drawing.Point(176, 64);
			this.btnEditMel.Name = "btnEditMel";
			this.btnEditMel.Size = new System.Drawing.Size(89, 21);
			this.btnEditMel.TabIndex = 3;
			this.btnEditMel.Text = "編集(&E)...";
			this.btnEditMel.UseVisualStyleBackColor = true;
			this.btnEditMel.Click += new System.EventHandler(this.btnEditMel_Click);
			// 
			// btnEditDor
			// 
			this.btnEditDor.Location = new System.Drawing.Point(176, 128);
			this.btnEditDor.Name = "btnEditDor";
			this.btnEditDor.Size = new System.Drawing.Size(89, 21);
			this.btnEditDor.TabIndex = 6;
			this.btnEditDor.Text = "編集(&I)...";
			this.btnEditDor.UseVisualStyleBackColor = true;
			this.btnEditDor.Click += new System.EventHandler(this.btnEditDor_Click);
			// 
			// cmbDoor
			// 
			this.cmbDoor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDoor.FormattingEnabled = true;
			this.cmbDoor.Location = new System.Drawing.Point(48, 104);
			this.cmbDoor.Name = "cmbDoor";
			this.cmbDoor.Size = new System.Drawing.Size(217, 20);
			this.cmbDoor.TabIndex = 5;
			this.cmbDoor.SelectionChangeCommitted += new System.EventHandler(this.cmbDoor_SelectionChangeCommitted);
			// 
			// labelDor
			// 
			this.labelDor.AutoSize = true;
			this.labelDor.Location = new System.Drawing.Point(22, 88);
			this.labelDor.Name = "labelDor";
			this.labelDor.Size = new System.Drawing.Size(99, 12);
			this.labelDor.TabIndex = 4;
			this.labelDor.Text = "ドア閉め放送名(&D):";
			// 
			// labelLine
			// 
			this.labelLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelLine.Enabled = false;
			this.labelLine.Location = new System.Drawing.Point(304, 288);
			this.labelLine.Margin = new System.Windows.Forms.Padding(0);
			this.labelLine.Name = "labelLine";
			this.labelLine.Size = new System.Drawing.Size(129, 2);
			this.labelLine.TabIndex = 13;
			this.labelLine.UseMnemonic = false;
			// 
			// btnVer
			// 
			this.btnVer.Location = new System.Drawing.Point(304, 296);
			this.btnVer.Name = "btnVer";
			this.btnVer.Size = new System.Drawing.Size(137, 21);
			this.btnVer.TabIndex = 14;
			this.btnVer.Text = "バージョン情報(&V)";
			this.btnVer.UseVisualStyleBackColor = true;
			this.btnVer.Click += new System.EventHandler(this.btnVer_Click);
			// 
			// cmbSoundGrp
			// 
			this.cmbSoundGrp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSoundGrp.FormattingEnabled = true;
			this.cmbSoundGrp.Location = new System.Drawing.Point(297, 232);
			this.cmbSoundGrp.Name = "cmbSoundGrp";
			this.cmbSoundGrp.Size = new System.Drawing.Size(153, 20);
			this.cmbSoundGrp.TabIndex = 10;
			this.cmbSoundGrp.SelectionChangeCommitted += new System.EventHandler(this.cmbSoundGrp_SelectionChangeCommitted);
			this.cmbSoundGrp.SelectedIndexChanged += new System.EventHandler(this.cmbSoundGrp_SelectedIndexChanged);
			// 
			// labelSoundGrp
			// 
			this.labelSoundGrp.AutoSize = true;
			this.labelSoundGrp.Location = new System.Drawing.Point(287, 216);
			this.labelSoundGrp.Name = "labelSoundGrp";
			this.labelSoundGrp.Size = new System.Drawing.Size(110, 12);
			this.labelSoundGrp.TabIndex = 9;
			this.labelSoundGrp.Text = "サウンドグループ名(&N):";
			// 
			// cmbMelCD
			// 
			this.cmbMelCD.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbMelCD.FormattingEnabled = true;
			this.cmbMelCD.Location = new System.Drawing.Point(48, 40);
			this.cmbMelCD.Name = "cmbMelCD";
			this.cmbMelCD.Size = new System.Drawing.Size(217, 20);
			this.cmbMelCD.TabIndex = 2;
			this.cmbMelCD.Visible = false;
			this.cmbMelCD.SelectionChangeCommitted += new System.EventHandler(this.cmbMelCD_SelectionChangeCommitted);
			this.cmbMelCD.SelectedIndexChanged += new System.EventHandler(this.cmbMelCD_SelectedIndexChanged);
			// 
			// btnSaveGrp
			// 
			this.btnSaveGrp.Location = new System.Drawing.Point(297, 256);
			this.btnSaveGrp.Name = "btnSaveGrp";
			this.btnSaveGrp.Size = new System.Drawing.Size(83, 21);
			this.btnSaveGrp.TabIndex = 11;
			this.btnSaveGrp.Text = "登録(&R)...";
			this.btnSaveGrp.UseVisualStyleBackColor = true;
			this.btnSaveGrp.Click += new System.EventHandler(this.btnSaveGrp_Click);
			// 
			// btnDelGrp
			// 
			this.btnDelGrp.Enabled = false;
			this.btnDelGrp.Location = new System.Drawing.Point(386, 256);
			this.btnDelGrp.Name = "btnDelGrp";
			this.btnDelGrp.Size = new System.Drawing.Size(64, 21);
			this.btnDelGrp.TabIndex = 12;
			this.btnDelGrp.Text = "削除(&L)";
			this.btnDelGrp.UseVisualStyleBackColor = true;
			this.btnDelGrp.Click += new System.EventHandler(this.btnDelGrp_Click);
			// 
			// notifyIconDoko
			// 
			this.notifyIconDoko.ContextMenuStrip = this.contextMenuStripDoko;
			this.notifyIconDoko.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconDoko.Icon")));
			this.notifyIconDoko.Text = "どこでも発車ベル";
			this.notifyIconDoko.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIconDoko_MouseClick);
			// 
			// contextMenuStripDoko
			// 
			this.contextMenuStripDoko.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSoundGrp,
            this.menuItemMelody,
            this.menuItemMelCD,
            this.menuItemDoor,
            this.toolStripSeparator1,
            this.menuItemDispWindow,
            this.toolStripSeparator2,
            this.menuItemExit});
			this.contextMenuStripDoko.Name = "contextMenuStripDoko";
			this.contextMenuStripDoko.Size = new System.Drawing.Size(229, 148);
			// 
			// menuItemSoundGrp
			// 
			this.menuItemSoundGrp.Name = "menuItemSoundGrp";
			this.menuItemSoundGrp.Size = new System.Drawing.Size(228, 22);
			this.menuItemSoundGrp.Text = "サウンドグループ名(&N)";
			this.menuItemSoundGrp.DropDownOpening += new System.EventHandler(this.menuItemSoundGrp_DropDownOpening);
			// 
			// menuItemMelody
			// 
			this.menuItemMelody.Name = "menuItemMelody";
			this.menuItemMelody.Size = new System.Drawing.Size(228, 22);
			this.menuItemMelody.Text = "発車ベル・メロディー名(&M)";
			this.menuItemMelody.DropDownOpening += new System.EventHandler(this.menuItemMelody_DropDownOpening);
			// 
			// menuItemMelCD
			// 
			this.menuItemMelCD.Name = "menuItemMelCD";
			this.menuItemMelCD.Size = new System.Drawing.Size(228, 22);
			this.menuItemMelCD.Text = "発車ベル・メロディー名(&M)";
			this.menuItemMelCD.Visible = false;
			this.menuItemMelCD.DropDownOpening += new System.EventHandler(this.menuItemMelCD_DropDownOpening);
			// 
			// menuItemDoor
			// 
			this.menuItemDoor.Name = "menuItemDoor";
			this.menuItemDoor.Size = new System.Drawing.Size(228, 22);
			this.menuItemDoor.Text = "ドア閉め放送名(&D)";
			this.menuItemDoor.DropDownOpening += new System.EventHandler(this.menuItemDoor_DropDownOpening);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(225, 6);
			// 
			// menuItemDispWindow
			// 
			this.menuItemDispWindow.Name = "menuItemDispWindow";
			this.menuItemDispWindow.Size = new System.Drawing.Size(228, 22);
			this.menuItemDispWindow.Text = "ウィンドウの表示(&W)";
			this.menuItemDispWindow.Click += new System.EventHandler(this.menuItemDispWindow_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(225, 6);
			// 
			// menuItemExit
			// 
			this.menuItemExit.Name = "menuItemExit";
			this.menuItemExit.Size = new System.Drawing.Size(228, 22);
			this.menuItemExit.Text = "どこでも発車ベルの終了(&X)";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// soundPlayerMel
			// 
			this.soundPlayerMel.FileName = "";
			this.soundPlayerMel.IntervalPreLength = ((uint)(0u));
			this.soundPlayerMel.MciAlias = "dokobellMel";
			this.soundPlayerMel.Repeat = true;
			this.soundPlayerMel.TimeFrom = ((uint)(0u));
			this.soundPlayerMel.TimeTo = ((uint)(0u));
			// 
			// soundPlayerDor
			// 
			this.soundPlayerDor.FileName = "";
			this.soundPlayerDor.IntervalPreLength = ((uint)(0u));
			this.soundPlayerDor.MciAlias = "dokobellDor";
			this.soundPlayerDor.TimeFrom = ((uint)(0u));
			this.soundPlayerDor.TimeTo = ((uint)(0u));
			// 
			// dkblSerialPortDoko
			// 
			this.dkblSerialPortDoko.PortName = "";
			this.dkblSerialPortDoko.DSRStatusChanged += new System.EventHandler(this.dkblSerialPortDoko_DSRStatusChanged);
			// 
			// iniFileDkblMel
			// 
			this.iniFileDkblMel.CdLength = ((uint)(0u));
			this.iniFileDkblMel.DkblIniType = Dokobell.IniFileDkbl.EnumDkblIniType.MELINI;
			// 
			// iniFileDkblDor
			// 
			this.iniFileDkblDor.CdLength = ((uint)(0u));
			this.iniFileDkblDor.DkblIniType = Dokobell.IniFileDkbl.EnumDkblIniType.DORINI;
			// 
			// iniFileDkblMelCD
			// 
			this.iniFileDkblMelCD.CdLength = ((uint)(0u));
			this.iniFileDkblMelCD.DkblIniType = Dokobell.IniFileDkbl.EnumDkblIniType.MELCDINI;
			// 
			// frmMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(471, 336);
			this.Controls.Add(this.btnDelGrp);
			this.Controls.Add(this.btnSaveGrp);
			this.Controls.Add(this.cmbMelCD);
			this.Controls.Add(this.cmbSoundGrp);
			this.Controls.Add(this.labelSoundGrp);
			this.Controls.Add(this.btnVer);
			this.Controls.Add(this.labelLine);
			this.Controls.Add(this.btnEditDor);
			this.Controls.Add(this.cmbDoor);
			this.Controls.Add(this.labelDor);
			this.Controls.Add(this.btnEditMel);
			this.Controls.Add(this.cmbMelody);
			this.Controls.Add(this.chkUseCD);
			this.Controls.Add(this.grpIntv);
			this.Controls.Add(this.pnlSystem);
			this.Controls.Add(this.labelMel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmMain";
			this.Text = "どこでも発車ベル";
			this.Load += new System.EventHandler(this.frmMain_Load);
			this.Activated += new System.EventHandler(this.frmMain_Activated);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
			this.Resize += new System.EventHandler(this.frmMain_Resize);
			this.pnlSystem.ResumeLayout(false);
			this.pnlSystem.PerformLayout();
			this.grpIntv.ResumeLayout(false);
			this.grpIntv.PerformLayout();
			this.contextMenuStripDoko.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		 
		#region ウインドウプロシージャ
        /// <summary>
        /// Catches device arrival and removal so a swapped CD can be detected even though no
        /// control event reports it.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Win32 WM_DEVICECHANGE carries the event kind in wParam; only arrival and completed
            // removal are handled.
            const int DBT_DEVICEARRIVAL = 0x8000;
            const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

            const int WM_DEVICECHANGE = 0x0219;

            if (m.Msg == WM_DEVICECHANGE)
            {
                int flg = m.WParam.ToInt32();

                if (flg == DBT_DEVICEARRIVAL || flg == DBT_DEVICEREMOVECOMPLETE)
                {
                    // DeviceChanged acts only in CD mode, so other device changes cost one check.
                    DeviceChanged();
                }
            }

            // Every message, including device changes, still reaches the default processing.
            base.WndProc(ref m);
        }
		#endregion
 
		#region イベントプロシージャ
		#region フォーム/ボタンイベント

        /// <summary>
        /// バージョン情報の表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void btnVer_Click(object sender, EventArgs e)
		{
			// Modal; Dispose is called after ShowDialog returns because a form shown with
			// ShowDialog is not disposed on close.
			frmVer showVerInfo = new frmVer();
			showVerInfo.ShowDialog(this);
			showVerInfo.Dispose();
		}

		/// <summary>
		/// 発車ベルの編集
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnEditMel_Click(object sender, EventArgs e)
		{
			// With the external switch the port is closed so DSR changes cannot start sound while
			// editing; otherwise the buttons are reset to the off state.
			if (chkSerial.Checked) {
				dkblSerialPortDoko.Close();
			} else {
				btnOnBtn.Enabled = true;
				btnOffBtn.Enabled = false;
			}
			// swchOff starts the door player, so both players are stopped right after it and
			// nothing plays while the editor is open.
			swchOff();
			soundPlayerMel.Stop();
			soundPlayerDor.Stop();
			// Set in code, so only SelectedIndexChanged fires and the group is detached without
			// applyCmbSoundGrp rewriting the selections.
			cmbSoundGrp.SelectedIndex = 0;

			string prepareToRegister;
			frmEdit frmEditMel;
			// Index 0 is the placeholder entry, so the editor receives an empty title instead of
			// that text.
			if (cmbMelody.SelectedIndex == 0) {
				frmEditMel = new frmEdit("発車ベル・メロディー", true, iniFileDkblMel, string.Empty);
			} else {
				frmEditMel = new frmEdit("発車ベル・メロディー", true, iniFileDkblMel, cmbMelody.Text);
			}
			frmEditMel.ShowDialog(this);
			// The returned title is read before Dispose and used to reselect after the list is
			// rebuilt.
			prepareToRegister = frmEditMel.getSelectedTitle();
			frmEditMel.Dispose();

			// 選択発車ベルの準備
			prepareCmbMelody();
			// prepareCmbMelody resets to index 0; the title is restored only if it still exists,
			// e.g. a deleted entry falls back to none.
			if (prepareToRegister != string.Empty && cmbMelody.Items.IndexOf(prepareToRegister) != -1) {
				cmbMelody.Text = prepareToRegister;
			} else {
				cmbMelody.SelectedIndex = 0;
			}
			applyCmbMelody();

			// The port is reopened only for a real port; index 0 means no port.
			if (chkSerial.Checked && cmbSerial.SelectedIndex != 0) {
				dkblSerialPortDoko.Open();
			}
		}

		/// <summary>
		/// ドア閉め放送の編集
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnEditDor_Click(object sender, EventArgs e)
		{
			// Same sequence as btnEditMel_Click, applied to the door list and iniFileDkblDor.
			if (chkSerial.Checked) {
				dkblSerialPortDoko.Close();
			} else {
				btnOnBtn.Enabled = true;
				btnOffBtn.Enabled = false;
			}
			swchOff();
			soundPlayerMel.Stop();
			soundPlayerDor.Stop();
			cmbSoundGrp.SelectedIndex = 0;

			string prepareToRegister;
			frmEdit frmEditDor;
			if (cmbDoor.SelectedIndex == 0) {
				frmEditDor = new frmEdit("ドア閉め放送", false, iniFileDkblDor, string.Empty);
			} else {
				frmEditDor = new frmEdit("ドア閉め放送", false, iniFileDkblDor, cmbDoor.Text);
			}
			frmEditDor.ShowDialog(this);
			prepareToRegister = frmEditDor.getSelectedTitle();
			frmEditDor.Dispose();

			// 選択ドア閉め放送の準備
			prepareCmbDoor();
			if (prepareToRegister != string.Empty && cmbDoor.Items.IndexOf(prepareToRegister) != -1) {
				cmbDoor.Text = prepareToRegister;
			} else {
				cmbDoor.SelectedIndex = 0;
			}
			applyCmbDoor();

			if (chkSerial.Checked && cmbSerial.SelectedIndex != 0) {
				dkblSerialPortDoko.Open();
			}
		}
		#endregion
 
		#region notifyIconDoko関連イベント
		/// <summary>
		/// ウィンドウのリサイズ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmMain_Resize(object sender, EventArgs e)
		{
			// The form hides to the tray only while the external switch is in use. With the
			// on-screen buttons, minimizing leaves it on the taskbar. Mono raises Resize, still
			// minimized, when the form is shown again from the tray, so it is not hidden again then.
			if (chkSerial.Checked && this.WindowState == FormWindowState.Minimized && !this.notifyIconDoko.Visible) {
				this.notifyIconDoko.Visible = true;
				this.Visible = false;
			} else {
				// Restoring the window from any route removes the tray icon so it never shows
				// alongside the window.
				if (this.WindowState == FormWindowState.Normal) {
					this.notifyIconDoko.Visible = false;
				}
			}
		}

		/// <summary>
		/// notifyIconDokoのマウスクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void notifyIconDoko_MouseClick(object sender, MouseEventArgs e)
		{
			// Only a left click restores the window; the right button is left to the
			// ContextMenuStrip attached to the icon.
			switch (e.Button) {
				case MouseButtons.Left:
					this.Visible = true;
					this.WindowState = FormWindowState.Normal;
					this.notifyIconDoko.Visible = false;
					break;
				case MouseButtons.Right:
					break;
			}
		}
		#endregion
 
		#region btnOnBtn/btnOffBtn関連イベント
		/// <summary>
		/// スイッチON
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOnBtn_Click(object sender, EventArgs e)
		{
			// The two buttons act as a toggle: after any click exactly one of them is enabled.
			swchOn();

			this.btnOffBtn.Enabled = true;
			// Focus moves to the newly enabled button before the clicked one is disabled, so focus
			// is not left on a disabled control.
			this.btnOffBtn.Focus();
			this.btnOnBtn.Enabled = false;
		}

		/// <summary>
		/// スイッチOFF
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnOffBtn_Click(object sender, EventArgs e)
		{
			swchOff();

			this.btnOnBtn.Enabled = true;
			this.btnOnBtn.Focus();
			this.btnOffBtn.Enabled = false;
		}
		#endregion
 
		#region 空白時間の設定関連イベント
	    /// <summary>
	    /// [発車ベル・メロディーの前]のテキストボックスがフォーカスを失ったとき
	    /// 選択状態にする
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    private void txtIntvBM_Leave(object sender, EventArgs e)
	    {
		    // Selecting the whole value means the next typing replaces it rather than appending.
		    this.txtIntvBM.SelectAll();
	    }

	    /// <summary>
	    /// [ドア閉め放送の前]のテキストボックスがフォーカスを失ったとき
	    /// 選択状態にする
	    /// </summary>
	    /// <param name="sender"></param>
	    /// <param name="e"></param>
	    private void txtIntvBD_Leave(object sender, EventArgs e)
	    {
		    this.txtIntvBD.SelectAll();
	    }
		#endregion
 
		/// <summary>
		/// ダミーテキストボックスのフォーカス取得
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtDummy_Enter(object sender, EventArgs e)
		{
			// Entering the box acts as a press of the enabled switch button, so it toggles the
			// switch; with the external switch both buttons are disabled and nothing happens.
			if (this.btnOnBtn.Enabled) {
				this.btnOnBtn.PerformClick();
			} else if (this.btnOffBtn.Enabled) {
				this.btnOffBtn.PerformClick();
			}
		}
		#endregion
 
		#region 発車ベル本体設定イベント
		/// <summary>
		/// 発車ベルの初期化
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmMain_Load(object sender, EventArgs e)
		{
			// The lists are filled first because the saved names below are accepted only if they
			// match an item.
			prepareCmbMelody();
			prepareCmbMelCD();
			prepareCmbDoor();
			prepareCmbSoundGrp();

            // cdドライブの指定
			soundPlayerMel.CdDriveLetter = (IniFile.getIni(DokobellCommonLib.IniSecOption, DokobellCommonLib.IniKeyCdDriveLtr, DokobellCommonLib.FullPathPrgIni()).ToLower() + " ")[0];
			// Anything outside a to z, such as a digit, becomes ' '.
			if (soundPlayerMel.CdDriveLetter < 'a' || soundPlayerMel.CdDriveLetter > 'z') {
				soundPlayerMel.CdDriveLetter = ' ';
			}

			// サウンドグループの設定
			string initialMelDor;
			// The group controls are shown only when the option is "true"; otherwise cmbSoundGrp
			// stays at index 0 from prepareCmbSoundGrp.
			if (IniFile.getIni(DokobellCommonLib.IniSecOption, DokobellCommonLib.IniKeySoundGrp, DokobellCommonLib.FullPathPrgIni()).ToLower() == "true") {
				this.labelSoundGrp.Visible = true;
				this.cmbSoundGrp.Visible = true;
				this.menuItemSoundGrp.Visible = true;
				this.btnSaveGrp.Visible = true;
				this.btnDelGrp.Visible = true;
				// The saved group is restored only if it is still a section of the group ini.
				initialMelDor = IniFile.getIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdGrp, DokobellCommonLib.FullPathPrgIni());
				if (initialMelDor != string.Empty && cmbSoundGrp.Items.IndexOf(initialMelDor) != -1) {
					cmbSoundGrp.Text = initialMelDor;
					lastSelectedSoundGrp = cmbSoundGrp.Text;
				}
			} else {
				this.labelSoundGrp.Visible = false;
				this.cmbSoundGrp.Visible = false;
				this.menuItemSoundGrp.Visible = false;
				this.btnSaveGrp.Visible = false;
				this.btnDelGrp.Visible = false;
			}

			// メロディーの設定
			if (cmbSoundGrp.SelectedIndex == 0) {
				// With no group the melody name comes from the program ini; with a group it comes
				// from the group's own section.
				initialMelDor = IniFile.getIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdMel, DokobellCommonLib.FullPathPrgIni());
			} else {
				initialMelDor = IniFile.getIni(cmbSoundGrp.Text, DokobellCommonLib.IniKeyMel, DokobellCommonLib.FullPathSoundGrpIni());
			}
			if (initialMelDor != string.Empty && cmbMelody.Items.IndexOf(initialMelDor) != -1) {
				cmbMelody.Text = initialMelDor;
				applyCmbMelody();
			}

			// ドア閉め放送の設定
			if (cmbSoundGrp.SelectedIndex == 0) {
				// Door name follows the same rule as the melody: group section when a group is
				// selected, program ini otherwise.
				initialMelDor = IniFile.getIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdDor, DokobellCommonLib.FullPathPrgIni());
			} else {
				initialMelDor = IniFile.getIni(cmbSoundGrp.Text, DokobellCommonLib.IniKeyDor, DokobellCommonLib.FullPathSoundGrpIni());
			}
			if (initialMelDor != string.Empty && cmbDoor.Items.IndexOf(initialMelDor) != -1) {
				cmbDoor.Text = initialMelDor;
				applyCmbDoor();
			}

			// 設定メニューを表示しない
			if (IniFile.getIni(DokobellCommonLib.IniSecOption, DokobellCommonLib.IniKeyEdtLock, DokobellCommonLib.FullPathPrgIni()).ToLower() == "true") {
				// Applied after the group block so the edit lock also hides the group buttons that
				// were just made visible.
				this.btnEditMel.Visible = false;
				this.btnEditDor.Visible = false;
				this.btnSaveGrp.Visible = false;
				this.btnDelGrp.Visible = false;
			}

			// 外部スイッチの使用状態
			setupCmbSerial(IniFile.getIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySerPort, DokobellCommonLib.FullPathPrgIni()));
			// The port list is filled before the check box is set so chkSerial_CheckedChanged
			// finds the saved port selected. Setting Checked to false raises no event because it
			// starts false, leaving the designer's button states.
			if ((IniFile.getIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyExtSwch, DokobellCommonLib.FullPathPrgIni()).ToLower() == "true")) {
				this.chkSerial.Checked = true;
			} else {
				this.chkSerial.Checked = false;
			}
			
			// Setting Text raises TextChanged, which copies the interval into the player.
			this.txtIntvBM.Text = IniFile.getIniInt(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyIntvMel, DokobellCommonLib.FullPathPrgIni()).ToString();
			this.txtIntvBM.SelectAll();
			this.txtIntvBD.Text = IniFile.getIniInt(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyIntvDor, DokobellCommonLib.FullPathPrgIni()).ToString();
			this.txtIntvBD.SelectAll();
		}

        /// <summary>
        /// 指定したポート名をアイテムに追加し、選択する
        /// </summary>
        /// <param name="selected"></param>
		private void setupCmbSerial(string selected)
		{
			// The saved port may be absent from the system, e.g. an unplugged USB adapter; it is
			// still listed and marked.
			bool isUnavailablePort = false;
			int selectedIndex;

			ArrayList al = new ArrayList();
			// Example: GetPortNames returns COM3 and COM1 and the saved port is COM5, which is
			// missing, so the list becomes COM3, COM1, COM5.
			al.AddRange(SerialPort.GetPortNames());  // シリアルポートを列挙して格納()
			if (selected != string.Empty && al.IndexOf(selected) == -1) {  // 見つからない
				al.Add(selected);
				isUnavailablePort = true;
			}
			// Sorting gives COM1, COM3, COM5; the placeholder is inserted after sorting so it
			// always stays at index 0.
			al.Sort();
			al.Insert(0, "(なし)");

			if (selected != string.Empty) {
				selectedIndex = al.IndexOf(selected);
				if (isUnavailablePort) {
					// COM5 is now at index 3 and shown as "COM5*"; getSelectedCmbSerialItem strips
					// the star again.
					al[selectedIndex] = (string)al[selectedIndex] + "*";
				}
			} else {
				selectedIndex = 0;
			}

			cmbSerial.Items.Clear();
			cmbSerial.Items.AddRange((string[])(al.ToArray(typeof(string))));  // コンボボックスにアイテム追加
			// Setting the index raises cmbSerial_SelectedIndexChanged, which reopens the port if
			// the external switch is in use.
			cmbSerial.SelectedIndex = selectedIndex;
		}

		/// <summary>
		/// シリアルポート名をcmbSerialから返す
		/// </summary>
		/// <returns></returns>
		private string getSelectedCmbSerialItem()
		{
			if (cmbSerial.Items.Count == 0) {
				return string.Empty;
			}
			if (cmbSerial.SelectedIndex == 0) {
				return string.Empty;
			} else {
				// Removes one trailing "*" added by setupCmbSerial, e.g. "COM5*" returns "COM5".
				if (cmbSerial.Text.Length >= 1 && cmbSerial.Text.Substring(cmbSerial.Text.Length - 1, 1) == "*") {
					return cmbSerial.Text.Substring(0, cmbSerial.Text.Length - 1);
				} else {
					return cmbSerial.Text;
				}
			}
		}
 
		/// <summary>
		/// スイッチがONになったとき
		/// </summary>
		private void swchOn()
		{
			// Only the melody is started; the door announcement is left to swchOff.
			soundPlayerMel.Play();
			swchState = true;
			labelSwchSt.Text = "ON";
			labelSwchSt.ForeColor = Color.Red;
		}
 
		/// <summary>
		/// スイッチがOFFになったとき
		/// </summary>
		private void swchOff()
		{
			soundPlayerMel.Stop();
			// Switching off stops the melody and starts the door announcement.
			soundPlayerDor.Play();
			swchState = false;
			labelSwchSt.Text = "OFF";
			labelSwchSt.ForeColor = SystemColors.ControlText;
		}
		#endregion
 
		#region 外部スイッチ設定イベント
		/// <summary>
		/// [外部スイッチを使う]チェックボックスの ON/OFF
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void chkSerial_CheckedChanged(object sender, EventArgs e)
		{
			// Changing the switch source while on first runs the off sequence, so the melody does
			// not keep playing with no way to stop it.
			if (this.swchState) {
				swchOff();
			}

			if (this.chkSerial.Checked) {
				//[スイッチ]関連の表示非表示
				this.labelSerial.Enabled = true;
				this.cmbSerial.Enabled = true;
				this.labelSwLbl.Visible = false;
				this.btnOnBtn.Enabled = false;
				this.btnOffBtn.Enabled = false;
				this.btnOnBtn.Visible = false;
				this.btnOffBtn.Visible = false;

				// Re-enumerates the ports while keeping the current choice, marked with a star if
				// it has disappeared.
				setupCmbSerial(getSelectedCmbSerialItem());

				// An index-0 selection gives an empty port name here.
				dkblSerialPortDoko.PortName = getSelectedCmbSerialItem();
				// Repaints the hidden buttons and enabled combo box before the port is opened.
				this.Refresh();
				dkblSerialPortDoko.Open();
			} else {
				//[スイッチ]関連の表示非表示
				this.labelSerial.Enabled = false;
				this.cmbSerial.Enabled = false;
				this.labelSwLbl.Visible = true;
				this.btnOnBtn.Enabled = true;
				this.btnOffBtn.Enabled = false;
				this.btnOnBtn.Visible = true;
				this.btnOffBtn.Visible = true;

				// After unchecking, only the on-screen buttons can switch, starting from On
				// enabled.
				dkblSerialPortDoko.Close();
			}
		}

		/// <summary>
		/// シリアルポートのDSRがON/OFFになったとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void dkblSerialPortDoko_DSRStatusChanged(object sender, EventArgs e)
		{
			// DSR high means the switch is pressed; each change maps straight to the on or off
			// sequence.
			if (dkblSerialPortDoko.getDSRStatus()) {
				swchOn();
			} else {
				swchOff();
			}
		}

        /// <summary>
        /// シリアルポート指定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void cmbSerial_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The old port is always closed first. Choosing "(none)" at index 0, or filling the
			// list while the external switch is not in use, leaves no port open.
			dkblSerialPortDoko.Close();
			// Index 0 is the placeholder for no port.
			if (chkSerial.Checked && cmbSerial.SelectedIndex != 0) {
				dkblSerialPortDoko.PortName = getSelectedCmbSerialItem();
				dkblSerialPortDoko.Open();
			}
		}
		#endregion
 
		#region 終了処理/保存処理

		/// <summary>
		/// 終了時の保存処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Both players are closed before anything is saved.
			soundPlayerMel.Close(); //発車ベルデバイスをクローズ
			soundPlayerDor.Close();	//ドア閉め放送デバイスをクローズ

			if (chkSerial.Checked) {
				dkblSerialPortDoko.Close();
			}

			// 各設定保存
			if (IniFile.getIni(DokobellCommonLib.IniSecOption, DokobellCommonLib.IniKeyMemLock, DokobellCommonLib.FullPathPrgIni()).ToLower() != "true") {
				// Written as "True" or "False"; Load compares case-insensitively with "true".
				if (chkSerial.Checked) {
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyExtSwch, "True", DokobellCommonLib.FullPathPrgIni());
				} else {
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyExtSwch, "False", DokobellCommonLib.FullPathPrgIni());
				}
				// Index 0 stores an empty port, which setupCmbSerial later treats as no selection.
				if (cmbSerial.SelectedIndex == 0) {
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySerPort, string.Empty, DokobellCommonLib.FullPathPrgIni());
				} else {
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySerPort, getSelectedCmbSerialItem(), DokobellCommonLib.FullPathPrgIni());
				}
				FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
				// Version stored as major plus minor hundredths, e.g. 2 and 5 give "2.05".
				IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyVer, ((float)fileVersionInfo.FileMajorPart + (float)fileVersionInfo.FileMinorPart / 100d).ToString("0.00"), DokobellCommonLib.FullPathPrgIni());
				// Either a group or individual names are saved, never both; with a group the
				// individual keys are blanked and Load reads them from the group section.
				if (this.cmbSoundGrp.SelectedIndex == 0) {
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdGrp, string.Empty, DokobellCommonLib.FullPathPrgIni());
					if (cmbMelody.SelectedIndex == 0) {
						IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdMel, string.Empty, DokobellCommonLib.FullPathPrgIni());
					} else {
						IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdMel, cmbMelody.Text, DokobellCommonLib.FullPathPrgIni());
					}
					if (cmbDoor.SelectedIndex == 0) {
						IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdDor, string.Empty, DokobellCommonLib.FullPathPrgIni());
					} else {
						IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdDor, cmbDoor.Text, DokobellCommonLib.FullPathPrgIni());
					}
				} else {
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdGrp, this.cmbSoundGrp.Text, DokobellCommonLib.FullPathPrgIni());
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdMel, string.Empty, DokobellCommonLib.FullPathPrgIni());
					IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeySctdDor, string.Empty, DokobellCommonLib.FullPathPrgIni());
				}
				// The raw box text is stored; Load reads it back as an integer.
				IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyIntvMel, txtIntvBM.Text, DokobellCommonLib.FullPathPrgIni());
				IniFile.writeIni(DokobellCommonLib.IniSecSystem, DokobellCommonLib.IniKeyIntvDor, txtIntvBD.Text, DokobellCommonLib.FullPathPrgIni());
				//各設定保存したことを伝えてから設定保存したダミーキーを削除する
				IniFile.writeIni(DokobellCommonLib.IniSecOption, DokobellCommonLib.IniKeyTemp, "temp", DokobellCommonLib.FullPathPrgIni());
				IniFile.delIniKey(DokobellCommonLib.IniSecOption, DokobellCommonLib.IniKeyTemp, DokobellCommonLib.FullPathPrgIni());
			}
		}
		#endregion
 
		#region txtIntvBM/txtIntvBD関連イベント
		/// <summary>
		/// 発車ベルの前のタイミング取得
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtIntvBM_TextChanged(object sender, EventArgs e)
		{
			// NumericBox keeps the text a uint, and an emptied box reads 0. The value is taken as
			// milliseconds before the melody.
			soundPlayerMel.IntervalPreLength = uint.Parse(txtIntvBM.Text);
		}

		/// <summary>
		/// ドア閉め放送の前のタイミング取得
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtIntvBD_TextChanged(object sender, EventArgs e)
		{
			// Same conversion as txtIntvBM_TextChanged, for the pause before the door
			// announcement.
			soundPlayerDor.IntervalPreLength = uint.Parse(txtIntvBD.Text);
		} 
		#endregion
 
		#region chkUseCD関連イベント
		private void chkUseCD_CheckedChanged(object sender, EventArgs e)
		{
			// 何かを再生していたら停止
			if (soundPlayerMel.IsPlaying()) {
				soundPlayerMel.Stop();
			}

			// SoundPlayerを閉じる
			soundPlayerMel.Close();

			// ファイル名と時間をクリア
			cmbMelody.SelectedIndex = 0;
			// Indexes are set in code, so no SelectionChangeCommitted fires and the player's file
			// and range are cleared explicitly below.
			cmbMelCD.SelectedIndex = 0;
			soundPlayerMel.FileName = string.Empty;
			soundPlayerMel.TimeFrom = 0;
			soundPlayerMel.TimeTo = 0;
 
			if (chkUseCD.Checked) {
				// The player is opened for CD audio before prepareCmbMelCD, which reads the disc
				// length from it.
				soundPlayerMel.UseCDAudio = true;
				soundPlayerMel.Open();
 
				cmbMelody.Visible = false;
				menuItemMelody.Visible = false;
				cmbMelCD.Visible = true;
				menuItemMelCD.Visible = true;
				btnEditMel.Enabled = false;
				btnSaveGrp.Enabled = false;
				// Groups store file-based names only, so the group is reset and its controls, menu
				// and submenu are disabled in CD mode.
				cmbSoundGrp.SelectedIndex = 0;
				labelSoundGrp.Enabled = false;
				cmbSoundGrp.Enabled = false;
				menuItemSoundGrp.Enabled = false;
				// DropDownItems[0] always exists because prepareCmbSoundGrp adds the placeholder;
				// its Owner is the submenu itself.
				menuItemSoundGrp.DropDownItems[0].Owner.Enabled = false;
				this.Refresh();

				prepareCmbMelCD();
			} else {
				// The player is not reopened here; it stays closed with no file until a melody is
				// applied.
				soundPlayerMel.UseCDAudio = false;
 
				cmbMelody.Visible = true;
				menuItemMelody.Visible = true;
				cmbMelCD.Visible = false;
				menuItemMelCD.Visible = false;
				btnEditMel.Enabled = true;
				btnSaveGrp.Enabled = true;
				labelSoundGrp.Enabled = true;
				cmbSoundGrp.Enabled = true;
				menuItemSoundGrp.Enabled = true;
				menuItemSoundGrp.DropDownItems[0].Owner.Enabled = true;

				// With UseCDAudio false this leaves only the placeholder in the CD list.
				prepareCmbMelCD();
			}
		}
		#endregion

		#region 各コンボボックス/メニュー準備用メソッド
		/// <summary>
		/// cmbMelodyを準備 ini(ファイル、再生時間を全チェック) ３
		/// </summary>
		private void prepareCmbMelody()
		{
			// The placeholder at index 0 stands for no melody throughout the form; selecting it
			// clears the player.
			cmbMelody.Items.Clear();
			this.cmbMelody.Items.Add("(なし)");
			this.cmbMelody.Items.AddRange(iniFileDkblMel.getMelDorIniSounds());

			this.menuItemMelody.DropDownItems.Clear();
			// The menu gets only the placeholder here; menuItemMelody_DropDownOpening fills the
			// rest when its item count differs from the combo box.
			this.menuItemMelody.DropDownItems.Add(((string)this.cmbMelody.Items[0]).Replace("&", "&&"), null, menuItemMelody_SubMenu_Click);

			// Set in code, so no apply runs; callers apply afterwards.
			this.cmbMelody.SelectedIndex = 0;
		}

		/// <summary>
		/// cmbMelCDを準備 ini(ファイルが存在する場合) ２
		/// </summary>
		private void prepareCmbMelCD()
		{
			cmbMelCD.Items.Clear();
			this.cmbMelCD.Items.Add("(なし)");
			// Disc tracks are listed only in CD mode; otherwise the list holds just the
			// placeholder.
			if (soundPlayerMel.UseCDAudio) {
				// The disc length is cached in the ini reader, and DeviceChanged compares against
				// it to spot a different disc.
				iniFileDkblMelCD.CdLength = soundPlayerMel.GetLength();
				this.cmbMelCD.Items.AddRange(iniFileDkblMelCD.getMelDorIniSounds());
			}

			this.menuItemMelCD.DropDownItems.Clear();
			this.menuItemMelCD.DropDownItems.Add(((string)this.cmbMelCD.Items[0]).Replace("&", "&&"), null, menuItemMelCD_SubMenu_Click);

			this.cmbMelCD.SelectedIndex = 0;
		}
		 
		/// <summary>
		/// cmbDoorを準備 ini(ファイル、再生時間を全チェック) ３
		/// </summary>
		private void prepareCmbDoor()
		{
			cmbDoor.Items.Clear();
			this.cmbDoor.Items.Add("(なし)");
			this.cmbDoor.Items.AddRange(iniFileDkblDor.getMelDorIniSounds());

			this.menuItemDoor.DropDownItems.Clear();
			this.menuItemDoor.DropDownItems.Add(((string)this.cmbDoor.Items[0]).Replace("&", "&&"), null, menuItemDoor_SubMenu_Click);

			this.cmbDoor.SelectedIndex = 0;
		}
		#endregion
 
		#region 各コンボボックス入力確定イベント
		/// <summary>
		/// 各項目の入力確定処理本体
		/// </summary>
		private void applyCmbMelody()
		{
			// The player is stopped and closed before the file changes so the old file is never
			// left open.
			if (soundPlayerMel.IsPlaying()) {
				soundPlayerMel.Stop();
			}

			soundPlayerMel.Close();

			// Choosing none returns with the player closed and its file and range cleared.
			if (cmbMelody.SelectedIndex == 0) {
				soundPlayerMel.FileName = string.Empty;
				soundPlayerMel.TimeFrom = 0;
				soundPlayerMel.TimeTo = 0;

				return;
			} else {
				// The ini file name is resolved against the executable's folder; Path.Combine
				// returns it unchanged if it is already absolute.
				soundPlayerMel.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), iniFileDkblMel.getFileName(cmbMelody.Text));
				soundPlayerMel.TimeFrom = iniFileDkblMel.getTimeFrom(cmbMelody.Text);
				soundPlayerMel.TimeTo = iniFileDkblMel.getTimeTo(cmbMelody.Text);
				soundPlayerMel.Open();
				// If the switch is on, the new melody starts at once instead of waiting for the
				// next press.
				if (swchState) {
					soundPlayerMel.PlayImmediately();
				}
			}
		}

		/// <summary>
		/// 各項目の入力確定処理本体
		/// </summary>
		private void applyCmbMelCD()
		{
			// Unlike applyCmbMelody the player is not closed, because in CD mode it stays open on
			// the disc and only the time range changes.
			if (soundPlayerMel.IsPlaying()) {
				soundPlayerMel.Stop();
			}

			// Index 0 gives a 0-to-0 range.
			if (cmbMelCD.SelectedIndex == 0) {
				soundPlayerMel.TimeFrom = 0;
				soundPlayerMel.TimeTo = 0;

				return;
			} else {
				soundPlayerMel.TimeFrom = iniFileDkblMelCD.getTimeFrom(cmbMelCD.Text);
				soundPlayerMel.TimeTo = iniFileDkblMelCD.getTimeTo(cmbMelCD.Text);
				if (swchState) {
					soundPlayerMel.PlayImmediately();
				}
			}
		}

		/// <summary>
		/// ドア閉め放送の選択内容を確定
		/// </summary>
		private void applyCmbDoor()
		{
			// Stopped and closed before the new file is set, as in applyCmbMelody.
			if (soundPlayerDor.IsPlaying()) {
				soundPlayerDor.Stop();
			}

			soundPlayerDor.Close();

			// The door announcement is never restarted here; it plays only when swchOff runs.
			if (cmbDoor.SelectedIndex == 0) {
				soundPlayerDor.FileName = string.Empty;
				soundPlayerDor.TimeFrom = 0;
				soundPlayerDor.TimeTo = 0;

				return;
			} else {
				soundPlayerDor.FileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), iniFileDkblDor.getFileName(cmbDoor.Text));
				soundPlayerDor.TimeFrom = iniFileDkblDor.getTimeFrom(cmbDoor.Text);
				soundPlayerDor.TimeTo = iniFileDkblDor.getTimeTo(cmbDoor.Text);
				soundPlayerDor.Open();
			}
		}

		/// <summary>
		/// 発車ベル・メロディーの選択内容を確定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmbMelody_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// cmbMelody is hidden in CD mode, so the file melody is applied only outside it.
			if (!chkUseCD.Checked) {
				applyCmbMelody();
			}
			// Picking a melody by hand detaches from any group; no group is re-applied because the
			// index is set in code.
			cmbSoundGrp.SelectedIndex = 0;
		}

		/// <summary>
		/// 発車ベル・メロディーの選択内容を確定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmbMelCD_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// The CD list is applied only in CD mode.
			if (chkUseCD.Checked) {
				applyCmbMelCD();
			}
		}

		/// <summary>
		/// ドア閉め放送の選択内容を確定
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmbDoor_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Same as the melody: apply, then detach from the group.
			applyCmbDoor();
			cmbSoundGrp.SelectedIndex = 0;
		}
		#endregion
 
		#region cmbSoundGrp関連のメソッド/イベントハンドラ
		/// <summary>
		/// cmbSoundGrpを準備 ini
		/// sound.iniをチェック
		/// </summary>
		private void prepareCmbSoundGrp()
		{
			cmbSoundGrp.Items.Clear();
			cmbSoundGrp.Items.Add("(なし)");
			// Each section name of the group ini becomes one group entry after the placeholder.
			cmbSoundGrp.Items.AddRange(IniFile.getIniSections(DokobellCommonLib.FullPathSoundGrpIni()));

			this.menuItemSoundGrp.DropDownItems.Clear();
			// As with the other lists, the menu is filled on opening; & is doubled so a name like
			// "A&B" is shown literally and not as a mnemonic.
			this.menuItemSoundGrp.DropDownItems.Add(((string)this.cmbSoundGrp.Items[0]).Replace("&", "&&"), null, menuItemSoundGrp_SubMenu_Click);

			this.cmbSoundGrp.SelectedIndex = 0;
		}

		/// <summary>
		/// 各項目の入力確定処理本体
		/// </summary>
		private void applyCmbSoundGrp()
		{
			// Groups hold file melodies only, so CD mode is left first; if it was on, its handler
			// resets the lists.
			chkUseCD.Checked = false;
			// Index 0 means no group, and both selections are cleared.
			if (cmbSoundGrp.SelectedIndex == 0) {
				lastSelectedSoundGrp = string.Empty;
				// サウンドグループが[(なし)]を選んだ場合
				cmbMelody.SelectedIndex = 0;
				cmbDoor.SelectedIndex = 0;
			} else {
				lastSelectedSoundGrp = cmbSoundGrp.Text;
				// 指定したサウンドグループがあった場合
				string prepareMelDor = IniFile.getIni(cmbSoundGrp.Text, DokobellCommonLib.IniKeyMel, DokobellCommonLib.FullPathSoundGrpIni());
				// A name missing from the list, e.g. a melody deleted since the group was saved,
				// falls back to none.
				if (prepareMelDor != string.Empty && cmbMelody.Items.IndexOf(prepareMelDor) != -1) {
					cmbMelody.Text = prepareMelDor;
				} else {
					cmbMelody.SelectedIndex = 0;
				}
				prepareMelDor = IniFile.getIni(cmbSoundGrp.Text, DokobellCommonLib.IniKeyDor, DokobellCommonLib.FullPathSoundGrpIni());
				if (prepareMelDor != string.Empty && cmbDoor.Items.IndexOf(prepareMelDor) != -1) {
					cmbDoor.Text = prepareMelDor;
				} else {
					cmbDoor.SelectedIndex = 0;
				}
			}
			// Both players are always re-applied, so switching groups while the switch is on
			// restarts the melody right away.
			applyCmbMelody();
			applyCmbDoor();
		}

		/// <summary>
		/// サウンドグループを[(なし)]以外を選んだ場合の動作
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmbSoundGrp_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Runs only for user choices; selections set in code do not reach here.
			applyCmbSoundGrp();
		}

		/// <summary>
		/// サウンドグループ選択に追従してボタンの有効/無効
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void cmbSoundGrp_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Keeps Delete disabled on the placeholder, so btnDelGrp_Click always has a real group
			// name.
			if (cmbSoundGrp.SelectedIndex == 0) {
				btnDelGrp.Enabled = false;
			} else {
				btnDelGrp.Enabled = true;
			}
		}
		#endregion
 
		#region btnSaveGrp/btnDelGrp関連イベント

		/// <summary>
		/// グループ登録ボタンクリック
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnSaveGrp_Click(object sender, EventArgs e)
		{
			DialogResult result;
			string prepareToRegister;

			// The current group name is offered, so saving again overwrites that section.
			FormMyInputBox frmInput = new FormMyInputBox("サウンドグループ名を入力してください。", DokobellCommonLib.AppName, lastSelectedSoundGrp);
			result = frmInput.ShowDialog();
			if (result == DialogResult.OK) {
				prepareToRegister = frmInput.getInputedText();
				// The none placeholder is written as an empty value, which applyCmbSoundGrp turns
				// back into index 0.
				if (cmbMelody.SelectedIndex == 0) {
					IniFile.writeIni(prepareToRegister, DokobellCommonLib.IniKeyMel, string.Empty, DokobellCommonLib.FullPathSoundGrpIni());
				} else {
					IniFile.writeIni(prepareToRegister, DokobellCommonLib.IniKeyMel, cmbMelody.Text, DokobellCommonLib.FullPathSoundGrpIni());
				}
				if (cmbDoor.SelectedIndex == 0) {
					IniFile.writeIni(prepareToRegister, DokobellCommonLib.IniKeyDor, string.Empty, DokobellCommonLib.FullPathSoundGrpIni());
				} else {
					IniFile.writeIni(prepareToRegister, DokobellCommonLib.IniKeyDor, cmbDoor.Text, DokobellCommonLib.FullPathSoundGrpIni());
				}
				// cmbSoundGrpの再設定
				prepareCmbSoundGrp();
				// Selects the saved name in the rebuilt list; no apply is needed because the
				// current selections already match it.
				cmbSoundGrp.Text = prepareToRegister;
				lastSelectedSoundGrp = cmbSoundGrp.Text;
			}
			frmInput.Dispose();
		}

		/// <summary>
		/// グループの削除
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btnDelGrp_Click(object sender, EventArgs e)
		{
			DialogResult result;

			// Delete is enabled only for a real group, so the text here names an existing section.
			result = MessageBox.Show(cmbSoundGrp.Text + " を削除してよろしいですか？", DokobellCommonLib.AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
			if (result == DialogResult.Yes) {
				// The whole section is removed, including its melody and door keys.
				IniFile.delIniSection(cmbSoundGrp.Text, DokobellCommonLib.FullPathSoundGrpIni());
				prepareCmbSoundGrp();
				// prepareCmbSoundGrp left index 0, so this clears the melody and door selections.
				applyCmbSoundGrp();
			}
		}
		#endregion
 
		#region メニューのイベント
		/// <summary>
		/// [どこでもメニューの終了]
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemExit_Click(object sender, EventArgs e)
		{
			// Mono's NotifyIcon is not disposed with the form, so it is taken out of the tray here.
			this.notifyIconDoko.Visible = false;
			// Close raises FormClosed, where the players are closed and settings saved.
			Close();
		}

		/// <summary>
		/// cmbSoundGrpのサブメニュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemSoundGrp_SubMenu_Click(object sender, EventArgs e)
		{
			// Undoes the && escaping, e.g. "A&&B" gives "A&B", so the text matches the combo box
			// item.
			cmbSoundGrp.Text = ((ToolStripMenuItem)sender).Text.Replace("&&", "&");
			applyCmbSoundGrp();
		}

		/// <summary>
		/// cmbMelodyのサブメニュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemMelody_SubMenu_Click(object sender, EventArgs e)
		{
			// Mirrors cmbMelody_SelectionChangeCommitted for choices made from the tray menu.
			cmbMelody.Text = ((ToolStripMenuItem)sender).Text.Replace("&&", "&");
			if (!chkUseCD.Checked) {
				applyCmbMelody();
			}
			cmbSoundGrp.SelectedIndex = 0;
		}

		/// <summary>
		/// cmbMelCDのサブメニュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemMelCD_SubMenu_Click(object sender, EventArgs e)
		{
			// Mirrors cmbMelCD_SelectionChangeCommitted.
			cmbMelCD.Text = ((ToolStripMenuItem)sender).Text.Replace("&&", "&");
			if (chkUseCD.Checked) {
				applyCmbMelCD();
			}
		}

		/// <summary>
		/// cmbDoorのサブメニュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDoor_SubMenu_Click(object sender, EventArgs e)
		{
			// Mirrors cmbDoor_SelectionChangeCommitted, including the detach from the group.
			cmbDoor.Text = ((ToolStripMenuItem)sender).Text.Replace("&&", "&");
			applyCmbDoor();
			cmbSoundGrp.SelectedIndex = 0;
		}

		/// <summary>
		/// ウィンドウの表示メニュー
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void menuItemDispWindow_Click(object sender, EventArgs e)
		{
			// Same restore sequence as a left click on the tray icon.
			this.Visible = true;
			this.WindowState = FormWindowState.Normal;
			this.notifyIconDoko.Visible = false;
		}
		#endregion
 
		#region DeviceChange
        /// <summary>
        /// CDドライブの差し替えを検知
        /// </summary>
		private void DeviceChanged()
		{
			// Only CD mode cares about device changes.
			if (chkUseCD.Checked) {
				// A different length means a different disc, so the track list is rebuilt; the
				// same disc leaves the list and selection alone.
				if (soundPlayerMel.GetLength() != iniFileDkblMelCD.CdLength) {
					prepareCmbMelCD();
				}
			}
		}
		#endregion

        /// <summary>
        /// フォームがアクティブになった場合はビープを鳴らす
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void frmMain_Activated(object sender, EventArgs e)
		{
			// Beeps every time the window becomes active.
			SystemSounds.Beep.Play();
		}
 
		#region DropDownOpening
		/// <summary>
		/// The four DropDownOpening handlers work the same way: rebuild the submenu when its count
		/// differs from the combo box, then tick the item matching the current text.
		/// </summary>
		private void menuItemSoundGrp_DropDownOpening(object sender, EventArgs e)
		{
			// サウンドグループ名が更新されていたら
			if (this.menuItemSoundGrp.DropDownItems.Count != cmbSoundGrp.Items.Count) {
				// The count is the only test for a rebuild; prepare methods leave one item, so the
				// first opening after them always rebuilds.
				this.menuItemSoundGrp.DropDownItems.Clear();
				foreach (string key in cmbSoundGrp.Items) {
					this.menuItemSoundGrp.DropDownItems.Add(key.Replace("&", "&&"), null, menuItemSoundGrp_SubMenu_Click);
				}
			}
			// Compares after undoing the && escaping so names containing & are ticked correctly.
			foreach (ToolStripMenuItem menuSubItem in this.menuItemSoundGrp.DropDownItems) {
				if (menuSubItem.Text.Replace("&&", "&") == cmbSoundGrp.Text) {
					menuSubItem.Checked = true;
				} else {
					menuSubItem.Checked = false;
				}
			}
		}

		/// <summary>
		/// Same logic as menuItemSoundGrp_DropDownOpening, for the melody list.
		/// </summary>
		private void menuItemMelody_DropDownOpening(object sender, EventArgs e)
		{
			// [発車ベル・メロディー名]が更新されていたら
			if (this.menuItemMelody.DropDownItems.Count != cmbMelody.Items.Count) {
				this.menuItemMelody.DropDownItems.Clear();
				foreach (string key in cmbMelody.Items) {
					this.menuItemMelody.DropDownItems.Add(key.Replace("&", "&&"), null, menuItemMelody_SubMenu_Click);
				}
			}
			foreach (ToolStripMenuItem menuSubItem in this.menuItemMelody.DropDownItems) {
				if (menuSubItem.Text.Replace("&&", "&") == cmbMelody.Text) {
					menuSubItem.Checked = true;
				} else {
					menuSubItem.Checked = false;
				}
			}
		}
 
		/// <summary>
		/// Same logic, for the CD track list.
		/// </summary>
		private void menuItemMelCD_DropDownOpening(object sender, EventArgs e)
		{
			// [発車ベル・メロディー名]が更新されていたら
			if (this.menuItemMelCD.DropDownItems.Count != cmbMelCD.Items.Count) {
				this.menuItemMelCD.DropDownItems.Clear();
				foreach (string key in cmbMelCD.Items) {
					this.menuItemMelCD.DropDownItems.Add(key.Replace("&", "&&"), null, menuItemMelCD_SubMenu_Click);
				}
			}
			foreach (ToolStripMenuItem menuSubItem in this.menuItemMelCD.DropDownItems) {
				if (menuSubItem.Text.Replace("&&", "&") == cmbMelCD.Text) {
					menuSubItem.Checked = true;
				} else {
					menuSubItem.Checked = false;
				}
			}
		}
 
		/// <summary>
		/// Same logic, for the door announcement list.
		/// </summary>
		private void menuItemDoor_DropDownOpening(object sender, EventArgs e)
		{
			// [ドア閉め放送名]が更新されていたら
			if (this.menuItemDoor.DropDownItems.Count != cmbDoor.Items.Count) {
				this.menuItemDoor.DropDownItems.Clear();
				foreach (string key in cmbDoor.Items) {
					this.menuItemDoor.DropDownItems.Add(key.Replace("&", "&&"), null, menuItemDoor_SubMenu_Click);
				}
			}
			foreach (ToolStripMenuItem menuSubItem in this.menuItemDoor.DropDownItems) {
				if (menuSubItem.Text.Replace("&&", "&") == cmbDoor.Text) {
					menuSubItem.Checked = true;
				} else {
					menuSubItem.Checked = false;
				}
			}
		}
		#endregion
 
		private void cmbMelCD_SelectedIndexChanged(object sender, EventArgs e)
		{
		}
	}
}

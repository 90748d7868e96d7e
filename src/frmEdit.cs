/*
 * Edits the named melody or door sound entries held by an IniFileDkbl: each entry stores a file, a
 * start and an end time in milliseconds. Choosing a name in the combo box loads its values into
 * the boxes through applyCmbTitle, and saving writes the boxes back under a name typed in
 * FormMyInputBox. Any user edit of the boxes drops the combo back to the first, empty item,
 * because the values no longer match a stored entry. The flagApplyingCmbTitle field suppresses
 * that reset while the boxes are filled by code. A SoundPlayer previews the chosen range, and a 30
 * ms timer updates the position label and a red progress bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Dokobell {
    /// <summary>
    /// 音声ファイルの編集を行うフォーム
    /// </summary>
    public class frmEdit : Form {
        private IContainer components;
        private Label labelTitle;
        private ComboBox cmbTitle;
        private Button btnSaveTitle;
        private Button btnDelTitle;
        private Label labelLine;
        private Label labelFile;
        private TextBox txtFile;
        private Button btnChngFile;
        private Label labelPlay;
        private NumericBox txtPlay;
        private Label labelPlayMS;
        private Label labelStop;
        private NumericBox txtStop;
        private Label labelStopMS;
        private Button btnPlyStp;
        private ImageList imglistIcon;
        private PictureBox pictPrgs;
        private Label labelTimeZero;
        private Label labelTimeMax;
        private Label labelTime;
        private Label labelTmTime;
        private Button btnClose;
        private OpenFileDialog openFileDialog;
        private SoundPlayer soundPlayerTest;
        private System.Windows.Forms.Timer timerChkPos;
        private IniFileDkbl iniFileDkblMelDor;
        /// <summary>
        /// True from Play until stopSound; it decides what the play/stop button does and whether
        /// the bar is painted.
        /// </summary>
        private bool soundStatus = false;
        private System.Drawing.Graphics grphPictPrgs;
        /// <summary>
        /// The word passed as title (melody or door); it is reused in the dialog caption, the label
        /// and the save prompt.
        /// </summary>
        private string meldor;
        /// <summary>
        /// Set only inside applyCmbTitle, so the TextChanged handlers can tell loading by code from
        /// a user edit.
        /// </summary>
        private bool flagApplyingCmbTitle = false;
        /// <summary>
        /// The name loaded or last saved; it is offered as the default name in the save dialog and
        /// is empty when the first item is selected.
        /// </summary>
        private string lastSelectedTitle = string.Empty;

        /// <summary>
        /// フォームの終了時の処理
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designerで編集したときGenerateされる部分
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmEdit));
            this.labelTitle = new System.Windows.Forms.Label();
            this.cmbTitle = new System.Windows.Forms.ComboBox();
            this.btnSaveTitle = new System.Windows.Forms.Button();
            this.btnDelTitle = new System.Windows.Forms.Button();
            this.labelLine = new System.Windows.Forms.Label();
            this.labelFile = new System.Windows.Forms.Label();
            this.txtFile = new System.Windows.Forms.TextBox();
            this.btnChngFile = new System.Windows.Forms.Button();
            this.labelPlay = new System.Windows.Forms.Label();
            this.labelPlayMS = new System.Windows.Forms.Label();
            this.labelStop = new System.Windows.Forms.Label();
            this.labelStopMS = new System.Windows.Forms.Label();
            this.btnPlyStp = new System.Windows.Forms.Button();
            this.imglistIcon = new System.Windows.Forms.ImageList(this.components);
            this.pictPrgs = new System.Windows.Forms.PictureBox();
            this.labelTimeZero = new System.Windows.Forms.Label();
            this.labelTimeMax = new System.Windows.Forms.Label();
            this.labelTime = new System.Windows.Forms.Label();
            this.labelTmTime = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.timerChkPos = new System.Windows.Forms.Timer(this.components);
            this.txtStop = new Dokobell.NumericBox();
            this.txtPlay = new Dokobell.NumericBox();
            this.soundPlayerTest = new SoundPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.pictPrgs)).BeginInit();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(22, 28);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(72, 12);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "サウンド名(&N):";
            // 
            // cmbTitle
            // 
            this.cmbTitle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTitle.FormattingEnabled = true;
            this.cmbTitle.Location = new System.Drawing.Point(160, 24);
            this.cmbTitle.Name = "cmbTitle";
            this.cmbTitle.Size = new System.Drawing.Size(233, 20);
            this.cmbTitle.TabIndex = 3;
            this.cmbTitle.SelectionChangeCommitted += new System.EventHandler(this.cmbTitle_SelectionChangeCommitted);
            this.cmbTitle.SelectedIndexChanged += new System.EventHandler(this.cmbTitle_SelectedIndexChanged);
            // 
            // btnSaveTitle
            // 
            this.btnSaveTitle.Location = new System.Drawing.Point(144, 48);
            this.btnSaveTitle.Name = "btnSaveTitle";
            this.btnSaveTitle.Size = new System.Drawing.Size(153, 21);
            this.btnSaveTitle.TabIndex = 4;
            this.btnSaveTitle.Text = "以下の設定を登録(&R)...";
            this.btnSaveTitle.UseVisualStyleBackColor = true;
            this.btnSaveTitle.Click += new System.EventHandler(this.btnSaveTitle_Click);
            // 
            // btnDelTitle
            // 
            this.btnDelTitle.Enabled = false;
            this.btnDelTitle.Location = new System.Drawing.Point(304, 48);
            this.btnDelTitle.Name = "btnDelTitle";
            this.btnDelTitle.Size = new System.Drawing.Size(79, 21);
            this.btnDelTitle.TabIndex = 5;
            this.btnDelTitle.Text = "削除(&L)";
            this.btnDelTitle.UseVisualStyleBackColor = true;
            this.btnDelTitle.Click += new System.EventHandler(this.btnDelTitle_Click);
            // 
            // labelLine
            // 
            this.labelLine.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelLine.Enabled = false;
            this.labelLine.Location = new System.Drawing.Point(55, 80);
            this.labelLine.Margin = new System.Windows.Forms.Padding(0);
            this.labelLine.Name = "labelLine";
            this.labelLine.Size = new System.Drawing.Size(306, 2);
            this.labelLine.TabIndex = 14;
            this.labelLine.UseMnemonic = false;
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new System.Drawing.Point(46, 94);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(68, 12);
            this.labelFile.TabIndex = 15;
            this.labelFile.Text = "ファイル名(&F):";
            // 
            // txtFile
            // 
            this.txtFile.AllowDrop = true;
            this.txtFile.BackColor = System.Drawing.SystemColors.Control;
            this.txtFile.Location = new System.Drawing.Point(120, 92);
            this.txtFile.Name = "txtFile";
            this.txtFile.ReadOnly = true;
            this.txtFile.Size = new System.Drawing.Size(185, 19);
            this.txtFile.TabIndex = 16;
            this.txtFile.Text = "sample";
            this.txtFile.TextChanged += new System.EventHandler(this.txtFile_TextChanged);
            this.txtFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.txtFile_DragDrop);
            this.txtFile.Leave += new System.EventHandler(this.txtFile_Leave);
            this.txtFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.txtFile_DragEnter);
            // 
            // btnChngFile
            // 
            this.btnChngFile.Location = new System.Drawing.Point(314, 90);
            this.btnChngFile.Name = "btnChngFile";
            this.btnChngFile.Size = new System.Drawing.Size(81, 21);
            this.btnChngFile.TabIndex = 17;
            this.btnChngFile.Text = "変更(&G)...";
            this.btnChngFile.UseVisualStyleBackColor = true;
            this.btnChngFile.Click += new System.EventHandler(this.btnChngFile_Click);
            // 
            // labelPlay
            // 
            this.labelPlay.AutoSize = true;
            this.labelPlay.Location = new System.Drawing.Point(46, 118);
            this.labelPlay.Name = "labelPlay";
            this.labelPlay.Size = new System.Drawing.Size(70, 12);
            this.labelPlay.TabIndex = 18;
            this.labelPlay.Text = "開始位置(&S):";
            // 
            // labelPlayMS
            // 
            this.labelPlayMS.AutoSize = true;
            this.labelPlayMS.Location = new System.Drawing.Point(174, 118);
            this.labelPlayMS.Name = "labelPlayMS";
            this.labelPlayMS.Size = new System.Drawing.Size(31, 12);
            this.labelPlayMS.TabIndex = 20;
            this.labelPlayMS.Text = "ミリ秒";
            // 
            // labelStop
            // 
            this.labelStop.AutoSize = true;
            this.labelStop.Location = new System.Drawing.Point(46, 142);
            this.labelStop.Name = "labelStop";
            this.labelStop.Size = new System.Drawing.Size(70, 12);
            this.labelStop.TabIndex = 21;
            this.labelStop.Text = "終了位置(&T):";
            // 
            // labelStopMS
            // 
            this.labelStopMS.AutoSize = true;
            this.labelStopMS.Location = new System.Drawing.Point(174, 142);
            this.labelStopMS.Name = "labelStopMS";
            this.labelStopMS.Size = new System.Drawing.Size(31, 12);
            this.labelStopMS.TabIndex = 23;
            this.labelStopMS.Text = "ミリ秒";
            // 
            // btnPlyStp
            // 
            this.btnPlyStp.Enabled = false;
            this.btnPlyStp.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnPlyStp.ImageIndex = 0;
            this.btnPlyStp.ImageList = this.imglistIcon;
            this.btnPlyStp.Location = new System.Drawing.Point(48, 192);
            this.btnPlyStp.Name = "btnPlyStp";
            this.btnPlyStp.Size = new System.Drawing.Size(65, 33);
            this.btnPlyStp.TabIndex = 24;
            this.btnPlyStp.Text = "再生(&P)";
            this.btnPlyStp.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnPlyStp.UseCompatibleTextRendering = true;
            this.btnPlyStp.UseVisualStyleBackColor = true;
            this.btnPlyStp.Click += new System.EventHandler(this.btnPlyStp_Click);
            // 
            // imglistIcon
            // 
            this.imglistIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglistIcon.ImageStream")));
            this.imglistIcon.TransparentColor = System.Drawing.Color.Transparent;
            this.imglistIcon.Images.SetKeyName(0, "dokoplay.ico");
            this.imglistIcon.Images.SetKeyName(1, "dokostop.ico");
            // 
            // pictPrgs
            // 
            this.pictPrgs.BackColor = System.Drawing.SystemColors.Window;
            this.pictPrgs.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictPrgs.Location = new System.Drawing.Point(120, 208);
            this.pictPrgs.Name = "pictPrgs";
            this.pictPrgs.Size = new System.Drawing.Size(265, 7);
            this.pictPrgs.TabIndex = 25;
            this.pictPrgs.TabStop = false;
            this.pictPrgs.Paint += new System.Windows.Forms.PaintEventHandler(this.pictPrgs_Paint);
            // 
            // labelTimeZero
            // 
            this.labelTimeZero.Location = new System.Drawing.Point(118, 216);
            this.labelTimeZero.Name = "labelTimeZero";
            this.labelTimeZero.Size = new System.Drawing.Size(50, 12);
            this.labelTimeZero.TabIndex = 26;
            this.labelTimeZero.Text = "0";
            // 
            // labelTimeMax
            // 
            this.labelTimeMax.Location = new System.Drawing.Point(338, 216);
            this.labelTimeMax.Name = "labelTimeMax";
            this.labelTimeMax.Size = new System.Drawing.Size(50, 12);
            this.labelTimeMax.TabIndex = 27;
            this.labelTimeMax.Text = "0";
            this.labelTimeMax.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelTime
            // 
            this.labelTime.AutoSize = true;
            this.labelTime.Location = new System.Drawing.Point(278, 192);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(55, 12);
            this.labelTime.TabIndex = 28;
            this.labelTime.Text = "現在位置:";
            // 
            // labelTmTime
            // 
            this.labelTmTime.Location = new System.Drawing.Point(333, 192);
            this.labelTmTime.Name = "labelTmTime";
            this.labelTmTime.Size = new System.Drawing.Size(50, 12);
            this.labelTmTime.TabIndex = 29;
            this.labelTmTime.Text = "0";
            this.labelTmTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(288, 248);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(105, 21);
            this.btnClose.TabIndex = 30;
            this.btnClose.Text = "閉じる(&C)";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "音声ファイル(*.wav,*.mp3,*.au)|*.wav;*.mp3;*.au|すべてのファイル(*.*)|*.*";
            this.openFileDialog.Title = "ファイルの選択";
            // 
            // timerChkPos
            // 
            this.timerChkPos.Interval = 30;
            this.timerChkPos.Tick += new System.EventHandler(this.timerChkPos_Tick);
            // 
            // txtStop
            // 
            this.txtStop.Location = new System.Drawing.Point(120, 140);
            this.txtStop.Name = "txtStop";
            this.txtStop.Size = new System.Drawing.Size(49, 19);
            this.txtStop.TabIndex = 22;
            this.txtStop.Text = "0";
            this.txtStop.TextChanged += new System.EventHandler(this.txtStop_TextChanged);
            this.txtStop.Leave += new System.EventHandler(this.txtStop_Leave);
            // 
            // txtPlay
            // 
            this.txtPlay.Location = new System.Drawing.Point(120, 116);
            this.txtPlay.Name = "txtPlay";
            this.txtPlay.Size = new System.Drawing.Size(49, 19);
            this.txtPlay.TabIndex = 19;
            this.txtPlay.Text = "0";
            this.txtPlay.TextChanged += new System.EventHandler(this.txtPlay_TextChanged);
            this.txtPlay.Leave += new System.EventHandler(this.txtPlay_Leave);
            // 
            // soundPlayerTest
            // 
            this.soundPlayerTest.FileName = "";
            this.soundPlayerTest.IntervalPreLength = ((uint)(0u));
            this.soundPlayerTest.MciAlias = "dokobellTest";
            this.soundPlayerTest.TimeFrom = ((uint)(0u));
            this.soundPlayerTest.TimeTo = ((uint)(0u));
            this.soundPlayerTest.AutoStopped += new System.EventHandler(this.soundPlayerTest_AutoStopped);
            this.soundPlayerTest.AutoRepeated += new System.EventHandler(this.soundPlayerTest_AutoRepeated);
            // 
            // frmEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(420, 284);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.labelTmTime);
            this.Controls.Add(this.labelTime);
            this.Controls.Add(this.labelTimeMax);
            this.Controls.Add(this.labelTimeZero);
            this.Controls.Add(this.pictPrgs);
            this.Controls.Add(this.btnPlyStp);
            this.Controls.Add(this.labelStopMS);
            this.Controls.Add(this.txtStop);
            this.Controls.Add(this.labelStop);
            this.Controls.Add(this.labelPlayMS);
            this.Controls.Add(this.txtPlay);
            this.Controls.Add(this.labelPlay);
            this.Controls.Add(this.btnChngFile);
            this.Controls.Add(this.txtFile);
            this.Controls.Add(this.labelFile);
            this.Controls.Add(this.labelLine);
            this.Controls.Add(this.btnDelTitle);
            this.Controls.Add(this.btnSaveTitle);
            this.Controls.Add(this.cmbTitle);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmEdit";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "リストの編集";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmEdit_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.pictPrgs)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">メロディかドアを表す文字列</param>
        /// <param name="repeat">リピート設定</param>
        /// <param name="iniFileDkblMelDor">便利クラスのインスタンス</param>
        /// <param name="selected">初期選択値</param>
        public frmEdit(string title, bool repeat, IniFileDkbl iniFileDkblMelDor, string selected) {
            InitializeComponent();
            this.Text = "リストの編集(" + title + ")";
            meldor = title;
            this.labelTitle.Text = title + "名(&N):";
            this.soundPlayerTest.Repeat = repeat;
            this.iniFileDkblMelDor = iniFileDkblMelDor;

            // One Graphics object is created here for the progress bar and used by every paint
            // until it is disposed in frmEdit_FormClosed.
            this.grphPictPrgs = this.pictPrgs.CreateGraphics();
            prepareCmbTitle();

            // The initial selection is applied only when that name exists in the list; otherwise
            // the first item chosen by prepareCmbTitle remains.
            if (selected != string.Empty
				&& this.cmbTitle.Items.IndexOf(selected) != -1
			) {
                this.cmbTitle.Text = selected;
            }
            // applyCmbTitle replaces the designer's "sample" text, so txtFile_TextChanged opens
            // the chosen file, or the empty one, before the form is shown.
            applyCmbTitle();
        }

        /// <summary>
        /// ファイル選択ボタンを押したときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChngFile_Click(object sender, EventArgs e) {
            if (openFileDialog.ShowDialog() == DialogResult.OK) {
                // Setting the text fires txtFile_TextChanged, which reopens the player and, with
                // the flag off, resets the combo to the first item.
                this.txtFile.Text = DokobellCommonLib.RelativeFileName(openFileDialog.FileNames[0]);
                this.txtPlay.Text = "0";
                this.txtStop.Text = "0";
                this.txtFile.SelectAll();
                this.txtPlay.SelectAll();
                this.txtStop.SelectAll();
            }
            openFileDialog.Dispose();
        }

        /// <summary>
        /// ファイル選択ボックスにファイルをドラッグしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFile_DragEnter(object sender, DragEventArgs e) {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effect = DragDropEffects.All;
            else
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// ファイル選択ボックスにファイルをドロップしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFile_DragDrop(object sender, DragEventArgs e) {
            string[] dropped = (string[])e.Data.GetData(DataFormats.FileDrop);
            // Only the first dropped item is used, and only when it is an existing file;
            // directories fail File.Exists and are ignored.
            if (File.Exists(dropped[0])) {
                this.txtFile.Text = DokobellCommonLib.RelativeFileName(dropped[0]);
                this.txtFile.SelectAll();

				this.txtPlay.Text = "0";
				this.txtStop.Text = "0";
				this.txtFile.SelectAll();
				this.txtPlay.SelectAll();
				this.txtStop.SelectAll();
			}
		}

        /// <summary>
        /// ファイル選択ボックスがフォーカスを無くしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFile_Leave(object sender, EventArgs e) {
            this.txtFile.SelectAll();
        }

        /// <summary>
        /// 開始位置ボックスが
        /// フォーカスを無くしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPlay_Leave(object sender, EventArgs e) {
            this.txtPlay.SelectAll();
        }

        /// <summary>
        /// 終了位置ボックスがフォーカスを無くしたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtStop_Leave(object sender, EventArgs e) {
            this.txtStop.SelectAll();
        }

        /// <summary>
        /// 再生開始停止ボタンを押したとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPlyStp_Click(object sender, EventArgs e) {
            if (soundStatus == true) {
                stopSound();
            }
            else {
                // The range is read from the boxes at each start, so edits take effect on the next
                // play.
                soundPlayerTest.TimeFrom = uint.Parse(txtPlay.Text);
                soundPlayerTest.TimeTo = uint.Parse(txtStop.Text);
                soundPlayerTest.Play();
                soundStatus = true;
                timerChkPos.Enabled = true;
                this.btnPlyStp.Text = "停止(&B)";
                this.btnPlyStp.ImageIndex = 1;
            }
        }

        /// <summary>
        /// 音声再生領域の再生を終了したときのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void soundPlayerTest_AutoStopped(object sender, EventArgs e) {
            stopSound();
        }

        /// <summary>
        /// MCIに停止を指示するプロシージャ
        /// </summary>
        private void stopSound() {
			// The guard makes repeated calls harmless; stopSound is called on auto-stop, on file
			// change, on close and from the button.
			if (soundStatus) {
				soundPlayerTest.Stop();
				soundStatus = false;
				timerChkPos.Enabled = false;
				// Shows where playback stopped, then wipes the progress bar.
				this.labelTmTime.Text = this.soundPlayerTest.GetPosition().ToString();
				this.grphPictPrgs.Clear(Color.White);
				this.btnPlyStp.Text = "再生(&P)";
				this.btnPlyStp.ImageIndex = 0;
			}
		}

		/// <summary>
		/// 音声が終了し巻き戻しアップデートしたときのイベント
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void soundPlayerTest_AutoRepeated(object sender, EventArgs e) {
			this.labelTmTime.Text = this.soundPlayerTest.GetPosition().ToString();
			// Playback has restarted from the beginning of the range, so the bar is cleared before
			// the timer paints again.
			this.grphPictPrgs.Clear(Color.White);
		}

        /// <summary>
        /// ファイル名が変更されたとき
        /// 再生を停止してファイルを開き直し、長さが0なら
        /// 再生ボタンを無効にする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtFile_TextChanged(object sender, EventArgs e) {
            // The old file is stopped and closed before the player's FileName changes.
            stopSound();
            soundPlayerTest.Close();
            this.labelTmTime.Text = "0";

            if (flagApplyingCmbTitle == false) {
                this.cmbTitle.SelectedIndex = 0;
            }

            // Path.Combine returns the second path as-is when it is rooted, so absolute paths left
            // unchanged by RelativeFileName still open correctly.
            soundPlayerTest.FileName = Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                this.txtFile.Text);
            soundPlayerTest.Open();

			long length = this.soundPlayerTest.GetLength();
			this.labelTimeMax.Text = this.soundPlayerTest.GetLength().ToString();
			// Play stays disabled for a zero length, which also keeps paintPictPrgs from dividing
			// by zero while playing.
			if (length == 0) {
				btnPlyStp.Enabled = false;
			}
			else {
				btnPlyStp.Enabled = true;
			}
		}

		/// <summary>
		/// フォームを閉じるとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void frmEdit_FormClosed(object sender, FormClosedEventArgs e) {
            stopSound();
            soundPlayerTest.Close();
			this.labelTmTime.Text = "0";
            // Disposed only after stopSound, so no later timer tick paints with it.
            grphPictPrgs.Dispose();
		}

		/// <summary>
		/// 領域の表示を促したとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pictPrgs_Paint(object sender, PaintEventArgs e) {
			// Paints through the stored Graphics instead of e.Graphics, and draws only while
			// playing.
			paintPictPrgs();
		}

		/// <summary>
		/// タイマーが動いたときに現在位置を表示
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void timerChkPos_Tick(object sender, EventArgs e) {
			this.labelTmTime.Text = this.soundPlayerTest.GetPosition().ToString();
			paintPictPrgs();
		}

        /// <summary>
        /// 再生中の領域を塗るプロシージャ
        /// </summary>
		private void paintPictPrgs() {
			if (this.soundStatus) {
				// Scales milliseconds to pixels: with a length of 10000, a client width of 263,
				// TimeFrom 2000 and position 5000, the bar runs from x 52 to x 131.
				grphPictPrgs.FillRectangle(Brushes.Red,
					Rectangle.FromLTRB(
						(int)((float)soundPlayerTest.TimeFrom / (float)this.soundPlayerTest.GetLength() * this.pictPrgs.ClientSize.Width),
						0,
						(int)((float)soundPlayerTest.GetPosition() / (float)this.soundPlayerTest.GetLength() * this.pictPrgs.ClientSize.Width),
						this.pictPrgs.ClientSize.Height
					)
				);
			}
		}

        /// <summary>
        /// コンボボックスを更新したとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbTitle_SelectionChangeCommitted(object sender, EventArgs e) {
            // SelectionChangeCommitted fires only for user choices, so setting SelectedIndex or
            // Text in code does not reload the boxes.
            applyCmbTitle();
        }

        /// <summary>
        /// 設定保存ボタンを押したとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSaveTitle_Click(object sender, EventArgs e) {
            DialogResult dlgRslt;
            string sndName;


            FormMyInputBox frmMyInputBox = 
                new FormMyInputBox(meldor + "名を入力してください。",
				  DokobellCommonLib.AppName, this.lastSelectedTitle);
			// The dialog closes with OK only when a name was typed, because its OK button is
			// disabled while the box is empty.
			dlgRslt = frmMyInputBox.ShowDialog();
			if (dlgRslt == DialogResult.OK) {
				sndName = frmMyInputBox.getInputedText();

				iniFileDkblMelDor.writeMelDorIni(
					sndName,
					this.txtFile.Text,
					uint.Parse(this.txtPlay.Text),
					uint.Parse(this.txtStop.Text)
				);

				// The list is rebuilt so the new or overwritten name appears; the boxes are not
				// reloaded, so they keep the values just saved.
				prepareCmbTitle();
				// Selecting by Text on the DropDownList picks the matching item, which enables the
				// delete button.
				this.cmbTitle.Text = sndName;
				this.lastSelectedTitle = this.cmbTitle.Text;
            }
			frmMyInputBox.Dispose();
        }

        /// <summary>
        /// 設定削除ボタンを押したとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelTitle_Click(object sender, EventArgs e) {
            DialogResult dlgRslt;
            dlgRslt =
                MessageBox.Show(this.cmbTitle.Text + " を削除してよろしいですか？",
                 DokobellCommonLib.AppName,
                 MessageBoxButtons.YesNo,
                 MessageBoxIcon.Question,
                 MessageBoxDefaultButton.Button1);
            if (dlgRslt == DialogResult.Yes) {
                iniFileDkblMelDor.delMelDorIni(this.cmbTitle.Text);
                // Rebuilding the list selects the first item, and applyCmbTitle then clears the
                // boxes to match.
                prepareCmbTitle();
                applyCmbTitle();
                this.btnChngFile.Focus();
            }
        }

        /// <summary>
        /// タイトルコンボボックスに既存の音源のリストを用意する
        /// </summary>
        private void prepareCmbTitle() {
            // The first item always stands for no selection; every index check in this form relies
            // on it being at 0.
            this.cmbTitle.Items.Clear();
            this.cmbTitle.Items.Add("(なし)");
            this.cmbTitle.Items.AddRange(this.iniFileDkblMelDor.getMelDorIniSounds());
            this.cmbTitle.SelectedIndex = 0;
        }

        /// <summary>
        /// タイトルコンボボックスで選択したものによって各値を反映する
        /// </summary>
        private void applyCmbTitle() {
            // txtFile is set first, so the player reopens before the time boxes change; the flag
            // stays on until all three boxes are filled.
            this.flagApplyingCmbTitle = true;
            if (this.cmbTitle.SelectedIndex == 0) {
				this.lastSelectedTitle = string.Empty;
                this.txtFile.Text = string.Empty;
                this.txtPlay.Text = "0";
                this.txtStop.Text = "0";
            }
            else {
				this.lastSelectedTitle = this.cmbTitle.Text;
                this.txtFile.Text = this.iniFileDkblMelDor.getFileName(this.cmbTitle.Text);
                this.txtPlay.Text = this.iniFileDkblMelDor.getTimeFrom(this.cmbTitle.Text).ToString();
                this.txtStop.Text = this.iniFileDkblMelDor.getTimeTo(this.cmbTitle.Text).ToString();
            }

            this.txtFile.SelectAll();
            this.txtPlay.SelectAll();
            this.txtStop.SelectAll();
            this.flagApplyingCmbTitle = false;
        }

        /// <summary>
        /// 開始位置ボックスの内容が変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPlay_TextChanged(object sender, EventArgs e) {
			// A manual start-time edit no longer matches the stored entry, so the selection is
			// dropped to the first item.
			if (this.flagApplyingCmbTitle == false) {
				this.cmbTitle.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// 終了位置ボックスの内容が変更されたとき
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void txtStop_TextChanged(object sender, EventArgs e) {
            // Same rule as the start box: a manual end-time edit drops the selection to the first
            // item.
            if (this.flagApplyingCmbTitle == false) {
                this.cmbTitle.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// コンボボックスで別の値に変更されたとき
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbTitle_SelectedIndexChanged(object sender, EventArgs e) {
            // Only real entries can be deleted; the first item has nothing stored to delete.
            if (this.cmbTitle.SelectedIndex == 0) {
                this.btnDelTitle.Enabled = false;
            }
            else {
                this.btnDelTitle.Enabled = true;
            }
        }

        /// <summary>
        /// 選択された音源を返すメソッド
        /// </summary>
        /// <returns>選択された曲の文字列</returns>
        public string getSelectedTitle( ) {
            // The first item is reported as an empty string rather than its display text.
            if ( this.cmbTitle.SelectedIndex == 0 ) {
                return string.Empty ;
            } else {
                return this.cmbTitle.Text;
            }
        }
    }
}

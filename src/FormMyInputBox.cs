/*
 * Provides a modal text-input dialog with a prompt, a title and a default value. The caller
 * creates it, shows it with ShowDialog, reads the text with getInputedText and then disposes it.
 * OK is enabled only while the box holds text. A cancelled dialog clears the box, so the caller
 * reads an empty string after Cancel.
 */
using System;
using System.Windows.Forms;

namespace Dokobell {
    /// <summary>
    /// 好きにアレンジした文字列入力ダイアログ
    /// VisualBasicの部品を利用すると再配布可能なインストーラの作成に
    /// 問題があるようなので作ってみました
    /// </summary>
    public class FormMyInputBox : Form {
        private System.ComponentModel.IContainer components;
        private Label labelPrompt;
        private TextBox textBoxInput;
        private Button buttonOK;
        private Button buttonCancel;

        /// <summary>
        /// デフォルトのコンストラクタ(デザイナを使うのに必須)
        /// </summary>
        public FormMyInputBox() {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ(プロパティを指定するとき使います)
        /// </summary>
        /// <param name="prompt">ダイアログのメッセージ</param>
        /// <param name="title">ダイアログのタイトル</param>
        /// <param name="defaultText">初期値として出しておく文字列</param>
        public FormMyInputBox(string prompt, string title, string defaultText)
            : this() {
            // Runs after this() so the designer controls already exist. A non-empty defaultText
            // fires TextChanged, which enables OK; an empty one leaves OK disabled as the designer
            // set it.
            labelPrompt.Text = prompt;
            Text = title;
            textBoxInput.Text = defaultText;
        }

        /// <summary>
        /// 文字列を入力したときの処理
        /// 入力してなければOKボタンを押せないように設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void textBoxInput_TextChanged(object sender, EventArgs e) {
			// Keeps the OK button, and with it Enter through AcceptButton, from closing the dialog
			// with an empty answer.
			buttonOK.Enabled = (textBoxInput.Text == string.Empty)? false: true;
		}

        /// <summary>
        /// フォームが閉じるとき
        /// ダイアログの戻り値が"キャンセル"だったらテキストボックスを空にしておく
        /// （通常は入力前の値が入力値に入るけどVisualBasicと同じ挙動にしてます）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void FormMyInputBox_FormClosed(object sender, FormClosedEventArgs e) {
            // Cancel covers the Cancel button, Esc through CancelButton, and closing a dialog
            // shown with ShowDialog by its close box.
            if (DialogResult == DialogResult.Cancel) {
                textBoxInput.Text = string.Empty;
            }
		}

        /// <summary>
        /// 入力した文字列を取得するメソッド
        /// </summary>
        /// <returns>入力した文字列</returns>
        public string getInputedText() {
            return textBoxInput.Text;
        }

        /// <summary>
        /// コントロールがフォーカスを無くしたとき
        /// テキストボックスのフォーカスが無くなったら選択状態をやめないようにする
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void textBoxInput_Leave(object sender, EventArgs e) {
            // Keeps the whole text selected when focus moves to another control.
            textBoxInput.SelectAll();
		}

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
            this.labelPrompt = new System.Windows.Forms.Label();
            this.textBoxInput = new System.Windows.Forms.TextBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelPrompt
            // 
            this.labelPrompt.Location = new System.Drawing.Point(7, 9);
            this.labelPrompt.Name = "labelPrompt";
            this.labelPrompt.Size = new System.Drawing.Size(317, 62);
            this.labelPrompt.TabIndex = 0;
            this.labelPrompt.UseMnemonic = false;
            // 
            // textBoxInput
            // 
            this.textBoxInput.Location = new System.Drawing.Point(7, 86);
            this.textBoxInput.Name = "textBoxInput";
            this.textBoxInput.Size = new System.Drawing.Size(399, 19);
            this.textBoxInput.TabIndex = 1;
            this.textBoxInput.TextChanged += new System.EventHandler(this.textBoxInput_TextChanged);
            this.textBoxInput.Leave += new System.EventHandler(this.textBoxInput_Leave);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(329, 6);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(77, 21);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(329, 33);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(77, 21);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // FormMyInputBox
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(413, 111);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.textBoxInput);
            this.Controls.Add(this.labelPrompt);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMyInputBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMyInputBox_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}

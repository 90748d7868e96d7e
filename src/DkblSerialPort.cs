/*
 * Watches the DSR line of a serial port and raises DSRStatusChanged when it changes. Open gets an
 * exclusive handle through CreateFile, raises DTR, clears RTS and starts a WinForms timer. Each
 * tick reads the modem status and compares it with the last value kept in dsrStatus. Close, a
 * PortName change and Dispose all go through Close, which lowers DTR, releases the handle and
 * stops the timer. The handle field also serves as the open flag, with IntPtr.Zero meaning closed.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Dokobell
{
    /// <summary>
    /// シリアルポートを操作するクラス
    /// </summary>
    public class DkblSerialPort : System.ComponentModel.Component
    {
        // パラメータのビットパターンの定義
        private const uint GENERIC_READ = 0x80000000; //ファイルの読み取りアクセスを指定します。
        private const uint GENERIC_WRITE = 0x40000000; //ファイルの書き込みアクセスを指定します。
        private const uint OPEN_EXISTING = 3; //ファイルが存在しない場合はそのファイルを作成しません。
        private const uint CLRRTS = 4; //RTS 線を非アクティブにします
        private const uint SETDTR = 5; //DTR 線をアクティブにします
        private const uint CLRDTR = 6; //DTR 線を非アクティブにします
        private const uint MS_DSR_ON = 0x20; //モデムデータセットレディの状態を表します
        private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1); //CreateFile が失敗したときの戻り値です

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// InitializeComponent sets no Interval, so while a port is open the timer ticks at the
        /// WinForms default of 100 ms.
        /// </summary>
        private System.Windows.Forms.Timer timer1;

        [DllImport("KERNEL32.DLL")]
        private static extern IntPtr CreateFile(
        string IpFileName, uint dwDesiredAccess, uint dwShareMode,
        IntPtr IpSecurityAttributes, uint dwcreationDisposition,
        uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("KERNEL32.DLL")]
        private static extern bool EscapeCommFunction(
        IntPtr hFile, uint dwFunc);

        [DllImport("KERNEL32.DLL")]
        private static extern bool GetCommModemStatus(
        IntPtr hFile, ref uint lpModemStat);

        [DllImport("KERNEL32.DLL")]
        private static extern bool CloseHandle(
        IntPtr hObject);

        protected override void Dispose(bool disposing)
        {
            //開いている場合は閉じる
            if (disposing)
            {
                // Close only touches the handle when it is nonzero, so this also runs for a port
                // that was never opened.
                Close();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //UI はなし
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
        }

        //ハンドルはデフォルト値を初期状態とする
        private IntPtr handle = IntPtr.Zero;

        //DSR端子の状態を保存する変数
        private bool dsrStatus;

        //ポート名はデフォルト値を初期状態とする
        private string _portName = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DkblSerialPort()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 開く通信ポートの名前を表します。
        /// </summary>
        [Description("開く通信ポートの名前です。")]
        [DefaultValue(null)]
        public string PortName
        {
            set
            {
                //開いている場合は一度閉じる
                if (handle != IntPtr.Zero)
                {
                    // The old port is released first, and the setter does not reopen, so the new
                    // name only takes effect on the next Open call.
                    Close();
                }
                //ポート名をセット
                _portName = value;
            }
            get
            {
                return _portName;
            }
        }

        /// <summary>
        /// シリアルポートのDSR端子の状態が変化したときに発生します。
        /// </summary>
        [Description("シリアルポートのDSR端子の状態が変化したときに発生します。")]
        public event System.EventHandler DSRStatusChanged;

        /// <summary>
        /// DSRStatusChangedイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントに関する情報が格納されたEventArgsオブジェクト</param>
        protected virtual void OnDSRStatusChanged(EventArgs e)
        {
            if (DSRStatusChanged != null)
            {
                DSRStatusChanged(this, e);
            }
        }

        /// <summary>
        /// シリアルポートをオープンします。
        /// </summary>
        public void Open()
        {
            // Share mode 0 opens the port exclusively. A failed open, such as an absent port or one
            // in use by another program, leaves the port closed and nothing is polled.
            handle = CreateFile(
                _portName,
                GENERIC_READ | GENERIC_WRITE,
                0,
                IntPtr.Zero,
                OPEN_EXISTING,
                0,
                IntPtr.Zero);
            // CreateFile reports failure with -1, not zero. Mapping it back to IntPtr.Zero keeps
            // zero as the one closed value that Close, getDSRStatus and the PortName setter test.
            if (handle == INVALID_HANDLE_VALUE)
            {
                handle = IntPtr.Zero;
                return;
            }

            // DTR stays raised while the port is open and is lowered again in Close, while RTS is
            // held inactive.
            EscapeCommFunction(handle, SETDTR);
            EscapeCommFunction(handle, CLRRTS);

            // The getDSRStatus result below is not stored. dsrStatus keeps the last value seen,
            // even across Close and Open, so the first tick raises the event if the line differs
            // from that value.
            timer1.Enabled = true;

            //現在の状態を取得
            getDSRStatus();
        }

        /// <summary>
        /// シリアルポートをクローズします。
        /// </summary>
        public void Close()
        {
            if (handle != IntPtr.Zero)
            {
                // DTR is cleared before the handle is released, because EscapeCommFunction needs a
                // valid handle.
                EscapeCommFunction(handle, CLRDTR);
                CloseHandle(handle);
            }
            // The reset and the timer stop also run when already closed, so repeated calls end in
            // the same closed state.
            handle = IntPtr.Zero;
            timer1.Enabled = false;
        }

        /// <summary>
        /// シリアルポートのDSR端子の状態を取得します。
        /// </summary>
        /// <returns>シリアルポートのDSR端子の状態</returns>
        public bool getDSRStatus()
        {
            if (handle != IntPtr.Zero)
            {
                uint status = 0;
                // The return value is not checked, and status starts at 0, so a failed call reads
                // as DSR off.
                GetCommModemStatus(handle, ref status);
                // Only the DSR bit counts: a status of 0x30 gives 0x30 & 0x20 = 0x20, so true,
                // while 0x10 gives 0, so false.
                if ((status & MS_DSR_ON) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            //定期的に DSR端子の状態を取得
            bool nowstatus = getDSRStatus();
            // Comparing with the stored value makes the event fire once per transition, not on
            // every tick while the line stays in one state.
            if (nowstatus != dsrStatus)
            {
                dsrStatus = nowstatus;
                //DSR端子の状態が変化していたら、イベントを発火
                OnDSRStatusChanged(new System.EventArgs());
            }
        }
    }
}

/*
 * Wraps MCI string commands to play an audio file or a CD range, with an optional wait before
 * playback and an automatic stop or repeat at the end. Open sends an open command under MciAlias
 * and records success in mciEnabled. Every later command is addressed to that alias, with times in
 * milliseconds. Play either starts at once or enters INTERVALPRE. A 30 ms timer then drives the
 * playerStatus state machine: it starts playback after the wait, detects the end of the range, and
 * either replays or stops, raising AutoRepeated or AutoStopped. Properties that change what is
 * opened close the device first, so Open has to be called again afterwards.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dokobell
{
    /// <summary>
    /// サウンドプレイヤー，MCI の薄いラッパ
    /// </summary>
    public class SoundPlayer : System.ComponentModel.Component
    {
        /// <summary>
        /// プレイヤーのステータスを表す列挙体
        /// </summary>
        public enum EnumPlayerStatus
        {
            /// <summary>プレイヤーは停止状態、音楽を演奏していません。</summary>
            STOPPED = 0,
            /// <summary>演奏を開始するまでの間隔をとっています。インターバルタイマーで制御される。</summary>
            INTERVALPRE = 1,
            /// <summary>演奏中。音楽を演奏しています。</summary>
            PLAYING = 2,
            /// <summary>プレイヤーは，MCI が使用できず、または、演奏失敗の状態です。</summary>
            FAILED = 3
        }
        
        //プレイヤーのステータス
        private EnumPlayerStatus playerStatus;
 
        //時間を管理するための変数
        private uint timeAtBeginning;

        //mci がオープンされているかどうか
        private bool mciEnabled;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoundPlayer()
        {
            InitializeComponent();
        }


        #region プロパティ

        /// <summary>再生対象がCDであるかどうかを表します。</summary>
        [Description("再生対象がCDであるかどうかを示します。")]
        [DefaultValue(false)]
        public bool UseCDAudio
        {
            set
            {
                //mciがオープンされていたら閉じる
                if (mciEnabled)
                {
                    // Close runs before the new value is stored, so it closes the device opened
                    // under the old settings.
                    Close();
                }
                _useCDAudio = value;
            }
            get
            {
                return _useCDAudio;
            }
        }
        private bool _useCDAudio = false;

        /// <summary>CDのドライブ文字を表します。</summary>
        [Description("CDのドライブ文字を示します。")]
        [DefaultValue(' ')]
        public char CdDriveLetter
        {
            set
            {
                //mciがオープンされていたら閉じる
                if (mciEnabled)
                {
                    Close();
                }
                _cdDriveLetter = value;
            }
            get
            {
                return _cdDriveLetter;
            }
        }
        private char _cdDriveLetter = ' ';

        /// <summary>再生対象のファイル名を表します。</summary>
        [Description("再生対象のファイル名を示します。")]
        [DefaultValue(null)]
        public string FileName
        {
            set
            {
                //ファイルを対象としてmciがオープンされていたら閉じる
                if (mciEnabled && !_useCDAudio)
                {
                    // Only a file device is closed; while a CD is open, the file name can change
                    // without touching it.
                    Close();
                }
                _fileName = value;
            }
            get
            {
                return _fileName;
            }
        }
        private string _fileName = String.Empty;

        /// <summary>mciのエイリアスを表します。</summary>
        [Description("MCIのエイリアスを指定します。")]
        [DefaultValue(null)]
        public string MciAlias
        {
            set
            {
                //mciがオープンされていたら閉じる
                if (mciEnabled)
                {
                    // Close addresses the device by the current alias, so it has to run before the
                    // assignment; afterwards it would target the new, unopened alias.
                    Close();
                }
                _mciAlias = value;
            }
            get
            {
                return _mciAlias;
            }
        }
        private string _mciAlias = String.Empty;

        /// <summary>再生を開始する位置を表します。</summary>
        [Description("再生の開始位置を指定します。")]
        public uint TimeFrom
        {
            set
            {
                // TimeFrom, TimeTo, Repeat and IntervalPreLength do not close the device; they are
                // read at the next PlayMci or timer tick.
                _timeFrom = value;
            }
            get
            {
                return _timeFrom;
            }
        }
        private uint _timeFrom = 0;

        /// <summary>再生を終了する位置を表します。</summary>
        [Description("再生の終了位置を指定します。")]
        public uint TimeTo
        {
            set
            {
                _timeTo = value;
            }
            get
            {
                return _timeTo;
            }
        }
        /// <summary>
        /// A TimeTo of 0 means no end position, so PlayMci then plays from TimeFrom to the end.
        /// </summary>
        private uint _timeTo = 0;

        /// <summary>リピート再生の要否を表します。</summary>
        [Description("リピート再生の要否を指定します。")]
        [DefaultValue(false)]
        public bool Repeat
        {
            set
            {
                _repeat = value;
            }
            get
            {
                return _repeat;
            }
        }
        private bool _repeat = false;

        /// <summary>演奏開始までの時間を表します</summary>
        [Description("演奏開始までの時間を指定します。")]
        public uint IntervalPreLength
        {
            set
            {
                _intervalPreLength = value;
            }
            get
            {
                return _intervalPreLength;
            }
        }
        /// <summary>
        /// Milliseconds, measured against GetTickCount; 0 makes Play start at once.
        /// </summary>
        private uint _intervalPreLength = 0;
        #endregion

        //パブリックメソッド

        #region パブリックメソッド

        /// <summary>
        ///  mci にオープンの信号を送る
        /// </summary>
        public void Open()
        {
            // MCIの引数として
            // Audio CDの場合
            //   Open cdaudio alias <エイリアス名>
            // AudioFile (mp3, wmaほか)の場合
            //    Open <ファイルパス> alias <エイリアス名>

            string command;
            uint status;

            if (_useCDAudio)
            {
                // Only ASCII letters count as drive letters, so the default ' ' falls through to
                // the generic cdaudio device.
                if ((_cdDriveLetter >= 'a' && _cdDriveLetter <= 'z') || (_cdDriveLetter >= 'A' && _cdDriveLetter <= 'Z'))
                {
                    // ドライブ文字指定
                    command = "Open " + _cdDriveLetter + ":\\ type cdaudio alias " + _mciAlias;
                }
                else
                {
                    // A-Z の範囲外はドライブ文字を無視
                    command = "Open cdaudio alias " + _mciAlias;
                }
            }
            else
            {
                // The quotes keep a path with spaces as one argument. No type is given, so MCI
                // chooses the device from the file.
                command = "Open \"" + _fileName + "\" alias " + _mciAlias;
            }
            status = mciSendString(command, null, 0, IntPtr.Zero);

            // mciEnabled is true only when MCI reports status 0, and later operations check it
            // before talking to MCI.
            mciEnabled = (0 == status ? true : false);

            // 時間の単位をミリ秒（millisecond）に設定
            command = "Set " + _mciAlias + " time format milliseconds";
            // Setting milliseconds here gives TimeFrom, TimeTo, GetLength and GetPosition one
            // shared unit.
            status = mciSendString(command, null, 0, IntPtr.Zero);
        }

        /// <summary>
        /// mci に Close の信号を送る
        /// </summary>
        public void Close()
        {
            // プレーヤーが演奏中の場合
            if (IsPlaying())
            {
                // IsPlaying is also true in INTERVALPRE and FAILED, so Stop runs in those states
                // too and turns the timer off before the device is closed.
                Stop();
            }

            string command = "Close " + _mciAlias;
            mciSendString(command, null, 0, IntPtr.Zero);
            
            // Cleared in every case, so a later Play sees mciEnabled false and ends up FAILED.
            mciEnabled = false;
        }
        
        /// <summary>
        /// 演奏を開始する。
        /// 演奏開始までに時間があるなら、演奏開始までの時間の制御
        /// </summary>
        public void Play()
        {
            // 演奏開始までの時間が 0 なら、即 mci を動かす
            if (_intervalPreLength == 0)
            {
                // PlayMci enables the timer itself, so the end-of-range checks start right away.
                PlayMci();
                return;
            }
            StartIntervalPre();    // 演奏開始までの時間を設定
        }

        /// <summary>
        /// すぐに演奏する。
        /// </summary>
        public void PlayImmediately()
        {
            PlayMci();
        }

        /// <summary>
        /// 演奏開始までの時間の制御
        /// </summary>
        private void StartIntervalPre()
        {
            // The timer runs even when mciEnabled is false, so the FAILED state is picked up on
            // the next tick and reported through AutoStopped.
            timer1.Enabled = true;

            if (mciEnabled)
            {
                // timer1_Tick compares this start tick with GetTickCount until IntervalPreLength
                // has passed.
                timeAtBeginning = GetTickCount();
                playerStatus = EnumPlayerStatus.INTERVALPRE;
            }
            else
            {
                playerStatus = EnumPlayerStatus.FAILED;
            }
        }

        /// <summary>
        /// mci に再生（ from - to 指定）を申請する。
        /// </summary>
        private void PlayMci()
        {
            timer1.Enabled = true;          // 定期的にプレーヤーの状態をチェックするタイマを有効にする。

            if (mciEnabled)                 // MCI の open が成功した場合
            {

                //   Play cdaudio from 1
                //   Play cdaudio from 1 to 5001
                //       from, to 共に、 1秒=1000 ms とした時刻で指定
                // from 再生開始位置
                // to 再生終止位置

                string command;
                uint status;


                // GetLength returns 0 when the length query fails, and any TimeFrom above 0 is
                // then rejected. With a length of 180000, TimeFrom 1000 and TimeTo 5000 give "Play
                // alias from 1000 to 5000", while TimeTo 0 or 200000 gives "Play alias from 1000".
                if (_timeFrom <= GetLength())  // 不正な再生開始位置の指定でないなら
                {
                    /* 開始位置が設定されており、終了位置が、開始位置と音楽の長さの間にあるなら */
                    if (_timeTo > 0 && _timeTo >= _timeFrom && _timeTo <= GetLength())
                    {
                        command = "Play " + _mciAlias + " from " + _timeFrom + " to " + _timeTo;
                    }
                    /* 開始位置が設定されている */
                    else
                    {
                        command = "Play " + _mciAlias + " from " + _timeFrom;
                    }
                    status = mciSendString(command, null, 0, IntPtr.Zero);

                    // This start tick is the reference for the wall-clock end check in
                    // timer1_Tick, which adds the elapsed ticks to TimeFrom.
                    timeAtBeginning = GetTickCount();
                    playerStatus = EnumPlayerStatus.PLAYING;
                }
                else                        // 停止を命ずる
                {
                    command = "Stop " + _mciAlias;
                    status = mciSendString(command, null, 0, IntPtr.Zero);

                    playerStatus = EnumPlayerStatus.FAILED;
                }

                /* mci の status を確認、プレーヤーは失敗した状態 */
                if (0 != status || !IsPlayingMci())
                {
                    // A nonzero status from either branch, or a device mode other than "playing"
                    // right after the command, marks the attempt failed; the next tick then stops
                    // and reports it.
                    playerStatus = EnumPlayerStatus.FAILED;
                }
            }
            else                            // MCI の open が失敗した場合
            {
                playerStatus = EnumPlayerStatus.FAILED;
            }
        }
        
        /// <summary>
        /// 停止する。
        /// </summary>
        public void Stop()
        {
            // MCI is told to stop only when playback is actually running; a pending INTERVALPRE or
            // FAILED state is simply cleared.
            if (playerStatus == EnumPlayerStatus.PLAYING)
            {
                StopMci();
            }
            playerStatus = EnumPlayerStatus.STOPPED;
            timer1.Enabled = false;
        }

        /// <summary>
        /// mci に停止（再生位置を戻さず停止）を申請する。
        /// </summary>
        private void StopMci()
        {
            if (mciEnabled)
            {
                string command = "Stop " + _mciAlias;
                mciSendString(command, null, 0, IntPtr.Zero);
            }
            // StopMci resets the state and the timer itself, so the automatic stops in timer1_Tick
            // leave the player STOPPED without going through Stop.
            playerStatus = EnumPlayerStatus.STOPPED;
            timer1.Enabled = false;
        }

        /// <summary>
        ///      曲の長さを返す
        /// </summary>
        public uint GetLength()
        {
            if (mciEnabled)
            {
                System.Text.StringBuilder	returnValue = new System.Text.StringBuilder(1024);
	            string command = "Status " + _mciAlias + " length";
	            // The reply is text; with the millisecond format set in Open, "180000" means three
	            // minutes.
	            uint status = mciSendString(command, returnValue, (uint) returnValue.Capacity, IntPtr.Zero);
                if( 0 == status )
                {
                    return UInt32.Parse(returnValue.ToString());
                }

            }
            return 0;
        }

        /// <summary>
        ///     演奏経過時間をミリ秒で返す
        /// </summary>
        /// <returns>演奏経過時間</returns>
        public uint GetPosition()
        {
            if (mciEnabled)
            {    
                System.Text.StringBuilder returnValue = new System.Text.StringBuilder(1024);
                string command = "Status " + _mciAlias + " position";
                uint status = mciSendString(command, returnValue, (uint)returnValue.Capacity, IntPtr.Zero);
                if (0 == status)
                {
                    // The reply is parsed the same way as the length, giving milliseconds from the
                    // start of the medium, not from TimeFrom.
                    return UInt32.Parse(returnValue.ToString());
                }
            }
            return 0;
        }
    
        /// <summary>
        /// 演奏中か、判別する。
        /// </summary>
        public bool IsPlaying()
        {
            // True for INTERVALPRE and FAILED as well as PLAYING, as long as the device is open.
            return mciEnabled && playerStatus != EnumPlayerStatus.STOPPED;
        }

        /// <summary>
        /// mci がプレイするか判定する
        /// </summary>
        private bool IsPlayingMci()
        {
            if (mciEnabled)
            {
                System.Text.StringBuilder returnValue = new System.Text.StringBuilder(1024);
                string command = "Status " + _mciAlias + " mode";

                uint status = mciSendString(command, returnValue, (uint)returnValue.Capacity, IntPtr.Zero);
                // The reply must be exactly "playing"; any other mode, or a failed query, counts
                // as not playing.
                if (!(0 == status && returnValue.ToString() == "playing"))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        #endregion // パブリックメソッド

        #region プライベートメソッド

        private void timer1_Tick(object sender, System.EventArgs e)
        {
            switch (playerStatus)
            {
                case EnumPlayerStatus.INTERVALPRE:
                    // The subtraction is done in uint and wraps, so elapsed time stays right
                    // across the tick counter's rollover: a start of 4294967000 and a current tick
                    // of 200 give 496.
                    if (GetTickCount() - timeAtBeginning >= _intervalPreLength)
                    {
                        PlayMci();
                        return;
                    }
                    break;
                case EnumPlayerStatus.PLAYING:
                    // MCI が演奏終了、または、終了していてはいけないときに自動停止する。
                    if (!IsPlayingMci() || ( _timeTo > 0 && _timeTo >= _timeFrom && 
                        ( (_timeTo <= GetPosition() && _timeTo <= (_timeFrom + (GetTickCount() - timeAtBeginning))) || (_timeTo + 500 <= (_timeFrom + (GetTickCount() - timeAtBeginning))) ) ) )
                    {
                        // Reached when MCI stopped on its own, or when TimeTo is set and either
                        // the reported position and the estimate TimeFrom + elapsed have both
                        // reached it, or the estimate has passed it by 500 ms. With TimeFrom 1000
                        // and TimeTo 5000, playback ends at 4000 ms elapsed if the position reads
                        // 5000, and at 4500 ms elapsed regardless of the position.
                        if (_repeat)
                        {
                            // PlayMci restarts from TimeFrom and resets the start tick, so each
                            // repetition is measured from its own start.
                            PlayMci();
                            OnAutoRepeated(new System.EventArgs());
                        }
                        else
                        {
                            StopMci();
                            OnAutoStopped(new System.EventArgs());
                        }
                    }
                    break;
                case EnumPlayerStatus.FAILED:
                    // StopMci disables the timer, so a failure is reported through AutoStopped
                    // only once.
                    StopMci();
                    OnAutoStopped(new System.EventArgs());
                    break;
            }
        }
        #endregion // プライベートメソッド

        //イベント

        #region イベント

        [Description("曲の再生が自動的に終了したときに発生します。")]
        public event System.EventHandler AutoStopped;

        [Description("曲が自動的にリピートしたときに発生します。")]
        public event System.EventHandler AutoRepeated;

        /// <summary>
        /// AutoStoppedイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントに関する情報が格納されたEventArgsオブジェクト</param>
        protected virtual void OnAutoStopped(System.EventArgs e)
        {
            if (AutoStopped != null)
            {
                AutoStopped(this, e);
            }
        }

        /// <summary>
        /// AutoRepeatedイベントを発生させます。
        /// </summary>
        /// <param name="e">イベントに関する情報が格納されたEventArgsオブジェクト</param>
        protected virtual void OnAutoRepeated(System.EventArgs e)
        {
            if (AutoRepeated != null)
            {
                AutoRepeated(this, e);
            }
        }

        #endregion

        // Win32 API のインポートリスト

        [DllImport("WINMM.DLL", CharSet = CharSet.Auto)]
        private static extern uint mciSendString(
                        string lpstrCommand, 
                        System.Text.StringBuilder  lpstrReturnstring, 
	                    uint uReturnLength, 
	                    IntPtr hwndCallback);

        [DllImport("KERNEL32.DLL")]
        private static extern UInt32 GetTickCount();

        /// <summary>
        /// Sends any MCI command string, independent of an instance or alias. It returns the reply
        /// text, or string.Empty when MCI reports a nonzero status.
        /// </summary>
        public static string SendAnyCommand(string command)
        {
            StringBuilder returnValue = new StringBuilder(1024);
            uint status = mciSendString(command, returnValue, (uint)returnValue.Capacity, IntPtr.Zero);
            if (0 == status)
            {
                return returnValue.ToString();
            }
            return String.Empty;
        }

        //ウィンドウズが破棄するのでオーバーライド
        protected override void Dispose(bool disposing)
        {
            //mci を閉じる
            if (disposing)
            {
                // Close sends its MCI close command even if the device was never opened, and
                // clears mciEnabled.
                Close();
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// The 30 ms interval sets how finely the wait before playback and the end of a range are
        /// detected.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            // 
            // timer1
            // 
            this.timer1.Interval = 30;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
        }
    }	


 
}

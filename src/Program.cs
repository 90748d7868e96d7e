/*
 * Entry point that keeps a single running instance. Main counts the processes belonging to this
 * program. If another one exists, it brings that one's main window forward, beeps and exits;
 * otherwise it runs the main form. GetSameProcesses finds candidates by process name. When the
 * program runs inside a separately named runtime host, it also reads each host process's command
 * line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Media;

namespace Dokobell
{
    static class Program
    {
        // Win32 API のインポートリスト
        //--------------------------

        [DllImport("USER32.DLL")]
        private static extern uint ShowWindow(
            IntPtr hWnd,
            int nCmdShow
        );
        const int SW_RESTORE = 9;

        [DllImport("USER32.DLL")]
        private static extern uint SetForegroundWindow(
            IntPtr hWnd
        );

        [DllImport("USER32.DLL")]
        private static extern IntPtr GetLastActivePopup(
            IntPtr hWndOwner
        );

        /// <summary>
        /// 現在のプロセスと同じ名前のプロセスをすべて取得する.
        /// Mono ではほかのコピーがランタイムの名前 (mono-sgen) で見えるので,
        /// ランタイムのプロセスのうち, コマンドラインにこの実行ファイルがあるものを加える.
        /// </summary>
        private static Process[] GetSameProcesses()
        {
            Process curProcess = Process.GetCurrentProcess();
            List<Process> ps = new List<Process>(Process.GetProcessesByName(curProcess.ProcessName));
            // When the main module's file name differs from the process name, the program is
            // hosted by a runtime, and other copies have to be found among that runtime's
            // processes.
            string runtimeName = Path.GetFileNameWithoutExtension(curProcess.MainModule.FileName);
            if (runtimeName != curProcess.ProcessName)
            {
                string exeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);
                foreach (Process p in Process.GetProcessesByName(runtimeName))
                {
                    // /proc/<id>/cmdline holds the arguments separated by NUL. A process matches
                    // when any argument's file name equals this assembly's file name, so an
                    // argument /opt/app/X.exe matches X.exe. Where /proc is absent, File.Exists
                    // fails and nothing is added.
                    string cmdline = "/proc/" + p.Id + "/cmdline";
                    if (File.Exists(cmdline) && Array.Exists(File.ReadAllText(cmdline).Split('\0'), arg => Path.GetFileName(arg) == exeName))
                    {
                        ps.Add(p);
                    }
                }
            }
            return ps.ToArray();
        }

        /// <summary>
        /// 以前のプロセスを表示させる.
        /// </summary>
        /// <returns>以前のプロセスがあったかどうか</returns>
        public static bool ShowPrevProcess()
        {
            //現在のプロセスを取得
            Process curProcess = Process.GetCurrentProcess();
            //現在のプロセスと同じ名前のプロセスをすべて取得
            Process[] ps = GetSameProcesses();

            int currid = curProcess.Id;

            // The list includes the current process, so its Id is skipped, and only the first
            // other copy found is activated.
            foreach (Process p in ps)
            {
                //自分自身以外のプロセスを前面に表示させる
                if (p.Id != currid)
                {
                    // Restoring after bringing the window to the front makes a minimized window
                    // visible again.
                    SetForegroundWindow(p.MainWindowHandle);
                    ShowWindow(p.MainWindowHandle, SW_RESTORE);

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            // 多重起動のチェック
            if (GetSameProcesses().Length > 1)
            {
                // The count includes this process, so reaching here means another copy is running,
                // and this one exits without creating a form.
                ShowPrevProcess();
                // ビープ音鳴らす
                SystemSounds.Beep.Play();
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
        
    }
}

/*
 * Reads and writes INI files through the Windows private-profile API. Each operation exists as an
 * instance method that passes _iniFileName on and as a static overload that takes the file name
 * explicitly. Deletion reuses WritePrivateProfileString with null arguments, and reads use fixed
 * 1024-character buffers. Section listing retries with a doubled buffer until the result fits.
 * Nothing is cached, so every call goes back to the file.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Dokobell
{
    /// <summary>
    /// INIファイルを操作するクラス
    /// </summary>
    public class IniFile : System.ComponentModel.Component
    {
        private System.ComponentModel.IContainer components;

        [DllImport("KERNEL32.DLL")]
        private static extern UInt32 WritePrivateProfileString(
            string lpAppName,
            string lpKeyName,
            string lpString,
            string lpFileName
        );

        [DllImport("KERNEL32.DLL")]
        private static extern UInt32 GetPrivateProfileString(
            string lpAppName, 
            string lpKeyName, 
            string lpDefault,
            StringBuilder lpReturnedString,
            UInt32 nSize, 
            string lpFileName
        );

        /// <summary>
        /// EntryPoint binds the ANSI export explicitly, so the buffer receives bytes in the system
        /// code page rather than UTF-16 characters.
        /// </summary>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringA")]
        private static extern UInt32 GetPrivateProfileStringByByteArray(
            string lpAppName,
            string lpKeyName,
            string lpDefault,
            byte[] lpReturnedString,
            UInt32 nSize,
            string lpFileName
        );

        /// <summary>
        /// With the default ANSI charset, this fills a byte buffer with section names separated by
        /// NUL and ends it with an extra NUL. The returned count excludes that final NUL.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern UInt32 GetPrivateProfileSectionNames(
                    byte[] lpszReturnBuffer,
                    UInt32 nSize,
                    string lpFileName
        );

        /// <summary>
        /// GetPrivateProfileInt returns nDefault when the section or key is absent.
        /// </summary>
        [DllImport("KERNEL32.DLL")]
        private static extern UInt32 GetPrivateProfileInt(
            string lpAppName,
            string lpKeyName,
            int nDefault,
            string lpFileName
        );

        //ウィンドウズが破棄するのでオーバーライド
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// プロパティジェネレータ用（IContainer Interface 参照）
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        
        
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IniFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chaining to the parameterless constructor creates the component container before the
        /// file name is set.
        /// </summary>
        public IniFile(string iniFileName)
            : this()
        {
            IniFileName = iniFileName;
        }

        /// <summary>
        /// 操作するINIファイルのファイル名を表します。
        /// </summary>
        [Description("操作するINIファイルのファイル名を示します。")]
        [DefaultValue(null)]
        public string IniFileName
        {
            set
            {
                _iniFileName = value;
            }
            get
            {
                return _iniFileName;
            }
        }
        private string _iniFileName;


        //実行文

        /// <summary>
        ///  Ini ファイルに値を記入する。
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="key">例：Use BookMark</param>
        /// <param name="value">例：1</param>
        public  void writeIni(string section, string key, string value)
        {
            // The API creates the file, section or key as needed. Its result is ignored, so a
            // failed write gives no error here.
            WritePrivateProfileString(section, key, value, _iniFileName);
        }

        /// <summary>
        /// Ini ファイルに値を記入する（スタティック版）。
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="key">例：Use BookMark</param>
        /// <param name="value">例：1</param>
        /// <param name="iniFileName">例: c:/users/Settings.ini</param>
        public static void writeIni(string section, string key, string value, string iniFileName)
        {
            WritePrivateProfileString(section, key, value, iniFileName);
        }


        /// <summary>
        /// 1つのキーを消去する。
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="key">例：Use BookMark</param>
        public  void delIniKey(string section, string key)
        {
            // A null value tells WritePrivateProfileString to remove the key instead of writing
            // it.
            WritePrivateProfileString(section, key, null, _iniFileName);
        }

        /// <summary>
        /// 1つのキーを消去する（静的メソッド）。
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="key">例：Use BookMark</param>
        /// <param name="iniFileName">例: c:/users/Settings.ini</param> 
        public static void delIniKey(string section, string key, string iniFileName)
        {
            WritePrivateProfileString(section, key, null, iniFileName);
        }


        /// <summary>
        /// セクションを消去する。
        /// </summary>
        /// <param name="section">例：Options</param>
        public void delIniSection(string section)
        {
            // Passing null for both key and value removes the whole section with all its keys.
            WritePrivateProfileString(section, null, null, _iniFileName);
        }

        /// <summary>
        /// セクションを消去する（静的メソッド）。
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="iniFileName">例: c:/users/Settings.ini</param>
        public static void delIniSection(string section, string iniFileName)
        {
            WritePrivateProfileString(section, null, null, iniFileName);
        }

        /// <summary>
        /// Iniファイルから値を得る。パラメータを指定する。
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="key">例：Use BookMark</param>
        /// <returns>例：1</returns>
        public string getIni(string section, string key)
        {
            // The capacity becomes nSize. A longer value comes back cut short by the API rather
            // than failing, and a missing key yields string.Empty through the lpDefault argument.
            StringBuilder d = new StringBuilder(1024); 
            // file io なので、小さすぎてはいけない

            GetPrivateProfileString(section, key, string.Empty, d, (uint)d.Capacity, _iniFileName);
            return d.ToString();
        }

        public static string getIni(string section, string key, string iniFileName)
        {
            // Same buffer rule as the instance version: 1024 characters, with string.Empty when
            // the key is missing.
            StringBuilder d = new StringBuilder(1024);
            // file io なので、小さすぎてはいけない
            GetPrivateProfileString(section, key, string.Empty, d, (uint)d.Capacity, iniFileName);
            return d.ToString();
        }

        /// <summary>
        /// Iniファイルから値をUint32 得る
        /// </summary>
        /// <param name="section">例：Options</param>
        /// <param name="key">例：Use BookMark</param>
        /// <returns>例：1</returns>
        public UInt32 getIniInt(string section, string key)
        {
            // A missing key returns the default 0, so a missing key cannot be told apart from a
            // stored 0.
            return GetPrivateProfileInt(section, key, 0, _iniFileName);
        }

        public static UInt32 getIniInt(string section, string key, string iniFileName)
        {
            return GetPrivateProfileInt(section, key, 0, iniFileName);
        }

        public string[] getIniSections()
        {
            // Delegates to the static overload with the file name held by this instance.
            return getIniSections(_iniFileName);
        }

        public static string[] getIniSections(string iniFileName)
        {
            // サイズ取得ループ
            int BufSize = 1024;
            UInt32 length;
            byte[] LpBuffer;

            // Each pass allocates a fresh buffer. When the names do not fit, the API returns the
            // buffer size minus 2, so a return at or above Length - 2 counts as truncated and the
            // size doubles, e.g. a return of 1022 moves from 1024 to 2048 bytes.
            while (true)
            {
                LpBuffer = new byte[BufSize];

                length = IniFile.GetPrivateProfileSectionNames(LpBuffer, (UInt32)LpBuffer.Length, iniFileName);
                // Zero means no sections or no readable file; it ends the loop and leads to the
                // empty array below.
                if (length <= 0)
                {
                    break;
                }
                else if (length < (LpBuffer.Length - 2))
                {
                    break;
                }
                BufSize *= 2;
            }

            if (length > 0)
            {
                // length - 1 drops the NUL after the last name so Split yields no trailing empty
                // entry. For example, the bytes "a\0b\0\0" return 4, and the decoded "a\0b" splits
                // into "a" and "b".
                string s = Encoding.Default.GetString(LpBuffer, 0, (int)length - 1);
                return s.Split(new char[] { '\0' });
            }
            // No sections gives an empty array rather than null, so callers can iterate without a
            // check.
            return new string[0];
        }
    }
}

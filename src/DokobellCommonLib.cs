/*
 * Keeps the names of the program's ini files, sections and keys, and builds file paths from the
 * folder of the running executable. FullPathPrgIni and FullPathSoundGrpIni give the two ini files
 * beside the executable. RelativeFileName shortens a chosen sound path to one relative to that
 * folder. It does this only after checking, through the program ini file, that the folder it found
 * in the path really is the running one. While it checks, it writes a temporary key under the temp
 * section and deletes it again on every path that reaches the check.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace Dokobell {
	class DokobellCommonLib {
		public const string AppName = "どこでも発車ベル";
		public const string FileNamePrgIni = "dokobell.ini";
		public const string IniSecSystem = "system";
		public const string IniKeyExtSwch = "extswitch";
		public const string IniKeySerPort = "serialport";
        public const string IniKeySctdGrp = "selectedgrp";
        public const string IniKeySctdMel = "selectedmel";
        public const string IniKeySctdDor = "selecteddor";
		public const string IniKeyIntvMel = "intervalmel";
		public const string IniKeyIntvDor = "intervaldor";
        public const string IniKeyVer = "version";
		public const string IniSecOption = "option";
        public const string IniKeySoundGrp = "soundgrp";
        public const string IniKeyEdtLock = "edtlock";
        public const string IniKeyMemLock = "memlock";
        public const string IniKeyCdDriveLtr = "cddriveltr";
		public const string IniSecTemp = "temp";
		public const string IniKeyTemp = "temp";
        public const string FileNameSoundGrpIni = "soundgrp.ini";
        public const string IniKeyMel = "melody";
        public const string IniKeyDor = "door";

        /// <summary>
        /// プログラムコンフィグファイルのフルパス
        /// </summary>
        /// <returns></returns>
		public static string FullPathPrgIni() {
			// The ini file always sits in the same folder as the executing assembly, whatever the
			// current working directory is.
			return Path.Combine(
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
				, FileNamePrgIni
			);
		}
		
        /// <summary>
        /// サウンドグループファイルのフルパス
        /// </summary>
        /// <returns></returns>
        public static string FullPathSoundGrpIni() {
            return Path.Combine(
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                , FileNameSoundGrpIni
            );
        }
		
        /// <summary>
        /// サウンドドキュメント、CD-Rなどで変わる可能性のあるファイルパスを
        /// 補正した相対パスを返すメソッド
        /// </summary>
        /// <param name="targetPath">補正したいパス</param>
        /// <returns></returns>
        public static string RelativeFileName(string targetPath) {
            // Only the last folder name of the executable's location is taken, for example
            // "Dokobell" for C:\Apps\Dokobell\dokobell.exe.
            string myDirName = Path.GetFileName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
						
			// The name is matched case-insensitively, with backslashes on both sides, so that a
			// folder such as "Dokobell2" does not match; the last match is used when the name
			// appears more than once.
			int applFolderStart = targetPath.LastIndexOf(@"\" + myDirName + @"\", StringComparison.OrdinalIgnoreCase);
			if (applFolderStart < 0) {
				return targetPath;
			}
			// Plus 2 covers the leading and trailing backslash: for C:\Apps\Dokobell\sound\a.wav
			// the match is at 7, so 7 + 8 + 2 = 17 keeps "C:\Apps\Dokobell\".
			string applFolderPath = targetPath.Substring(0, applFolderStart + myDirName.Length + 2);

			// Writes a marker to the real ini file and reads it back through the candidate folder.
			// A second, different marker is then checked as well, so an ini file at that path that
			// merely holds "trial1" does not pass.
			IniFile.writeIni(IniSecTemp, IniKeyTemp, "trial1", DokobellCommonLib.FullPathPrgIni());
			if (IniFile.getIni(IniSecTemp, IniKeyTemp, applFolderPath + FileNamePrgIni) == "trial1") {
				IniFile.writeIni(IniSecTemp, IniKeyTemp, "trial2", DokobellCommonLib.FullPathPrgIni());
				if (IniFile.getIni(IniSecTemp, IniKeyTemp, applFolderPath + FileNamePrgIni) == "trial2") {
					IniFile.delIniKey(IniSecTemp, IniKeyTemp, DokobellCommonLib.FullPathPrgIni());
					// Only a confirmed match returns the rest of the path, "sound\a.wav" in the
					// example above.
					return targetPath.Substring(applFolderPath.Length, targetPath.Length - applFolderPath.Length);
				}
			}
			IniFile.delIniKey(IniSecTemp, IniKeyTemp, DokobellCommonLib.FullPathPrgIni());
            return targetPath;
		}
		
	}
}

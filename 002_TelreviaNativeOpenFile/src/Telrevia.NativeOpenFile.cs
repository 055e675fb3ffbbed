/*
 * Opens a file on disk with the program the operating system associates with it, returns success
 * as a bool and logs failures to the Unity console instead of throwing. Open checks the path and
 * that the file exists, then passes it to the shell-launch helper; both layers catch exceptions,
 * so callers only ever get true or false.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Telrevia.NativeOpenFile
{
    public static class NativeOpenFile
    {
        /// <summary>
        /// Externí soubor otevře pomocí výchozí aplikace
        /// </summary>
        /// <param name="filePath">Absolutní cesta k souboru</param>
        public static bool Open(string filePath)
        {
            // Null and empty paths are rejected before File.Exists, so they get their own log
            // message.
            if (string.IsNullOrEmpty(filePath))
            {
                Debug.LogError("[FileOpener] File path is null or empty");
                return false;
            }

            if (!File.Exists(filePath))
            {
                Debug.LogError($"[FileOpener] File not found: {filePath}");
                return false;
            }

            try
            {
                return OpenFileWindows(filePath); 
            }
            catch (Exception ex)
            {
                Debug.LogError($"[FileOpener] Failed to open file: {ex.Message}");
                return false;
            }
        }

        // ==================== WINDOWS ====================

        private static bool OpenFileWindows(string filePath)
        {
            try
            {
                // With UseShellExecute set to true, the OS shell picks the associated program from
                // the file's type rather than running FileName as an executable.
                ProcessStartInfo psi = new ProcessStartInfo()
                {
                    FileName = filePath,
                    UseShellExecute = true
                };
                
                Process.Start(psi);
                // True only means the launch request did not throw; the return value of
                // Process.Start is ignored, so a null result still counts as success.
                return true;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[FileOpener] Windows: {ex.Message}");
                return false;
            }
        }

        // ==================== macOS ====================

        private static bool OpenFileMac(string filePath)
        {
            return false;
        }

        // ==================== iOS ====================

        private static bool OpenFileiOS(string filePath)
        {
            Debug.LogWarning("[FileOpener] iOS native plugin only works on device");
            return false;
        }

        // ==================== ANDROID ====================

        private static bool OpenFileAndroid(string filePath)
        {
            Debug.LogWarning("[FileOpener] Android implementation only works on device");
            return false;
        }

        // ==================== UTILITY ====================

        public static bool IsPlatformSupported()
        {
            // Returns true with no runtime platform check.
            return true;
        }

        public static string GetPlatformName()
        {
            return "Windows Standalone";
        }
    }
}

/*
 * Gives file access for the app: SD, RAM, cache and document folder paths; the app program file,
 * which is written as CSV text; folder and file pickers; opening documents; and debug dumps. The
 * pickers return nothing, so their results must arrive outside these calls.
 */
using System.Collections;

namespace AlveLia.Core.Services
{
    /// <summary>
    /// ファイル操作
    /// </summary>
    public interface IFileService
    {
        string GetSdFilesPath();
        string GetRamFilesPath();
        string GetAppProgramFilePath();
        void CreateAppProgramFile();
        void WriteAppProgramFile(string csvData);
        void InitAppProgramFile();
        void ShowFolderSelectDialog();
        void ShowFileSelectDialog();
        SortedList GetFileNameList(string folderPath);
        void OpenDocument(string filePath);
        void OpenDocumentHowToUse(string currentLocale);
        string GetCacheFolderPath();
        void CopyHowToUseFilesProjectToTablet();
        void CreateDebugFile(string fileName, byte[] bytes);
        string GetPackageName();
        string GetDefaultDocumentFolderPath();
    }
}

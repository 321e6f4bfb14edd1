/*
 * Android storage and document helpers. Paths are built under the first external files directory
 * of the primary volume. The bundled AppProgram CSV is created, rewritten or reset there, and the
 * how-to-use PDFs are copied from APK assets into the manual folder. Folder and PDF pickers are
 * started from the fragment in mainContainer, so their results return to that fragment. PDF
 * folders are listed, and PDFs are opened either through content URIs or through a FileProvider
 * URI for plain paths.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.DocumentFile.Provider;
using AndroidX.Fragment.App;
using FFImageLoading;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views.Fragments;
using AlveLia.Core.Models;
using AlveLia.Core.Services;
using AlveLia.Droid.Views.Main;

namespace AlveLia.Droid.Services
{
    internal class FileService : IFileService
    {
        /// <summary>
        /// Passed to StartActivityForResult; the hosting fragment tells the folder-picker result
        /// (1) from the file-picker result (2) by this code.
        /// </summary>
        public const int REQUEST_CODE_SELECT_DIR = 1;
        public const int REQUEST_CODE_SELECT_FILE = 2;
        public string GetSdFilesPath()
        {
            try
            {
                string sdPath = "";
                const string INTERNAL_STORAGE_PATH = "/storage/emulated/";
                // Holds one entry per storage volume. Index 0 is the primary volume and index 1,
                // if present, is a secondary volume.
                Java.IO.File[] dirPath = Android.App.Application.Context.GetExternalFilesDirs(null);
                // A second entry that is still under /storage/emulated/ is not treated as an SD
                // card. With only one volume the method returns "".
                if (dirPath.Length > 1 && !dirPath[1].Path.StartsWith(INTERNAL_STORAGE_PATH))
                {
                    sdPath = dirPath[1].Path;
                }
                return sdPath;
            }
            catch
            {
                return "";
            }
        }
        public string GetRamFilesPath()
        {
            try
            {
                string sdPath = "";
                const string INTERNAL_STORAGE_PATH = "/storage/emulated/";
                Java.IO.File[] dirPath = Android.App.Application.Context.GetExternalFilesDirs(null);
                // An exception here, for example a null entry for an unmounted volume, falls into
                // the catch and gives "".
                if (dirPath[0].Path.StartsWith(INTERNAL_STORAGE_PATH))
                {
                    return dirPath[0].Path;
                }

                return sdPath;
            }
            catch
            {
                return "";
            }
        }

        public string GetAppProgramFilePath()
        {
            try
            {
                // When GetRamFilesPath returns "", Path.Combine yields only the file name.
                return Path.Combine(GetRamFilesPath(), Core.Properties.Resources.FileAppProgram);
            }
            catch
            {
                return "";
            }
        }
        public void CreateAppProgramFile()
        {
            try
            {
                var path = GetAppProgramFilePath();
                // An existing file is left as it is, so edits written by WriteAppProgramFile
                // survive later calls. Only a missing file gets the embedded default.
                if (!File.Exists(path))
                {
                    var fileName = "AlveLia.Droid.res.AppProgram.csv";
                    var assembly = Assembly.GetExecutingAssembly();
                    using (Stream input = assembly.GetManifestResourceStream(fileName))
                    using (Stream output = File.Create(path))
                    {
                        input.CopyTo(output);
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void WriteAppProgramFile(string csvData)
        {
            try
            {
                var path = GetAppProgramFilePath();
                // File.CreateText truncates, so the whole file is replaced by csvData.
                using (StreamWriter writer = File.CreateText(path))
                {
                    writer.Write(csvData);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        public void InitAppProgramFile()
        {
            try
            {
                var path = GetAppProgramFilePath();
                // Deleting first forces CreateAppProgramFile to copy the embedded default again,
                // which restores the original contents.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                
                CreateAppProgramFile();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void ShowFolderSelectDialog()
        {
            var mvxAndroidCurrentTopActivity = Mvx.IoCProvider?.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = mvxAndroidCurrentTopActivity.Activity as MainContainerActivity;
            if (activity != null)
            {
                var fragmentManager = activity.SupportFragmentManager;
                var cnt = fragmentManager.FindFragmentById(Resource.Id.mainContainer);
                Intent intent = new Intent(Intent.ActionOpenDocumentTree);
                // Started from the fragment rather than the activity, so the chosen tree URI
                // arrives in that fragment's OnActivityResult. If no fragment is in mainContainer,
                // cnt is null.
                cnt.StartActivityForResult(intent, REQUEST_CODE_SELECT_DIR);
            }
        }

        public void ShowFileSelectDialog()
        {
            var mvxAndroidCurrentTopActivity = Mvx.IoCProvider?.Resolve<IMvxAndroidCurrentTopActivity>();
            var activity = mvxAndroidCurrentTopActivity.Activity as MainContainerActivity;
            if (activity != null)
            {
                var fragmentManager = activity.SupportFragmentManager;
                var cnt = fragmentManager.FindFragmentById(Resource.Id.mainContainer);
                Intent intent = new Intent(Intent.ActionOpenDocument);
                intent.SetType("application/pdf");
                cnt.StartActivityForResult(intent, REQUEST_CODE_SELECT_FILE);
            }
        }

        /// <summary>
        /// Turns a picker URI into a readable path by keeping the text after the last ':'. For
        /// example, "/tree/primary:Download/PDF" becomes "/Download/PDF", and "/tree/home:Sub/"
        /// becomes "/tree/:Documents/Sub", which then gives "/Documents/Sub". A path with no ':' is
        /// kept whole and gets a leading "/".
        /// </summary>
        public static string GetDisplayPath(Android.Net.Uri uri)
        {
            LogModel.WriteLog("uri.Path = " + uri.Path);
            var path = uri.Path;
            int index;
            var dirPath = "";

            if (path.Contains("home:"))
            {
                path = path.Replace("home:", ":Documents/");
                if (path.EndsWith("/"))
                {
                    path = path.Substring(0, path.Length - 1);
                }
            }

            index = path.LastIndexOf(":") + 1;
            dirPath = path.Substring(index, path.Length - index);
            dirPath = "/" + dirPath;

            LogModel.WriteLog("dirPath = " + dirPath);
            return dirPath;
        }

        public SortedList GetFileNameList(string folderPath)
        {
            // A "content:" string is a tree URI from the folder picker. Anything else is treated
            // as a file-system path.
            bool isContentFile = folderPath.StartsWith("content:");
            // Keys are file names and values are URI strings, so the list comes back sorted by
            // name.
            var fileEntries = new SortedList();

            try
            {
                if (isContentFile)
                {
                    Android.Net.Uri uri = Android.Net.Uri.Parse(folderPath);
                    DocumentFile contentFile = AndroidX.DocumentFile.Provider.DocumentFile.FromTreeUri(Android.App.Application.Context, uri);
                    var files = contentFile.ListFiles();
                    if (files != null)
                    {
                        foreach (var file in files)
                        {
                            var extension = Path.GetExtension(file.Name);
                            // ToLower makes the extension test case-insensitive, so ".PDF" also
                            // matches.
                            if (file.IsFile && extension.ToLower() == ".pdf")
                            {
                                // A second file with the same name makes Add throw. The empty
                                // catch below then returns the entries gathered so far.
                                fileEntries.Add(file.Name, file.Uri.ToString());
                            }
                        }
                    }
                }
                else
                {
                    Java.IO.File file = new Java.IO.File(folderPath);
                    DocumentFile nonContentFile = AndroidX.DocumentFile.Provider.DocumentFile.FromFile(file);
                    var files = nonContentFile.ListFiles();
                    if (files != null)
                    {
                        foreach (var documentFile in files)
                        {
                            var extension = Path.GetExtension(documentFile.Name);
                            if (documentFile.IsFile && extension.ToLower() == ".pdf")
                            {
                                fileEntries.Add(documentFile.Name, documentFile.Uri.ToString());
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return fileEntries;
        }

        public void OpenDocument(string filePath)
        {
            LogModel.WriteLog("filePath = " + filePath);
            try
            {
                bool isContentFile = filePath.StartsWith("content:");
                Android.Net.Uri uri;
                if (isContentFile)
                {
                    uri = Android.Net.Uri.Parse(filePath);
                }
                else
                {
                    uri = Android.Net.Uri.Parse(filePath);
                    // A plain path has to be wrapped as a content URI before another app can read
                    // it. The authority is the package name plus ".fileprovider", which must match
                    // a FileProvider declared by the app.
                    uri = AndroidX.Core.Content.FileProvider.GetUriForFile(
                        Android.App.Application.Context,
                        Android.App.Application.Context.PackageName + ".fileprovider",
                        new Java.IO.File(uri.Path));
                }

                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(uri, "application/pdf");
                // NewTask is needed because the activity is started from the application context,
                // not from an activity. GrantReadUriPermission lets the viewer read the URI.
                intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);

                Android.App.Application.Context.StartActivity(intent);
            }
            catch(ActivityNotFoundException e)
            {
                // Raised when no installed app handles PDFs. The error is only logged and nothing
                // is shown.
                LogModel.WriteLog("ActivityNotFoundException:" + e.Message);
            }
            catch (Exception e)
            {
                LogModel.WriteLog("Exception:" + e.ToString());
            }
        }

        public void OpenDocumentHowToUse(string currentLocale)
        {
            // Accepts both the Java locale form "ja_JP" that LocalizeService returns and the
            // "ja-JP" form. Every other locale, including plain "ja", gets the English manual.
            if (currentLocale.Equals("ja_JP") || currentLocale.Equals("ja-JP"))
            {
                var sourcePath = Core.Properties.Resources.FileHowToUseJaInTablet;
                var path = GetHowToUseFilePathInTablet(sourcePath);
                var dirPath = Path.GetDirectoryName(path);
                // Rebuilds the copied manual's path under the manual folder and opens it as a
                // plain path, so OpenDocument goes through FileProvider.
                OpenDocument(dirPath + "/" + sourcePath);
            }
            else
            {
                var sourcePath = Core.Properties.Resources.FileHowToUseEnInTablet;
                var path = GetHowToUseFilePathInTablet(sourcePath);
                var dirPath = Path.GetDirectoryName(path);
                OpenDocument(dirPath + "/" + sourcePath);
            }
        }

        public string GetCacheFolderPath()
        {
            return Android.App.Application.Context.CacheDir.AbsolutePath;
        }

        /// <summary>
        /// Copies the Japanese and English manuals from APK assets only when the target is missing,
        /// so later calls leave existing copies alone. File.Create does not create folders, so the
        /// manual folder must already exist.
        /// </summary>
        public void CopyHowToUseFilesProjectToTablet()
        {
            var destinationFileJa = Core.Properties.Resources.FileHowToUseJaInTablet;
            var dstSavePathJa = GetHowToUseFilePathInTablet(destinationFileJa);
            var fileExistedJa = File.Exists(dstSavePathJa);
            if (!fileExistedJa)
            {
                var sourceFileJa = Core.Properties.Resources.FileHowToUseJaInProject;
                var sourcePathJa = GetHowToUseFilePathInProject(sourceFileJa);

                CopyFileFromAssets(sourcePathJa, dstSavePathJa);
            }

            var destinationFileEn = Core.Properties.Resources.FileHowToUseEnInTablet;
            var dstSavePathEn = GetHowToUseFilePathInTablet(destinationFileEn);
            var fileExistedEn = File.Exists(dstSavePathEn);
            if (!fileExistedEn)
            {
                var sourceFileEn = Core.Properties.Resources.FileHowToUseEnInProject;
                var sourcePathEn = GetHowToUseFilePathInProject(sourceFileEn);

                CopyFileFromAssets(sourcePathEn, dstSavePathEn);
            }
        }

        private string GetHowToUseFilePathInTablet(string fileName)
        {
            // Resolves the registered IFileService instead of calling this instance, so the base
            // folder comes from whatever implementation is registered.
            return Path.Combine(Mvx.IoCProvider.Resolve<IFileService>().GetRamFilesPath(), Core.Properties.Resources.FolderManual, fileName);
        }

        private string GetHowToUseFilePathInProject(string fileName)
        {
            return Path.Combine(Core.Properties.Resources.FolderDocument, fileName);
        }

        private void CopyFileFromAssets(string sourcePath, string dstSavePath)
        {
            var manager = Android.App.Application.Context.Assets;
            try
            {
                using (Stream input = manager.Open(sourcePath))
                using (Stream output = File.Create(dstSavePath))
                {
                    input.CopyTo(output);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public void CreateDebugFile(string fileName, byte[] bytes)
        {
            try
            {
                var path = Path.Combine(GetRamFilesPath(), fileName);
                using (FileStream fs = File.Create(path))
                {
                    // Writes at most 9 MiB: 1024 × 1024 × 9 = 9,437,184 bytes. Anything past that
                    // in a longer array is dropped.
                    fs.Write(bytes, 0, Math.Min(bytes.Length, 1024 * 1024 * 9));
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        public string GetPackageName()
        {
            return Android.App.Application.Context.PackageName;
        }

        public string GetDefaultDocumentFolderPath()
        {
            // If GetRamFilesPath returns "", this gives "/document".
            var path = GetRamFilesPath() + "/document";
            return path;
        }
    }
}

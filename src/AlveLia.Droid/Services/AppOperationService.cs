/*
 * Gives shared code access to process and package details. Exit kills the app's own process. Both
 * version getters look up the installed package for the application context's package name, with
 * no extra flags, and read its version fields.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.Content.PM;
using AlveLia.Core.Services;

namespace AlveLia.Droid.Services
{
    class AppOperationService : IAppOperationService
    {
        /// <summary>
        /// アプリケーションを終了する
        /// </summary>
        public void Exit()
        {
            Process.KillProcess(Process.MyPid());
        }

        /// <summary>
        /// アプリケーションのバージョン文字列を取得する
        /// </summary>
        /// <returns>アプリケーションのバージョン文字列</returns>
        public string GetVersionName()
        {
            string version;
            PackageInfo pkg = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
            version = pkg.VersionName;

            return version;
        }

        /// <summary>
        /// アプリケーションのバージョンコードを取得する
        /// </summary>
        /// <returns>アプリケーションのバージョンコード</returns>
        public long GetVersionCode()
        {
            //インストールされたパッケージの情報を取得する
            PackageInfo pkg = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0);
            //バージョンコードを取得
            long versionCode = PackageInfoCompat.GetLongVersionCode(pkg);

            // versionCode comes from PackageInfoCompat, which reads the long code on newer
            // platforms and the int code on older ones, so callers always get a long.
            return versionCode;
        }
    }
}

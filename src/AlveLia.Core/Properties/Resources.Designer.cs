using System.Globalization;
using System.Resources;

namespace AlveLia.Core.Properties
{
    /// <summary>
    /// Resources.resx の文字列 (PublicResXFileCodeGenerator 相当)
    /// </summary>
    public class Resources
    {
        static ResourceManager resourceManager;

        public static ResourceManager ResourceManager => resourceManager ??= new ResourceManager("AlveLia.Core.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        public static string TaStr0050 => ResourceManager.GetString("TaStr0050", Culture);
        public static string TaStr0053 => ResourceManager.GetString("TaStr0053", Culture);
        public static string TaStr0056 => ResourceManager.GetString("TaStr0056", Culture);
        public static string TaStr0057 => ResourceManager.GetString("TaStr0057", Culture);
        public static string TaStr0058 => ResourceManager.GetString("TaStr0058", Culture);
        public static string TaStr0174 => ResourceManager.GetString("TaStr0174", Culture);
        public static string TaStr0175 => ResourceManager.GetString("TaStr0175", Culture);
        public static string TaStr0176 => ResourceManager.GetString("TaStr0176", Culture);
        public static string TaStr0179 => ResourceManager.GetString("TaStr0179", Culture);
        public static string TaStr0195 => ResourceManager.GetString("TaStr0195", Culture);
        public static string TaStr0196 => ResourceManager.GetString("TaStr0196", Culture);
        public static string TaStr0197 => ResourceManager.GetString("TaStr0197", Culture);
        public static string TaStr0200 => ResourceManager.GetString("TaStr0200", Culture);
        public static string TaStr0323 => ResourceManager.GetString("TaStr0323", Culture);
        public static string TaStr0691 => ResourceManager.GetString("TaStr0691", Culture);
        public static string ConfirmTitleEntry => ResourceManager.GetString("ConfirmTitleEntry", Culture);
        public static string ConfirmTitleRead => ResourceManager.GetString("ConfirmTitleRead", Culture);
        public static string FolderFAQ => ResourceManager.GetString("FolderFAQ", Culture);
        public static string FileFAQ => ResourceManager.GetString("FileFAQ", Culture);
        public static string FolderDocument => ResourceManager.GetString("FolderDocument", Culture);
        public static string FolderImport => ResourceManager.GetString("FolderImport", Culture);
        public static string FolderManual => ResourceManager.GetString("FolderManual", Culture);
        public static string FileHowToUseJaInProject => ResourceManager.GetString("FileHowToUseJaInProject", Culture);
        public static string FileHowToUseEnInProject => ResourceManager.GetString("FileHowToUseEnInProject", Culture);
        public static string FileHowToUseJaInTablet => ResourceManager.GetString("FileHowToUseJaInTablet", Culture);
        public static string FileHowToUseEnInTablet => ResourceManager.GetString("FileHowToUseEnInTablet", Culture);
        public static string FileAppProgram => ResourceManager.GetString("FileAppProgram", Culture);
        public static string Ok => ResourceManager.GetString("Ok", Culture);
        public static string Cancel => ResourceManager.GetString("Cancel", Culture);
        public static string HomeConfirm => ResourceManager.GetString("HomeConfirm", Culture);
        public static string NotConnectedTitle => ResourceManager.GetString("NotConnectedTitle", Culture);
        public static string NotConnectedMessage => ResourceManager.GetString("NotConnectedMessage", Culture);
        public static string ConnectErrorTitle => ResourceManager.GetString("ConnectErrorTitle", Culture);
        public static string ConnectErrorMessage => ResourceManager.GetString("ConnectErrorMessage", Culture);
        public static string RestoreTitle => ResourceManager.GetString("RestoreTitle", Culture);
        public static string RestoreMessage => ResourceManager.GetString("RestoreMessage", Culture);
        public static string EditLabelTitle => ResourceManager.GetString("EditLabelTitle", Culture);
        public static string NupTitle => ResourceManager.GetString("NupTitle", Culture);
        public static string NupItems => ResourceManager.GetString("NupItems", Culture);
        public static string AreaDeleted => ResourceManager.GetString("AreaDeleted", Culture);
        public static string Undo => ResourceManager.GetString("Undo", Culture);
        public static string Failed => ResourceManager.GetString("Failed", Culture);
        public static string LicenceText => ResourceManager.GetString("LicenceText", Culture);
        public static string Continuous => ResourceManager.GetString("Continuous", Culture);
        public static string TapeSorter => ResourceManager.GetString("TapeSorter", Culture);
        public static string PaperSorter => ResourceManager.GetString("PaperSorter", Culture);
    }
}

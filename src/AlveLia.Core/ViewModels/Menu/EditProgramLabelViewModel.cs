/*
 * Lists the program entries read from the app program file and lets the user rename one. A
 * confirmed edit changes that entry in place and rewrites the whole list as CSV.
 */
using System.Collections.Generic;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Menu
{
    /// <summary>
    /// プログラムラベル編集
    /// </summary>
    public class EditProgramLabelViewModel : BaseViewModel
    {
        /// <summary>
        /// Loaded when the view model is created; edits change these objects, and SaveData
        /// serializes them.
        /// </summary>
        public List<ProgramCell> Programs { get; } = ProgramCell.Load(Get<IFileService>().GetAppProgramFilePath());

        /// <summary>
        /// タップしたラベルを編集
        /// </summary>
        public IMvxCommand<ProgramCell> EditCommand => new MvxCommand<ProgramCell>(cell =>
        {
            Once<DialogTextEditMessage>(m =>
            {
                if (m.IsConfirm)
                {
                    cell.Label = m.Text;
                    SaveData();
                }
            });
            // The dialog is given 20 as its maximum word count for the label.
            Get<IDialogService>().ShowTextEditDialog(Resources.EditLabelTitle, cell.Label, 20, new DialogTextEditMessage(this));
        });

        /// <summary>
        /// アプリプログラムファイルに書く
        /// </summary>
        public void SaveData() => Get<IFileService>().WriteAppProgramFile(ProgramCell.ToCsv(Programs));
    }
}

/*
 * Program list for program print: picking a cell stores it as Setting.Program and publishes the
 * PopBackStackMessage that the print container handles.
 */
using System.Collections.Generic;
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Services;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print.PrintProgramMenu
{
    /// <summary>
    /// プログラム一覧: 選んだプログラムで印刷設定へ戻る
    /// </summary>
    public class ProgramRegistListViewModel : BaseViewModel<ViewId>
    {
        public ViewId ViewId { get; private set; }
        public List<ProgramCell> Programs { get; } = ProgramCell.Load(Get<IFileService>().GetAppProgramFilePath());

        public IMvxCommand<ProgramCell> SelectCommand => new MvxCommand<ProgramCell>(cell =>
        {
            Setting.Program = cell;
            Messenger.Publish(new PopBackStackMessage(this, ViewId.ProgramPrintSetting));
        });

        public override void Prepare(ViewId parameter)
        {
            ViewId = parameter;
            // Highlights the cell whose No equals the stored program's No and marks every other
            // cell as not selected.
            Programs.ForEach(c => c.State = c.No == Setting.Program?.No ? ProgramCell.CellState.Light : ProgramCell.CellState.NotSelected);
        }
    }
}

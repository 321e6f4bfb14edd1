/*
 * One row of a CSV program file with No, Label, Copies and Sets. The row has a bindable label and
 * cell state, and static helpers read a list from a file and write a list back to CSV text with
 * its header.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.ViewModels;

namespace AlveLia.Core.Models
{
    /// <summary>
    /// アプリプログラムファイルの1プログラム(CSV: No,Label,Copies,Sets)
    /// </summary>
    public class ProgramCell : MvxNotifyPropertyChanged
    {
        /// <summary>
        /// セルの表示状態(CustomTextView)
        /// </summary>
        public enum CellState { NotSelected, NotSelectedBevel, NotSelectedEnvelope, Dark, Light, Disabled, Left, Right }

        const string Header = "No,Label,Copies,Sets";
        string _label;
        CellState _state;

        public int No { get; set; }
        public string Label { get => _label; set => SetProperty(ref _label, value); }
        public int Copies { get; set; }
        public int Sets { get; set; }
        public CellState State { get => _state; set => SetProperty(ref _state, value); }

        /// <summary>
        /// 表示名
        /// </summary>
        public string Text => $"{No}  {Label}  {Copies} x {Sets}";

        /// <summary>
        /// ファイルから読む
        /// </summary>
        public static List<ProgramCell> Load(string path) => File.ReadAllLines(path).Skip(1).Where(l => l.Contains(','))
            .Select(l => l.Split(','))
            .Select(c => new ProgramCell { No = int.Parse(c[0]), Label = c[1], Copies = int.Parse(c[2]), Sets = int.Parse(c[3]) }).ToList();

        /// <summary>
        /// CSVにする
        /// </summary>
        public static string ToCsv(IEnumerable<ProgramCell> cells)
            => string.Join("\n", cells.Select(c => $"{c.No},{c.Label.Replace(",", " ")},{c.Copies},{c.Sets}").Prepend(Header)) + "\n";
    }
}

/*
 * Bindable print option models. One is an on/off switch whose command flips its state and then
 * runs an optional callback. The other is a program group that toggles its menu, closes the menu
 * before running the program print callback, and holds tape sorter and paper sorter switches.
 */
using System;
using AlveLia.Core.Properties;
using MvvmCross.Commands;
using MvvmCross.ViewModels;

namespace AlveLia.Core.Models
{
    /// <summary>
    /// ON/OFFの印刷設定とその切り替えコマンド
    /// </summary>
    public class SwitchItem : MvxNotifyPropertyChanged
    {
        bool _isOn;

        public SwitchItem(string name, Action toggled = null)
        {
            Name = name;
            // The state flips before the callback runs, so toggled sees the new IsOn value.
            Command = new MvxCommand(() =>
            {
                IsOn = !IsOn;
                toggled?.Invoke();
            });
        }

        public string Name { get; }
        public bool IsOn { get => _isOn; set => SetProperty(ref _isOn, value); }
        public IMvxCommand Command { get; }
    }

    /// <summary>
    /// プログラムメニューと仕分け設定
    /// </summary>
    public class PrintProgram : MvxNotifyPropertyChanged
    {
        bool _isVisibleProgramMenu;
        string _label;

        /// <summary>
        /// programPrint isn't checked for null; a null callback throws when the command executes.
        /// </summary>
        public PrintProgram(Action programPrint)
        {
            MenuCommand = new MvxCommand(() => IsVisibleProgramMenu = !IsVisibleProgramMenu);
            // The menu is hidden before programPrint runs, so the callback starts with the menu
            // closed.
            ProgramPrintCommand = new MvxCommand(() =>
            {
                IsVisibleProgramMenu = false;
                programPrint();
            });
        }

        public bool IsVisibleProgramMenu { get => _isVisibleProgramMenu; set => SetProperty(ref _isVisibleProgramMenu, value); }

        /// <summary>
        /// 選択中のプログラム名
        /// </summary>
        public string Label { get => _label; set => SetProperty(ref _label, value); }
        /// <summary>
        /// Each program owns its own two switches, which start off and take their names from the
        /// resources.
        /// </summary>
        public SwitchItem TapeSorter { get; } = new SwitchItem(Resources.TapeSorter);
        public SwitchItem PaperSorter { get; } = new SwitchItem(Resources.PaperSorter);
        public IMvxCommand MenuCommand { get; }
        public IMvxCommand ProgramPrintCommand { get; }
    }
}

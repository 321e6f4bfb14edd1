/*
 * Side settings panel of the print container, opened with the container as its parameter. It
 * registers itself in the container's Bind, so the container can close it when continuous printing
 * is turned off. The n-up choice is read from and written to the container.
 */
using AlveLia.Core.Messages;
using AlveLia.Core.Models;
using AlveLia.Core.Properties;
using AlveLia.Core.Services;
using MvvmCross.Commands;

namespace AlveLia.Core.ViewModels.Print
{
    /// <summary>
    /// 右側の設定画面: 割り付けと連続
    /// </summary>
    public class BindViewModel : BaseViewModel<PrintContainerViewModel>
    {
        public PrintContainerViewModel Container { get; private set; }
        public ViewId ViewId => ViewId.Nup;
        public SwitchItem Continuos => Container.Continuos;

        /// <summary>
        /// 割り付けを選ぶ
        /// </summary>
        public IMvxCommand NupCommand => new MvxCommand(() =>
        {
            Once<DialogCompleteMessage>(m =>
            {
                // The Id check ignores completions from other single-choice dialogs that reach
                // this handler.
                if (m.Info.IsOk && m.Info.Id == DialogId.Nup)
                {
                    Container.NupIndex = m.Info.Index;
                }
            });
            Get<IDialogService>().ShowSingleChoiceDialog(Resources.NupTitle, Resources.Ok, Resources.Cancel, Resources.NupItems.Split(','), Container.NupIndex, DialogId.Nup);
        });

        public override void Prepare(PrintContainerViewModel parameter)
        {
            Container = parameter;
            Container.Bind = this;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // Cleared only while still registered, so a newer panel that replaced this one keeps
            // its registration.
            if (Container.Bind == this)
            {
                Container.Bind = null;
            }
            base.ViewDestroy(viewFinishing);
        }
    }
}

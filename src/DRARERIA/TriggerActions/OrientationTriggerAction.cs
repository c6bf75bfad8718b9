/*
 * Trigger action that, when fired for a ContentView, forwards the event to the assigned view
 * model's OrientationChanged and ignores the sender.
 */
using DRARERIA.ViewModels.Controls.Interfaces;
using Xamarin.Forms;

namespace DRARERIA.TriggerActions
{
    public class OrientationTriggerAction : TriggerAction<ContentView>
    {

        private IOSTopBarControlInterface _controlViewModel { get; set; }

        public IOSTopBarControlInterface ControlViewModel {
            get
            {
                return _controlViewModel;
            }
            set
            {
                this._controlViewModel = value;
            }
        }

        protected override void Invoke(ContentView sender)
        {

            try
            {
                // An unset ControlViewModel, or any exception thrown by the handler, is caught and
                // discarded, so the trigger then does nothing.
                this.ControlViewModel.OrientationChanged();
            }
            catch (System.Exception ex)
            {

            }
        }

    }
}

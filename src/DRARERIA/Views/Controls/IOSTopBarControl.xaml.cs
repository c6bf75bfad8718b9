/*
 * Code-behind for a reusable view whose layout comes entirely from its paired XAML markup.
 */
using DRARERIA.ViewModels.Controls;
using DRARERIA.TriggerActions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRARERIA.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IOSTopBarControl : ContentView
    {
        public IOSTopBarControl()
        {
            // Builds the child controls declared in the XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}

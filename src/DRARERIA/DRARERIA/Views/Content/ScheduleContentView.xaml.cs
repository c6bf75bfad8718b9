/*
 * Code-behind for a XAML content view whose markup is compiled at build time.
 */
using DRARERIA.ViewModels.Content;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

//XAML Compilation.

namespace DRARERIA.Views.Content
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleContentView : ContentView
    {
        public ScheduleContentView()
        {
            // Builds the markup's visual tree, so later constructor code can use its elements.
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a view whose layout is declared in XAML, which is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DRARERIA.ViewModels.Content;

namespace DRARERIA.Views.Content
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapContentView : ContentView
    {
        public MapContentView()
        {
            // Builds the XAML-declared elements; named elements are null until this runs.
            InitializeComponent();
        }
    }
}

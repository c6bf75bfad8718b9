/*
 * Code-behind for a XAML page compiled at build time, whose constructor only loads the page's
 * markup.
 */
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DRARERIA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainView : ContentPage
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}

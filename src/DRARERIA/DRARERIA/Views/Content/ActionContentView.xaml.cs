/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DRARERIA;
using DRARERIA.ViewModels.Content;

namespace DRARERIA.Views.Content
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActionContentView : ContentView
	{
		public ActionContentView ()
		{
			// Builds the XAML-declared layout; any x:Name fields stay null until this call runs.
			InitializeComponent();
		}
	}
}

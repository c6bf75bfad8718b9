/*
 * Gives a Grid a short press-style pulse. Whenever the grid's BackgroundColor property changes and
 * the bound TextColor equals the TextDark application resource, the grid shrinks to 70% in 50 ms,
 * pauses 40 ms and springs back to full size.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DRARERIA.Behaviors
{
    public class GridTextColorChangeAnimationBehavior : Behavior<Grid>
    {
        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(GridTextColorChangeAnimationBehavior), Color.Default);

        protected override void OnAttachedTo(Grid bindable)
        {
            bindable.PropertyChanged += Bindable_PropertyChanged;
        }

        /// <summary>
        /// Because the handler is async void, the pulse keeps running after the event returns, and
        /// rapid changes can start animations that overlap. The cast requires the TextDark resource
        /// to exist and to be a Color.
        /// </summary>
        private async void Bindable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "BackgroundColor")
            {
                Grid gridSection = sender as Grid;

                if(TextColor == (Color)Application.Current.Resources["TextDark"])
                {

                    await gridSection.ScaleTo(0.70, 50, Easing.SpringOut);
                    await Task.Delay(40);
                    await gridSection.ScaleTo(1.0, 50, Easing.SpringOut);
                }
            }
        }

        protected override void OnDetachingFrom(Grid bindable)
        {
            bindable.PropertyChanged -= Bindable_PropertyChanged;
        }
    }
}

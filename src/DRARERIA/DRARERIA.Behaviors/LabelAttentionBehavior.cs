/*
 * Draws attention to a Frame when the bound view model raises PropertyChanged for
 * TriggerOnShowDetails. The frame collapses to zero scale in 50 ms, waits 50 ms, then grows back
 * to full size over 250 ms. The subscription is made on the view model, not on the Label the
 * behavior is attached to.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;
using System.Threading.Tasks;

namespace DRARERIA.Behaviors
{
    public class LabelAttentionBehavior : Behavior<Label>
    {
        public ObservableObject aViewModel
        {
            get { return (ObservableObject)GetValue(aViewModelProperty); }
            set { SetValue(aViewModelProperty, value); }
        }

        public static readonly BindableProperty aViewModelProperty = BindableProperty.Create(nameof(aViewModel), typeof(ObservableObject), typeof(LabelAttentionBehavior));

        public Frame Frame
        {
            get { return (Frame)GetValue(FrameProperty); }
            set { SetValue(FrameProperty, value); }
        }

        public static readonly BindableProperty FrameProperty = BindableProperty.Create(nameof(Frame), typeof(Frame), typeof(LabelAttentionBehavior));

        protected override void OnAttachedTo(Label bindable)
        {
            // aViewModel must already be bound when the behavior attaches, because it is
            // dereferenced here, and Frame must be set before the trigger fires. Detaching
            // unsubscribes from the same object.
            aViewModel.PropertyChanged += AViewModel_PropertyChanged;
        }

        private async void AViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "TriggerOnShowDetails")
            {
                await Frame.ScaleTo(0, 50, Easing.Linear);
                await Task.Delay(50);
                await Frame.ScaleTo(1, 250, Easing.CubicOut);
            }
        }


        protected override void OnDetachingFrom(Label bindable)
        {
            aViewModel.PropertyChanged -= AViewModel_PropertyChanged;
        }
    }


}

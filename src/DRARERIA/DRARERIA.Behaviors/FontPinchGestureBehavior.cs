/*
 * Pinch-to-zoom for a StackLayout. Attaching adds one PinchGestureRecognizer and resets scale,
 * translation and anchor, and the update handler then grows or shrinks the layout's Scale as the
 * pinch runs. During the pinch the scale may overshoot to anywhere between 0.85 and 4.6. When the
 * gesture completes, it springs back into the 1.0 to 4.0 range over 250 ms.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DRARERIA.Behaviors
{
    public class FontPinchGestureBehavior : Behavior<StackLayout>
    {
        PinchGestureRecognizer pgr = new PinchGestureRecognizer();

        const double MIN_SCALE = 1.0;
        const double MAX_SCALE = 4.0;
        const double OVERSHOOT = 0.15;

        double StartScale;
        double LastScale;
        double StartX;
        double StartY;

        protected override void OnAttachedTo(StackLayout bindable)
        {
            pgr.PinchUpdated += Pgr_PinchUpdated;
            bindable.GestureRecognizers.Add(pgr);

            bindable.Scale = MIN_SCALE;
            bindable.TranslationX = bindable.TranslationY = 0;
            bindable.AnchorY = bindable.AnchorX = 0.5;
        }

        void Pgr_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            StackLayout sender_StackLayout = sender as StackLayout;

            if(sender_StackLayout != null)
            {
                switch (e.Status)
                {
                    case GestureStatus.Started:
                        // LastScale keeps the previous pinch factor so later updates can reject
                        // sudden jumps, and anchoring at the pinch origin makes the zoom centre on
                        // the fingers.
                        LastScale = e.Scale;
                        StartScale = sender_StackLayout.Scale;
                        sender_StackLayout.AnchorX = e.ScaleOrigin.X;
                        sender_StackLayout.AnchorY = e.ScaleOrigin.Y;
                        break;
                    case GestureStatus.Running:
                        if (e.Scale < 0)
                            break;

                        // An update is dropped when it differs from the previous factor by more
                        // than 30% of that factor; for example, LastScale 1.0 and e.Scale 1.4 give
                        // a difference of 0.4, which exceeds 0.3.
                        if (Math.Abs(LastScale - e.Scale) > ((LastScale * 1.3) - LastScale))
                            break;

                        LastScale = e.Scale;

                        // Example: Scale 2.0, StartScale 2.0 and e.Scale 1.05 give 2.0 + 0.05
                        // times 2.0 = 2.1.
                        double currentScale = sender_StackLayout.Scale + ((e.Scale - 1) * StartScale);
                        sender_StackLayout.Scale = currentScale.Clamp(MIN_SCALE - OVERSHOOT, 4.6);
                        break;
                    case GestureStatus.Completed:
                        if (sender_StackLayout.Scale > MAX_SCALE)
                            sender_StackLayout.ScaleTo(MAX_SCALE, 250, Easing.SpringOut);
                        else if (sender_StackLayout.Scale < MIN_SCALE)
                            sender_StackLayout.ScaleTo(MIN_SCALE, 250, Easing.SpringOut);
                    break;
                }
            }
        }


        protected override void OnDetachingFrom(StackLayout bindable)
        {
            pgr.PinchUpdated -= Pgr_PinchUpdated;
            bindable.GestureRecognizers.Remove(pgr);
        }
    }
}

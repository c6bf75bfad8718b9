// Stand-in for Xamarin.Forms' gestures, behaviors and triggers. The host (or a test) taps and
// pinches a view through SendTapped and SendPinch, as the platform's renderers would.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public class GestureRecognizer : Element
    {
    }

    public class TapGestureRecognizer : GestureRecognizer
    {
        public ICommand Command { get => Get<ICommand>(); set => Set(value); }
        public object CommandParameter { get => Get<object>(); set => Set(value); }

        public event EventHandler Tapped;

        public void SendTapped(View sender)
        {
            // Handlers get EventArgs.Empty here; Xamarin.Forms passes TappedEventArgs holding
            // CommandParameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
            if (Command != null && Command.CanExecute(CommandParameter))
                Command.Execute(CommandParameter);
        }
    }

    public enum GestureStatus { Started, Running, Completed, Canceled }

    public class PinchGestureUpdatedEventArgs : EventArgs
    {
        public PinchGestureUpdatedEventArgs(GestureStatus status, double scale, Point origin)
        {
            Status = status;
            Scale = scale;
            ScaleOrigin = origin;
        }

        public GestureStatus Status { get; }
        public double Scale { get; }
        public Point ScaleOrigin { get; }
    }

    public class PinchGestureRecognizer : GestureRecognizer
    {
        public event EventHandler<PinchGestureUpdatedEventArgs> PinchUpdated;

        public void SendPinch(View sender, GestureStatus status, double scale, Point origin)
        {
            PinchUpdated?.Invoke(sender, new PinchGestureUpdatedEventArgs(status, scale, origin));
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal abstract void AttachTo(BindableObject bindable);
        internal abstract void DetachFrom(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void AttachTo(BindableObject bindable) { OnAttachedTo((T)bindable); }
        internal override void DetachFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); }

        protected virtual void OnAttachedTo(T bindable) { }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public abstract class TriggerBase : BindableObject
    {
        internal abstract void AttachTo(VisualElement element);
    }

    /// <summary>Invokes its actions with the element each time the element raises the named event.</summary>
    [ContentProperty("Actions")]
    public class EventTrigger : TriggerBase
    {
        public string Event { get; set; }
        public IList<TriggerAction> Actions { get; } = new List<TriggerAction>();

        internal override void AttachTo(VisualElement element)
        {
            var info = element.GetType().GetEvent(Event) ?? throw new XamlParseException("No event '" + Event + "' on " + element.GetType().Name);
            // Only events typed EventHandler accept this handler, so AddEventHandler throws for
            // others such as EventHandler<T>; Xamarin.Forms builds a delegate that fits the
            // event's type.
            info.AddEventHandler(element, new EventHandler((sender, e) =>
            {
                foreach (var action in Actions)
                    action.DoInvoke(element);
            }));
        }
    }

    public abstract class TriggerAction
    {
        internal abstract void DoInvoke(object sender);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : BindableObject
    {
        internal override void DoInvoke(object sender) { Invoke((T)sender); }

        protected abstract void Invoke(T sender);
    }
}

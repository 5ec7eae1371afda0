// Stand-in for Xamarin.Forms (gesture recognizers), written from the program's callers. A host raises them with SendTapped and SendPan.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer : INotifyPropertyChanged
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public class TappedEventArgs : EventArgs
    {
        public TappedEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer), null);
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);

        public TapGestureRecognizer()
        {
        }

        public TapGestureRecognizer(Action<View> tappedCallback)
        {
            Tapped += (s, e) => tappedCallback((View)s);
        }

        public event EventHandler Tapped;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public int NumberOfTapsRequired
        {
            get { return (int)GetValue(NumberOfTapsRequiredProperty); }
            set { SetValue(NumberOfTapsRequiredProperty, value); }
        }

        /// <summary>What a tap on the view does: the command if it can execute, then Tapped with the view as sender.</summary>
        public void SendTapped(View sender)
        {
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
            Tapped?.Invoke(sender, new TappedEventArgs(CommandParameter));
        }
    }

    public class PanUpdatedEventArgs : EventArgs
    {
        public PanUpdatedEventArgs(GestureStatus type, int gestureId, double totalx, double totaly)
        {
            StatusType = type;
            GestureId = gestureId;
            TotalX = totalx;
            TotalY = totaly;
        }

        public PanUpdatedEventArgs(GestureStatus type, int gestureId) : this(type, gestureId, 0, 0)
        {
        }

        public GestureStatus StatusType { get; }
        public int GestureId { get; }
        public double TotalX { get; }
        public double TotalY { get; }
    }

    public class PanGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty TouchPointsProperty = BindableProperty.Create(nameof(TouchPoints), typeof(int), typeof(PanGestureRecognizer), 1);

        public event EventHandler<PanUpdatedEventArgs> PanUpdated;

        public int TouchPoints
        {
            get { return (int)GetValue(TouchPointsProperty); }
            set { SetValue(TouchPointsProperty, value); }
        }

        /// <summary>Raises one step of a pan on the view.</summary>
        public void SendPan(View sender, double totalX, double totalY, GestureStatus status, int gestureId = 1)
        {
            // The caller supplies the status, the gesture id and the totals, and they are raised
            // unchanged. Xamarin.Forms raises pan steps through separate started, running,
            // completed and canceled calls, each of which sets the status itself.
            PanUpdated?.Invoke(sender, new PanUpdatedEventArgs(status, gestureId, totalX, totalY));
        }
    }
}

/*
 * Declares routing effects that each platform resolves by name, plus two attached properties that
 * let XAML bind a command to a list-item tap or to a view tap. Each attached property hooks its
 * event or gesture when Command is set and reads the current command on every tap. Later changes
 * to Command or CommandParameter therefore take effect without hooking again.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Acquisition.Effects
{
    // The native halves of these effects belong to the phone platforms.
    public class NoBorderEntryEffect : RoutingEffect
    {
        /// <summary>
        /// The string must match the name the platform effect is exported under, or the effect
        /// resolves to nothing.
        /// </summary>
        public NoBorderEntryEffect() : base("Acquisition.NoBorderEntryEffect") { }
    }

    public class NoPaddingEntryEffect : RoutingEffect
    {
        public NoPaddingEntryEffect() : base("Acquisition.NoPaddingEntryEffect") { }
    }

    public class DatePickerEntryEffect : RoutingEffect
    {
        public DatePickerEntryEffect() : base("Acquisition.DatePickerEntryEffect") { }

        /// <summary>
        /// A plain property, not a bindable one, so changing it raises no notification.
        /// </summary>
        public double FontSize { get; set; }
    }

    /// <summary>Runs Command with the tapped item of a ListView.</summary>
    public static class ListViewItemTappedAttached
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached(
            "Command", typeof(ICommand), typeof(ListViewItemTappedAttached), null, propertyChanged: OnCommandChanged);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        static void OnCommandChanged(BindableObject view, object oldValue, object newValue)
        {
            if (view is ListView listView)
            {
                // Unsubscribing first keeps one handler attached when Command is set again, so a
                // tap runs the command once.
                listView.ItemTapped -= OnItemTapped;
                listView.ItemTapped += OnItemTapped;
            }
        }

        static void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The command is read at tap time, so a rebound Command is used without resubscribing;
            // the tapped item is its parameter.
            var command = GetCommand((BindableObject)sender);
            if (command != null && command.CanExecute(e.Item))
                command.Execute(e.Item);
        }
    }

    /// <summary>Runs Command with CommandParameter when the view is tapped.</summary>
    public static class TappedGestureAttached
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.CreateAttached(
            "Command", typeof(ICommand), typeof(TappedGestureAttached), null, propertyChanged: OnCommandChanged);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.CreateAttached(
            "CommandParameter", typeof(object), typeof(TappedGestureAttached), null);

        public static ICommand GetCommand(BindableObject view) => (ICommand)view.GetValue(CommandProperty);

        public static void SetCommand(BindableObject view, ICommand value) => view.SetValue(CommandProperty, value);

        public static object GetCommandParameter(BindableObject view) => view.GetValue(CommandParameterProperty);

        public static void SetCommandParameter(BindableObject view, object value) => view.SetValue(CommandParameterProperty, value);

        static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only the first set from null adds a recognizer; later changes reuse it, since it
            // reads Command at tap time.
            if (!(bindable is View view) || oldValue != null)
                return;
            view.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    var command = GetCommand(view);
                    // CommandParameter is read on each tap, so it can be set before or after
                    // Command.
                    var parameter = GetCommandParameter(view);
                    if (command != null && command.CanExecute(parameter))
                        command.Execute(parameter);
                }),
            });
        }
    }
}

// Stand-in for the two assemblies of the Expression Blend SDK that src/MainWindow.xaml names,
// System.Windows.Interactivity (prefix i:) and Microsoft.Expression.Interactions (prefix ei:),
// which no registry here serves. It holds only what the window uses: Interaction.Triggers,
// EventTrigger and ControlStoryboardAction.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactions", "Microsoft.Expression.Interactivity.Media")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the attached collection of triggers of an element.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name than Triggers, so that the XAML loader reaches the
        // collection through GetTriggers.
        static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("TriggerCollection", typeof(TriggerCollection), typeof(Interaction));

        // The collection is made on the first get and tied to the element.
        public static TriggerCollection GetTriggers(FrameworkElement element)
        {
            TriggerCollection triggers = (TriggerCollection)element.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(element);
                element.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public sealed class TriggerCollection : Collection<EventTrigger>
    {
        readonly FrameworkElement element;

        internal TriggerCollection(FrameworkElement element)
        {
            this.element = element;
        }

        protected override void InsertItem(int index, EventTrigger item)
        {
            base.InsertItem(index, item);
            item.Attach(element);
        }
    }

    /// <summary>
    /// Invokes its actions each time the named event of its element fires.
    /// </summary>
    [ContentProperty("Actions")]
    public sealed class EventTrigger
    {
        FrameworkElement element;
        string eventName;

        public string EventName
        {
            get { return eventName; }
            set
            {
                eventName = value;
                Subscribe();
            }
        }

        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        internal void Attach(FrameworkElement element)
        {
            this.element = element;
            Subscribe();
        }

        // Subscribes once both the element and the event name are known, by reflection, so any
        // event of the element serves.
        void Subscribe()
        {
            if (element == null || eventName == null) return;
            EventInfo evento = element.GetType().GetEvent(eventName);
            MethodInfo handler = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            evento.AddEventHandler(element, Delegate.CreateDelegate(evento.EventHandlerType, this, handler));
        }

        void OnEvent(object sender, EventArgs e)
        {
            foreach (TriggerAction action in Actions) action.Invoke(element);
        }
    }

    public abstract class TriggerAction
    {
        internal abstract void Invoke(FrameworkElement element);
    }
}

namespace Microsoft.Expression.Interactivity.Media
{
    using System.Windows.Interactivity;

    /// <summary>
    /// Begins its storyboard with the trigger's element as containing object, so that
    /// Storyboard.TargetName resolves among the names of the element's window.
    /// </summary>
    public sealed class ControlStoryboardAction : TriggerAction
    {
        public Storyboard Storyboard { get; set; }

        internal override void Invoke(FrameworkElement element)
        {
            if (Storyboard != null) Storyboard.Begin(element);
        }
    }
}

/*
 * Defines the generic choice-list items for the analysis configuration and the fiber arrangement
 * item built on them. Each item holds a label-to-value map in Choices and a typed current value.
 * The string Value and the typed TypedValue both resolve through that map. GetViewModel turns the
 * map into choice view models and marks the current label as selected. The fiber arrangement item
 * switches between two shared static maps according to the connector sub type, and it tags each
 * choice with an image name and an optional note.
 */
using System.Collections.Generic;
using System.Linq;
using Ralsanex.Fip.Models;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.TestConfigurations
{
    using Ralsanex.Fip.Resources.Properties.Fip;

    public class AnalysisConfigurationFiberArrangementViewModel : AnalysisConfigurationItem<FiberArrangement>
    {
        /// <summary>
        /// Both maps are built once in the static constructor and shared by every instance, because
        /// SetChoices assigns the same reference to Choices.
        /// </summary>
        public static Dictionary<string, FiberArrangement> MpoMtpChoices { private set; get; }
        public static Dictionary<string, FiberArrangement> OtherChoices { private set; get; }
        static AnalysisConfigurationFiberArrangementViewModel()
        {
            // Eleven arrangements keyed by GetName; OtherChoices below holds Flat alone.
            MpoMtpChoices = new Dictionary<string, FiberArrangement>
            {
                {FiberArrangement.FlatCsk.GetName(), FiberArrangement.FlatCsk},
                {FiberArrangement.FlatAcsk.GetName(), FiberArrangement.FlatAcsk},
                {FiberArrangement.StaggeredCsk.GetName(), FiberArrangement.StaggeredCsk},
                {FiberArrangement.StaggeredAcsk.GetName(), FiberArrangement.StaggeredAcsk},
                {FiberArrangement.Flat.GetName(), FiberArrangement.Flat},
                {FiberArrangement.Staggered.GetName(), FiberArrangement.Staggered},
                {FiberArrangement.Interlocked.GetName(), FiberArrangement.Interlocked},
                {FiberArrangement.InterlockedCsk.GetName(), FiberArrangement.InterlockedCsk},
                {FiberArrangement.StaggeredCskOldFlat.GetName(), FiberArrangement.StaggeredCskOldFlat},
                {FiberArrangement.StaggeredCskOldStaggered.GetName(),
                    FiberArrangement.StaggeredCskOldStaggered},
                {FiberArrangement.StaggeredCskOldInterlocked.GetName(),
                    FiberArrangement.StaggeredCskOldInterlocked},
            };
            OtherChoices = new Dictionary<string, FiberArrangement>
            {
                {FiberArrangement.Flat.GetName(), FiberArrangement.Flat},
            };
        }

        public AnalysisConfigurationFiberArrangementViewModel(FiberArrangement fiberArrangement,
            ConnectorSubType connectorSub) :
                base(Resources.FiberArrangementTitle, fiberArrangement)
        {
            SetChoices(connectorSub);
        }

        /// <summary>
        /// Only MPO gets the full map; MTP, UX and any other sub type get Flat alone, and Value is
        /// reset to that single key so the typed value cannot stay on an arrangement missing from
        /// the list. The MPO branch keeps the current value.
        /// </summary>
        public void SetChoices(ConnectorSubType connectorSub)
        {
            if (connectorSub == ConnectorSubType.MPO)
            {
                Choices = MpoMtpChoices;
            }
            else
            {
                Choices = OtherChoices;
                // Runs through the Value setter like a user choice, even when it is called from
                // the constructor.
                Value = Choices.Keys.First();
            }
        }

        /// <summary>
        /// Adds to the base choice an image name from the enum value's ToString (for example
        /// FlatCsk), and the IncompatibleWithMFS note for arrangements whose
        /// SupportPolarityAndContinuity is false.
        /// </summary>
        protected override AnalysisConfigurationItemChoiceViewModel CreateChoice(KeyValuePair<string, FiberArrangement> choice)
        {
            var choiceVm = base.CreateChoice(choice);
            choiceVm.Image = choice.Value.ToString();
            if (!choice.Value.SupportPolarityAndContinuity())
            {
                choiceVm.OptionalInfo = Resources.IncompatibleWithMFS;
            }
            return choiceVm;
        }
    }

    /// <summary>
    /// Untyped base that lets items of different T be handled alike. It carries the title, the
    /// displayed string Value and the Visible, Enabled and IsDirty flags, each of which raises its
    /// change notification.
    /// </summary>
    public abstract class AnalysisConfigurationItem : Ralsanex.Mvvm.BaseViewModel
    {
        public static readonly string PropertyValue = "Value";
        public static readonly string PropertyVisible = "Visible";
        public static readonly string PropertyEnabled = "Enabled";
        public static readonly string PropertyIsDirty = "IsDirty";
        /// <summary>
        /// This field only backs the base setter; the generic subclass overrides the getter, so
        /// reads go to its own typed field.
        /// </summary>
        private string _value;
        private bool _visible;
        private bool _enabled;
        private bool _isDirty;
        public abstract AnalysisConfigurationItemViewModel GetViewModel();
        protected AnalysisConfigurationItem(string title)
        {
            Title = title;
        }

        public string Title { set; get; }

        public virtual string Value
        {
            get { return _value; }
            // Passes ChangeProperty a callback that sets IsDirty, so changing Value also flags the
            // item as dirty.
            set { ChangeProperty(PropertyValue, value, ref _value, null, x => { IsDirty = true; }); }
        }
        public bool Visible
        {
            get { return _visible; }
            set { ChangeProperty(PropertyVisible, value, ref _visible); }
        }
        public bool Enabled
        {
            get { return _enabled; }
            set { ChangeProperty(PropertyEnabled, value, ref _enabled); }
        }
        public bool IsDirty
        {
            get { return _isDirty; }
            set { ChangeProperty(PropertyIsDirty, value, ref _isDirty); }
        }
    }
    /// <summary>
    /// Typed item: _value holds the real value and Choices maps display labels to values. A
    /// subclass must fill Choices in its constructor before Value, TypedValue or GetViewModel is
    /// used.
    /// </summary>
    public class AnalysisConfigurationItem<T> : AnalysisConfigurationItem
    {
        private T _value;

        protected AnalysisConfigurationItem(string title, T value) : base(title)
        {
            _value = value;
        }

        protected Dictionary<string, T> Choices { set; get; }

        public override string Value
        {
            get
            {
                // Reverse lookup by value using the default equality comparer; First throws when
                // no label maps to the current value, and if two labels share a value the first in
                // enumeration order is used.
                return Choices.Where(x => EqualityComparer<T>.Default.Equals(x.Value, _value)).Select(x => x.Key).First();
            }

            set
            {
                // An unknown label makes the indexer throw KeyNotFoundException, which is logged;
                // the typed value and the base value then stay as they were, and no notification
                // is raised.
                try
                {
                    // The typed field is set first, so listeners that react to the Value change
                    // from base.Value already read the new typed value.
                    _value = Choices[value];
                    base.Value = value;
                }
                catch (System.Exception ex)
                {
                    Log.LogException(this, ex);
                }
            }
        }

        public T TypedValue
        {
            get { return _value; }
            // Converts the value to its label and then uses the Value setter, so typed and string
            // writes share the notification and IsDirty path; a value missing from Choices makes
            // First throw before the setter runs.
            set { Value = GetStringValue(value); }
        }
        private string GetStringValue(T value)
        {
            return Choices.Where(x => EqualityComparer<T>.Default.Equals(x.Value, value))
                        .Select(x => x.Key).First();
        }

        /// <summary>
        /// Builds a new list on each call, with one choice per map entry in enumeration order.
        /// </summary>
        public override AnalysisConfigurationItemViewModel GetViewModel()
        {
            var choices = new List<AnalysisConfigurationItemChoiceViewModel>();
            foreach (var choice in Choices)
            {
                choices.Add(CreateChoice(choice));
            }
            return new AnalysisConfigurationItemViewModel(Title, choices);
        }

        protected virtual AnalysisConfigurationItemChoiceViewModel CreateChoice(KeyValuePair<string, T> choice)
        {
            // Selected is true only for the entry whose label equals the current Value.
            return new AnalysisConfigurationItemChoiceViewModel(choice.Key, choice.Key == Value);
        }
    }
}

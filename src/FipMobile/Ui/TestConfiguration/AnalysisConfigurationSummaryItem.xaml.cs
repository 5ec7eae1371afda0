/*
 * Code-behind for a summary row that exposes two bindable strings, Description and Value, for the
 * XAML to display.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FipMobile.Ui.TestConfiguration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalysisConfigurationSummaryItem
    {
	    public AnalysisConfigurationSummaryItem()
	    {
            InitializeComponent();
        }

	    public string Description
	    {
	        get { return (string)GetValue(DescriptionProperty); }
	        set { SetValue(DescriptionProperty, value); }
	    }

	    /// <summary>
	    /// No default value is given, so the property is null until it is set or bound.
	    /// </summary>
	    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
            "Description", 
            typeof(string), 
            typeof(AnalysisConfigurationSummaryItem));

	    public string Value
	    {
	        get { return (string)GetValue(ValueProperty); }
	        set { SetValue(ValueProperty, value); }
	    }

	    /// <summary>
	    /// Also defaults to null; both properties are declared on this control type.
	    /// </summary>
	    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
            "Value",
            typeof(string),
            typeof(AnalysisConfigurationSummaryItem));
    }
}

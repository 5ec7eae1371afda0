/*
 * Shows the disconnected screen for a single probe. When the view model's probe list has at least
 * one entry, it shows the first probe's name and serial number with a start-live-video button;
 * otherwise it shows a bulleted list of Wi-Fi connection steps. The constructor builds the buttons
 * once and renders the first content. Activate subscribes to the list selection's change
 * notifications and Deactivate removes that subscription, so rebuilds driven by list updates
 * happen only between those two calls. Each refresh discards the previous layout and assigns a new
 * RatioContentView to Content, reusing the same button instances.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Resources.Properties;
using Ralsanex.Fip.ViewModels;
using Ralsanex.Fip.ViewModels.ViewModels.Connection;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace FipMobile.UiNew.Pages
{
    using Fip = Ralsanex.Fip.Resources.Properties.Fip.Resources;

    class SingleProbeDisconnectedView : DisconnectedView
    {
        /// <summary>
        /// Both buttons use this width so they line up in the centered column; ProbeInfoLabel also
        /// requests a width of 300.
        /// </summary>
        private const int ButtonWidthRequest = 300;
        private readonly Button _startLiveVideoButton;
        /// <summary>
        /// Built once and placed into every rebuilt layout. It is null when CanGotoSettings
        /// returned false at construction, and both layout builders check for that before adding
        /// it.
        /// </summary>
        private readonly Button _gotoSettingsButton;

        public SingleProbeDisconnectedView(DisconnectedViewModel viewModel) : base(viewModel)
        {

            _startLiveVideoButton = new Button()
            {
                BackgroundColor = Color.FromRgb(240, 240, 240),
                BorderColor = Color.FromRgb(230, 230, 230),
                CornerRadius = 10,
                BorderWidth = 2,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                Text = Fip.StartLiveVideo,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = ButtonWidthRequest
            };

            // Tapping runs the view model's command directly; this view does no connection work
            // itself.
            _startLiveVideoButton.Command = viewModel.ConnectSelectedFipCommand;

            // Checked only once, here; a later change in the result does not add or remove the
            // button.
            if(viewModel.CanGotoSettings())
            {
                _gotoSettingsButton = new Button()
                {
                    BackgroundColor = Color.FromRgb(240, 240, 240),
                    BorderColor = Color.FromRgb(230, 230, 230),
                    CornerRadius = 10,
                    BorderWidth = 2,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    Text = Fip.WifiOpenGeneralSettings,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = ButtonWidthRequest
                };
                _gotoSettingsButton.Command = viewModel.GotoSettingsCommand;
            }

            // Sets Content right away, before Activate has subscribed to list changes, so the view
            // has content even before activation.
            RefreshView();

        }

        public override void Activate()
        {
            base.Activate();
            // Subscribing after base.Activate and then refreshing picks up any list change made
            // while the view was inactive.
            ViewModel.FipsListSelection.PropertyChanged += OnFipsListSelectionPropertyChanged;
            RefreshView();
        }

        public override void Deactivate()
        {
            // Unsubscribes first, mirroring Activate, so the handler stops reacting to list
            // updates before the base class deactivates.
            ViewModel.FipsListSelection.PropertyChanged -= OnFipsListSelectionPropertyChanged;
            base.Deactivate();
        }

        private void OnFipsListSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the update-count notification triggers a rebuild; other property names raised
            // by the selection are ignored.
            if (e.PropertyName == ListSelectionViewModel.PropertyUpdateCount)
            {
                // Queued onto the main thread so Content is replaced on the UI thread, whichever
                // thread raised the event.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(RefreshView);
            }
        }

        /// <summary>
        /// Layout for a found probe, from top to bottom: name row, serial number row, blank spacer
        /// rows (two rows 50 high on tablets, one row 30 high elsewhere), start button, then the
        /// settings button when it exists.
        /// </summary>
        StackLayout ValidSsidView(FipDescriptor probeAvailable)
        {
            StackLayout validSSIDView = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };


            validSSIDView.Children.Add(new ProbeInfoLabel(Fip.AutoNamingFipModel, probeAvailable.Name, "Probe.png"));
            validSSIDView.Children.Add(new ProbeInfoLabel(Fip.SerialNumber, probeAvailable.SerialNumber, "barCode.png"));

            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // An InstructionLabel with empty text and no image serves only as vertical space
                // of its height request.
                validSSIDView.Children.Add(new InstructionLabel("", ""));
            }

            
            validSSIDView.Children.Add(new InstructionLabel("", ""));
            // The same button instance moves into the new layout on each refresh; the previous
            // layout is dropped when Content is replaced.
            validSSIDView.Children.Add(_startLiveVideoButton);

            if(_gotoSettingsButton != null)
            {
                validSSIDView.Children.Add(_gotoSettingsButton);
            }

            return validSSIDView;
        }

        /// <summary>
        /// Layout when no probe is listed: a bold title, the four connection steps as bullets
        /// inside a ScrollView so long text can scroll on small screens, then the settings button
        /// if present. The start button is not offered here.
        /// </summary>
        StackLayout InvalidSSIDView()
        {
            var invalidSSIDView = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            var instructionsView = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            invalidSSIDView.Children.Add(new Label()
            {
                Text = Fip.WifiInstructionsTitle,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            });


            // The order must match the lineCounts table in BulletLabels, which is indexed by the
            // same position.
            string[] instructions = {
                                     Fip.WifiInstructionsTurnOnFip,
                                     Fip.WifiInstructionChooseNetwork,
                                     Fip.WifiInstructionsAndroidConfirmNetwork, 
                                     Fip.WifiInstructionGetBackApp};

            instructionsView.Children.Add(new BulletLabels(instructions));
            ScrollView instructionsScroll = new ScrollView() { Content = instructionsView };
            invalidSSIDView.Children.Add(instructionsScroll);
           
            if(_gotoSettingsButton != null)
            {
                // A transparent box 5 units high separates the scroll area from the settings
                // button.
                invalidSSIDView.Children.Add(new Xamarin.Forms.BoxView()
                {
                    Color = Color.Transparent,
                    HeightRequest = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                });
                invalidSSIDView.Children.Add(_gotoSettingsButton);
            }

            return invalidSSIDView;
        }



        /// <summary>
        /// A parameterless wrapper, so it fits the Action that Device.BeginInvokeOnMainThread
        /// expects.
        /// </summary>
        private void RefreshView()
        {
            RefreshViewFromSsid(false);
        }

        private void RefreshViewFromSsid(bool animate)
        {
            

            // Example: a list with two probes shows only the first; an empty list falls through to
            // the instructions.
            if (ViewModel.FipsListSelection.List.Count >0)
            {
                FipDescriptor probeAvailable = ViewModel.FipsListSelection.List[0];
                // Selecting index 0 keeps the view model's selection on the probe being displayed.
                ViewModel.FipsListSelection.SelectedIndex = 0;
                Content = new RatioContentView(ValidSsidView(probeAvailable));
            }
            else
            {
                Content = new RatioContentView(InvalidSSIDView());
            }
        }

        /// <summary>
        /// A grid row with a 25-wide icon column and a star-width text column, requesting 300
        /// width. It shows the info type and value joined by " : ".
        /// </summary>
        class ProbeInfoLabel : Grid
        {
            protected Label textLabel;
            protected Image icon;

            public ProbeInfoLabel(string infoType, string infoValue, string imageSource)
            {
                textLabel = new Label()
                {
                    Text = infoType + " : " + infoValue,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                };

                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition() { Width = new GridLength(25) },
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                };

                ColumnSpacing = 15;
                HorizontalOptions = LayoutOptions.Center;
                Padding = 0;
                VerticalOptions = LayoutOptions.Center;
                WidthRequest = 300;

                // A null or empty image source leaves column 0 empty; the text still goes in
                // column 1, so rows stay aligned.
                if (imageSource != null && imageSource.Length > 0)
                {
                    icon = new Image()
                    {
                        Source = imageSource,
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center
                    };
                    this.Children.Add(icon, 0, 0);
                }
                Children.Add(textLabel, 1, 0);
            }
        }

        /// <summary>
        /// A grid with one auto-height row per text: a right-aligned bullet in a 25-wide column and
        /// the word-wrapped text, up to 10 lines, in the remaining width.
        /// </summary>
        class BulletLabels : Grid
        {
            protected Label textLabel;
            protected Label bullet;
            const string BulletChar = "•";

            public BulletLabels(string[] texts)
            {
                // Indexed by text position, so texts may hold at most four entries.
                int[] lineCounts = new[] {
                    1,  // instruction 1
                    2,  // instruction 2
                    4,  // Instruction 3
                    1   // Instruction 4
                };

                for(int i=0; i< texts.Length; i++)
                {
                    RowDefinitions.Add(new RowDefinition
                    {
                        Height = new GridLength(lineCounts[i], GridUnitType.Auto)
                    });
                }

                ColumnDefinitions = new ColumnDefinitionCollection() {
                        new ColumnDefinition() { Width = new GridLength(25) },
                        new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                    };



                for (int i=0; i< texts.Length; i++)
                {
                    // textLabel is reassigned on each pass, so after the loop it refers to the
                    // last text's label.
                    textLabel = new Label()
                    {
                        Text = texts[i],
                        HorizontalOptions = LayoutOptions.Start,
                        VerticalOptions = LayoutOptions.Center,
                        LineBreakMode = LineBreakMode.WordWrap,
                        MaxLines = 10,
                    };

                    // Phones get the small named font size; other idioms keep the default.
                    if(Device.Idiom == TargetIdiom.Phone)
                    {
                        textLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                    }
                    Children.Add(new Label()
                    {
                        Text = BulletChar,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End
                    }, 0, i);
                    Children.Add(textLabel, 1, i);
                }
                       
            }

        }

        /// <summary>
        /// A grid with a 44-wide, right-aligned icon column and a star-width text column. It is 500
        /// wide and 30 high, or 50 high on tablets. Called with empty text and no image, it serves
        /// as a spacer.
        /// </summary>
        class InstructionLabel : Grid
        {
            protected Label textLabel;
            protected Image icon;

            public InstructionLabel(string text, string imageSource)
            {
                var heightRequest = 30;
                var widthRequest = 500;

                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    heightRequest = 50;
                }

                ColumnDefinitions = new ColumnDefinitionCollection() {
                    new ColumnDefinition() { Width = new GridLength(44) },
                    new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) }
                };

                ColumnSpacing = 15;
                HeightRequest = heightRequest;
                HorizontalOptions = LayoutOptions.Center;
                Padding = 0;
                VerticalOptions = LayoutOptions.Center;
                WidthRequest = widthRequest;

                textLabel = new Label()
                {
                    Text = text,
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center,
                };

                if(Device.Idiom == TargetIdiom.Phone)
                {
                    textLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                }

                // As in ProbeInfoLabel, a missing image leaves column 0 empty while the text stays
                // in column 1.
                if (imageSource != null && imageSource.Length > 0)
                {
                    icon = new Image()
                    {
                        Source = imageSource,
                        HorizontalOptions = LayoutOptions.End,
                        VerticalOptions = LayoutOptions.Center
                    };
                    this.Children.Add(icon, 0, 0);
                }
                Children.Add(textLabel, 1, 0);
            }
        }
    }
}

/*
 * Base for the autonaming tab, which assembles a file name from identification fields. Enter
 * refreshes the IAutonaming object from the measure's identification for a saved measure, or from
 * the current identification otherwise. It then rebuilds the field view models through the
 * subclass factory and sets the custom file name and separator. Those setters switch the
 * custom-name field on or off and refresh the preview. The preview is built from the next
 * identification and reports empty or too-long names through IsValid.
 */
using System.Collections.Generic;
using Ralsanex.Fip.Models.Identifications;
using Ralsanex.Fip.Models.Tests;
using Ralsanex.Fip.Resources.Properties.Optical;
using Ralsanex.Fip.ViewModels.Models;
using Ralsanex.Mvvm;

namespace Ralsanex.Fip.ViewModels.ViewModels.Identifications
{
    public abstract class TabbedAutonamingViewModel : TabbedViewModel
    {
        #region Static constants
        public static readonly string CustomFileNameProperty = "CustomFileName";
        public static readonly string FileNamePreviewProperty = "FileNamePreview";
        public static readonly string ModificationCountProperty = "ModificationCount";
        public static readonly string SeparatorIndexProperty = "SeparatorIndex";
        public static readonly string ValidationMessageProperty = "ValidationMessage";

        /// <summary>
        /// Field id passed to SetActive for the custom file name; TabbedIdentificationViewModel
        /// leaves the same id 11 out of its field list.
        /// </summary>
        private const int CustomFileNameFieldId = 11;
        #endregion Static constants

        #region Internal attributes
        protected readonly List<AutonamingFilenameViewModel> FilenameFields;
        protected readonly IAutonaming Autonaming;
        protected readonly TestsSubject TestsSubject;
        #endregion Internal attributes

        #region Private attributes
        private int _modificationCount;
        private string _fileNamePreview;
        private string _validationMessage;
        private int _separatorIndex;
        private string _customFileName;
        protected readonly IdentificationProxy IdentificationProxy;

        #endregion Private attributes

        #region Public properties

        public List<AutonamingSeparatorViewModel> SeparatorList { get; private set; }
        /// <summary>
        /// Set to true at the end of every Enter; subclasses may also set them.
        /// </summary>
        public bool ActiveChange { get; protected set; }
        public bool Reorder { get; protected set; }

        public abstract void SetActive(int elementId, bool active, int order);

        #endregion Public properties

        #region Constructors

        protected TabbedAutonamingViewModel(IAutonaming autonaming, TestsSubject testsSubject, IdentificationProxy identificationProxy)
        {
            Autonaming = autonaming;
            TestsSubject = testsSubject;
            IdentificationProxy = identificationProxy;

            FilenameFields = new List<AutonamingFilenameViewModel>();
            SeparatorList = new List<AutonamingSeparatorViewModel>();
            // Fully qualified because the Autonaming field hides the model type of the same name.
            // Each key and value pair becomes one separator picker entry.
            foreach (var item in Ralsanex.Fip.Models.Identifications.Autonaming.Separators)
                SeparatorList.Add(new AutonamingSeparatorViewModel(item.Key, item.Value));

            ModificationCount = 0;
        }

        #endregion Constructors

        #region Properties

        public int ModificationCount
        {
            get { return _modificationCount; }
            protected set
            {
                ChangeProperty(ModificationCountProperty, value, ref _modificationCount);
            }
        }

        public bool SupportAdvancedEdition
        {
            // Advanced editing is offered only while the current modification is a NextFipTest.
            get { return TestsSubject.CurrentModification is NextFipTest; }
        }

        public string FileNamePreview
        {
            get { return _fileNamePreview; }
            private set { ChangeProperty(FileNamePreviewProperty, value, ref _fileNamePreview); }
        }

        public string ValidationMessage
        {
            get { return _validationMessage; }
            private set { ChangeProperty(ValidationMessageProperty, value, ref _validationMessage); }
        }

        public string CustomFileName
        {
            get { return _customFileName; }
            set
            {
                // Field activation runs only when ChangeProperty reports a change.
                // RefreshCustomFilename reads Autonaming.CustomFileName, not this property, so the
                // text must already be in Autonaming, through ValidateCustomFilename or because
                // Enter copied it from there.
                if (!ChangeProperty(CustomFileNameProperty, value, ref _customFileName))
                    return;
                RefreshCustomFilename();
            }
        }

        public int SeparatorIndex
        {
            get { return _separatorIndex; }
            set
            {
                // Stores the separator on the next identification, the one the preview is built
                // from.
                if (!ChangeProperty(SeparatorIndexProperty, value, ref _separatorIndex))
                    return;
                IdentificationProxy.NextIdentification.Separator = SeparatorList[SeparatorIndex].Value;
                RefreshFilenamePreview();
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Fields are cleared and rebuilt before the custom name and separator are set, because
        /// those setters call SetActive and refresh the preview. On mobile, for a saved measure,
        /// the test's name serves as both custom name and preview instead of the autonaming value.
        /// </summary>
        public override void Enter()
        {
            base.Enter();

            FilenameFields.Clear();

            if (TestsSubject.CurrentModification is SavedMeasureTest)
            {
                Autonaming.Refresh(IdentificationProxy.MeasureIdentification);
            }
            else
            {
                Autonaming.Refresh(IdentificationProxy.CurrentIdentification);
            }

            foreach (var field in Autonaming.GetAutonamingFields())
            {
                var vm = CreateAutonamingFilename(field);
                FilenameFields.Add(vm);
            }

            if (RunningDevice.Current.PlatformType.IsMobile() && TestsSubject.CurrentModification is SavedMeasureTest)
            {
                CustomFileName = TestsSubject.CurrentModification.Name;
                FileNamePreview = TestsSubject.CurrentModification.Name;
            }
            else
            {
                CustomFileName = Autonaming.CustomFileName;
            }

            // FindIndex gives -1 when the next identification's separator is not in the list, and
            // the setter then indexes SeparatorList with -1. That separator must therefore be one
            // of Autonaming.Separators.
            SeparatorIndex = SeparatorList.FindIndex(x => x.Value == IdentificationProxy.NextIdentification.Separator);

            ActiveChange = true;
            Reorder = true;
        }

        /// <summary>
        /// Mobile saved measures show the custom name unchanged, and IsValid is left as it was.
        /// Otherwise an invalid result with empty text gets the empty-preview message, and any
        /// other invalid result gets the too-long message with MaxFilenameLenght.
        /// </summary>
        protected void RefreshFilenamePreview()
        {
            if (RunningDevice.Current.PlatformType.IsMobile() && TestsSubject.CurrentModification is SavedMeasureTest)
            {
                FileNamePreview = CustomFileName;
                return;
            }

            bool isValid;
            var preview = Autonaming.GetFileName(IdentificationProxy.NextIdentification, out isValid);
            if (isValid)
            {
                FileNamePreview = preview;
            }
            else if (string.IsNullOrEmpty(preview))
            {
                FileNamePreview = OpticalResources.Get("EmptyPreviewErrorMessage");
            }
            else
            {
                FileNamePreview = string.Format(OpticalResources.Get("PreviewTooLongMessageFormat"), Ralsanex.Fip.Models.Identifications.Autonaming.MaxFilenameLenght);
            }
            IsValid = isValid;
        }

        /// <summary>
        /// Returns what Autonaming holds after the assignment, so any adjustment made by its setter
        /// is what gets displayed.
        /// </summary>
        public string ValidateCustomFilename(string value)
        {
            Autonaming.CustomFileName = value;
            return Autonaming.CustomFileName;
        }

        /// <summary>
        /// An empty custom name deactivates the field with order -1; otherwise the field is
        /// activated at Autonaming.CustomFieldOrder.
        /// </summary>
        private void RefreshCustomFilename()
        {
            if (string.IsNullOrEmpty(Autonaming.CustomFileName))
            {
                SetActive(CustomFileNameFieldId, false, -1);
            }
            else
            {
                SetActive(CustomFileNameFieldId, true, Autonaming.CustomFieldOrder);
            }
        }

        protected abstract AutonamingFilenameViewModel CreateAutonamingFilename(IdentificationField identification);
        #endregion Methods
    }

    /// <summary>
    /// Lets subclasses write a factory that returns their own field view model type, while the base
    /// class keeps the untyped list.
    /// </summary>
    public abstract class TabbedAutonamingViewModel<TAutonamingField> : TabbedAutonamingViewModel
        where TAutonamingField : AutonamingFilenameViewModel
    {
        protected TabbedAutonamingViewModel(IAutonaming autonaming, TestsSubject testsSubject, IdentificationProxy identificationProxy) : base(autonaming, testsSubject, identificationProxy)
        {
        }

        protected override AutonamingFilenameViewModel CreateAutonamingFilename(IdentificationField identification)
        {
            return CreateTypedAutonamingFilename(identification);
        }

        protected abstract TAutonamingField CreateTypedAutonamingFilename(IdentificationField identification);
    }
}

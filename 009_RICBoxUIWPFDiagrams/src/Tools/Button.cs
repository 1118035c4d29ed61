/*
 * A diagram item that shows a button and, when its inner button part is released, runs the action
 * chosen by ClickAction. The action can open or focus a sub-diagram dialog, publish a
 * function-invocation request, or show a file open or save dialog and write the chosen path into a
 * product data field. The serializable properties are grouped by action. The Dialog ones feed the
 * sub-diagram request, FunctionName feeds the published request, and the File ones configure the
 * file dialog and name the data field that receives the result. Paths are stored either as given
 * or relative to the folder of the current settings file.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using static DevExpress.Xpf.Diagram.DiagramControl;
using NLog;
using JaldeVia.Core;
using JaldeVia.Core.Events;
using JaldeVia.Core.UI.Dialogs;
using RICBox.Core;
using RICBox.Core.Events;
using RICBox.Core.ViewModels;
using RICBox.UI.WPF.Core.Plugins;
using RICBox.UI.WPF.Diagrams.ViewModels;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RICBox.UI.WPF.Diagrams.Tools
{
    public class Button : RICBoxDiagramContentItem
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public const string ShapeId = "RICBoxButton";
        public const string ShapeName = "Button";

        static Button()
        {
            // Registers the type with the diagram control so saved diagrams containing this item
            // can be loaded back; the static constructor runs once, before the first instance is
            // created or a static member is used.
            ItemTypeRegistrator.Register(typeof(Button));
        }

        public Button()
            : base()
        {
            // Default size of a newly created button, in device-independent units.
            Width = 100;
            Height = 50;
        }

        private string _text = "Click";

        /// <summary>
        /// The serializing attribute makes the value part of the saved diagram; the other
        /// attributes control how it appears in the property editor.
        /// </summary>
        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Text")]
        [Description("Button display text.")]
        [Category("Common")]
        public string Text
        {
            get => _text;
            set => Set(ref _text, value);
        }

        /// <summary>
        /// Holds the enum's zero value until set; OnButtonClick maps every value it does not list
        /// to an empty action.
        /// </summary>
        private ButtonAction _clickAction;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Click Action")]
        [Description("Action to perform when clicked.")]
        [Category("Common")]
        public ButtonAction ClickAction
        {
            get => _clickAction;
            set => Set(ref _clickAction, value);
        }        

        private string _functionName;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Function Name")]
        [Description("Function to invoke when the button is clicked.")]
        [Category("Common")]
        public string FunctionName
        {
            get => _functionName;
            set => Set(ref _functionName, value);
        }

        private string _diagramTitle;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Diagram Title")]
        [Description("Title of the diagram displayed on the dialog window. If this is blank, the diagram name will be used.")]
        [Category("Dialog")]
        public string DiagramTitle
        {
            get => _diagramTitle;
            set => Set(ref _diagramTitle, value);
        }

        private string _diagramName;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Diagram Name")]
        [Description("Name of the diagram to display in the dialog.")]
        [Category("Dialog")]
        public string DiagramName
        {
            get => _diagramName;
            set => Set(ref _diagramName, value);
        }

        /// <summary>
        /// Passed as a string to DiagramViewModel.CreateOrActivateSubDiagram, which, when it is not
        /// blank, uses it to replace index keys in the diagram XML and, if no title is given, in
        /// the title.
        /// </summary>
        private string _index;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Index")]
        [Description("The index for the dialog, if applicable.")]
        [Category("Dialog")]
        public string Index
        {
            get => _index;
            set => Set(ref _index, value);
        }

        private bool _isModal;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Modal")]
        [Description("Set to true to make the dialog modal.")]
        [Category("Dialog")]
        public bool IsModal
        {
            get => _isModal;
            set => Set(ref _isModal, value);
        }

        private string _deviceId;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Device Id")]
        [Description("This device id is prepended to all canonical names in the subdialog.")]
        [Category("MCM")]
        public string DeviceId
        {
            // When blank, CreateOrActivateSubDiagram falls back to the device id of the diagram
            // view model that hosts this button.
            get => _deviceId;
            set => Set(ref _deviceId, value);
        }

        private string _fileFilter;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("File Filter")]
        [Description("File filter for the open/save dialog.")]
        [Category("File")]
        public string FileFilter
        {
            get => _fileFilter;
            set => Set(ref _fileFilter, value);
        }

        private string _initialDirectory;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Initial Directory")]
        [Description("Initial directory for the open/save dialog.")]
        [Category("File")]
        public string InitialDirectory
        {
            get => _initialDirectory;
            set => Set(ref _initialDirectory, value);
        }

        /// <summary>
        /// The value is not used directly as a key: GetMetadata passes this property's name to
        /// Helpers.GetCanonicalName, which builds the key for the product's data field map.
        /// </summary>
        private string _metadataName;

        [DevExpress.Utils.Serializing.XtraSerializableProperty]
        [DisplayName("Metadata Name")]
        [Description("Open/save dialog result is assigned to this metadata name.")]
        [Category("File")]
        public string MetadataName
        {
            get => _metadataName;
            set => Set(ref _metadataName, value);
        }

        /// <summary>
        /// Uses the tunnelling preview event, which reaches this item before its inner button sees
        /// the release.
        /// </summary>
        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            // checks to see if the button is the cause of this event happening.
            if (e.OriginalSource is System.Windows.Controls.Button buttonElement && buttonElement.Name == "PART_Button")
            {
                OnButtonClick();
            }
        }

        private void OnButtonClick()
        {
            // Picks the handler for the current ClickAction. A value not listed falls to a no-op,
            // so a click does nothing instead of throwing.
            Action action = ClickAction switch
            {
                ButtonAction.Dialog => CreateOrActivateSubDiagram,
                ButtonAction.Function => InvokeFunction,
                ButtonAction.SaveAbsolute => SaveAbsolute,
                ButtonAction.SaveRelative => SaveRelative,
                ButtonAction.OpenAbsolute => OpenAbsolute,
                ButtonAction.OpenRelative => OpenRelative,
                _ => () => { }
            };
            action.Invoke();
        }
        private void CreateOrActivateSubDiagram()
        {
            // GetDiagram may return null, and its DataContext may not be a DiagramViewModel; in
            // either case the request is only logged.
            var vm = (GetDiagram()?.DataContext as DiagramViewModel);
            if (vm != null)
            {
                // A non-blank DeviceId on the button overrides the view model's. For example, a
                // button DeviceId of " " and a view model DeviceId of "D1" pass "D1".
                var deviceId = string.IsNullOrWhiteSpace(DeviceId) ? vm.DeviceId : DeviceId;
                vm.CreateOrActivateSubDiagram(DiagramName, Index, DiagramTitle, IsModal, deviceId);
            }
            else
            {
                _logger.Error($"Diagram button with text '{Text}' is unable to create the subdiagram: {DiagramName}");
            }
        }
        private void InvokeFunction()
        {
            // The request is published without checking FunctionName, so a null or blank name is
            // still sent to subscribers.
            EventAggregator.Publish(new UiInvokeFunctionRequest() { Name = FunctionName });
        }

        private string ShowSaveDialog()
        {
            // A null InitialDirectory becomes an empty string before environment variables are
            // expanded, e.g. "%TEMP%\out" becomes the full temporary folder path.
            var expandedPath = System.Environment.ExpandEnvironmentVariables(InitialDirectory ?? "");
            // The window hosting this item becomes the dialog owner. The returned path goes to
            // StoreAbsolute or StoreRelative, which skip blank results.
            return UiServices.Default.IODialog.ShowSaveDialog("Save File", null, FileFilter, expandedPath, System.Windows.Window.GetWindow(this));
        }
        private string ShowOpenDialog()
        {
            var expandedPath = System.Environment.ExpandEnvironmentVariables(InitialDirectory ?? "");
            return UiServices.Default.IODialog.ShowOpenDialog("Open File", null, FileFilter, expandedPath, System.Windows.Window.GetWindow(this));
        }
        /// <summary>
        /// Resolves the data field named by MetadataName through the diagram's product context. It
        /// returns null and logs an error when the context, product or key cannot be found.
        /// </summary>
        private IDataFieldLiveVM GetMetadata()
        {
            var vm = (GetDiagram()?.DataContext as IHaveProductContext);
            if (vm != null)
            {
                var canonicalName = Helpers.GetCanonicalName(GetDiagram(), this, nameof(MetadataName));
                // Comparing with "is true" turns a null Context or Product into a miss instead of
                // an exception.
                if(vm.Context?.Product?.DataFieldMap.TryGetValue(canonicalName, out var dataField) is true)
                {
                    return dataField;
                }
            }
            _logger.Error($"Diagram button metadata name not found: {MetadataName}");
            return null;
        }
        private void StoreAbsolute(string absolutePath)
        {
            // Nothing is written when the path is null or blank.
            if (!string.IsNullOrWhiteSpace(absolutePath))
            {
                var dataField = GetMetadata();
                if(dataField != null)
                    dataField.SetAndLock(absolutePath);
            }
        }
        private void StoreRelative(string absolutePath)
        {

            var dataField = GetMetadata();
            if(!string.IsNullOrWhiteSpace(absolutePath))
            {
                var vm = (GetDiagram()?.DataContext as IHaveProductContext);
                if(vm != null && dataField != null)
                {
                    // CurrentSettingsFilename is a file path. Only its folder is used as the base,
                    // and only when that file exists on disk.
                    var projectDirectory = vm.Context?.CurrentSettingsFilename;
                    if(!string.IsNullOrEmpty(projectDirectory) && System.IO.File.Exists(projectDirectory))
                    {
                        projectDirectory = System.IO.Path.GetDirectoryName(projectDirectory);
                        var absoluteUri = new Uri(absolutePath);
                        // The appended separator makes Uri treat the folder as a directory, so its
                        // last segment stays in the base. For example, base C:\Proj\ and path
                        // C:\Proj\data\a.txt give "data/a.txt". The result uses forward slashes.
                        var rel = new Uri(projectDirectory!.TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar).MakeRelativeUri(absoluteUri);
                        dataField.SetAndLock(rel.ToString());
                    }
                    else
                    {
                        // Used when there is no settings file name or the file is not on disk; the
                        // field then gets the full path unchanged.
                        _logger.Warn($"Unable to make relative path, falling back to absolute path: {absolutePath}");
                        dataField.SetAndLock(absolutePath);
                    }
                }
                return;
            }
        }
        /// <summary>
        /// Each of these four actions pairs one file dialog with one storage form.
        /// </summary>
        private void SaveAbsolute()
        {
            var path = ShowSaveDialog();
            StoreAbsolute(path);
        }
        private void SaveRelative()
        {
            var path = ShowSaveDialog();
            StoreRelative(path);
        }
        private void OpenAbsolute()
        {
            var path = ShowOpenDialog();
            StoreAbsolute(path);
        }
        private void OpenRelative()
        {
            var path = ShowOpenDialog();
            StoreRelative(path);
        }
    }
}

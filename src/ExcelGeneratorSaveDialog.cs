using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using ExcelGenerator;

namespace ExcelGeneratorSaveDialogControl
{
    /// <summary>
    /// Wraps a SaveFileDialog inside a UserControl so the settings can be edited in the designer,
    /// and adds ProcessAndShowDialog, which writes ExportDataTable to the chosen file in a format
    /// picked from the file name's ending.
    /// </summary>
    public class ExcelGeneratorSaveDialog : System.Windows.Forms.UserControl
    {
        #region Instance variables

        /// Instance variable that is backed by the ExportDataTable property.
        private System.Data.DataTable mExportDataTable;

        #endregion

        #region Properties

        /// Property for the data table to export
        public System.Data.DataTable ExportDataTable
        {
            get
            {
                return mExportDataTable;
            }
            set
            {
                mExportDataTable = value;
            }
        }
        /// <summary>
        /// This is a field initializer, so it runs before any constructor body. InitializeComponent
        /// relies on that when it sets Filter and AddExtension on this dialog.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
        #endregion

        #region Declarations

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;

        #endregion

        public ExcelGeneratorSaveDialog()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Registers this control with the container so it is disposed along with the container. A
        /// null container throws before InitializeComponent runs.
        /// </summary>
        public ExcelGeneratorSaveDialog(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        #region Events
        //
        // Events and properties that mirror those of the SaveFileDialog.
        //
        public event System.EventHandler Disposed;

        /// <summary>
        /// This member hides the inherited Site and relays to the inner dialog. Code that reaches
        /// the control through a Component or Control reference still gets the inherited Site.
        /// </summary>
        public System.ComponentModel.ISite Site
        {
            get
            {
                return this.saveFileDialog.Site;
            }
            set
            {
                saveFileDialog.Site = value;
            }
        }

        /// <summary>
        /// This are the relayed events and properties of the base FileDialog object from which
        /// the SaveFileDialog inherits from. The XML doc comments for each relayed event or 
        /// property are identical or basically identical to the ones in the base class from
        /// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpref/html/frlrfsystemwindowsformsfiledialogmembers.asp
        /// </summary>
        [DefaultValue(true)]
        public bool AddExtension
        {
            get
            {
                return saveFileDialog.AddExtension;
            }
            set
            {
                saveFileDialog.AddExtension = value;
            }
        }

        /// <summary>
        /// When true, the dialog may use the newer Vista-style look where the operating system
        /// supports it.
        /// </summary>
        [DefaultValue(true)]
        public bool AutoUpgradeEnabled
        {
            get
            {
                return saveFileDialog.AutoUpgradeEnabled;
            }
            set
            {
                saveFileDialog.AutoUpgradeEnabled = value;
            }
        }

        [DefaultValue(false)]
        public virtual bool CheckFileExists
        {
            get
            {
                return saveFileDialog.CheckFileExists;
            }
            set
            {
                saveFileDialog.CheckFileExists = value;
            }
        }

        [DefaultValue(true)]
        public bool CheckPathExists
        {
            get
            {
                return saveFileDialog.CheckPathExists;
            }
            set
            {
                saveFileDialog.CheckPathExists = value;
            }
        }

        /// <summary>
        /// Hidden from the designer and not serialized, because the property has no setter and the
        /// collection is edited in code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public System.Windows.Forms.FileDialogCustomPlacesCollection CustomPlaces
        {
            get
            {
                return saveFileDialog.CustomPlaces;
            }
        }

        /// <summary>
        /// Added to names typed without an extension only while AddExtension is true.
        /// </summary>
        [DefaultValue("")]
        public string DefaultExt
        {
            get
            {
                return saveFileDialog.DefaultExt;
            }
            set
            {
                saveFileDialog.DefaultExt = value;
            }
        }

        [DefaultValue(true)]
        public bool DereferenceLinks
        {
            get
            {
                return saveFileDialog.DereferenceLinks;
            }
            set
            {
                saveFileDialog.DereferenceLinks = value;
            }
        }

        [DefaultValue("")]
        public string FileName
        {
            get
            {
                return saveFileDialog.FileName;
            }
            set
            {
                saveFileDialog.FileName = value;
            }
        }

        /// <summary>
        /// A save dialog returns a single selection, so this normally holds just FileName.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string[] FileNames
        {
            get
            {
                return saveFileDialog.FileNames;
            }
        }

        [DefaultValue(""), Localizable(true)]
        public string Filter
        {
            get
            {
                return saveFileDialog.Filter;
            }
            set
            {
                saveFileDialog.Filter = value;
            }
        }

        /// <summary>
        /// The index is 1-based. With the filter set in InitializeComponent, 1 is *.csv, 2 is *.xls
        /// and 3 is all files. A name saved under "All files" must still end in csv or xls to be
        /// exported.
        /// </summary>
        [DefaultValue(1)]
        public int FilterIndex
        {
            get
            {
                return saveFileDialog.FilterIndex;
            }
            set
            {
                saveFileDialog.FilterIndex = value;
            }
        }

        [DefaultValue("")]
        public string InitialDirectory
        {
            get
            {
                return saveFileDialog.InitialDirectory;
            }
            set
            {
                saveFileDialog.InitialDirectory = value;
            }
        }

        [DefaultValue(false)]
        public bool RestoreDirectory
        {
            get
            {
                return saveFileDialog.RestoreDirectory;
            }
            set
            {
                saveFileDialog.RestoreDirectory = value;
            }
        }

        [DefaultValue(false)]
        public bool ShowHelp
        {
            get
            {
                return saveFileDialog.ShowHelp;
            }
            set
            {
                saveFileDialog.ShowHelp = value;
            }
        }

        [DefaultValue(false)]
        public bool SupportMultiDottedExtensions
        {
            get
            {
                return saveFileDialog.SupportMultiDottedExtensions;
            }
            set
            {
                saveFileDialog.SupportMultiDottedExtensions = value;
            }
        }

        [DefaultValue(""), Localizable(true)]
        public string Title

        {
            get
            {
                return saveFileDialog.Title;
            }
            set
            {
                saveFileDialog.Title = value;
            }
        }

        [DefaultValue(true)]
        public bool ValidateNames
        {
            get
            {
                return saveFileDialog.ValidateNames;
            }
            set
            {
                saveFileDialog.ValidateNames = value;
            }
        }

        private System.ComponentModel.CancelEventHandler onFileOkEventHandler;
        public event System.ComponentModel.CancelEventHandler FileOk
        {
            add
            {
                onFileOkEventHandler += value;
            }
            remove
            {
                onFileOkEventHandler -= value;
            }
        }

        /// <summary>
        /// Relayed method simply calls the SaveFileDialog.Reset()
        /// method to reset everything to their default values.
        /// </summary>
        public void Reset()
        {
            saveFileDialog.Reset();
        }

        /// <summary>
        /// This member hides Control.Tag, so only callers using this class's type reach the
        /// dialog's Tag.
        /// </summary>
        [Bindable(true), DefaultValue(""), Localizable(false), TypeConverter(typeof(StringConverter))]
        public Object Tag
        {
            get
            {
                return saveFileDialog.Tag;
            }
            set
            {
                saveFileDialog.Tag = value;
            }
        }

        private System.EventHandler onHelpRequestEventHandler;
        public event System.EventHandler HelpRequest
        {
            add
            {
                onHelpRequestEventHandler += value;
            }
            remove
            {
                onHelpRequestEventHandler -= value;
            }
        }

        /// <summary>
        /// Relayed method for the ShowDialog() method.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            return saveFileDialog.ShowDialog();
        }

        /// <summary>
        /// Relayed method for the ShowDialog(IWin32Window) method.
        /// </summary>
        public System.Windows.Forms.DialogResult ShowDialog(IWin32Window owner)
        {
            return saveFileDialog.ShowDialog(owner);
        }
        #endregion

        #region SaveDialog Specific Properties and Methods

        [DefaultValue(false)]
        public bool CreatePrompt
        {
            get
            {
                return saveFileDialog.CreatePrompt;
            }
            set
            {
                saveFileDialog.CreatePrompt = value;
            }
        }

        /// <summary>
        /// When true, the user confirms before an existing file is replaced. The replace then
        /// happens inside OpenFile.
        /// </summary>
        [DefaultValue(true)]
        public bool OverwritePrompt
        {
            get
            {
                return saveFileDialog.OverwritePrompt;
            }
            set
            {
                saveFileDialog.OverwritePrompt = value;
            }
        }

        /// <summary>
        /// Relayed call for the SaveFileDialog.OpenFile method.
        /// </summary>
        public System.IO.Stream OpenFile()
        {
            return saveFileDialog.OpenFile();
        }
        #endregion

        #region SaveFileDialog - ProcessAndShowDialog

        /// <summary>
        /// This method basically ties DialogResult processing to the actual
        /// ShowDialog() call. The ProcessDialogResult method is the reusable
        /// component that processes the DialogResult response and closes streams
        /// and files. This is in ExcelGeneratorSaveDialog.cs
        /// </summary>
        public void ProcessAndShowDialog()
        {
            // ShowDialog blocks until the user closes the dialog, and its result is then handed
            // straight to ProcessDialogResult.
            ProcessDialogResult(this.ShowDialog());
        }
        /// <summary>
        /// Same as the parameterless overload, but the dialog is modal to owner.
        /// </summary>
        public void ProcessAndShowDialog(IWin32Window owner)
        {
            ProcessDialogResult(this.ShowDialog(owner));
        }
        public void ProcessDialogResult(System.Windows.Forms.DialogResult dr)
        {
            // Only DialogResult.OK triggers an export.
            if (dr == DialogResult.OK)
            {
                // The format comes from how FileName ends, ignoring case, not from FilterIndex, so
                // "Report.XLS" is a spreadsheet. Any name that merely ends in the letters "xls",
                // even without a dot, takes the spreadsheet branch. Any other ending throws here,
                // before OpenFile creates or truncates the file, so an existing file is kept.
                bool xls = FileName.EndsWith("xls", StringComparison.OrdinalIgnoreCase);
                if (!xls && !FileName.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException();
                }
                // OpenFile opens the path held in FileName, so it is only reached after the user
                // confirmed with OK. On Cancel or any other result the method does nothing and
                // writes no file.
                using (Stream s = OpenFile())
                using (StreamWriter sw = new StreamWriter(s))
                {
                    // A new generator is requested for every save, and ExportDataTable is passed
                    // through as it stands. The table must be assigned before the dialog is shown,
                    // because it is not checked here.
                    IExcelGenerator excelGenerator = ExcelGeneratorFactory.GetExcelGenerator();
                    if (xls)
                    {
                        excelGenerator.ConvertToXls(sw, ExportDataTable);
                    }
                    else
                    {
                        excelGenerator.ConvertToCsv(sw, ExportDataTable);
                    }
                    // Flush pushes the buffered text into the stream before Close. Close also
                    // releases the stream, and the later Dispose from the using blocks is a
                    // harmless second release.
                    sw.Flush();
                    sw.Close();
                }
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes what InitializeComponent placed in components, raises this class's own
            // Disposed event, then lets the base class release the control itself.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing && Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
            base.Dispose(disposing);
        }

        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Filter = "(*.csv)|*.csv|(*.xls)|*.xls|All files (*.*)|*.*";
            AddExtension = true;
            saveFileDialog.FileOk += (sender, e) => { if (onFileOkEventHandler != null) onFileOkEventHandler(this, e); };
            saveFileDialog.HelpRequest += (sender, e) => { if (onHelpRequestEventHandler != null) onHelpRequestEventHandler(this, e); };
        }
        #endregion
    }
}

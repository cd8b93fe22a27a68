/*
 * Edits setup.Clone() through a PropertyGrid; the three buttons only close the dialog with OK,
 * Retry or Cancel, leaving what each means to the caller.
 */
namespace LongChat
{
    using System.Windows.Forms;

    /// <summary>
    /// Edits a copy of the settings. OK closes with DialogResult.OK, Apply with Retry (the caller
    /// applies, saves and shows the dialog again), Cancel discards the edits.
    /// </summary>
    public class FormSetup : Form
    {
        public Setables SetupHolder;

        public FormSetup(Setables setup)
        {
            SetupHolder = (Setables)setup.Clone();
            this.InitializeComponent();
            // The grid writes edits into SetupHolder at once, so its values change even when the
            // dialog is then cancelled.
            this.propertyGrid.SelectedObject = SetupHolder;
        }

        private PropertyGrid propertyGrid;
        private Button okButton;
        private Button applyButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.propertyGrid = new System.Windows.Forms.PropertyGrid();
            this.okButton = new System.Windows.Forms.Button();
            this.applyButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // propertyGrid
            // 
            this.propertyGrid.Location = new System.Drawing.Point(12, 12);
            this.propertyGrid.Name = "propertyGrid";
            this.propertyGrid.Size = new System.Drawing.Size(360, 400);
            this.propertyGrid.TabIndex = 0;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(84, 424);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(90, 28);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            // 
            // applyButton
            // 
            this.applyButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.applyButton.Location = new System.Drawing.Point(183, 424);
            this.applyButton.Name = "applyButton";
            this.applyButton.Size = new System.Drawing.Size(90, 28);
            this.applyButton.TabIndex = 2;
            this.applyButton.Text = "Apply";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(282, 424);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(90, 28);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            // 
            // FormSetup
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(384, 464);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.applyButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSetup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Setup";
            this.ResumeLayout(false);
        }
    }
}

/*
 * Edits the frequency, mode, bandwidth and RF power held in nonSetup.Clone(), never nonSetup
 * itself. The controls are loaded from that clone, and only the OK handler copies them back into
 * it. The caller reads the result from NonSetupHolder after ShowDialog.
 */
namespace LongChat
{
    using Mediator;
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Edits a copy of the radio values: frequency (Hz), mode (a RigMode name), bandwidth (Hz)
    /// and RF power (W). OK copies the entries into NonSetupHolder.
    /// </summary>
    public class FormRadioData : Form
    {
        /// <summary>
        /// After OK it holds the control values; after Cancel it keeps the values it was loaded
        /// with.
        /// </summary>
        public NonSetables NonSetupHolder;

        public FormRadioData(NonSetables nonSetup)
        {
            NonSetupHolder = (NonSetables)nonSetup.Clone();
            this.InitializeComponent();
            // The items must exist before SelectedItem is set, and the stored mode only selects an
            // item if it equals one of these RigMode names.
            this.comboMode.Items.AddRange(Enum.GetNames(typeof(RigMode)));
            // Value throws ArgumentOutOfRangeException outside Minimum (0 by default) to Maximum,
            // so stored values must lie in 0..int.MaxValue Hz, 0..100000 Hz and 0..1000 W.
            this.numericFrequency.Value = NonSetupHolder.frequency;
            this.comboMode.SelectedItem = NonSetupHolder.mode;
            this.numericBandWidth.Value = NonSetupHolder.bandWidth;
            this.numericRFPower.Value = (decimal)NonSetupHolder.rfPower;
        }

        /// <summary>
        /// Runs on OK's click, including Enter through AcceptButton, before ShowDialog returns OK.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The cast cannot overflow because this control's Maximum is int.MaxValue.
            NonSetupHolder.frequency = (int)this.numericFrequency.Value;
            NonSetupHolder.mode = (string)this.comboMode.SelectedItem;
            NonSetupHolder.bandWidth = (int)this.numericBandWidth.Value;
            NonSetupHolder.rfPower = (double)this.numericRFPower.Value;
        }

        private Label labelFrequency;
        private Label labelMode;
        private Label labelBandWidth;
        private Label labelRFPower;
        private NumericUpDown numericFrequency;
        private ComboBox comboMode;
        private NumericUpDown numericBandWidth;
        private NumericUpDown numericRFPower;
        private Button okButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.labelFrequency = new System.Windows.Forms.Label();
            this.labelMode = new System.Windows.Forms.Label();
            this.labelBandWidth = new System.Windows.Forms.Label();
            this.labelRFPower = new System.Windows.Forms.Label();
            this.numericFrequency = new System.Windows.Forms.NumericUpDown();
            this.comboMode = new System.Windows.Forms.ComboBox();
            this.numericBandWidth = new System.Windows.Forms.NumericUpDown();
            this.numericRFPower = new System.Windows.Forms.NumericUpDown();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labels
            // 
            this.labelFrequency.Location = new System.Drawing.Point(12, 16);
            this.labelFrequency.Text = "Frequency (Hz)";
            this.labelMode.Location = new System.Drawing.Point(12, 48);
            this.labelMode.Text = "Mode";
            this.labelBandWidth.Location = new System.Drawing.Point(12, 80);
            this.labelBandWidth.Text = "Bandwidth (Hz)";
            this.labelRFPower.Location = new System.Drawing.Point(12, 112);
            this.labelRFPower.Text = "RF power (W)";
            // 
            // numericFrequency
            // 
            this.numericFrequency.Location = new System.Drawing.Point(130, 14);
            this.numericFrequency.Maximum = int.MaxValue;
            this.numericFrequency.Name = "numericFrequency";
            this.numericFrequency.Size = new System.Drawing.Size(140, 22);
            this.numericFrequency.TabIndex = 0;
            this.numericFrequency.ThousandsSeparator = true;
            // 
            // comboMode
            // 
            this.comboMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboMode.Location = new System.Drawing.Point(130, 46);
            this.comboMode.Name = "comboMode";
            this.comboMode.Size = new System.Drawing.Size(140, 22);
            this.comboMode.TabIndex = 1;
            // 
            // numericBandWidth
            // 
            this.numericBandWidth.Location = new System.Drawing.Point(130, 78);
            this.numericBandWidth.Maximum = 100000;
            this.numericBandWidth.Name = "numericBandWidth";
            this.numericBandWidth.Size = new System.Drawing.Size(140, 22);
            this.numericBandWidth.TabIndex = 2;
            // 
            // numericRFPower
            // 
            this.numericRFPower.DecimalPlaces = 1;
            this.numericRFPower.Increment = 0.1M;
            this.numericRFPower.Location = new System.Drawing.Point(130, 110);
            this.numericRFPower.Maximum = 1000;
            this.numericRFPower.Name = "numericRFPower";
            this.numericRFPower.Size = new System.Drawing.Size(140, 22);
            this.numericRFPower.TabIndex = 3;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(84, 150);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(90, 28);
            this.okButton.TabIndex = 4;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(180, 150);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(90, 28);
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "Cancel";
            // 
            // FormRadioData
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(284, 192);
            this.Controls.Add(this.labelFrequency);
            this.Controls.Add(this.labelMode);
            this.Controls.Add(this.labelBandWidth);
            this.Controls.Add(this.labelRFPower);
            this.Controls.Add(this.numericFrequency);
            this.Controls.Add(this.comboMode);
            this.Controls.Add(this.numericBandWidth);
            this.Controls.Add(this.numericRFPower);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormRadioData";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Radio";
            this.ResumeLayout(false);
        }
    }
}

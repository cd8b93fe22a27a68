/*
 * Displays a list of AnalysisData rows in a read-only grid, with a reference bit pattern in a
 * label above it; Close, Enter or Escape closes it.
 */
namespace LongChat
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the collected analysis values (index, data, r, temp) in a grid, with the reference
    /// bit pattern above it.
    /// </summary>
    public class FormAnalysis : Form
    {
        public FormAnalysis(List<AnalysisData> listAnalysisData, BitArray testBits)
        {
            this.InitializeComponent();
            // Each bit becomes 1 or 0, with a space before every eighth one: bits
            // 1,0,1,1,0,0,0,1,1 read " 10110001 1".
            this.labelBits.Text = "Reference bits: " + string.Concat(testBits.Cast<bool>().Select((b, i) => (i % 8 == 0 ? " " : "") + (b ? "1" : "0")));
            this.dataGridView.DataSource = listAnalysisData;
        }

        private Label labelBits;
        private DataGridView dataGridView;
        private Button closeButton;

        private void InitializeComponent()
        {
            this.labelBits = new System.Windows.Forms.Label();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelBits
            // 
            this.labelBits.AutoSize = true;
            this.labelBits.Location = new System.Drawing.Point(12, 12);
            this.labelBits.Name = "labelBits";
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.Location = new System.Drawing.Point(12, 36);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.Size = new System.Drawing.Size(536, 360);
            this.dataGridView.TabIndex = 0;
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(458, 408);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(90, 28);
            this.closeButton.TabIndex = 1;
            this.closeButton.Text = "Close";
            // 
            // FormAnalysis
            // 
            this.AcceptButton = this.closeButton;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(560, 448);
            this.Controls.Add(this.labelBits);
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.closeButton);
            this.Name = "FormAnalysis";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Analysis";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

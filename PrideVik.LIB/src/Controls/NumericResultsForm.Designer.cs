namespace PrideVik.LIB.Controls
{
    partial class NumericResultsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.itemsListView = new System.Windows.Forms.ListView();
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.topPanel = new System.Windows.Forms.Panel();
            this.nodeReactionsCheckBox = new System.Windows.Forms.CheckBox();
            this.materialCheckBox = new System.Windows.Forms.CheckBox();
            this.viewTypePanel = new System.Windows.Forms.Panel();
            this.elementRadioBtn = new System.Windows.Forms.RadioButton();
            this.nodeRadioBtn = new System.Windows.Forms.RadioButton();
            this.updateButton = new System.Windows.Forms.Button();
            this.nodeCoordCheckBox = new System.Windows.Forms.CheckBox();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.totalRowLabel = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.csvButton = new System.Windows.Forms.Button();
            this.mainTableLayoutPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.viewTypePanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // itemsListView
            // 
            this.itemsListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.itemsListView.Location = new System.Drawing.Point(3, 43);
            this.itemsListView.Name = "itemsListView";
            this.itemsListView.Size = new System.Drawing.Size(949, 381);
            this.itemsListView.TabIndex = 1;
            this.itemsListView.UseCompatibleStateImageBehavior = false;
            // 
            // mainTableLayoutPanel
            // 
            this.mainTableLayoutPanel.ColumnCount = 1;
            this.mainTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.Controls.Add(this.itemsListView, 0, 1);
            this.mainTableLayoutPanel.Controls.Add(this.topPanel, 0, 0);
            this.mainTableLayoutPanel.Controls.Add(this.bottomPanel, 0, 2);
            this.mainTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            this.mainTableLayoutPanel.RowCount = 3;
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mainTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.mainTableLayoutPanel.Size = new System.Drawing.Size(955, 467);
            this.mainTableLayoutPanel.TabIndex = 2;
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.nodeReactionsCheckBox);
            this.topPanel.Controls.Add(this.materialCheckBox);
            this.topPanel.Controls.Add(this.viewTypePanel);
            this.topPanel.Controls.Add(this.updateButton);
            this.topPanel.Controls.Add(this.nodeCoordCheckBox);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topPanel.Location = new System.Drawing.Point(3, 3);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(949, 34);
            this.topPanel.TabIndex = 2;
            // 
            // nodeReactionsCheckBox
            // 
            this.nodeReactionsCheckBox.AutoSize = true;
            this.nodeReactionsCheckBox.Location = new System.Drawing.Point(293, 11);
            this.nodeReactionsCheckBox.Name = "nodeReactionsCheckBox";
            this.nodeReactionsCheckBox.Size = new System.Drawing.Size(98, 17);
            this.nodeReactionsCheckBox.TabIndex = 10;
            this.nodeReactionsCheckBox.Text = "Node reactions";
            this.nodeReactionsCheckBox.UseVisualStyleBackColor = true;
            // 
            // materialCheckBox
            // 
            this.materialCheckBox.AutoSize = true;
            this.materialCheckBox.Enabled = false;
            this.materialCheckBox.Location = new System.Drawing.Point(224, 11);
            this.materialCheckBox.Name = "materialCheckBox";
            this.materialCheckBox.Size = new System.Drawing.Size(63, 17);
            this.materialCheckBox.TabIndex = 9;
            this.materialCheckBox.Text = "Material";
            this.materialCheckBox.UseVisualStyleBackColor = true;
            // 
            // viewTypePanel
            // 
            this.viewTypePanel.Controls.Add(this.elementRadioBtn);
            this.viewTypePanel.Controls.Add(this.nodeRadioBtn);
            this.viewTypePanel.Location = new System.Drawing.Point(9, 3);
            this.viewTypePanel.Name = "viewTypePanel";
            this.viewTypePanel.Size = new System.Drawing.Size(209, 31);
            this.viewTypePanel.TabIndex = 8;
            // 
            // elementRadioBtn
            // 
            this.elementRadioBtn.AutoSize = true;
            this.elementRadioBtn.Location = new System.Drawing.Point(94, 7);
            this.elementRadioBtn.Name = "elementRadioBtn";
            this.elementRadioBtn.Size = new System.Drawing.Size(97, 17);
            this.elementRadioBtn.TabIndex = 5;
            this.elementRadioBtn.Text = "Element values";
            this.elementRadioBtn.UseVisualStyleBackColor = true;
            // 
            // nodeRadioBtn
            // 
            this.nodeRadioBtn.AutoSize = true;
            this.nodeRadioBtn.Checked = true;
            this.nodeRadioBtn.Location = new System.Drawing.Point(3, 7);
            this.nodeRadioBtn.Name = "nodeRadioBtn";
            this.nodeRadioBtn.Size = new System.Drawing.Size(85, 17);
            this.nodeRadioBtn.TabIndex = 4;
            this.nodeRadioBtn.TabStop = true;
            this.nodeRadioBtn.Text = "Node values";
            this.nodeRadioBtn.UseVisualStyleBackColor = true;
            this.nodeRadioBtn.CheckedChanged += new System.EventHandler(this.viewType_CheckedChanged);
            // 
            // updateButton
            // 
            this.updateButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.updateButton.Location = new System.Drawing.Point(862, 7);
            this.updateButton.Name = "updateButton";
            this.updateButton.Size = new System.Drawing.Size(75, 23);
            this.updateButton.TabIndex = 6;
            this.updateButton.Text = "Update";
            this.updateButton.UseVisualStyleBackColor = true;
            this.updateButton.Click += new System.EventHandler(this.updateButton_Click);
            // 
            // nodeCoordCheckBox
            // 
            this.nodeCoordCheckBox.AutoSize = true;
            this.nodeCoordCheckBox.Checked = true;
            this.nodeCoordCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.nodeCoordCheckBox.Location = new System.Drawing.Point(397, 11);
            this.nodeCoordCheckBox.Name = "nodeCoordCheckBox";
            this.nodeCoordCheckBox.Size = new System.Drawing.Size(110, 17);
            this.nodeCoordCheckBox.TabIndex = 3;
            this.nodeCoordCheckBox.Text = "Node coordinates";
            this.nodeCoordCheckBox.UseVisualStyleBackColor = true;
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.totalRowLabel);
            this.bottomPanel.Controls.Add(this.closeButton);
            this.bottomPanel.Controls.Add(this.csvButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bottomPanel.Location = new System.Drawing.Point(3, 430);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(949, 34);
            this.bottomPanel.TabIndex = 3;
            // 
            // totalRowLabel
            // 
            this.totalRowLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.totalRowLabel.AutoSize = true;
            this.totalRowLabel.Location = new System.Drawing.Point(9, 13);
            this.totalRowLabel.Name = "totalRowLabel";
            this.totalRowLabel.Size = new System.Drawing.Size(59, 13);
            this.totalRowLabel.TabIndex = 10;
            this.totalRowLabel.Text = "Total rows:";
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.Location = new System.Drawing.Point(862, 8);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 8;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // csvButton
            // 
            this.csvButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.csvButton.Location = new System.Drawing.Point(771, 8);
            this.csvButton.Name = "csvButton";
            this.csvButton.Size = new System.Drawing.Size(85, 23);
            this.csvButton.TabIndex = 7;
            this.csvButton.Text = "Export to CSV";
            this.csvButton.UseVisualStyleBackColor = true;
            this.csvButton.Click += new System.EventHandler(this.csvButton_Click);
            // 
            // NumericResultsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(955, 467);
            this.Controls.Add(this.mainTableLayoutPanel);
            this.Name = "NumericResultsForm";
            this.Text = "Numeric Results";
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            this.viewTypePanel.ResumeLayout(false);
            this.viewTypePanel.PerformLayout();
            this.bottomPanel.ResumeLayout(false);
            this.bottomPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView itemsListView;
        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.RadioButton nodeRadioBtn;
        private System.Windows.Forms.RadioButton elementRadioBtn;
        private System.Windows.Forms.Button updateButton;
        private System.Windows.Forms.CheckBox nodeCoordCheckBox;
        private System.Windows.Forms.Panel viewTypePanel;
        private System.Windows.Forms.CheckBox materialCheckBox;
        private System.Windows.Forms.Panel bottomPanel;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button csvButton;
        private System.Windows.Forms.Label totalRowLabel;
        private System.Windows.Forms.CheckBox nodeReactionsCheckBox;
    }
}

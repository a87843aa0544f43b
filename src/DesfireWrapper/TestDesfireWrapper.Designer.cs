using System.Windows.Forms;

namespace com.sylavel.DesfireWrapper {

	partial class TestDesfireWrapper : System.Windows.Forms.Form {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label LabelReader;
		private System.Windows.Forms.Label LabelReaderStatus;
		private System.Windows.Forms.Label LabelUID;
		private System.Windows.Forms.Label LabelNumber;
		private System.Windows.Forms.Label LabelExpire;
		private System.Windows.Forms.TextBox TextBoxReader;
		private System.Windows.Forms.TextBox TextBoxStatus;
		private System.Windows.Forms.TextBox TextBoxUID;
		private System.Windows.Forms.TextBox TextBoxNumber;
		private System.Windows.Forms.TextBox TextBoxExpirationDate;
		private System.Windows.Forms.TextBox TextBoxDetail;
		private System.Windows.Forms.Label LabelMessages;
		private System.Windows.Forms.Label LabelBalance;
		private System.Windows.Forms.TextBox TextBoxBalance;
		private System.Windows.Forms.TextBox TextBoxATR;
		private System.Windows.Forms.Label LabelATR;
		private System.Windows.Forms.SplitContainer SplitContainterMainPanel;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button SaveData;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button ReadData;
		private RichTextBox richTextBox1;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.LabelReader = new System.Windows.Forms.Label();
            this.LabelReaderStatus = new System.Windows.Forms.Label();
            this.LabelUID = new System.Windows.Forms.Label();
            this.LabelNumber = new System.Windows.Forms.Label();
            this.LabelExpire = new System.Windows.Forms.Label();
            this.TextBoxReader = new System.Windows.Forms.TextBox();
            this.TextBoxStatus = new System.Windows.Forms.TextBox();
            this.TextBoxUID = new System.Windows.Forms.TextBox();
            this.TextBoxNumber = new System.Windows.Forms.TextBox();
            this.TextBoxExpirationDate = new System.Windows.Forms.TextBox();
            this.TextBoxDetail = new System.Windows.Forms.TextBox();
            this.LabelMessages = new System.Windows.Forms.Label();
            this.LabelBalance = new System.Windows.Forms.Label();
            this.TextBoxBalance = new System.Windows.Forms.TextBox();
            this.TextBoxATR = new System.Windows.Forms.TextBox();
            this.LabelATR = new System.Windows.Forms.Label();
            this.SplitContainterMainPanel = new System.Windows.Forms.SplitContainer();
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.SaveData = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.ReadData = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.SplitContainterMainPanel.Panel1.SuspendLayout();
            this.SplitContainterMainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // LabelReader
            // 
            this.LabelReader.AutoSize = true;
            this.LabelReader.Location = new System.Drawing.Point(14, 49);
            this.LabelReader.Name = "LabelReader";
            this.LabelReader.Size = new System.Drawing.Size(42, 13);
            this.LabelReader.TabIndex = 1;
            this.LabelReader.Text = "Reader";
            // 
            // LabelReaderStatus
            // 
            this.LabelReaderStatus.AutoSize = true;
            this.LabelReaderStatus.Location = new System.Drawing.Point(14, 71);
            this.LabelReaderStatus.Name = "LabelReaderStatus";
            this.LabelReaderStatus.Size = new System.Drawing.Size(75, 13);
            this.LabelReaderStatus.TabIndex = 2;
            this.LabelReaderStatus.Text = "Reader Status";
            // 
            // LabelUID
            // 
            this.LabelUID.AutoSize = true;
            this.LabelUID.Location = new System.Drawing.Point(14, 137);
            this.LabelUID.Name = "LabelUID";
            this.LabelUID.Size = new System.Drawing.Size(51, 13);
            this.LabelUID.TabIndex = 3;
            this.LabelUID.Text = "Card UID";
            // 
            // LabelNumber
            // 
            this.LabelNumber.AutoSize = true;
            this.LabelNumber.Location = new System.Drawing.Point(14, 159);
            this.LabelNumber.Name = "LabelNumber";
            this.LabelNumber.Size = new System.Drawing.Size(69, 13);
            this.LabelNumber.TabIndex = 4;
            this.LabelNumber.Text = "Card Number";
            // 
            // LabelExpire
            // 
            this.LabelExpire.AutoSize = true;
            this.LabelExpire.Location = new System.Drawing.Point(258, 159);
            this.LabelExpire.Name = "LabelExpire";
            this.LabelExpire.Size = new System.Drawing.Size(62, 13);
            this.LabelExpire.TabIndex = 4;
            this.LabelExpire.Text = "Expire Date";
            // 
            // TextBoxReader
            // 
            this.TextBoxReader.Location = new System.Drawing.Point(113, 46);
            this.TextBoxReader.Name = "TextBoxReader";
            this.TextBoxReader.ReadOnly = true;
            this.TextBoxReader.Size = new System.Drawing.Size(287, 20);
            this.TextBoxReader.TabIndex = 5;
            // 
            // TextBoxStatus
            // 
            this.TextBoxStatus.Location = new System.Drawing.Point(113, 68);
            this.TextBoxStatus.Name = "TextBoxStatus";
            this.TextBoxStatus.ReadOnly = true;
            this.TextBoxStatus.Size = new System.Drawing.Size(287, 20);
            this.TextBoxStatus.TabIndex = 6;
            // 
            // TextBoxUID
            // 
            this.TextBoxUID.Location = new System.Drawing.Point(113, 134);
            this.TextBoxUID.Name = "TextBoxUID";
            this.TextBoxUID.ReadOnly = true;
            this.TextBoxUID.Size = new System.Drawing.Size(287, 20);
            this.TextBoxUID.TabIndex = 7;
            // 
            // TextBoxNumber
            // 
            this.TextBoxNumber.Location = new System.Drawing.Point(113, 156);
            this.TextBoxNumber.Name = "TextBoxNumber";
            this.TextBoxNumber.ReadOnly = true;
            this.TextBoxNumber.Size = new System.Drawing.Size(135, 20);
            this.TextBoxNumber.TabIndex = 8;
            // 
            // TextBoxExpirationDate
            // 
            this.TextBoxExpirationDate.Location = new System.Drawing.Point(335, 156);
            this.TextBoxExpirationDate.Name = "TextBoxExpirationDate";
            this.TextBoxExpirationDate.ReadOnly = true;
            this.TextBoxExpirationDate.Size = new System.Drawing.Size(65, 20);
            this.TextBoxExpirationDate.TabIndex = 8;
            // 
            // TextBoxDetail
            // 
            this.TextBoxDetail.Location = new System.Drawing.Point(17, 237);
            this.TextBoxDetail.Multiline = true;
            this.TextBoxDetail.Name = "TextBoxDetail";
            this.TextBoxDetail.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.TextBoxDetail.Size = new System.Drawing.Size(449, 193);
            this.TextBoxDetail.TabIndex = 17;
            this.TextBoxDetail.WordWrap = false;
            // 
            // LabelMessages
            // 
            this.LabelMessages.AutoSize = true;
            this.LabelMessages.Location = new System.Drawing.Point(17, 218);
            this.LabelMessages.Name = "LabelMessages";
            this.LabelMessages.Size = new System.Drawing.Size(83, 13);
            this.LabelMessages.TabIndex = 18;
            this.LabelMessages.Text = "Operation Detail";
            // 
            // LabelBalance
            // 
            this.LabelBalance.AutoSize = true;
            this.LabelBalance.Location = new System.Drawing.Point(14, 182);
            this.LabelBalance.Name = "LabelBalance";
            this.LabelBalance.Size = new System.Drawing.Size(34, 13);
            this.LabelBalance.TabIndex = 26;
            this.LabelBalance.Text = "Saldo";
            // 
            // TextBoxBalance
            // 
            this.TextBoxBalance.Location = new System.Drawing.Point(113, 182);
            this.TextBoxBalance.Name = "TextBoxBalance";
            this.TextBoxBalance.ReadOnly = true;
            this.TextBoxBalance.Size = new System.Drawing.Size(135, 20);
            this.TextBoxBalance.TabIndex = 27;
            // 
            // TextBoxATR
            // 
            this.TextBoxATR.Location = new System.Drawing.Point(113, 90);
            this.TextBoxATR.Name = "TextBoxATR";
            this.TextBoxATR.ReadOnly = true;
            this.TextBoxATR.Size = new System.Drawing.Size(287, 20);
            this.TextBoxATR.TabIndex = 44;
            // 
            // LabelATR
            // 
            this.LabelATR.AutoSize = true;
            this.LabelATR.Location = new System.Drawing.Point(15, 92);
            this.LabelATR.Name = "LabelATR";
            this.LabelATR.Size = new System.Drawing.Size(29, 13);
            this.LabelATR.TabIndex = 43;
            this.LabelATR.Text = "ATR";
            // 
            // SplitContainterMainPanel
            // 
            this.SplitContainterMainPanel.Location = new System.Drawing.Point(12, 9);
            this.SplitContainterMainPanel.Name = "SplitContainterMainPanel";
            // 
            // SplitContainterMainPanel.Panel1
            // 
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.button1);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxBalance);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxATR);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelATR);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelReader);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelReaderStatus);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelUID);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelNumber);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelExpire);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxReader);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxStatus);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxUID);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxNumber);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxExpirationDate);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelBalance);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.TextBoxDetail);
            this.SplitContainterMainPanel.Panel1.Controls.Add(this.LabelMessages);
            // 
            // SplitContainterMainPanel.Panel2
            // 
            this.SplitContainterMainPanel.Panel2Collapsed = true;
            this.SplitContainterMainPanel.Size = new System.Drawing.Size(477, 452);
            this.SplitContainterMainPanel.SplitterDistance = 452;
            this.SplitContainterMainPanel.TabIndex = 46;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(298, 182);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(102, 20);
            this.button1.TabIndex = 47;
            this.button1.Text = "Select App";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.SelectApp);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(594, 40);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(168, 20);
            this.textBox1.TabIndex = 47;
            // 
            // SaveData
            // 
            this.SaveData.Location = new System.Drawing.Point(768, 40);
            this.SaveData.Name = "SaveData";
            this.SaveData.Size = new System.Drawing.Size(75, 20);
            this.SaveData.TabIndex = 48;
            this.SaveData.Text = "Save Data";
            this.SaveData.UseVisualStyleBackColor = true;
            this.SaveData.Click += new System.EventHandler(this.SaveData_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(496, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(94, 13);
            this.label1.TabIndex = 49;
            this.label1.Text = "Customer Number:";
            // 
            // ReadData
            // 
            this.ReadData.Location = new System.Drawing.Point(768, 80);
            this.ReadData.Name = "ReadData";
            this.ReadData.Size = new System.Drawing.Size(75, 23);
            this.ReadData.TabIndex = 50;
            this.ReadData.Text = "Read Data";
            this.ReadData.UseVisualStyleBackColor = true;
            this.ReadData.Click += new System.EventHandler(this.ReadData_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(594, 66);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(166, 36);
            this.richTextBox1.TabIndex = 51;
            this.richTextBox1.Text = "";
            // 
            // TestDesfireWrapper
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(0, 0);
            this.ControlBox = false;
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.ReadData);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.SaveData);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.SplitContainterMainPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TestDesfireWrapper";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Desfire Card Test";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.SplitContainterMainPanel.Panel1.ResumeLayout(false);
            this.SplitContainterMainPanel.Panel1.PerformLayout();
            this.SplitContainterMainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion


	}

}

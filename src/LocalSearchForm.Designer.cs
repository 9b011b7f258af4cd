using System.Drawing;
using System.Windows.Forms;

namespace NeverMap
{
	partial class LocalSearchForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem toggleMenu;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Button searchBtn;
		private System.Windows.Forms.Button moreSearchBtn;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label descLabel;
		private System.Windows.Forms.Label phoneLabel;
		private System.Windows.Forms.Label addressLabel;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.TextBox searchText;

		protected override void Dispose(bool disposing)
		{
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
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.toggleMenu = new System.Windows.Forms.MenuItem();
			this.progressLabel = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.searchText = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.moreSearchBtn = new System.Windows.Forms.Button();
			this.searchBtn = new System.Windows.Forms.Button();
			this.listBox = new System.Windows.Forms.ListBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.descLabel = new System.Windows.Forms.Label();
			this.phoneLabel = new System.Windows.Forms.Label();
			this.addressLabel = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.toggleMenu);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "닫기";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// toggleMenu
			// 
			this.toggleMenu.Text = "결과";
			this.toggleMenu.Click += new System.EventHandler(this.toggleMenu_Click);
			// 
			// progressLabel
			// 
			this.progressLabel.BackColor = System.Drawing.Color.Transparent;
			this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.progressLabel.Location = new System.Drawing.Point(2, 236);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(236, 16);
			this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.progressLabel.Visible = false;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.searchText);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.moreSearchBtn);
			this.panel2.Controls.Add(this.searchBtn);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 26);
			// 
			// searchText
			// 
			this.searchText.Location = new System.Drawing.Point(45, 5);
			this.searchText.Name = "searchText";
			this.searchText.Size = new System.Drawing.Size(111, 21);
			this.searchText.TabIndex = 4;
			this.searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
			this.label1.Location = new System.Drawing.Point(6, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 16);
			this.label1.Text = "명칭 ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// moreSearchBtn
			// 
			this.moreSearchBtn.Location = new System.Drawing.Point(0, 0);
			this.moreSearchBtn.Name = "moreSearchBtn";
			this.moreSearchBtn.Size = new System.Drawing.Size(72, 20);
			this.moreSearchBtn.TabIndex = 6;
			// 
			// searchBtn
			// 
			this.searchBtn.Location = new System.Drawing.Point(0, 0);
			this.searchBtn.Name = "searchBtn";
			this.searchBtn.Size = new System.Drawing.Size(72, 20);
			this.searchBtn.TabIndex = 7;
			// 
			// listBox
			// 
			this.listBox.BackColor = System.Drawing.Color.White;
			this.listBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.listBox.Location = new System.Drawing.Point(0, 98);
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(240, 170);
			this.listBox.TabIndex = 4;
			this.listBox.SelectedIndexChanged += new System.EventHandler(this.listBox_SelectedIndexChanged);
			this.listBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(100, 100);
			// 
			// descLabel
			// 
			this.descLabel.Location = new System.Drawing.Point(0, 0);
			this.descLabel.Name = "descLabel";
			this.descLabel.Size = new System.Drawing.Size(100, 20);
			// 
			// phoneLabel
			// 
			this.phoneLabel.Location = new System.Drawing.Point(0, 0);
			this.phoneLabel.Name = "phoneLabel";
			this.phoneLabel.Size = new System.Drawing.Size(100, 20);
			// 
			// addressLabel
			// 
			this.addressLabel.Location = new System.Drawing.Point(0, 0);
			this.addressLabel.Name = "addressLabel";
			this.addressLabel.Size = new System.Drawing.Size(100, 20);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(0, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 20);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(0, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(100, 20);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 20);
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Blue;
			this.label4.Location = new System.Drawing.Point(2, 60);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(236, 2);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Blue;
			this.label3.Location = new System.Drawing.Point(2, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(236, 2);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(0, 252);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(240, 16);
			this.progressBar.Visible = false;
			// 
			// LocalSearchForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.listBox);
			this.Menu = this.mainMenu1;
			this.Name = "LocalSearchForm";
			this.Closed += new System.EventHandler(this.LocalSearchForm_Closed);
			this.Activated += new System.EventHandler(this.LocalSearchForm_Activated);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}

        #endregion

        private void InitializeComponentManually()
        {
			searchText.GotFocus += new System.EventHandler(this.searchText_GotFocus);
			listBox.GotFocus += new System.EventHandler(this.listBox_GotFocus);
			searchText.TextChanged += new System.EventHandler(this.searchText_TextChanged);

			toggleMenu.Text = "결과";

			// panel1
			panel1.Controls.Add(this.descLabel);
			panel1.Controls.Add(this.phoneLabel);
			panel1.Controls.Add(this.addressLabel);
			panel1.Controls.Add(this.label6);
			panel1.Controls.Add(this.label5);
			panel1.Controls.Add(this.label4);
			panel1.Controls.Add(this.label3);
			panel1.Controls.Add(this.label2);
			panel1.Location = new System.Drawing.Point(0, 32);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(240, 64);

			// descLabel
			descLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)));
			descLabel.Location = new Point(46, 42);
			descLabel.Name = "descLabel";
			descLabel.Size = new Size(185, 16);

			// phoneLabel
			phoneLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)));
			phoneLabel.Location = new Point(46, 22);
			phoneLabel.Name = "phoneLabel";
			phoneLabel.Size = new System.Drawing.Size(185, 16);

			// addressLabel
			addressLabel.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom)));
			addressLabel.Location = new System.Drawing.Point(46, 4);
			addressLabel.Name = "addressLabel";
			addressLabel.Size = new System.Drawing.Size(185, 16);

			// label6
			label6.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom));
			label6.Location = new System.Drawing.Point(4, 42);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(40, 16);
			label6.Text = "설명 :";
			label6.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			// label5
			label5.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom));
			label5.Location = new System.Drawing.Point(4, 22);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(40, 16);
			label5.Text = "전화 :";
			label5.TextAlign = System.Drawing.ContentAlignment.TopCenter;

			// label2
			label2.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom));
			label2.Location = new System.Drawing.Point(4, 4);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(40, 16);
			label2.Text = "주소 :";
			label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;


			// moreSearchBtn;
			moreSearchBtn.Enabled = false;
			moreSearchBtn.Location = new System.Drawing.Point(199, 5);
			moreSearchBtn.Name = "moreSearchBtn";
			moreSearchBtn.Size = new System.Drawing.Size(35, 21);
			moreSearchBtn.TabIndex = 1;
			moreSearchBtn.Text = "더";
			moreSearchBtn.Click += new System.EventHandler(this.moreSearchBtn_Click);					

			// searchBtn
			searchBtn.Location = new System.Drawing.Point(162, 5);
			searchBtn.Name = "searchBtn";
			searchBtn.Size = new System.Drawing.Size(33, 21);
			searchBtn.TabIndex = 0;
			searchBtn.Text = "검색";
			searchBtn.Click += new System.EventHandler(this.searchBtn_Click);
			searchBtn.KeyDown += new KeyEventHandler(ProcessKeyDown);
           
			panel1.ResumeLayout(false);            
        }
	}
}

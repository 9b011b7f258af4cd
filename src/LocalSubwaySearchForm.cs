/*
 * Searches a local SQL Server Compact database for subway stations and shows one station's details
 * on four info tabs. On load or activation, the line list is read once into subwayLineList and the
 * line filter combo. A search fills the list box and the parallel sidList. Choosing a row calls
 * ShowSubwayStationInfo, which runs one query per section and builds labels, text and link labels.
 * Link clicks and the map menu hand control back to MainForm and close this form.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Resources;
using System.ComponentModel;

namespace NeverMap
{
	public class LocalSubwaySearchForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private MainForm main;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage searchTabPage;
		private System.Windows.Forms.TabPage infoTabPage1;
		private System.Windows.Forms.MenuItem toggleMenu;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ComboBox lineComboBox;
		private System.Windows.Forms.Button searchButton;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox searchText;
		private System.Windows.Forms.TabPage infoTabPage2;
		private System.Windows.Forms.TabPage infoTabPage3;
		private System.Windows.Forms.Panel p1;
		private System.Windows.Forms.Panel p2;
		private System.Windows.Forms.Panel p3;
		private System.Windows.Forms.TabPage infoTabPage4;
		private System.Windows.Forms.Panel p4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label infoLabel3;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.Label infoLabel4;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label infoLabel2;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label infoLabel1;
		private System.Windows.Forms.TextBox infoTextBox2;
		private System.Windows.Forms.TextBox infoTextBox4;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Tab order matters to the rest of the class: index 0 is the search page and indexes 1 to
		/// 4 are the info pages. The search button starts disabled until LoadSubwayLine has read at
		/// least one line.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.closeMenu = new System.Windows.Forms.MenuItem();
			this.toggleMenu = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.searchTabPage = new System.Windows.Forms.TabPage();
			this.listBox = new System.Windows.Forms.ListBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lineComboBox = new System.Windows.Forms.ComboBox();
			this.searchButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.searchText = new System.Windows.Forms.TextBox();
			this.infoTabPage1 = new System.Windows.Forms.TabPage();
			this.panel5 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.infoLabel1 = new System.Windows.Forms.Label();
			this.p1 = new System.Windows.Forms.Panel();
			this.infoTabPage2 = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.infoLabel2 = new System.Windows.Forms.Label();
			this.p2 = new System.Windows.Forms.Panel();
			this.infoTextBox2 = new System.Windows.Forms.TextBox();
			this.infoTabPage3 = new System.Windows.Forms.TabPage();
			this.panel3 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.infoLabel3 = new System.Windows.Forms.Label();
			this.p3 = new System.Windows.Forms.Panel();
			this.infoTabPage4 = new System.Windows.Forms.TabPage();
			this.panel4 = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.infoLabel4 = new System.Windows.Forms.Label();
			this.p4 = new System.Windows.Forms.Panel();
			this.infoTextBox4 = new System.Windows.Forms.TextBox();
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.tabControl1.SuspendLayout();
			this.searchTabPage.SuspendLayout();
			this.panel2.SuspendLayout();
			this.infoTabPage1.SuspendLayout();
			this.panel5.SuspendLayout();
			this.infoTabPage2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.p2.SuspendLayout();
			this.infoTabPage3.SuspendLayout();
			this.panel3.SuspendLayout();
			this.infoTabPage4.SuspendLayout();
			this.panel4.SuspendLayout();
			this.p4.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.closeMenu);
			this.mainMenu1.MenuItems.Add(this.toggleMenu);
			// 
			// closeMenu
			// 
			this.closeMenu.Text = "닫기";
			this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
			// 
			// toggleMenu
			// 
			this.toggleMenu.Text = " ";
			this.toggleMenu.Click += new System.EventHandler(this.toggleMenu_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.searchTabPage);
			this.tabControl1.Controls.Add(this.infoTabPage1);
			this.tabControl1.Controls.Add(this.infoTabPage2);
			this.tabControl1.Controls.Add(this.infoTabPage3);
			this.tabControl1.Controls.Add(this.infoTabPage4);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
			// 
			// searchTabPage
			// 
			this.searchTabPage.Controls.Add(this.listBox);
			this.searchTabPage.Controls.Add(this.panel2);
			this.searchTabPage.Location = new System.Drawing.Point(0, 0);
			this.searchTabPage.Name = "searchTabPage";
			this.searchTabPage.Size = new System.Drawing.Size(240, 245);
			this.searchTabPage.Text = "검색";
			// 
			// listBox
			// 
			this.listBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.listBox.Location = new System.Drawing.Point(0, 33);
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(240, 212);
			this.listBox.TabIndex = 2;
			this.listBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lineComboBox);
			this.panel2.Controls.Add(this.searchButton);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.searchText);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 32);
			// 
			// lineComboBox
			// 
			this.lineComboBox.Location = new System.Drawing.Point(55, 5);
			this.lineComboBox.Name = "lineComboBox";
			this.lineComboBox.Size = new System.Drawing.Size(50, 22);
			this.lineComboBox.TabIndex = 3;
			// 
			// searchButton
			// 
			this.searchButton.Enabled = false;
			this.searchButton.Location = new System.Drawing.Point(185, 5);
			this.searchButton.Name = "searchButton";
			this.searchButton.Size = new System.Drawing.Size(49, 21);
			this.searchButton.TabIndex = 1;
			this.searchButton.Text = "검색";
			this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(2, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 14);
			this.label1.Text = "지하철";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// searchText
			// 
			this.searchText.Location = new System.Drawing.Point(112, 5);
			this.searchText.Name = "searchText";
			this.searchText.Size = new System.Drawing.Size(67, 21);
			this.searchText.TabIndex = 0;
			this.searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
			// 
			// infoTabPage1
			// 
			this.infoTabPage1.Controls.Add(this.panel5);
			this.infoTabPage1.Controls.Add(this.p1);
			this.infoTabPage1.Location = new System.Drawing.Point(0, 0);
			this.infoTabPage1.Name = "infoTabPage1";
			this.infoTabPage1.Size = new System.Drawing.Size(232, 242);
			this.infoTabPage1.Text = "이용";
			// 
			// panel5
			// 
			this.panel5.Controls.Add(this.label3);
			this.panel5.Controls.Add(this.infoLabel1);
			this.panel5.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel5.Location = new System.Drawing.Point(0, 0);
			this.panel5.Name = "panel5";
			this.panel5.Size = new System.Drawing.Size(232, 28);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Blue;
			this.label3.Location = new System.Drawing.Point(5, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(230, 2);
			this.label3.Text = "label3";
			// 
			// infoLabel1
			// 
			this.infoLabel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.infoLabel1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.infoLabel1.Location = new System.Drawing.Point(0, 0);
			this.infoLabel1.Name = "infoLabel1";
			this.infoLabel1.Size = new System.Drawing.Size(232, 19);
			this.infoLabel1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// p1
			// 
			this.p1.AutoScroll = true;
			this.p1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.p1.Location = new System.Drawing.Point(0, 28);
			this.p1.Name = "p1";
			this.p1.Size = new System.Drawing.Size(232, 214);
			// 
			// infoTabPage2
			// 
			this.infoTabPage2.Controls.Add(this.panel1);
			this.infoTabPage2.Controls.Add(this.p2);
			this.infoTabPage2.Location = new System.Drawing.Point(0, 0);
			this.infoTabPage2.Name = "infoTabPage2";
			this.infoTabPage2.Size = new System.Drawing.Size(232, 242);
			this.infoTabPage2.Text = "출구";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.infoLabel2);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(232, 28);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.Blue;
			this.label2.Location = new System.Drawing.Point(5, 20);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(230, 2);
			this.label2.Text = "label2";
			// 
			// infoLabel2
			// 
			this.infoLabel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.infoLabel2.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.infoLabel2.Location = new System.Drawing.Point(0, 0);
			this.infoLabel2.Name = "infoLabel2";
			this.infoLabel2.Size = new System.Drawing.Size(232, 19);
			this.infoLabel2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// p2
			// 
			this.p2.Controls.Add(this.infoTextBox2);
			this.p2.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.p2.Location = new System.Drawing.Point(0, 28);
			this.p2.Name = "p2";
			this.p2.Size = new System.Drawing.Size(232, 214);
			// 
			// infoTextBox2
			// 
			this.infoTextBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.infoTextBox2.Location = new System.Drawing.Point(0, 0);
			this.infoTextBox2.Multiline = true;
			this.infoTextBox2.Name = "infoTextBox2";
			this.infoTextBox2.ReadOnly = true;
			this.infoTextBox2.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.infoTextBox2.Size = new System.Drawing.Size(232, 214);
			this.infoTextBox2.TabIndex = 0;
			// 
			// infoTabPage3
			// 
			this.infoTabPage3.Controls.Add(this.panel3);
			this.infoTabPage3.Controls.Add(this.p3);
			this.infoTabPage3.Location = new System.Drawing.Point(0, 0);
			this.infoTabPage3.Name = "infoTabPage3";
			this.infoTabPage3.Size = new System.Drawing.Size(232, 242);
			this.infoTabPage3.Text = "교통";
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.label4);
			this.panel3.Controls.Add(this.infoLabel3);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel3.Location = new System.Drawing.Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(232, 28);
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.Blue;
			this.label4.Location = new System.Drawing.Point(5, 20);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(230, 2);
			this.label4.Text = "label4";
			// 
			// infoLabel3
			// 
			this.infoLabel3.Dock = System.Windows.Forms.DockStyle.Top;
			this.infoLabel3.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.infoLabel3.Location = new System.Drawing.Point(0, 0);
			this.infoLabel3.Name = "infoLabel3";
			this.infoLabel3.Size = new System.Drawing.Size(232, 19);
			this.infoLabel3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// p3
			// 
			this.p3.AutoScroll = true;
			this.p3.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.p3.Location = new System.Drawing.Point(0, 28);
			this.p3.Name = "p3";
			this.p3.Size = new System.Drawing.Size(232, 214);
			// 
			// infoTabPage4
			// 
			this.infoTabPage4.Controls.Add(this.panel4);
			this.infoTabPage4.Controls.Add(this.p4);
			this.infoTabPage4.Location = new System.Drawing.Point(0, 0);
			this.infoTabPage4.Name = "infoTabPage4";
			this.infoTabPage4.Size = new System.Drawing.Size(232, 242);
			this.infoTabPage4.Text = "시각";
			// 
			// panel4
			// 
			this.panel4.Controls.Add(this.label7);
			this.panel4.Controls.Add(this.infoLabel4);
			this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel4.Location = new System.Drawing.Point(0, 0);
			this.panel4.Name = "panel4";
			this.panel4.Size = new System.Drawing.Size(232, 28);
			// 
			// label7
			// 
			this.label7.BackColor = System.Drawing.Color.Blue;
			this.label7.Location = new System.Drawing.Point(5, 20);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(230, 2);
			this.label7.Text = "label7";
			// 
			// infoLabel4
			// 
			this.infoLabel4.Dock = System.Windows.Forms.DockStyle.Top;
			this.infoLabel4.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.infoLabel4.Location = new System.Drawing.Point(0, 0);
			this.infoLabel4.Name = "infoLabel4";
			this.infoLabel4.Size = new System.Drawing.Size(232, 19);
			this.infoLabel4.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// p4
			// 
			this.p4.Controls.Add(this.infoTextBox4);
			this.p4.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.p4.Location = new System.Drawing.Point(0, 28);
			this.p4.Name = "p4";
			this.p4.Size = new System.Drawing.Size(232, 214);
			// 
			// infoTextBox4
			// 
			this.infoTextBox4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.infoTextBox4.Location = new System.Drawing.Point(0, 0);
			this.infoTextBox4.Multiline = true;
			this.infoTextBox4.Name = "infoTextBox4";
			this.infoTextBox4.ReadOnly = true;
			this.infoTextBox4.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.infoTextBox4.Size = new System.Drawing.Size(232, 214);
			this.infoTextBox4.TabIndex = 1;
			// 
			// progressLabel
			// 
			this.progressLabel.BackColor = System.Drawing.Color.Transparent;
			this.progressLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.progressLabel.Location = new System.Drawing.Point(1, 236);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(238, 16);
			this.progressLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.progressLabel.Visible = false;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(0, 252);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(240, 16);
			this.progressBar.Visible = false;
			// 
			// LocalSubwaySearchForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.Name = "LocalSubwaySearchForm";
			this.Text = "네버맵";
			this.Closed += new System.EventHandler(this.LocalSubwaySearchForm_Closed);
			this.Activated += new System.EventHandler(this.LocalSubwaySearchForm_Activated);
			this.Load += new System.EventHandler(this.LocalSubwaySearchForm_Load);
			this.tabControl1.ResumeLayout(false);
			this.searchTabPage.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.infoTabPage1.ResumeLayout(false);
			this.panel5.ResumeLayout(false);
			this.infoTabPage2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.p2.ResumeLayout(false);
			this.infoTabPage3.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.infoTabPage4.ResumeLayout(false);
			this.panel4.ResumeLayout(false);
			this.p4.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Must run after the main field is set, because it reads the shared font from MainForm.
		/// </summary>
		private void InitializeComponentManually()
		{
			this.Font = this.main.TOTAL_FONT;
			this.tabControl1.Font = this.main.TOTAL_FONT;
		}

		/// <summary>
		/// Checked and cleared at the start of LoadSubwayLine. If that load fails it stays false,
		/// so no reload happens until the owner sets it true again.
		/// </summary>
		public bool bNeedLoad = true;

		/// <summary>
		/// Filled by LoadSubwayLine in query order. Combo index i maps to entry i - 1, because
		/// combo entry 0 is the all-lines item.
		/// </summary>
		private List<SubwayLine> subwayLineList;
		/// <summary>
		/// Parallel to p3.Controls, one slot per control: null for exit labels, a string for
		/// bus-stop names and a boxed int for bus ids.
		/// </summary>
		private List<object> linkQueryList;
		/// <summary>
		/// Map coordinates of the station last shown, passed to MainForm.MoveMap by the map menu.
		/// </summary>
		private int stationX;
		private int stationY;
		/// <summary>
		/// -1 until a station's info has loaded without error; ToggleChange and toggleMenu_Click
		/// use it to decide whether the map menu is offered.
		/// </summary>
		private int showSid = -1;

		public LocalSubwaySearchForm(MainForm main)
		{
			// Assigned before InitializeComponentManually, which dereferences it.
			this.main = main;

			this.InitializeComponent();
			this.InitializeComponentManually();

			this.searchText.Focus();

			// The list is created here although its field is declared further down;
			// searchButton_Click and ProcessKeyDown both rely on it being non-null.
			this.sidList = new List<string[]>();
			this.linkQueryList = new List<object>();
		}

		private void searchButton_Click(object sender, System.EventArgs e)
		{
			string findStr = this.searchText.Text.Trim();

			// Index 0 is the all-lines entry, so no lid filter is added for it.
			int lidIndex = this.lineComboBox.SelectedIndex;

			SqlCeConnection conn = null;
			SqlCeCommand cmd = null;
			SqlCeResultSet resultSet = null;

			this.UpdateProgress("DB 연결중", 0);
			try
			{
				this.UpdateProgress("DB 연결중", 10);

				conn = new SqlCeConnection(this.main.logic.GetConnectString());
				conn.Open();
				cmd = conn.CreateCommand();

				this.UpdateProgress("쿼리 생성중", 20);
				
				cmd.CommandText =
					"SELECT   subway_station.sid, subway_station.name, subway_line.name AS EXPR1 " +
					"FROM	subway_station INNER JOIN " +
					"subway_line ON subway_station.lid = subway_line.lid " +
					"WHERE   (subway_station.name LIKE @findStr) ";
				cmd.Parameters.AddWithValue("@findStr", "%" + findStr + "%");
				
				if (lidIndex != 0)
				{
					// Shifts by one to skip the all-lines entry, e.g. combo index 2 reads
					// subwayLineList[1].
					cmd.CommandText += " AND (subway_station.lid = " + this.subwayLineList[lidIndex - 1].lid + ")";
				}

				// An empty search term matches every name through "%%", so results are then
				// ordered by sid instead of name.
				if (findStr.Length == 0)
				{
					cmd.CommandText += " ORDER BY subway_station.sid";
				}
				else
				{
					cmd.CommandText += " ORDER BY subway_station.name";
				}

				// Scrollable is needed because the rows are counted first and then rewound with
				// ReadFirst.
				resultSet = cmd.ExecuteResultSet(ResultSetOptions.Scrollable);

				this.sidList.Clear();

				this.listBox.Items.Clear();
				this.listBox.BeginUpdate();

				int count = 0;
				int percent = 0;
				int total = 0;

				// Counts the rows up front so progress can be shown as count/total.
				while (resultSet.Read())
					total++;
				resultSet.ReadFirst();

				string listStr = "";
				if (total > 0)
				{
					this.UpdateProgress("목록 생성중(0/" + total + ")", 30);
					// The do/while reads the current row first, since ReadFirst already positioned
					// the cursor on row one.
					do
					{
						// Each entry holds the sid as text and the line name.
						// ShowSubwayStationInfo parses the first element back to int, and the
						// list-box index selects the entry.
						this.sidList.Add(new string[]{"" + resultSet.GetInt32(0), resultSet.GetString(2)});

						count++;
						// Pads single digits so entry 7 of station "X" on line "L" reads "07. X
						// (L)"; counts of 100 or more are not padded further.
						if (count < 10)
							listStr = "0" + count;
						else
							listStr = "" + count;
						listStr = listStr + ". " + resultSet.GetString(1);
						listStr = listStr + " (" + resultSet.GetString(2) + ")";

						// Maps progress onto 0..65, updating only on multiples of 5. With total
						// 20, count 4 gives 13 (skipped) and count 20 gives 65.
						percent = (count * 65) / total;
						if (percent % 5 == 0)
							this.UpdateProgress("목록 생성중(" + count + "/" + total + ")", percent);
						this.listBox.Items.Add(listStr);
						
					} while(resultSet.Read());
				}

				this.UpdateProgress(null, 100);
				this.listBox.EndUpdate();

				resultSet.Close();
				cmd.Dispose();

				if (this.listBox.Items.Count == 0)
				{
					MessageBox.Show("검색결과가 없습니다.");
					this.searchText.Focus();
				}
				else
				{
					this.listBox.Focus();
					// Selecting row 0 lets Enter open the first result at once.
					this.listBox.SelectedIndex = 0;
				}
			}
			catch
			{
				MessageBox.Show(this.main.DB_ERROR);
			}
			finally
			{
				if (resultSet != null)
					resultSet.Close();

				if (cmd != null)
					cmd.Dispose();

				if (conn != null)
					conn.Close();

				this.UpdateProgress(null, 100);
			}
		}



		/*
		 * info
		 */

		public void ShowSubwayStationInfo(string[] station)
		{
			// Switches to the first info tab before loading, so it shows while the queries run.
			this.tabControl1.SelectedIndex = 1;

			int sid = int.Parse(station[0]);
			string lineStr = station[1];

			SqlCeConnection conn = null;
			SqlCeCommand cmd = null;
			SqlCeResultSet resultSet = null;

			this.UpdateProgress("DB 연결중", 0);
			try
			{
				this.UpdateProgress("DB 연결중", 10);

				conn = new SqlCeConnection(this.main.logic.GetConnectString());
				conn.Open();
				cmd = conn.CreateCommand();

				this.UpdateProgress("쿼리 생성중", 20);
				
				cmd.CommandText =
					"SELECT   cid, lid, name, x, y, gateway_info_count, " +
					"gateway_traffic_count, time_info_count, exchange_info_count, " +
					"info1, info2, info3, info4, info5, info6, info7, info8 " +
					"FROM     subway_station " +
					"WHERE   (sid = " + sid + ")";
				
				resultSet = cmd.ExecuteResultSet(ResultSetOptions.None);
				// Reads exactly one row; the counts in columns 5 to 8 then decide which later
				// section queries run.
				resultSet.Read();

                this.infoLabel1.Text = this.infoLabel2.Text = this.infoLabel3.Text = this.infoLabel4.Text =
					resultSet.GetString(2) + "(" + lineStr + ")";

                this.stationX = resultSet.GetInt32(3);
                this.stationY = resultSet.GetInt32(4);

				int infoCount = resultSet.GetInt32(5);
				int gatewayCount = resultSet.GetInt32(6);
				int timeCount = resultSet.GetInt32(7);
				int exchangeCount = resultSet.GetInt32(8);
				
				this.UpdateProgress("이용정보 확인중", 30);

				this.p1.Controls.Clear();
				// Each label sits at y + dy * lineCount, e.g. the fourth label (lineCount 3) lands
				// at 5 + 54 = 59. Sub-items are indented by dx.
				int y = 5;
				int x = 5;
				int dy = 18;
				int lineCount = 0;
				int dx = 15;
				
				Label label = this.GetLabel("- 주소: " + resultSet.GetString(9));
				label.Location = new Point(x, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
				label = this.GetLabel("- 전화번호: " + resultSet.GetString(10));
				label.Location = new Point(x, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
				label = this.GetLabel("- 이용정보");
				label.Location = new Point(x, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
				label = this.GetLabel("플랫폼: " + resultSet.GetString(11));
				label.Location = new Point(x + dx, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
				label = this.GetLabel("출구정보: " + resultSet.GetString(12));
				label.Location = new Point(x + dx, y + dy * (lineCount++));
				this.p1.Controls.Add(label);

				label = this.GetLabel("화장실: " + resultSet.GetString(13));
				label.Location = new Point(x + dx, y + dy * (lineCount++));
				this.p1.Controls.Add(label);

				label = this.GetLabel("내리는 문 위치: " + resultSet.GetString(14));
				label.Location = new Point(x + dx, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
				label = this.GetLabel("반대편 횡단: " + resultSet.GetString(15));
				label.Location = new Point(x + dx, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
				label = this.GetLabel("현장사무소: " + resultSet.GetString(16));
				label.Location = new Point(x + dx, y + dy * (lineCount++));
				this.p1.Controls.Add(label);
				
                this.UpdateProgress("환승정보 확인중", 40);

				if (exchangeCount != 0)
				{
					// Adds a 5-pixel gap before the transfer section; every later row on p1
					// inherits the shift.
					y += 5;
					label = this.GetLabel("- 최단환승");
					label.Location = new Point(x, y + dy * (lineCount++));
					this.p1.Controls.Add(label);

					cmd.CommandText =
						"SELECT direction, position " +
						"FROM      subway_exchange " +
						"WHERE   (sid = " + sid + ")";

					// Each result set is closed before the next query replaces it; the last is
					// closed in finally.
					resultSet.Close();
					resultSet = cmd.ExecuteResultSet(ResultSetOptions.None);
					while (resultSet.Read())
					{
						label = this.GetLabel(resultSet.GetString(0));
						// Each transfer row adds two full-width centered labels, plus 3 extra
						// pixels of spacing.
						label.Location = new Point(0, y + dy * (lineCount++));
						label.Size = new Size(240, label.Size.Height);
						label.TextAlign = ContentAlignment.TopCenter;
						this.p1.Controls.Add(label);
						
						label = this.GetLabel(resultSet.GetString(1));
						label.Location = new Point(0, y + dy * (lineCount++));
						label.Size = new Size(240, label.Size.Height);
						label.TextAlign = ContentAlignment.TopCenter;
						this.p1.Controls.Add(label);
						y += 3;
					}		
				}

				



		
				
				this.UpdateProgress("출구정보 확인중", 60);
				string showStr = "";
				string blank3 = "   ";
				if (infoCount == 0)
				{
                    showStr = "출구정보가 없습니다.";
				}
				else
				{
					cmd.CommandText =
						"SELECT gateway_no, information " +
						"FROM      gateway_info " +
						"WHERE   (sid = " + sid + ")";

					resultSet.Close();
					resultSet = cmd.ExecuteResultSet(ResultSetOptions.None);
					while (resultSet.Read())
					{
						showStr += resultSet.GetInt32(0) + "번 출구\r\n";					

						// The text is '|'-separated with a trailing separator, so the last element
						// is skipped. For example, "a|b|" yields lines "a" and "b".
						string[] exitLines = resultSet.GetString(1).Split('|');
						for (int i = 0; i < exitLines.Length - 1; i++)
						{
							showStr += blank3 + exitLines[i] + "\r\n";
						}
						showStr += "\r\n";
					}
				}
				this.infoTextBox2.Text = showStr;



		
				
				this.UpdateProgress("열차시각정보 확인중", 80);
				showStr = "";
				// The timetable section is gated on timeCount, the station's timetable count.
				if (timeCount == 0)
				{
					showStr = "열차시각정보가 없습니다.";
				}
				else
				{
					cmd.CommandText =
						"SELECT   direction, start, content_list " +
						"FROM      subway_time " +
						"WHERE   (sid = " + sid + ")";

					resultSet.Close();
					resultSet = cmd.ExecuteResultSet(ResultSetOptions.None);
					while (resultSet.Read())
					{
						// A start value of 1 selects one heading label; any other value selects
						// the other.
						showStr += resultSet.GetString(0) + "  " + (resultSet.GetInt32(1) == 1 ? "첫차" : "막차") + "\r\n";					

						string[] timeLines = resultSet.GetString(2).Split('|');
						for (int i = 0; i < timeLines.Length - 1; i++)
						{
							// Underscores inside each timetable entry are shown as spaces.
							showStr += blank3 + timeLines[i].Replace('_', ' ') + "\r\n";
						}
						showStr += "\r\n";
					}
				}
				this.infoTextBox4.Text = showStr;

				






				this.UpdateProgress("교통정보 로딩중", 90);

				this.p3.Controls.Clear();

				// Cleared together with p3.Controls so the two lists start aligned at index 0.
				this.linkQueryList.Clear();
				y = 5;
				x = 5;
				dy = 18;
				lineCount = 0;
				dx = 15;
				if (gatewayCount != 0)
				{
					cmd.CommandText =
						"SELECT gateway_no, bus_station_name, bus_list " +
						"FROM      gateway_traffic " +
						"WHERE   (sid = " + sid + ")";

					resultSet.Close();
					resultSet = cmd.ExecuteResultSet(ResultSetOptions.None);
					string showString = "";
					while (resultSet.Read())
					{
						label = this.GetLabel("- " + resultSet.GetInt32(0) + "번 출구");
						// The exit label does not advance lineCount, so the stop-name link shares
						// its row, and the bus links start on the next row.
						label.Location = new Point(x, y + dy * lineCount);
						label.Size = new Size(65, label.Size.Height);
						this.p3.Controls.Add(label);
						// Keeps linkQueryList aligned with p3.Controls; the exit label is not a
						// link, so its slot holds null and linkLabel_Click ignores it.
						this.linkQueryList.Add(null);

						showString = resultSet.GetString(1);
						LinkLabel linkLabel = this.GetLinkLabel(showString);
						linkLabel.Location = new Point(x + 70, y + dy * (lineCount++));
						linkLabel.Size = new Size(140, linkLabel.Size.Height);
						this.p3.Controls.Add(linkLabel);
						this.linkQueryList.Add(showString);

						string busLineString = resultSet.GetString(2);
						// Each element before the trailing '|' is "id_label"; the id goes into
						// linkQueryList and the label becomes the link text.
						string[] buses = busLineString.Split('|');
						int k = 0;
						for(int i = 0; i < buses.Length - 1; i++)
						{
							string[] idAndLabel = buses[i].Split('_');
							linkLabel = this.GetLinkLabel(idAndLabel[1]);
							linkLabel.Location = new Point(x + dx + k, y + dy * lineCount);
							this.p3.Controls.Add(linkLabel);
							// k becomes the right edge of the link just added. The next link
							// starts after it, offset by dx.
							k = this.p3.Controls[this.p3.Controls.Count - 1].Location.X + 
								this.p3.Controls[this.p3.Controls.Count - 1].Width;	
							// Wraps to a new row once the edge passes the form width minus 70. The
							// last bus (index Length - 2) never wraps, so it leaves no empty row.
							if (k > this.Width - 70 && i != buses.Length - 2)
							{
								k = 0;
								lineCount++;
							}
							this.linkQueryList.Add(int.Parse(idAndLabel[0]));
						}
						k = 0;
						// Leaves one blank row between exits.
						lineCount += 2;
						
					}

				}
				// Reached only when every section loaded; on an exception showSid keeps its
				// previous value.
				this.showSid = sid;
				this.ToggleChange();
			}
			catch
			{
				MessageBox.Show(this.main.DB_ERROR);
			}
			finally
			{
				if (resultSet != null)
					resultSet.Close();

				if (cmd != null)
					cmd.Dispose();

				if (conn != null)
					conn.Close();

                this.UpdateProgress(null, 100);
			}
		}

		private Label GetLabel(string str)
		{
			Label label = new Label();
			label.Size = new Size(220, 16);
			label.Text = str;
			return label;
		}

		private LinkLabel GetLinkLabel(string str)
		{
			LinkLabel linkLabel = new LinkLabel();
			// Width is estimated at 10 pixels per character, e.g. a 4-character label is 40 pixels
			// wide.
			linkLabel.Size = new Size(str.Length * 10, 16);
			linkLabel.Text = str;
			linkLabel.Click += new EventHandler(this.linkLabel_Click);
			return linkLabel;
		}

		private void linkLabel_Click(object sender, EventArgs e)
		{
			// The control's position in p3 is the index into linkQueryList, which holds the data
			// for that link.
			int index = this.p3.Controls.IndexOf((Control) sender);
			object showObject = this.linkQueryList[index];

			// A stop name opens the station search form and a bus id opens the bus search form;
			// both close this form. Null slots belong to exit labels and do nothing.
			if (showObject is string)
			{
				this.main.SetAfterForm(this.main.localStationSearchForm, showObject);
				this.Close();
			}
			else if (showObject is int)
			{
                this.main.SetAfterForm(this.main.localBusSearchForm, showObject);
				this.Close();
			}
		}

		/*
		 * event
		 */
		private List<string[]> sidList;

		private void ProcessKeyDown(object sender, KeyEventArgs e)
		{
			if (this.searchText == sender)
			{
				if (e.KeyCode == Keys.Down)
				{
					e.Handled = true;
					// Down from the text box moves focus to the search button rather than into the
					// list.
					this.searchButton.Focus();
				}
				// Enter searches only while the search button is enabled, i.e. once lines have loaded.
				else if (e.KeyCode == Keys.Return && this.searchButton.Enabled)
				{
					this.searchButton_Click(null, null);
				}
			}

			if (sender == this.listBox)
			{
				if (e.KeyCode == Keys.Return)
				{
					// Bounds-checked against sidList, since the list box and sidList are filled in
					// the same loop.
					if (this.listBox.SelectedIndex >= 0 && this.listBox.SelectedIndex < this.sidList.Count)
						this.ShowSubwayStationInfo(this.sidList[this.listBox.SelectedIndex]);
				}
				else if (e.KeyCode == Keys.Up)
				{
					// Up on the first row, or with nothing selected, clears the selection and
					// returns focus to the search box.
					if (this.listBox.SelectedIndex == 0 || this.listBox.SelectedIndex == -1)
					{
						this.listBox.SelectedIndex = -1;
						this.searchText.Focus();
						e.Handled = true;
					}
				}
			}
		}

		/*
		 * else
		 */

		private void ToggleChange()
		{
			// The map menu is offered only on an info tab and only after a station has loaded.
			if (this.tabControl1.SelectedIndex != 0 && this.showSid != -1)
				this.toggleMenu.Text = "지도 보기";
			else
				this.toggleMenu.Text = "";
		}

		private void UpdateProgress(string str, int value)
		{
			// 0 shows the progress controls and 100 hides them. -1 leaves the bar value unchanged,
			// and a null string keeps the current label text.
			if (value == 0)
			{
				this.progressBar.Visible = true;
				this.progressLabel.Visible = true;
			}
			else if (value == 100)
			{
				this.progressBar.Visible = false;
				this.progressLabel.Visible = false;
			}

			if (str != null)
				this.progressLabel.Text = str;

			if (value != -1)
				this.progressBar.Value = value;

			// Forces an immediate repaint, because the queries run synchronously on the UI thread
			// and would otherwise block painting until they finish.
			this.progressBar.Refresh();
			this.progressLabel.Refresh();
		}

		private void closeMenu_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void toggleMenu_Click(object sender, System.EventArgs e)
		{
			if (this.tabControl1.SelectedIndex != 0 && this.showSid != -1)
			{
                // Centers the main map on the shown station and returns Yes to the caller before
                // closing.
                this.main.MoveMap(this.stationX, this.stationY);
				this.main.Visible = true;
				this.DialogResult = DialogResult.Yes;
				this.Close();
			}
			else
			{
				this.toggleMenu.Text = "";
			}
		}

		/// <summary>
		/// Switching tabs re-evaluates whether the map menu should be shown.
		/// </summary>
		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.ToggleChange();
		}

		/// <summary>
		/// The main form is hidden while this form is active and shown again when it closes. The
		/// lines are loaded again here once a new DB has been chosen (bNeedLoad).
		/// </summary>
		private void LocalSubwaySearchForm_Activated(object sender, System.EventArgs e)
		{
			this.main.Visible = false;
			// Deferred with BeginInvoke so the form can paint before the query runs. Load queues
			// the same call, but bNeedLoad lets only the first one run.
			BeginInvoke(new EventHandler(this.LoadSubwayLine));
		}

		private void LocalSubwaySearchForm_Closed(object sender, System.EventArgs e)
		{
			// Restores the main form, which Activated hid.
			this.main.Visible = true;
		}

		/*
		 * loading
		 */

		private void LoadSubwayLine(object sender, System.EventArgs e)
		{
			if (this.bNeedLoad)
			{
				this.Refresh();
				this.UpdateProgress("노선 확인중", 0);
				this.bNeedLoad = false;
				// Lines of an earlier DB no longer count, so searching waits for this load.
				this.searchButton.Enabled = false;

				this.subwayLineList = new List<SubwayLine>();

				SqlCeConnection conn = null;
				SqlCeCommand cmd = null;
				SqlCeResultSet resultSet = null;

				this.UpdateProgress("노선 확인중", 10);

				try
				{
					conn = new SqlCeConnection(this.main.logic.GetConnectString());
					this.UpdateProgress("노선 확인중", 30);
					conn.Open();
					cmd = conn.CreateCommand();
					this.UpdateProgress("노선 확인중", 50);
					cmd.CommandText = "SELECT lid, name, station_count FROM subway_line";

					resultSet = cmd.ExecuteResultSet(ResultSetOptions.None);
					this.UpdateProgress("목록 작성중", 70);
					while (resultSet.Read())
					{
						SubwayLine line = new SubwayLine();
						line.lid = resultSet.GetInt32(0);
						line.name = resultSet.GetString(1);
						line.count = resultSet.GetInt32(2);
						this.subwayLineList.Add(line);
					}
					this.UpdateProgress("목록 작성중", 90);

					resultSet.Close();
					cmd.Dispose();
				}
				catch
				{
					MessageBox.Show("DB 확인 실패");
					// Returning on failure leaves the search button disabled; the finally block
					// still hides the progress bar.
					return;
				}
				finally
				{
					this.UpdateProgress(null, 100);
				}

				// An empty line table leaves searching disabled, because the combo and
				// searchButton_Click need at least one line.
				if (this.subwayLineList.Count == 0)
				{
					MessageBox.Show("DB에 지하철 정보가 없습니다.");
					return;
				}
				this.searchButton.Enabled = true;

				this.lineComboBox.BeginUpdate();
				this.lineComboBox.Items.Clear();
				// This entry occupies combo index 0, which is why line entries are offset by one
				// everywhere else.
				this.lineComboBox.Items.Add("전체");
				foreach (SubwayLine sl in this.subwayLineList)
				{
					this.lineComboBox.Items.Add(sl.name);
				}
				this.lineComboBox.EndUpdate();
				this.lineComboBox.SelectedIndex = 0;
			}
		}

		private void LocalSubwaySearchForm_Load(object sender, System.EventArgs e)
		{
			// Queued rather than called directly so loading starts after the form is shown; the
			// bNeedLoad check makes the Activated call a no-op afterwards.
			BeginInvoke(new EventHandler(this.LoadSubwayLine));
		}
	}
}

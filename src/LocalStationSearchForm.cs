/*
 * Searches bus stops in a SQL Server Compact database by a name fragment and an optional square
 * around the main form's position. It lists the matches with their offset from that position. From
 * a chosen stop it opens either the buses serving it or the map at it. searchButton_Click fills
 * listBox and the parallel stationXYList, and ShowStationInfo fills busListBox and the parallel
 * idList; handlers pick a row by index into these lists, so each list must stay in step with its
 * list box. On activation the form reads main.afterForm and afterFormParam to start from
 * coordinates or a search term.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace NeverMap {
	public class LocalStationSearchForm : Form {

		private MainForm main;
        /// <summary>
        /// Bus ids in the same order as busListBox rows, rebuilt by each ShowStationInfo call.
        /// </summary>
        private System.Collections.Generic.List<int> idList = null;
        /// <summary>
        /// Stop coordinates as {x, y} pairs in the same order as listBox rows, rebuilt by each
        /// search and read by the selected row's index.
        /// </summary>
        private System.Collections.Generic.List<int[]> stationXYList = null;

        /// <summary>
        /// Coordinates of the stop last shown on the info tab; toggleMenu moves the map here.
        /// </summary>
        private int stationX = 0;
        private int stationY = 0;

		#region 컴퍼넌트 코드
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage searchTabPage;
		private System.Windows.Forms.TabPage infoTabPage;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox searchText;
		private System.Windows.Forms.Button searchButton;
		private System.Windows.Forms.MenuItem toggleMenu;
		private System.Windows.Forms.ListBox listBox;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label stationLabel;
		private System.Windows.Forms.ListBox busListBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label infoLabel;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.ComboBox distanceComboBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox enterComboBox;
		private System.Windows.Forms.Button enterToggleButton;
		#endregion

		/// <summary>
		/// main must be set before InitializeComponentManually, which reads its font, and the
		/// designer controls must exist before that method fills the combo boxes.
		/// </summary>
		public LocalStationSearchForm(MainForm main) {
			// Windows 폼 디자이너 지원에 필요합니다.
			this.main = main;
			this.InitializeComponent();
			this.InitializeComponentManually();

			this.searchText.Focus();
		}

		/// <summary>
		/// 사용중인 모든 리소스를 정리합니다.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form 디자이너에서 생성한 코드
		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent() {
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.closeMenu = new System.Windows.Forms.MenuItem();
			this.toggleMenu = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.searchTabPage = new System.Windows.Forms.TabPage();
			this.listBox = new System.Windows.Forms.ListBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.enterComboBox = new System.Windows.Forms.ComboBox();
			this.enterToggleButton = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.distanceComboBox = new System.Windows.Forms.ComboBox();
			this.searchButton = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.searchText = new System.Windows.Forms.TextBox();
			this.infoTabPage = new System.Windows.Forms.TabPage();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label3 = new System.Windows.Forms.Label();
			this.infoLabel = new System.Windows.Forms.Label();
			this.stationLabel = new System.Windows.Forms.Label();
			this.busListBox = new System.Windows.Forms.ListBox();
			this.progressLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.tabControl1.SuspendLayout();
			this.searchTabPage.SuspendLayout();
			this.panel2.SuspendLayout();
			this.infoTabPage.SuspendLayout();
			this.panel1.SuspendLayout();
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
			this.tabControl1.Controls.Add(this.infoTabPage);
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
			this.listBox.Location = new System.Drawing.Point(0, 61);
			this.listBox.Name = "listBox";
			this.listBox.Size = new System.Drawing.Size(240, 184);
			this.listBox.TabIndex = 2;
			this.listBox.GotFocus += new System.EventHandler(this.listBox_GotFocus);
			this.listBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.enterComboBox);
			this.panel2.Controls.Add(this.enterToggleButton);
			this.panel2.Controls.Add(this.label2);
			this.panel2.Controls.Add(this.distanceComboBox);
			this.panel2.Controls.Add(this.searchButton);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.searchText);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(240, 60);
			// 
			// enterComboBox
			// 
			this.enterComboBox.Location = new System.Drawing.Point(56, 32);
			this.enterComboBox.Name = "enterComboBox";
			this.enterComboBox.Size = new System.Drawing.Size(123, 22);
			this.enterComboBox.TabIndex = 9;
			this.enterComboBox.SelectedIndexChanged += new System.EventHandler(this.enterComboBox_SelectedIndexChanged);
			// 
			// enterToggleButton
			// 
			this.enterToggleButton.Enabled = false;
			this.enterToggleButton.Location = new System.Drawing.Point(184, 33);
			this.enterToggleButton.Name = "enterToggleButton";
			this.enterToggleButton.Size = new System.Drawing.Size(49, 21);
			this.enterToggleButton.TabIndex = 8;
			this.enterToggleButton.Text = "지도";
			this.enterToggleButton.Click += new System.EventHandler(this.enterToggleButton_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(2, 33);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(50, 14);
			this.label2.Text = "Enter키";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// distanceComboBox
			// 
			this.distanceComboBox.Location = new System.Drawing.Point(129, 5);
			this.distanceComboBox.Name = "distanceComboBox";
			this.distanceComboBox.Size = new System.Drawing.Size(50, 22);
			this.distanceComboBox.TabIndex = 3;
			// 
			// searchButton
			// 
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
			this.label1.Text = "정류장";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// searchText
			// 
			this.searchText.Location = new System.Drawing.Point(56, 5);
			this.searchText.Name = "searchText";
			this.searchText.Size = new System.Drawing.Size(67, 21);
			this.searchText.TabIndex = 0;
			this.searchText.GotFocus += new System.EventHandler(this.searchText_GotFocus);
			this.searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
			// 
			// infoTabPage
			// 
			this.infoTabPage.Controls.Add(this.panel1);
			this.infoTabPage.Controls.Add(this.busListBox);
			this.infoTabPage.Location = new System.Drawing.Point(0, 0);
			this.infoTabPage.Name = "infoTabPage";
			this.infoTabPage.Size = new System.Drawing.Size(232, 242);
			this.infoTabPage.Text = "정보";
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.infoLabel);
			this.panel1.Controls.Add(this.stationLabel);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(232, 44);
			// 
			// label3
			// 
			this.label3.BackColor = System.Drawing.Color.Blue;
			this.label3.Location = new System.Drawing.Point(5, 20);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(230, 2);
			this.label3.Text = "label3";
			// 
			// infoLabel
			// 
			this.infoLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.infoLabel.Location = new System.Drawing.Point(0, 22);
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.Size = new System.Drawing.Size(232, 22);
			// 
			// stationLabel
			// 
			this.stationLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.stationLabel.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.stationLabel.Location = new System.Drawing.Point(0, 0);
			this.stationLabel.Name = "stationLabel";
			this.stationLabel.Size = new System.Drawing.Size(232, 19);
			this.stationLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// busListBox
			// 
			this.busListBox.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.busListBox.Location = new System.Drawing.Point(0, 44);
			this.busListBox.Name = "busListBox";
			this.busListBox.Size = new System.Drawing.Size(232, 198);
			this.busListBox.TabIndex = 0;
			this.busListBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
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
			// LocalStationSearchForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.Name = "LocalStationSearchForm";
			this.Text = "네버맵";
			this.Closed += new System.EventHandler(LocalStationSearchForm_Closed);
			this.Activated += new System.EventHandler(LocalStationSearchForm_Activated);
			this.tabControl1.ResumeLayout(false);
			this.searchTabPage.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.infoTabPage.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region DB 관련 함수

		private void searchButton_Click(object sender, System.EventArgs e) {
			string name = this.searchText.Text.Trim();
			// Index 0 means no distance limit; index i means a square of i*100 units around the
			// main position, matching the i*100 m labels.
			int selectedDistance = this.distanceComboBox.SelectedIndex;
			// An empty name still matches everything through LIKE '%%', so at least one of the two
			// conditions is required.
			if(name.Length == 0 && selectedDistance <= 0) {
				MessageBox.Show("검색조건을 입력하세요.");
				return;
			}

			SqlCeConnection conn = null;
			SqlCeCommand cmd = null;
			SqlCeResultSet rs = null;

			this.UpdateProgress("DB 연결중", 0);
			try {
				this.UpdateProgress("DB 연결중", 10);
				conn = new SqlCeConnection(main.logic.GetConnectString());
				conn.Open();
				
				cmd = conn.CreateCommand();

				this.UpdateProgress("쿼리 생성중", 20);
				string query = "SELECT name, x, y FROM bus_station_info WHERE (name LIKE @name)";
				cmd.Parameters.AddWithValue("@name", "%" + name + "%");
				if(selectedDistance > 0) {
					query += " AND ";
					// Example: distance index 3 with posX 5000 gives x BETWEEN 4700 AND 5300; y is
					// bounded the same way, so the area is a square, not a circle.
					query += " (x BETWEEN " + (main.posX - 100 * selectedDistance) + " AND " + (main.posX + 100 * selectedDistance) + ")";
					query += " AND ";
					query += " (y BETWEEN " + (main.posY - 100 * selectedDistance) + " AND " + (main.posY + 100 * selectedDistance) + ")";
				}
				query += " ORDER BY name";
				cmd.CommandText = query;
				// Scrollable is needed because the rows are read once to count them and then
				// rewound with ReadFirst.
				rs = cmd.ExecuteResultSet(ResultSetOptions.Scrollable);

				this.listBox.Items.Clear();
				// A selection saved on the previous list means nothing on this one.
				this.toggleSelectedIndex = -1;
				this.listBox.BeginUpdate();
				int index = 0;
				int progress = 0;
				this.stationXYList = new System.Collections.Generic.List<int[]>();

				string listStr = "";

				int count = 0;
				// Counts the rows first so the progress label can show index/count; ReadFirst then
				// sits on the first row, which the do-while uses before its first Read.
				while(rs.Read()) { count++; }
				rs.ReadFirst();

				if(count > 0) {
					this.UpdateProgress("목록 생성중(0/" + count + ")", 30);
					do {
						index++;
						
						if(index < 10) {
							listStr = "0" + index;
						} else {
							listStr = "" + index;
						}
						listStr += ". " + rs.GetString(0);
						int sx = rs.GetInt32(1);
                        int sy = rs.GetInt32(2);
                        
						// The gap is main position minus stop, so a positive x gap is labelled W-
						// by DistanceStr.
						int distx = main.posX - sx;
						int disty = main.posY - sy;
						listStr += "  " + this.DistanceStr(distx, disty);

                        // Added in the same step as the list item, so row n of listBox maps to
                        // stationXYList[n].
                        this.stationXYList.Add(new int[]{sx, sy});
						this.listBox.Items.Add(listStr);

						// Scales the rows to 0..65 and repaints only on multiples of 5; with 26
						// rows, every second row (5, 10, ...) triggers an update.
						progress = (index * 65) / count;
						if(progress % 5 == 0) this.UpdateProgress("목록 생성중(" + index + "/" + count + ")", progress);
					} while(rs.Read());
				}
				this.UpdateProgress(null, 100);

				this.listBox.EndUpdate();

				rs.Close();
				cmd.Dispose();

				if(this.listBox.Items.Count == 0) {
					MessageBox.Show("검색결과가 없습니다.");
					this.searchText.Focus();
				} else {
					this.listBox.Focus();
					this.listBox.SelectedIndex = 0;
				}
			} catch {
				// Any failure in connecting, querying or reading ends in the same message; the
				// finally block still closes what was opened and hides the progress bar.
				MessageBox.Show(main.DB_ERROR);
			} finally {
				if(rs != null) rs.Close();
				if(cmd != null) cmd.Dispose();
				if(conn != null) conn.Close();
				this.UpdateProgress(null, 100);
			}
		}

		/// <summary>
		/// Formats each axis separately, naming where the stop lies: a positive gap gets "W-"/"S-",
		/// a negative gap gets "E-"/"N-" and is made positive, and a zero gap gets no prefix and
		/// shows "0m". For example, (-2350, 750) gives "(E-2.3Km  S-750m)". The tenths digit is
		/// truncated, not rounded.
		/// </summary>
		private string DistanceStr(int gapx, int gapy) {
			string distanceStr = "(";
			if(gapx > 0) {
				distanceStr += "W-";
			} else if(gapx < 0) {
				distanceStr += "E-";
				gapx = gapx * -1;
			}
			int km = gapx / 1000;
			int dm = gapx % 1000;
			// m is the hundreds digit, shown as tenths of a km, while dm keeps the full remainder
			// for gaps under 1000.
			int m = (gapx - km * 1000) / 100;
			if(km > 0) {
				distanceStr += km + "." + m + "Km ";
			} else {
				distanceStr += dm + "m ";
			}
			distanceStr += " ";
			if(gapy > 0) {
				distanceStr += "S-";
			} else if(gapy < 0) {
				distanceStr += "N-";
				gapy = gapy * -1;
			}
			km = gapy / 1000;
			dm = gapy % 1000;
			m = (gapy - km * 1000) / 100;
			if(km > 0) {
				distanceStr += km + "." + m + "Km";
			} else {
				distanceStr += dm + "m";
			}
			distanceStr += ")";
			return distanceStr;
		}

		/// <summary>
		/// Has no catch, so a database error reaches the caller after the finally block closes
		/// resources and hides the progress bar.
		/// </summary>
		public void ShowStationInfo(int x, int y) {

			// Stored before querying, so the info tab's map action targets these coordinates even
			// if no name is found.
			this.stationX = x;
			this.stationY = y;

			SqlCeConnection conn = null;
			SqlCeCommand cmd = null;
			SqlCeResultSet rs = null;

			this.UpdateProgress("DB 연결중", 0);
			try {
				this.UpdateProgress("DB 연결중", 10);
				conn = new SqlCeConnection(main.logic.GetConnectString());
				conn.Open();
				
				cmd = conn.CreateCommand();

				this.UpdateProgress("쿼리 생성중", 20);
				cmd.CommandText = "SELECT name FROM bus_station_info WHERE (x = " + x + ") AND (y = " + y + ")";
				rs = cmd.ExecuteResultSet(ResultSetOptions.None);

				// With no stop at these coordinates the label keeps its previous text.
				if(rs.Read()) {
					stationLabel.Text = rs.GetString(0);
				}

				// Buses are found through station_list rows at the same coordinates, so the stop
				// is matched by position, not by name.
				string query = "SELECT   id, no, start_station, finish_station ";
				query += "FROM bus_info WHERE   (id IN (SELECT   bus_id FROM station_list ";
				query += "WHERE   (x = " + x + ") AND (y = " + y + ")))";

				cmd.CommandText = query;
				rs.Close();
				rs = cmd.ExecuteResultSet(ResultSetOptions.Scrollable);

				int count = 0;
				while(rs.Read()) { count++; }
				infoLabel.Text = "  정차 버스: " + count + "대";

				rs.ReadFirst();

				this.UpdateProgress("목록 생성중(0/" + count + ")", 30);
				this.busListBox.Items.Clear();
				this.busListBox.BeginUpdate();

				int index = 0;
				int progress = 0;

				this.idList = new System.Collections.Generic.List<int>();

				string listStr = "";
				if(count > 0) {
					do {
						index++;
						if(index < 10) {
							listStr = "0" + index;
						} else {
							listStr = "" + index;
						}
						listStr += ". ";
						listStr += rs.GetString(1) + " (" + rs.GetString(2) + "-" + rs.GetString(3) + ")";
						this.idList.Add(rs.GetInt32(0));
						this.busListBox.Items.Add(listStr);

						progress = (index * 65) / count;
						if(progress % 5 == 0) this.UpdateProgress("목록 생성중(" + index + "/" + count + ")", progress);
					} while(rs.Read());
				}
				this.UpdateProgress(null, 100);

				this.busListBox.EndUpdate();
				rs.Close();
				cmd.Dispose();

				busListBox.Focus();
				// With no buses the selection is cleared, so the Enter handler's SelectedIndex >=
				// 0 check blocks the hand-off.
				if(this.busListBox.Items.Count != 0) {
					busListBox.SelectedIndex = 0;
				} else {
					busListBox.SelectedIndex = -1;
				}
				// Switching tabs fires tabControl1_SelectedIndexChanged, which focuses busListBox
				// and updates the menu text.
				tabControl1.SelectedIndex = 1;
			} finally {
				if(rs != null) rs.Close();
				if(cmd != null) cmd.Dispose();
				if(conn != null) conn.Close();
				this.UpdateProgress(null, 100);
			}
		}
		#endregion

		#region GUI 관련 함수

		/// <summary>
		/// Shared KeyDown handler for searchText, listBox and busListBox, told apart by sender.
		/// </summary>
		private void ProcessKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if(this.searchText == sender) {
				if(e.KeyCode == Keys.Down) {
					e.Handled = true;
					// Handled keeps the text box from also acting on Down.
					this.searchButton.Focus();
				} else if(e.KeyCode == Keys.Return) {
					searchButton_Click(null, null);
				}
			} if(sender == this.listBox) {
				if(e.KeyCode == Keys.Return) {
					// With the combo at index 0 ("정보 보기"), Enter opens stop info and any other
					// choice jumps to the map. enterToggleButton does the opposite choice. With no
					// stop selected (no results) it does nothing.
					if(this.listBox.SelectedIndex == -1) return;
					if(enterComboBox.SelectedIndex == 0) {
						ShowStationInfo(this.stationXYList[this.listBox.SelectedIndex][0], this.stationXYList[this.listBox.SelectedIndex][1]);
					} else {
						main.MoveMap(this.stationXYList[this.listBox.SelectedIndex][0], this.stationXYList[this.listBox.SelectedIndex][1]);
						main.Visible = true;
						this.DialogResult = DialogResult.Yes;
						this.Close();
					}
					return;
				} else if(e.KeyCode == Keys.Up) {
					// Up on the first row, or with nothing selected, leaves the list for the
					// search box and clears the selection.
					if(this.listBox.SelectedIndex == 0 || this.listBox.SelectedIndex == -1) {
						this.listBox.SelectedIndex = -1;
						this.searchText.Focus();
						e.Handled = true;
					}
				}
			} else if(sender == this.busListBox) {
				if(e.KeyCode == Keys.Return && this.busListBox.SelectedIndex >= 0) {
					// Hands the chosen bus id to the bus search form through main.SetAfterForm,
					// then closes this form; a stop without buses has none to hand.
					main.SetAfterForm(main.localBusSearchForm, this.idList[this.busListBox.SelectedIndex]);
					this.Close();
				}
			}
		}

		/// <summary>
		/// Labels the toggle menu with the action it will take: results from the text box, input
		/// from the list, or the map on the info tab. It runs only from focus and tab events, so
		/// other focus changes keep the last label.
		/// </summary>
		private void ToggleChange() {
			if(tabControl1.SelectedIndex == 0) {
				if(this.searchText.Focused) {
					this.toggleMenu.Text = "결과";
				} else if(this.listBox.Focused) {
					this.toggleMenu.Text = "입력";
				}
			} else {
				this.toggleMenu.Text = "지도 보기";
			}

			if(this.listBox.Focused) {
				// The button acts on the selected list row, so it is enabled only while the list
				// has focus.
				this.enterToggleButton.Enabled = true;
			} else {
				this.enterToggleButton.Enabled = false;
			}
		}

		/// <summary>
		/// 0 shows the bar and label, 100 hides them, -1 leaves the bar value alone, and a null
		/// text keeps the label. Refresh repaints at once, because the DB work runs on the UI
		/// thread and would otherwise delay painting.
		/// </summary>
		private void UpdateProgress(string str, int value) {
			if(value == 0) {
				this.progressBar.Visible = true;
				this.progressLabel.Visible = true;
			} else if(value == 100) {
				this.progressBar.Visible = false;
				this.progressLabel.Visible = false;
			}
			if(str != null) this.progressLabel.Text = str;
			if(value != -1) this.progressBar.Value = value;
			this.progressBar.Refresh();
			this.progressLabel.Refresh();
		}

		/// <summary>
		/// listBox selection saved when the toggle menu moves focus to the search box and restored
		/// when it moves back; -1 means none.
		/// </summary>
		private int toggleSelectedIndex = -1;

		#endregion
		#region 이벤트 핸들러
		private void closeMenu_Click(object sender, System.EventArgs e) {
			this.Close();
		}

		private void searchText_GotFocus(object sender, System.EventArgs e) {
			ToggleChange();
		}

		private void listBox_GotFocus(object sender, System.EventArgs e) {
			ToggleChange();
		}

		/// <summary>
		/// On the search tab, swaps focus between the text box and the list and saves or restores
		/// the selection. On the info tab, moves the map to the shown stop only when buses are
		/// listed.
		/// </summary>
		private void toggleMenu_Click(object sender, System.EventArgs e) {
			if(this.searchText.Focused) {
				this.listBox.Focus();
				this.listBox.SelectedIndex = this.toggleSelectedIndex;
			} else if(this.listBox.Focused) {
				this.searchText.Focus();
				this.toggleSelectedIndex = this.listBox.SelectedIndex;
			}

			if(tabControl1.SelectedIndex == 1) {
				if(this.busListBox.Items.Count > 0) {
					main.MoveMap(this.stationX, this.stationY);
					main.Visible = true;
					this.DialogResult = DialogResult.Yes;
					this.Close();
				}
			}
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e) {
			if(this.tabControl1.SelectedIndex == 0) {
				// Focuses the list only if it has a selection; the GotFocus handlers then update
				// the toggle menu.
				if(this.listBox.SelectedIndex == -1) {
					this.searchText.Focus();
				} else {
					this.listBox.Focus();
				}
				return;
			}
			this.busListBox.Focus();
			ToggleChange();
		}
		#endregion

		#region 윈도우 관련 핸들러

		private void LocalStationSearchForm_Activated(object sender, System.EventArgs e) {
            this.main.Visible = false;

			// afterForm naming this form means another form asked it to open with a parameter;
			// clearing it first keeps later activations from repeating the action.
			if(this.main.afterForm == this) {
				this.main.afterForm = null;
				Refresh();
				// An array parameter is taken as an int[] {x, y} of a stop; a string is used as a
				// search term.
				if(this.main.afterFormParam is Array) {
					int[] xy = (int[])this.main.afterFormParam;
					this.ShowStationInfo(xy[0], xy[1]);
				} else if(this.main.afterFormParam is string) {
					this.searchText.Text = (string)this.main.afterFormParam;
					this.searchButton_Click(null, null);
				}
			}
		}

		private void LocalStationSearchForm_Closed(object sender, System.EventArgs e) {
			this.main.Visible = true;
		}

		private void enterComboBox_SelectedIndexChanged(object sender, System.EventArgs e) {
			// The button offers the choice Enter does not: with Enter set to info (index 0) it
			// reads as the map action, otherwise as info.
			if(this.enterComboBox.SelectedIndex == 0) {
				this.enterToggleButton.Text = "지도";
			} else {
				this.enterToggleButton.Text = "정보";
			}
		}

		private void enterToggleButton_Click(object sender, System.EventArgs e) {
			if(this.listBox.SelectedIndex == -1) return;
			if(this.enterComboBox.SelectedIndex == 0) {
				main.MoveMap(this.stationXYList[this.listBox.SelectedIndex][0], this.stationXYList[this.listBox.SelectedIndex][1]);
				main.Visible = true;
				this.DialogResult = DialogResult.Yes;
				this.Close();
			} else {
				ShowStationInfo(this.stationXYList[this.listBox.SelectedIndex][0], this.stationXYList[this.listBox.SelectedIndex][1]);
			}
		}
		#endregion

		private void InitializeComponentManually() {
			this.Font = main.TOTAL_FONT;
			this.tabControl1.Font = main.TOTAL_FONT;

			// Index 0 is the no-limit entry; entries 1 to 10 label 100m to 1000m, and
			// searchButton_Click multiplies the index by 100 for the box size.
			this.distanceComboBox.BeginUpdate();
			this.distanceComboBox.Items.Add("근처");
			for(int i = 1; i < 11; i++) {
				distanceComboBox.Items.Add((i*100) + "m");
			}
			this.distanceComboBox.EndUpdate();

			this.enterComboBox.Items.Add("정보 보기");
			this.enterComboBox.Items.Add("지도 보기");

			this.enterToggleButton.Text = "지도";

			// Setting enterComboBox to 0 also fires its SelectedIndexChanged handler, which sets
			// the button text to match.
			distanceComboBox.SelectedIndex = 0;
			enterComboBox.SelectedIndex = 0;
		}
	}

}

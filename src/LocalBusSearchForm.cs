/*
 * Searches bus routes by number in a local SQL Server Compact database, lists the matches, and
 * shows the chosen route's details and stops on a second tab. A search fills the route list and
 * idList in step, and ShowBusInfo fills the stop list and stationXYList in step, so an index
 * selected in either list indexes its parallel list. From a stop, Enter moves main's map to it and
 * closes the form, while the toggle menu hands its coordinates to main's stop search form. When
 * main has named this form as afterForm, activation loads the route whose id main left in
 * afterFormParam.
 */
namespace NeverMap
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Text;
    using System.Windows.Forms;
    using System.Data.SqlServerCe;

    public class LocalBusSearchForm : Form
    {
        /// <summary>
        /// Owning form; supplies the connection string, bus type text, fonts, the error text, the
        /// map move, the after-form handoff, and is hidden while this form is active.
        /// </summary>
        private MainForm main;

        /// <summary>
        /// listBox selection saved when the toggle moves focus to the text box and restored when it
        /// moves back; -1 means none.
        /// </summary>
        private int toggleSelectedIndex = -1;
        /// <summary>
        /// Route ids in the same order as listBox items, so listBox.SelectedIndex indexes this list
        /// directly.
        /// </summary>
        private List<int> idList;
        /// <summary>
        /// Stop coordinates as {x, y}, in the same order as stationListBox items.
        /// </summary>
        private List<int[]> stationXYList;

        private IContainer components;
        private MainMenu mainMenu1;
        private MenuItem closeMenu;
        private TabControl tabControl1;
        private TabPage searchTabPage;
        private TabPage infoTabPage;
        private Panel panel2;
        private Label label1;
        private TextBox searchText;
        private Button searchButton;
        private MenuItem toggleMenu;
        private ListBox listBox;
        private Panel panel1;

        private Label numberLabel;

        private ListBox stationListBox;

        private Label label3;
        private Label infoLabel;
        private Label progressLabel;
        private System.Windows.Forms.ProgressBar progressBar;

        public LocalBusSearchForm(MainForm main)
        {
            this.main = main;

            // InitializeComponentManually reads main's font, so main must be assigned before it
            // runs.
            InitializeComponent();

            InitializeComponentManually();

            this.searchText.Focus();

            this.stationXYList = new List<int[]>();
            this.idList = new List<int>();
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            // An empty box gives the pattern "%%", which lists every route with a non-null number.
            string str = this.searchText.Text.Trim();
            SqlCeConnection conn = null;
            SqlCeCommand command = null;
            SqlCeResultSet rs = null;

            UpdateProgress("DB 연결중", 0);

            try
            {
                UpdateProgress("DB 연결중", 10);
                conn = new SqlCeConnection(this.main.logic.GetConnectString());
                conn.Open();

                command = conn.CreateCommand();

                UpdateProgress("쿼리 생성중", 20);

                command.CommandText = "SELECT id, no, start_station, finish_station FROM bus_info " +
                                      "WHERE (no LIKE @no)";
                // Wildcards on both sides make it a substring match: "12" finds "112" and "120".
                command.Parameters.AddWithValue("@no", "%" + str + "%");

                // Scrollable is needed because the rows are counted first and then rewound with
                // ReadFirst.
                rs = command.ExecuteResultSet(ResultSetOptions.Scrollable);

                this.listBox.Items.Clear();
                // A selection saved on the previous list means nothing on this one.
                this.toggleSelectedIndex = -1;
                this.listBox.BeginUpdate();

                int index = 0;
                int percent = 0;
                this.idList.Clear();
                string str_add = "";

                int list_count = 0;

                // The counting pass gives list_count, the denominator of the progress values and
                // the guard for the do-while below.
                while(rs.Read())
                {
                    list_count++;
                }

                rs.ReadFirst();

                UpdateProgress("목록 생성중(0/" + list_count + ")", 30);

                // A do-while because ReadFirst already sits on the first row; the guard keeps an
                // empty result from reading that row.
                if(list_count > 0)
                {
                    do
                    {
                        // Numbers the rows with at least two digits: row 7 gets "07. ", row 12
                        // "12. ", row 100 "100. ".
                        index++;
                        if(index < 10)
                        {
                            str_add = "0" + index;
                        }
                        else
                        {
                            str_add = "" + index;
                        }

                        str_add += ". ";

                        int id = rs.GetInt32(0);
                        this.idList.Add(id);

                        str_add += rs.GetString(1) + " ";
                        str_add += "(" + rs.GetString(2) + "-" + rs.GetString(3) + ")";
                        this.listBox.Items.Add(str_add);

                        // Integer division spreads the rows over 0 to 65. With 13 rows each row
                        // gives a multiple of 5 (5, 10, ... 65) and refreshes the bar; with 20
                        // rows only rows 11, 14, 17 and 20 do (35, 45, 55, 65).
                        percent = (index * 65 / list_count);

                        if(percent % 5 == 0)
                        {
                            UpdateProgress("목록 생성중(" + index + "/" + list_count + ")", percent);
                        }

                    }while(rs.Read());
                }

                UpdateProgress(null, 100);
                this.listBox.EndUpdate();

                rs.Close();
                command.Dispose();

                // No rows shows a message and returns focus to the text box; otherwise the first
                // route is selected so Enter can open it at once.
                if(this.listBox.Items.Count == 0)
                {
                    MessageBox.Show("검색결과가 없습니다.");
                    this.searchText.Focus();
                }
                else
                {
                    this.listBox.Focus();
                    this.listBox.SelectedIndex = 0;
                }
            }
            catch
            {
                // Any failure while connecting, querying or filling the list shows main's error
                // text; finally still closes the objects and hides the progress bar.
                MessageBox.Show(this.main.DB_ERROR);
                return;
            }
            finally
            {
                if(rs != null)
                {
                    rs.Close();
                }
                if(command != null)
                {
                    command.Dispose();
                }
                if(conn != null)
                {
                    conn.Close();
                }

                UpdateProgress(null, 100);
            }
        }

        /// <summary>
        /// Loads one route's summary and its stops. It has no catch, so a failure leaves the
        /// cleared labels and lists and propagates to the key handler or Activated after finally
        /// has run.
        /// </summary>
        public void ShowBusInfo(int busID)
        {
            SqlCeConnection conn = null;
            SqlCeCommand command = null;
            SqlCeResultSet rs = null;
            int percent = 0;

            UpdateProgress("DB 연결중", 0);

            try
            {
                UpdateProgress("DB 연결중", 10);
                conn = new SqlCeConnection(this.main.logic.GetConnectString());
                conn.Open();

                command = conn.CreateCommand();

                UpdateProgress("쿼리 생성중", 20);

                // Cleared before the query, so a missing route or a failure leaves no data from
                // the previous route.
                this.stationXYList.Clear();
                this.infoLabel.Text = "";
                this.stationListBox.Items.Clear();

                command.CommandText = "SELECT mode, no, start_station, finish_station, start_time, finish_time, operation_time, interval_time, station_count FROM bus_info " +
                                      "WHERE (id = " + busID + ")";

                rs = command.ExecuteResultSet(ResultSetOptions.None);

                if(!rs.Read())
                {
                    MessageBox.Show("버스노선 정보가 없습니다.");
                    // A missing route returns here; finally still closes the objects and hides the
                    // progress bar.
                    return;
                }

                UpdateProgress("버스정보 얻는중", 25);

                // The stored station count, not the rows actually read, is used as the progress
                // denominator.
                int stationCount = rs.GetInt32(8);
                this.numberLabel.Text = rs.GetString(1) + "(" + rs.GetString(2) + "-" + rs.GetString(3) + ")";

                string str = "";
                str += "  첫차: " + rs.GetString(4) + "  ";
                str += "막차: " + rs.GetString(5) + "\r\n";
                str += "  운행시간: " + rs.GetString(6) + "  ";
                str += " 배차: " + rs.GetString(7) + "\r\n";
                str += "  정류장수: " + stationCount + "    " + 
                       this.main.logic.GetBusType(rs.GetInt32(0));
                this.infoLabel.Text = str;

                // Closed before the command is reused for the stop query.
                rs.Close();

                UpdateProgress("목록 생성중(0/" + stationCount + ")", 30);

                command.CommandText = "SELECT bus_id, bus_no, idx, x, y, name FROM station_list " +
                                      "WHERE (bus_id =" + busID + ")";

                rs = command.ExecuteResultSet(ResultSetOptions.None);

                this.stationListBox.BeginUpdate();
                int index = 0;
                percent = 0;
                string str_add = "";

                while(rs.Read())
                {
                    index++;

                    if(index < 10)
                    {
                        str_add = "0" + index;
                    }
                    else
                    {
                        str_add = "" + index;
                    }

                    str_add += ". ";

                    // Columns 3 and 4 are kept at the same index as the list item so a selected
                    // stop maps to its coordinates.
                    int[] xyInfo = new int[2];
                    xyInfo[0] = rs.GetInt32(3);
                    xyInfo[1] = rs.GetInt32(4);
                    str_add += rs.GetString(5);

                    this.stationXYList.Add(xyInfo);
                    this.stationListBox.Items.Add(str_add);

                    percent = (index * 65 / stationCount);

                    if(percent % 5 == 0)
                    {
                        UpdateProgress("목록 생성중(" + index + "/" + stationCount + ")", percent);
                    }
                }

                UpdateProgress(null, 100);

                this.stationListBox.EndUpdate();
                rs.Close();
                command.Dispose();

                this.stationListBox.Focus();
                // The first stop is selected; a route without stops selects none.
                if(this.stationListBox.Items.Count > 0)
                {
                    this.stationListBox.SelectedIndex = 0;
                }
                else
                {
                    this.stationListBox.SelectedIndex = -1;
                }

                // Moves to the info tab; when the tab changes, its handler focuses the stop list
                // and updates the toggle caption.
                this.tabControl1.SelectedIndex = 1;
            }
            finally
            {
                if(rs != null)
                {
                    rs.Close();
                }
                if(command != null)
                {
                    command.Dispose();
                }
                if(conn != null)
                {
                    conn.Close();
                }

                UpdateProgress(null, 100);
            }
        }

        /// <summary>
        /// Shared KeyDown handler for the search text, the route list and the stop list; the branch
        /// is picked by which control sent the key.
        /// </summary>
        private void ProcessKeyDown(object sender, KeyEventArgs e)
        {
            if(this.searchText == sender)
            {
                if(e.KeyCode == Keys.Down)
                {
                    e.Handled = true;
                    // Handled keeps the text box from acting on Down itself.
                    this.searchButton.Focus();
                }
                else if(e.KeyCode == Keys.Return)
                {
                    // Enter in the text box runs the search the same way as the button.
                    this.searchButton_Click(null, null);
                }
            }

            if(this.listBox == sender)
            {
                if(e.KeyCode == Keys.Return)
                {
                    if(this.listBox.SelectedIndex >= 0)
                    {
                        ShowBusInfo(this.idList[this.listBox.SelectedIndex]);
                    }
                }
                else if(e.KeyCode == Keys.Up)
                {
                    // Up from the first row, or with nothing selected, clears the selection and
                    // returns to the text box; Handled stops the list from moving again.
                    if(this.listBox.SelectedIndex == 0 || this.listBox.SelectedIndex == -1)
                    {
                        this.listBox.SelectedIndex = -1;
                        this.searchText.Focus();

                        e.Handled = true;
                    }
                }
            }
            else if(this.stationListBox == sender)
            {
                // With no stop selected (no route shown, or a route without stops) Enter does
                // nothing.
                if(e.KeyCode == Keys.Return && this.stationListBox.SelectedIndex >= 0)
                {
                    // Moves main's map to the stop, shows main, and closes with DialogResult.Yes.
                    this.main.MoveMap(this.stationXYList[this.stationListBox.SelectedIndex][0],
                                      this.stationXYList[this.stationListBox.SelectedIndex][1]);

                    this.main.Visible = true;
                    this.DialogResult = DialogResult.Yes;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Sets the toggle menu caption to match what toggleMenu_Click will do for the current tab
        /// and focus; when neither search control has focus the caption is left as it is.
        /// </summary>
        private void ToggleChange()
        {
            if(this.tabControl1.SelectedIndex == 0)
            {
                if(this.searchText.Focused)
                {
                    this.toggleMenu.Text = "결과";
                }
                else if(this.listBox.Focused)
                {
                    this.toggleMenu.Text = "입력";
                }
            }
            else
            {
                this.toggleMenu.Text = "정류장 정보";
            }
        }

        /// <summary>
        /// value 0 shows the bar and label, 100 hides them, -1 keeps the bar's value, and a null
        /// text keeps the label's text. Refresh repaints at once because the loading runs inside
        /// the UI event handler.
        /// </summary>
        private void UpdateProgress(string str, int value)
        {
            if(value == 0)
            {
                this.progressBar.Visible = true;
                this.progressLabel.Visible = true;
            }
            else if(value == 100)
            {
                this.progressBar.Visible = false;
                this.progressLabel.Visible = false;
            }

            if(str != null)
            {
                this.progressLabel.Text = str;
            }

            if(value != -1)
            {
                this.progressBar.Value = value;
            }

            this.progressBar.Refresh();
            this.progressLabel.Refresh();
        }

        private void closeMenu_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void searchText_GotFocus(object sender, EventArgs e)
        {
            ToggleChange();
        }

        private void listBox_GotFocus(object sender, EventArgs e)
        {
            ToggleChange();
        }

        private void toggleMenu_Click(object sender, EventArgs e)
        {
            if(this.tabControl1.SelectedIndex == 0)
            {
                // Swaps focus between the text box and the list, saving the selection on the way
                // out and restoring it on the way back; a saved -1 comes back as no selection.
                if(this.searchText.Focused)
                {
                    this.listBox.Focus();
                    this.listBox.SelectedIndex = this.toggleSelectedIndex;
                }
                else if(this.listBox.Focused)
                {
                    this.searchText.Focus();
                    this.toggleSelectedIndex = this.listBox.SelectedIndex;
                }
            }
            else if(this.stationListBox.SelectedIndex >= 0)
            {
                // Hands the selected stop's coordinates to the stop search form, which main shows
                // after this form closes; with no stop selected the toggle does nothing.
                this.main.SetAfterForm(this.main.localStationSearchForm, this.stationXYList[this.stationListBox.SelectedIndex]);
                this.Close();
            }
        }

        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tab 0 focuses the list when a route is selected, otherwise the text box; their
            // GotFocus handlers then update the caption.
            if(this.tabControl1.SelectedIndex == 0)
            {
                if(this.listBox.SelectedIndex == -1)
                {
                    this.searchText.Focus();
                }
                else
                {
                    this.listBox.Focus();
                }
            }
            else
            {
                // The stop list has no GotFocus handler, so the caption is updated here.
                this.stationListBox.Focus();
                ToggleChange();
            }

        }

        private void LocalBusSearchForm_Activated(object sender, EventArgs e)
        {
            // main is hidden on every activation and shown again when this form closes.
            this.main.Visible = false;

            if(this.main.afterForm == this)
            {
                // afterForm is cleared first so a later activation does not load the route again.
                this.main.afterForm = null;
                // Paints the form before the blocking load.
                this.Refresh();
                // afterFormParam is expected to hold a route id.
                int id = (int) this.main.afterFormParam;
                ShowBusInfo(id);
            }
        }

        private void LocalBusSearchForm_Closed(object sender, EventArgs e)
        {
            this.main.Visible = true;
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The progress label and bar are added before the tab control, so they sit in front of it
        /// at the bottom of the form and are only visible while UpdateProgress shows them.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new MainMenu();
            this.closeMenu = new MenuItem();
            this.toggleMenu = new MenuItem();
            this.tabControl1 = new TabControl();
            this.searchTabPage = new TabPage();
            this.listBox = new ListBox();
            this.panel2 = new Panel();
            this.searchButton = new Button();
            this.label1 = new Label();
            this.searchText = new TextBox();
            this.infoTabPage = new TabPage();
            this.panel1 = new Panel();
            this.label3 = new Label();
            this.infoLabel = new Label();
            this.numberLabel = new Label();
            this.stationListBox = new ListBox();
            this.progressLabel = new Label();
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
            this.closeMenu.Click += new EventHandler(this.closeMenu_Click);
            // 
            // toggleMenu
            // 
            this.toggleMenu.Text = " ";
            this.toggleMenu.Click += new EventHandler(this.toggleMenu_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.searchTabPage);
            this.tabControl1.Controls.Add(this.infoTabPage);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(240, 268);
            this.tabControl1.TabIndex = 0;
            this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // searchTabPage
            // 
            this.searchTabPage.Controls.Add(this.listBox);
            this.searchTabPage.Controls.Add(this.panel2);
            this.searchTabPage.Location = new Point(0, 0);
            this.searchTabPage.Name = "searchTabPage";
            this.searchTabPage.Size = new Size(240, 245);
            this.searchTabPage.Text = "검색";
            // 
            // listBox
            // 
            this.listBox.Dock = DockStyle.Bottom;
            this.listBox.Location = new Point(0, 33);
            this.listBox.Name = "listBox";
            this.listBox.Size = new Size(240, 212);
            this.listBox.TabIndex = 2;
            this.listBox.GotFocus += new EventHandler(this.listBox_GotFocus);
            this.listBox.KeyDown += new KeyEventHandler(this.ProcessKeyDown);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.searchButton);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.searchText);
            this.panel2.Dock = DockStyle.Top;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(240, 30);
            // 
            // searchButton
            // 
            this.searchButton.Location = new Point(185, 5);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new Size(49, 21);
            this.searchButton.TabIndex = 1;
            this.searchButton.Text = "검색";
            this.searchButton.Click += new EventHandler(this.searchButton_Click);
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.label1.Location = new Point(6, 8);
            this.label1.Name = "label1";
            this.label1.Size = new Size(33, 20);
            this.label1.Text = "번호";
            this.label1.TextAlign = ContentAlignment.TopCenter;
            // 
            // searchText
            // 
            this.searchText.Location = new Point(45, 5);
            this.searchText.Name = "searchText";
            this.searchText.Size = new Size(134, 21);
            this.searchText.TabIndex = 0;
            this.searchText.GotFocus += new EventHandler(this.searchText_GotFocus);
            this.searchText.KeyDown += new KeyEventHandler(this.ProcessKeyDown);
            // 
            // infoTabPage
            // 
            this.infoTabPage.Controls.Add(this.panel1);
            this.infoTabPage.Controls.Add(this.stationListBox);
            this.infoTabPage.Location = new Point(0, 0);
            this.infoTabPage.Name = "infoTabPage";
            this.infoTabPage.Size = new Size(240, 245);
            this.infoTabPage.Text = "정보";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.infoLabel);
            this.panel1.Controls.Add(this.numberLabel);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(240, 70);
            // 
            // label3
            // 
            this.label3.BackColor = Color.Blue;
            this.label3.Location = new Point(5, 20);
            this.label3.Name = "label3";
            this.label3.Size = new Size(230, 2);
            this.label3.Text = "label3";
            // 
            // infoLabel
            // 
            this.infoLabel.Dock = DockStyle.Bottom;
            this.infoLabel.Location = new Point(0, 25);
            this.infoLabel.Name = "infoLabel";
            this.infoLabel.Size = new Size(240, 45);
            // 
            // numberLabel
            // 
            this.numberLabel.Dock = DockStyle.Top;
            this.numberLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            this.numberLabel.Location = new Point(0, 0);
            this.numberLabel.Name = "numberLabel";
            this.numberLabel.Size = new Size(240, 19);
            this.numberLabel.TextAlign = ContentAlignment.TopCenter;
            // 
            // stationListBox
            // 
            this.stationListBox.Dock = DockStyle.Bottom;
            this.stationListBox.Location = new Point(0, 75);
            this.stationListBox.Name = "stationListBox";
            this.stationListBox.Size = new Size(240, 170);
            this.stationListBox.TabIndex = 0;
            this.stationListBox.KeyDown += new KeyEventHandler(this.ProcessKeyDown);
            // 
            // progressLabel
            // 
            this.progressLabel.BackColor = Color.Transparent;
            this.progressLabel.Font = new Font("Tahoma", 10F, FontStyle.Bold);
            this.progressLabel.Location = new Point(1, 236);
            this.progressLabel.Name = "progressLabel";
            this.progressLabel.Size = new Size(238, 16);
            this.progressLabel.TextAlign = ContentAlignment.TopCenter;
            this.progressLabel.Visible = false;
            // 
            // progressBar
            // 
            this.progressBar.Location = new Point(0, 252);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new Size(240, 16);
            this.progressBar.Visible = false;
            // 
            // LocalBusSearchForm
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new Size(240, 268);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.tabControl1);
            this.Menu = this.mainMenu1;
            this.Name = "LocalBusSearchForm";
            this.Text = "네버맵";
            this.Closed += new EventHandler(this.LocalBusSearchForm_Closed);
            this.Activated += new EventHandler(this.LocalBusSearchForm_Activated);
            this.tabControl1.ResumeLayout(false);
            this.searchTabPage.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.infoTabPage.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        // code manually added.
        private void InitializeComponentManually()
        {
            // Needs main to be set, which the constructor does before calling this.
            this.Font = this.main.TOTAL_FONT;

            this.tabControl1.Font = this.main.TOTAL_FONT;
        }
    }
}

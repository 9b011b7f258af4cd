/*
 * Lets the user pick a SQL Server Compact .sdf file and checks it by counting rows in four tables.
 * If every count succeeds, the file becomes the default traffic DB: it is saved through main's
 * property handle, and the subway search form is flagged to reload. Progress is shown through
 * UpdateProgress, where 0 shows the bar and label and 100 hides them. While this form is active it
 * hides main, and it shows main again when closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Data.SqlServerCe;

namespace NeverMap
{
    public class TrafficDBSelectForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem closeMenu;
        private System.Windows.Forms.MenuItem toggleMenu;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox fileText;
        private System.Windows.Forms.Button openButton;
        private System.Windows.Forms.Button checkDBButton;
        private System.Windows.Forms.CheckBox autoLoadCheckBox;
        private System.Windows.Forms.TextBox resultTextBox;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label progressLabel;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        /// <summary>
        /// Owner form that supplies logic, propertyHandle, localSubwaySearchForm and DB_ERROR; the
        /// event handlers and DBCheck dereference it, so it must be non-null.
        /// </summary>
        private MainForm main;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.closeMenu = new System.Windows.Forms.MenuItem();
            this.toggleMenu = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.fileText = new System.Windows.Forms.TextBox();
            this.openButton = new System.Windows.Forms.Button();
            this.checkDBButton = new System.Windows.Forms.Button();
            this.autoLoadCheckBox = new System.Windows.Forms.CheckBox();
            this.resultTextBox = new System.Windows.Forms.TextBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressLabel = new System.Windows.Forms.Label();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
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
            this.toggleMenu.Text = "";
            this.toggleMenu.Click += new System.EventHandler(this.toggleMenu_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("굴림", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(0, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 24);
            this.label1.Text = "교통DB 선택";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // fileText
            // 
            this.fileText.Location = new System.Drawing.Point(14, 40);
            this.fileText.Name = "fileText";
            this.fileText.Size = new System.Drawing.Size(163, 21);
            this.fileText.TabIndex = 1;
            // 
            // openButton
            // 
            this.openButton.Location = new System.Drawing.Point(184, 41);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(40, 20);
            this.openButton.TabIndex = 2;
            this.openButton.Text = "...";
            this.openButton.Click += new System.EventHandler(this.openButton_Click);
            // 
            // checkDBButton
            // 
            this.checkDBButton.Location = new System.Drawing.Point(130, 76);
            this.checkDBButton.Name = "checkDBButton";
            this.checkDBButton.Size = new System.Drawing.Size(94, 26);
            this.checkDBButton.TabIndex = 3;
            this.checkDBButton.Text = "DB 확인";
            this.checkDBButton.Click += new System.EventHandler(this.checkDBButton_Click);
            // 
            // autoLoadCheckBox
            // 
            this.autoLoadCheckBox.Enabled = false;
            this.autoLoadCheckBox.Location = new System.Drawing.Point(14, 117);
            this.autoLoadCheckBox.Name = "autoLoadCheckBox";
            this.autoLoadCheckBox.Size = new System.Drawing.Size(210, 28);
            this.autoLoadCheckBox.TabIndex = 12;
            this.autoLoadCheckBox.Text = "프로그램 실행시 자동 확인";
            this.autoLoadCheckBox.Visible = false;
            // 
            // resultTextBox
            // 
            this.resultTextBox.Location = new System.Drawing.Point(14, 151);
            this.resultTextBox.Multiline = true;
            this.resultTextBox.Name = "resultTextBox";
            this.resultTextBox.ReadOnly = true;
            this.resultTextBox.Size = new System.Drawing.Size(210, 82);
            this.resultTextBox.TabIndex = 13;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(0, 252);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(240, 16);
            this.progressBar.Visible = false;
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
            // openFileDialog
            // 
            this.openFileDialog.FileName = "openFileDialog1";
            // 
            // TrafficDBSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.resultTextBox);
            this.Controls.Add(this.autoLoadCheckBox);
            this.Controls.Add(this.checkDBButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.fileText);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.Name = "TrafficDBSelectForm";
            this.Text = "네버맵";
            this.Closed += new System.EventHandler(this.TrafficDBSelectForm_Closed);
            this.Activated += new System.EventHandler(this.TrafficDBSelectForm_Activated);
            this.Load += new System.EventHandler(this.TrafficDBSelectForm_Load);
            this.ResumeLayout(false);

        }

        private void InitializeComponentManually()
        {
            
        }

        public TrafficDBSelectForm(MainForm main) 
        {
            this.main = main;

			InitializeComponent();
			InitializeComponentManually();
        }

        /// <summary>
        /// Persists the path from fileText rather than DBCheck's argument, so a caller passing a
        /// different filename ends up storing the text box value.
        /// </summary>
        private void DBCheckSuccess()
        {
            main.logic.trafficDBFilename = this.fileText.Text;
            main.propertyHandle.SaveProperty();
            main.localSubwaySearchForm.bNeedLoad = true;
            MessageBox.Show("기본 DB로 설정되었습니다.");
        }

        /// <summary>
        /// Validates the file at filename by counting rows in four tables, then saves it as the
        /// default DB only if every count succeeds.
        /// </summary>
        public void DBCheck(String filename)
        {
            string connectionStr = "Data Source=" + filename;
            // The path is written to main.logic before validation, so it stays set after a failed
            // check even though SaveProperty runs only on success.
            main.logic.trafficDBFilename = filename;

            SqlCeConnection connection = null;
            SqlCeCommand command = null;
            SqlCeResultSet reader = null;

            try
            {
                resultTextBox.Text = "";
                // Shows the bar and label and resets the bar to 0 before the 10, 30, 50, 70, 90
                // steps.
                UpdateProgress(null, 0);
                UpdateProgress("DB 접속", 10);
                connection = new SqlCeConnection(connectionStr);
                connection.Open();

                command = connection.CreateCommand();
                UpdateProgress("버스노선 확인중..", 30);
                command.CommandText = "SELECT   COUNT(id) AS EXPR1 FROM bus_info";
                reader = command.ExecuteResultSet(ResultSetOptions.None);

                // Each COUNT query returns a single row; Read moves onto it so GetInt32(0) can
                // read the count.
                reader.Read();
                int numBusRoute = reader.GetInt32(0);
                resultTextBox.Text = resultTextBox.Text + "* 버스 노선 : " + numBusRoute + "개\r\n";

                UpdateProgress("정류장 확인중..", 50);
                command.CommandText = "SELECT COUNT(id) FROM      bus_station_info";
                // Each result set is closed before the next one replaces it.
                reader.Close();
                reader = command.ExecuteResultSet(ResultSetOptions.None);

                reader.Read();
                int numBusStation = reader.GetInt32(0);
                resultTextBox.Text = resultTextBox.Text + "* 정류장 : " + numBusStation + "개\r\n";

                UpdateProgress("지하철노선 확인중..", 70);
                command.CommandText = "SELECT   COUNT(lid) AS EXPR1 FROM      subway_line";
                reader.Close();
                reader = command.ExecuteResultSet(ResultSetOptions.None);

                reader.Read();
                int numSubwayLine = reader.GetInt32(0);
                resultTextBox.Text = resultTextBox.Text + "* 지하철 노선 : " + numSubwayLine + "개\r\n";

                UpdateProgress("지하철 역 확인중..", 90);
                command.CommandText = "SELECT   COUNT(sid) AS EXPR1 FROM      subway_station";
                reader.Close();
                reader = command.ExecuteResultSet(ResultSetOptions.None);

                reader.Read();
                int numSubwayStation = reader.GetInt32(0);
                resultTextBox.Text = resultTextBox.Text + "* 지하철 역 : " + numSubwayStation + "개";
                
                reader.Close();
                command.Dispose();

                // Reached only when the connection opened and all four queries returned; a missing
                // table or an unreadable file throws before this and goes to catch.
                DBCheckSuccess();
            }
            catch
            {
                // Any exception, including one from DBCheckSuccess, ends in the same DB_ERROR
                // message and is not rethrown.
                MessageBox.Show(main.DB_ERROR);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (command != null)
                    command.Dispose();
                if (connection != null)
                    connection.Close();
                // Runs on success and failure alike, so the progress UI is always hidden again.
                UpdateProgress(null, 100);
            }
        }

        /// <summary>
        /// Takes 0 to show and 100 to hide the progress UI; -1 leaves the bar value unchanged and
        /// null keeps the label text. For example, ("DB 접속", 10) sets the label and moves the bar
        /// to 10. Refresh repaints at once because DBCheck runs synchronously on the UI thread.
        /// </summary>
        private void UpdateProgress(String str, int value)
        {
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
            {
                this.progressLabel.Text = str;
            }
            if (value != -1)
            {
                this.progressBar.Value = value;
            }
            this.progressBar.Refresh();
            this.progressLabel.Refresh();
        }

        ////////////////////////////////////////
        // EVENTS
        ////////////////////////////////////////
        private void TrafficDBSelectForm_Activated(object sender, System.EventArgs e)
        {
            // Fires each time this form gains focus, so main stays hidden for as long as this form
            // is in front.
            main.Visible = false;
        }

        private void TrafficDBSelectForm_Closed(object sender, System.EventArgs e)
        {
            main.Visible = true;
        }
        
        private void TrafficDBSelectForm_Load(object sender, EventArgs e)
        {
            // Starts from the currently configured path, which may be the one set by an earlier
            // unsaved selection.
            fileText.Text = main.logic.trafficDBFilename;
        }

        private void checkDBButton_Click(object sender, System.EventArgs e)
        {
            // Rejects an empty or whitespace-only path before any connection is attempted.
            if (fileText.Text.Trim() == "")
            {
                MessageBox.Show("파일을 선택하세요.");
                return;
            }

            DBCheck(fileText.Text);
        }

        private void openButton_Click(object sender, System.EventArgs e)
        {
            openFileDialog.FileName = "";
            openFileDialog.Filter = "sdf files (*.sdf)|*.sdf";
            openFileDialog.FilterIndex = 1;
            // Opens the dialog in the folder holding the executing assembly's first module.
            this.openFileDialog.InitialDirectory = 
                System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);

            DialogResult result = this.openFileDialog.ShowDialog();

            // Cancel leaves both the text box and main.logic unchanged.
            if (result == DialogResult.Cancel)
            {
                return;
            }

            fileText.Text = openFileDialog.FileName;
            // Stores the pick immediately, but it is only saved as the default after DBCheck
            // succeeds.
            main.logic.trafficDBFilename = fileText.Text;
        }

        private void toggleMenu_Click(object sender, System.EventArgs e)
        {

        }

        private void closeMenu_Click(object sender, System.EventArgs e)
        {
            // Closing raises Closed, which makes main visible again.
            this.Close();
        }
    }
}

/*
 * Activated does all the work: it hides the main form, converts main.posX and main.posY through
 * main.naver2google and rewrites both labels, so every return to this screen shows the centre as
 * it is then. Closed makes the main form visible again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NeverMap
{
    /// <summary>
    /// Shows the map centre each time the screen opens: the Naver coordinates and the longitude
    /// and latitude converted from them.
    /// </summary>
    public class CoordInfoForm : System.Windows.Forms.Form
    {
        private MainForm main;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem closeMenu;
        private System.Windows.Forms.Label naverLabel;
        private System.Windows.Forms.Label geoLabel;

        public CoordInfoForm(MainForm main)
        {
            this.main = main;

            InitializeComponent();
            // Runs after InitializeComponent, so the labels already exist; they set no font of
            // their own and take main.TOTAL_FONT from the form.
            InitializeComponentManually();
        }

        private void CoordInfoForm_Activated(object sender, System.EventArgs e)
        {
            main.Visible = false;

            // Conv fills and returns the new Coord; the six decimals of a degree printed below
            // come to about 0.11 m of latitude.
            Coord geo = main.naver2google.Conv(new Coord(main.posX, main.posY), new Coord());
            naverLabel.Text = "- 네이버 좌표\r\n   X : " + main.posX + "\r\n   Y : " + main.posY;
            geoLabel.Text = "- 경위도 (WGS84)\r\n   경도 : " + geo.x.ToString("F6") + "\r\n   위도 : " + geo.y.ToString("F6");
        }

        private void CoordInfoForm_Closed(object sender, System.EventArgs e)
        {
            main.Visible = true;
        }

        private void closeMenu_Click(object sender, System.EventArgs e)
        {
            Close();
        }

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
            this.naverLabel = new System.Windows.Forms.Label();
            this.geoLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.closeMenu);
            // 
            // closeMenu
            // 
            this.closeMenu.Text = "닫기";
            this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
            // 
            // naverLabel
            // 
            this.naverLabel.Location = new System.Drawing.Point(5, 10);
            this.naverLabel.Name = "naverLabel";
            this.naverLabel.Size = new System.Drawing.Size(230, 60);
            // 
            // geoLabel
            // 
            this.geoLabel.Location = new System.Drawing.Point(5, 80);
            this.geoLabel.Name = "geoLabel";
            this.geoLabel.Size = new System.Drawing.Size(230, 60);
            // 
            // CoordInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.geoLabel);
            this.Controls.Add(this.naverLabel);
            this.Menu = this.mainMenu1;
            this.Name = "CoordInfoForm";
            this.Closed += new System.EventHandler(this.CoordInfoForm_Closed);
            this.Activated += new System.EventHandler(this.CoordInfoForm_Activated);
            this.ResumeLayout(false);
        }

        private void InitializeComponentManually()
        {
            this.Font = main.TOTAL_FONT;
        }
    }
}

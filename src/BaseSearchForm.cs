/*
 * Base form that keeps the MainForm given to its constructor in a protected field for subclasses;
 * the parameterless constructor leaves it null.
 */
using System;
using System.Windows.Forms;

namespace NeverMap
{
    public class BaseSearchForm : Form
    {
        protected MainForm main;

        protected BaseSearchForm()
        {
        }

        protected BaseSearchForm(MainForm main)
        {
            this.main = main;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // BaseSearchForm
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Name = "BaseSearchForm";
            this.Load += new EventHandler(BaseSearchForm_Load);
            this.ResumeLayout(false);

        }
        protected void BaseSearchForm_Load(object sender, EventArgs e)
        {

        }
    }
}

using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlServerCe;

namespace NeverMap
{
	public class LocalUserDBSearchForm : BaseSearchForm
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		
		public LocalUserDBSearchForm() : base(){ InitializeComponent(); }
		/// <summary>
		/// The main form argument is not stored. Both constructors run the base constructor and
		/// the designer initialization.
		/// </summary>
		public LocalUserDBSearchForm(MainForm main) : base(){ InitializeComponent(); }
	

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			// 
			// LocalUserSearchForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Menu = this.mainMenu1;
			this.Name = "LocalUserSearchForm";
			this.Text = "네버맵";
			this.ResumeLayout(false);

		}
		#endregion
	}
}

/*
 * Provides a settings screen and the reading and writing of the settings file. OptionForm hides
 * the main form while it is active, shows main's map folder and save-map flag, and copies each
 * edit straight into main's fields. Its Save menu calls main.propertyHandle.SaveProperty, which
 * reads those fields rather than the controls. PropertyHandle keeps a table of setting names,
 * defaults and current values. LoadProperty fills the table from property.txt in the program
 * folder and copies it into main, so main.logic must be set before it runs.
 */
namespace NeverMap
{
	using System.Windows.Forms;

public class OptionForm : System.Windows.Forms.Form
	{	MainForm main;
	
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem closeMenu;
		private System.Windows.Forms.MenuItem saveMenu;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Button saveMapSelectButton;
		private System.Windows.Forms.TextBox saveMapPathText;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.CheckBox saveMapCheckBox;


	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	public OptionForm(MainForm main)
	{
		this.main = main;

		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();
		InitializeComponentManually();
	}
	


	/// <summary>
	/// Activated fires each time the form takes focus, so the two controls are refreshed from main
	/// every time. Main stays hidden until Closed shows it again.
	/// </summary>
	private void OptionForm_Activated(object sender, System.EventArgs e)
	{
		main.Visible=false;
		saveMapPathText.Text=main.saveMapPath;
		saveMapCheckBox.Checked=main.saveMapFlag;
	}

	private void OptionForm_Closed(object sender, System.EventArgs e)
	{
		main.Visible=true;
	}

	private void closeMenu_Click(object sender, System.EventArgs e)
	{
		Close();
	}

	private void saveMenu_Click(object sender, System.EventArgs e)
	{
		if(main.propertyHandle.SaveProperty())
		{
			MessageBox.Show("저장되었습니다.");
		}
		else
		{
			MessageBox.Show("저장에 실패하였습니다.");
		}
	}

	private void saveMapSelectButton_Click(object sender, System.EventArgs e)
	{
		openFileDialog.FileName="";
		openFileDialog.Filter="MapSelectDummy|map_select.dummy";
		openFileDialog.FilterIndex=1;
		// The dialog opens in the program folder. The filter shows only files named
		// map_select.dummy, and only the chosen file's directory goes into main.saveMapPath.
		openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);	
		
		DialogResult result=openFileDialog.ShowDialog();
		if(result==DialogResult.Cancel)
		{
			return;
		}
		
		// The text box shows the full file name, while main gets just its folder.
		saveMapPathText.Text=openFileDialog.FileName;
		main.saveMapPath = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
	}

	private void saveMapCheckBox_CheckStateChanged(object sender, System.EventArgs e)
	{
		// Checking the box with no folder shows a prompt and returns before main.saveMapFlag is
		// set. The box itself stays checked.
		if(saveMapPathText.Text.Trim()=="" && saveMapCheckBox.Checked ==true)
		{
			MessageBox.Show("폴더를 선택하세요.");
			return;
		}

		main.saveMapFlag=saveMapCheckBox.Checked;
	}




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
			this.closeMenu = new System.Windows.Forms.MenuItem();
			this.saveMenu = new System.Windows.Forms.MenuItem();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.saveMapCheckBox = new System.Windows.Forms.CheckBox();
			this.saveMapSelectButton = new System.Windows.Forms.Button();
			this.saveMapPathText = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.tabControl1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.closeMenu);
			this.mainMenu1.MenuItems.Add(this.saveMenu);
			// 
			// closeMenu
			// 
			this.closeMenu.Text = "닫기";
			this.closeMenu.Click += new System.EventHandler(this.closeMenu_Click);
			// 
			// saveMenu
			// 
			this.saveMenu.Text = "저장";
			this.saveMenu.Click += new System.EventHandler(this.saveMenu_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(240, 268);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.saveMapCheckBox);
			this.tabPage2.Controls.Add(this.saveMapSelectButton);
			this.tabPage2.Controls.Add(this.saveMapPathText);
			this.tabPage2.Controls.Add(this.label1);
			this.tabPage2.Location = new System.Drawing.Point(0, 0);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(240, 245);
			this.tabPage2.Text = "지도";
			// 
			// saveMapCheckBox
			// 
			this.saveMapCheckBox.Location = new System.Drawing.Point(20, 70);
			this.saveMapCheckBox.Name = "saveMapCheckBox";
			this.saveMapCheckBox.Size = new System.Drawing.Size(192, 35);
			this.saveMapCheckBox.TabIndex = 5;
			this.saveMapCheckBox.Text = "장치에 지도 저장하기";
			this.saveMapCheckBox.CheckStateChanged += new System.EventHandler(this.saveMapCheckBox_CheckStateChanged);
			// 
			// saveMapSelectButton
			// 
			this.saveMapSelectButton.Location = new System.Drawing.Point(203, 33);
			this.saveMapSelectButton.Name = "saveMapSelectButton";
			this.saveMapSelectButton.Size = new System.Drawing.Size(31, 21);
			this.saveMapSelectButton.TabIndex = 3;
			this.saveMapSelectButton.Text = "...";
			this.saveMapSelectButton.Click += new System.EventHandler(this.saveMapSelectButton_Click);
			// 
			// saveMapPathText
			// 
			this.saveMapPathText.Location = new System.Drawing.Point(20, 33);
			this.saveMapPathText.Name = "saveMapPathText";
			this.saveMapPathText.ReadOnly = true;
			this.saveMapPathText.Size = new System.Drawing.Size(177, 21);
			this.saveMapPathText.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
			this.label1.Location = new System.Drawing.Point(7, 5);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(81, 19);
			this.label1.Text = "지도 폴더";
			// 
			// openFileDialog
			// 
			this.openFileDialog.FileName = "openFileDialog1";
			// 
			// OptionForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.tabControl1);
			this.Menu = this.mainMenu1;
			this.Name = "OptionForm";
			this.Text = "네버맵";
			this.Closed += new System.EventHandler(this.OptionForm_Closed);
			this.Activated += new System.EventHandler(this.OptionForm_Activated);
			this.tabControl1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void InitializeComponentManually()
		{
			// This must run after InitializeComponent, which creates tabControl1.
			Font=main.TOTAL_FONT;
			tabControl1.Font=main.TOTAL_FONT;
		}
	}

public class PropertyHandle
{	const string  propertyFile="property.txt";
	MainForm main;
	int PROPERTY_COUNT;
	/// <summary>
	/// Each row holds a name, a default and a current value, in that order. AssignVariable and
	/// AssignPropertyValue use fixed row numbers 0 to 10, so the row order fixes which main field
	/// each value maps to. PROPERTY_COUNT must match the row count.
	/// </summary>
	string[,] propertyList;

public PropertyHandle(MainForm main)
{	PROPERTY_COUNT=11;	

	propertyList=new string[,]{{"NaverSearchKey","YOUR_NAVER_SEARCH_KEY",""},
										  {"NaverMapKey","YOUR_NAVER_MAP_KEY",""},
										  {"StartX","309935",""},
										  {"StartY","552083",""},
										  {"StartZoom","2",""},
										  {"MovePixel","100",""},
										  {"LocalSearchDisplayCount","20",""},
										  {"StartTrafficDBFIlename","traffic.sdf",""},
										  {"MapPath","",""},
										  {"SaveMapFlag","false",""},
										  {"StartMap","Naver",""}};
	this.main = main;
}


/// <summary>
/// int.Parse throws on text that is not a number, such as "StartZoom : two". It is called after
/// LoadProperty's try block, so the exception leaves LoadProperty.
/// </summary>
private void AssignVariable()
{
	main.naverSearchKey=propertyList[0,2].Trim();
	main.naverMapKey=propertyList[1,2].Trim();
	main.posX=int.Parse(propertyList[2,2].Trim());
	main.posY=int.Parse(propertyList[3,2].Trim());
	main.zoom=int.Parse(propertyList[4,2].Trim());
	main.moveLength=int.Parse(propertyList[5,2].Trim());
	main.display=int.Parse(propertyList[6,2].Trim());
	main.logic.trafficDBFilename=propertyList[7,2].Trim();
	// A leading backslash or slash marks an absolute path. Anything else is joined to the program
	// folder, e.g. "maps" becomes "<program folder>\maps".
	if(propertyList[8,2].Trim().StartsWith(@"\") || propertyList[8,2].Trim().StartsWith("/"))
		main.saveMapPath=propertyList[8,2].Trim();
	else
		main.saveMapPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\" + propertyList[8, 2].Trim();
	// Only the exact lowercase text "true" turns the flag on.
	main.saveMapFlag=(propertyList[9,2].Trim()=="true");
	main.mapKind=main.GetMapKindFromString(propertyList[10,2].Trim());
}

private void AssignPropertyValue()
{
	     propertyList[0,2]  = main.naverSearchKey;
			propertyList[1,2]  = main.naverMapKey;
			propertyList[2,2]  = main.posX+"";
			propertyList[3,2]  = main.posY+"";
			propertyList[4,2]  = main.zoom+"";
			propertyList[5,2]  = main.moveLength+"";
			propertyList[6,2]  = main.display+"";
			propertyList[7,2] = main.logic.trafficDBFilename;
			propertyList[8,2]  = main.saveMapPath;
			propertyList[9,2]  = main.saveMapFlag?"true":"false";
			propertyList[10,2] = main.GetMapKindStringFromValue();
}
                       
public void LoadProperty()
{	System.IO.StreamReader streamReader=null;
	
	try{
		string	path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\" + propertyFile;

		// A missing file is thrown into the catch below so that every value takes its default.
		if(System.IO.File.Exists(path)==false) throw new System.Exception();
		
		// The file is read as code page 949.
		streamReader=new System.IO.StreamReader(path, System.Text.Encoding.GetEncoding(949));

		string line="";
		while((line=streamReader.ReadLine())!=null)
		{	string[] keyValue;
			
			if(line.Trim().Length==0) continue;
			// Only a "#" in the first column marks a comment. Indented text is still split on ':'.
			if(line.StartsWith("#")) continue;
			keyValue=line.Split(':');
			// A line must split into exactly two parts. For example, "MapPath:C:\maps" gives three
			// parts and is skipped. Names are matched case-sensitively after trimming, unknown
			// names are ignored, and a repeated name keeps its last value.
			if(keyValue.Length!=2) continue;
			for(int i=0;i<PROPERTY_COUNT;i++)
			{	if(keyValue[0].Trim()==propertyList[i,0])
				{	propertyList[i,2]=keyValue[1].Trim();	break;	}
			}
			
		}
		streamReader.Close();
	}
	catch
	{	loadDefaultProperty();	}
	finally
	{
		if(streamReader!=null) streamReader.Close();
	}
	// An empty NaverSearchKey resets every row to its default, which also discards the other
	// values read from the file.
	if(propertyList[0,2]=="") loadDefaultProperty();

	AssignVariable();
}

private void loadDefaultProperty()
{	
	// This copies column 1 over column 2 for every row.
	for(int i=0;i<PROPERTY_COUNT;i++)
	{   propertyList[i,2] = propertyList[i,1];    }
}

public bool SaveProperty()
{	
	// Values are first pulled from main's fields, so the file records main's current state.
	AssignPropertyValue();
	
	System.IO.StreamReader streamReader=null;
	System.IO.MemoryStream memoryStream=null;
	System.IO.StreamWriter streamWriter=null;

	try
	{
		string propertyPath= System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\" + propertyFile;
		
		// An existing file keeps its blank, comment, unparsed and unknown lines. Each known key is
		// rewritten as "key : value", and known keys the file lacks are added at its end.
		if(System.IO.File.Exists(propertyPath))
		{	bool[] written=new bool[PROPERTY_COUNT];
			streamReader=new System.IO.StreamReader(propertyPath, System.Text.Encoding.GetEncoding(949));
			memoryStream=new System.IO.MemoryStream();
			streamWriter=new System.IO.StreamWriter(memoryStream, System.Text.Encoding.GetEncoding(949));

			string line=null;
			
			while((line=streamReader.ReadLine())!=null)
			{	if(line.Trim().Length==0 || line.StartsWith("#"))
				   {  streamWriter.Write(line);
					   streamWriter.WriteLine();
					  continue;
				   }
				
				string[] keyValue=line.Split(':');
				if(keyValue.Length!=2)
				{	streamWriter.Write(line);
					streamWriter.WriteLine();
					continue;
				}
				int i;
				for(i=0;i<PROPERTY_COUNT;i++)
				{	if(keyValue[0].Trim()==propertyList[i,0])
					{	streamWriter.Write(propertyList[i,0]+" : "+propertyList[i,2]);
						streamWriter.WriteLine();
						written[i]=true;
						break;
					}
				}
				// When i reaches PROPERTY_COUNT, no name matched, and the line is copied
				// unchanged.
				if(i==PROPERTY_COUNT)
				{	streamWriter.Write(line);
					streamWriter.WriteLine();
				}
			}
			for(int i=0;i<PROPERTY_COUNT;i++)
			{	if(written[i]) continue;
				streamWriter.Write(propertyList[i,0]+" : "+propertyList[i,2]);
				streamWriter.WriteLine();
			}
			streamReader.Close();
		}
		else
		{	memoryStream=new System.IO.MemoryStream();
			streamWriter=new System.IO.StreamWriter(memoryStream, System.Text.Encoding.GetEncoding(949));
			for(int i=0;i<PROPERTY_COUNT;i++)
			{
				streamWriter.Write(propertyList[i,0]+" : "+propertyList[i,2]);
				streamWriter.WriteLine();
			}
		}
		// Closing the writer also closes memoryStream. ToArray below still returns its bytes after
		// the stream is closed.
		streamWriter.Flush();			streamWriter.Close();

		
		// The old file is deleted before the new one is written. A failure after this point also
		// returns false.
		System.IO.File.Delete(propertyPath);
		System.IO.StreamWriter fileWriter=new System.IO.StreamWriter(propertyPath, false,System.Text.Encoding.UTF8);
		
		byte[] b= memoryStream.ToArray();
		// The buffered code-page-949 bytes are decoded back to text, and that text is written out
		// with the UTF-8 encoding.
		string str= System.Text.Encoding.GetEncoding(949).GetString(b,0,b.Length);
		char[] c=str.ToCharArray();
		
		fileWriter.Write(c,0,c.Length);
		fileWriter.Flush();	fileWriter.Close();
		
		return true;
        }
	catch
	{
		// Any failure returns false; the settings screen then reports it.
		return false;
	}
	finally
	{
		if(streamReader!=null) streamReader.Close();
		if(memoryStream!=null) memoryStream.Close();
		if(streamWriter!=null) streamWriter.Close();
	}
	
}
}
}

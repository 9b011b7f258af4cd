/*
 * A search dialog sends the typed text to a geocoding web service, parses the XML reply into
 * Address entries and lists them; pressing Enter on a listed entry moves the main form's map there
 * and closes the dialog. searchBtn_Click drives the flow: it URL-encodes the query, fetches bytes
 * through main.logic.GetResponse with this form as the download listener, rewrites the encoding
 * name and re-encodes to UTF-8, then calls MakeAddressList. The errorMsg field is shared:
 * UpdateHttpDownload and MakeAddressList set it, and the catch in searchBtn_Click shows it, using
 * a generic message only while it is still empty. Activating the dialog hides the main form and
 * closing it shows the main form again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Xml;

namespace NeverMap
{
	/// <summary>
	/// 검색창.
	/// </summary>
	public class SearchForm : Form, HttpDownloadListener
	{
		private MainForm main;

		/// <summary>
		/// Replaced as a whole by MakeAddressList; its order matches the listBox rows, so
		/// ProcessKeyDown can use a selected row index straight into it.
		/// </summary>
		private List<Address> addressList;
		/// <summary>
		/// Reset to empty before each search; empty means no specific error text has been recorded
		/// yet.
		/// </summary>
		private string errorMsg;

		public SearchForm(MainForm main)
		{
			InitializeComponent();
			// Runs after InitializeComponent because it reads and resizes the controls created
			// there.
			InitializeComponentManually();

			this.main = main;
			this.addressList = new List<Address>();

			searchText.Text = "";
		}

		private void searchBtn_Click(object sender, EventArgs e)
		{
			if(searchText.Text.Trim().Length==0)
			{
				MessageBox.Show("검색어를 입력하세요.");
				return;
			}

			// A value of 0 makes the bar and label visible; the finally block hides them again.
			this.UpdateProgress(null, 0);
			this.UpdateProgress("데이터 전송 준비중..", 10);
			this.errorMsg = "";

			try
			{
				string query = this.searchText.Text;
				Encoder encoder = System.Text.Encoding.Default.GetEncoder();
				query = main.logic.URLEncodeString(encoder, query);

				this.UpdateProgress(null, 20);

				string request = "http://maps.naver.com/api/geocode.php?key=" + this.main.naverMapKey
							+ "&query=" + query;
				this.UpdateProgress("데이터 전송중..", -1);

				// Passing this as the listener lets UpdateHttpDownload advance the bar and record
				// an error text. The byte count is added to main.packet before the null check, and
				// a null result becomes a plain Exception so the catch shows whatever errorMsg the
				// listener set.
				byte[] data = this.main.logic.GetResponse(request, this);
				if(data!=null)
					main.packet += data.Length;

				if(null==data)
					throw new Exception();
			
				this.UpdateProgress("데이터 분석중..", 70);

				//-- euc-kr를 UTF-8글자로 치환한다. (버그 방지)
				string xmlData = System.Text.Encoding.Default.GetString(data, 0, data.Length);
				// Only the first "euc-kr" in any case, expected in the XML declaration, becomes
				// "UTF-8". That way the declaration matches the UTF-8 bytes built below; a response
				// that names no euc-kr is left as it is.
				int index = xmlData.IndexOf("euc-kr", StringComparison.OrdinalIgnoreCase);
				if(index >= 0)
				{
					string head = xmlData.Substring(0, index);
					string tail = xmlData.Substring(index + 6);
					xmlData = head + "UTF-8" + tail;
				}
				
				// The text decoded with the default code page is encoded again as UTF-8, so the
				// bytes agree with the rewritten declaration; the byte count is taken first to
				// size the buffer exactly.
				encoder = System.Text.Encoding.UTF8.GetEncoder();
				char[] chars = xmlData.ToCharArray();
				int count = encoder.GetByteCount(chars, 0, chars.Length, false);
				data = new byte[count];
				encoder.GetBytes(chars, 0, chars.Length, data, 0, true);
				
				this.MakeAddressList(data);
				
				this.UpdateProgress("목록 생성중..", 90);

				//-- 조회 결과를 목록에 추가함.
				this.listBox.Items.Clear();

				if(this.addressList.Count==0)
				{
					MessageBox.Show("검색결과가 없습니다.");
				}
                else
				{
					this.listBox.BeginUpdate();

					// Rows are numbered with a leading zero for the first nine: i = 0 gives " 01.
					// name", i = 9 gives " 10. name".
					int i=0;
                    string countText;
					foreach(Address address in this.addressList)
					{
                        countText = " ";
                        countText += i<9?"0":"";
						countText += (i+1) + ". ";

                        countText += address.name;

						i++;
						this.listBox.Items.Add(new ListViewItem(countText));
					}

					this.listBox.EndUpdate();
					this.listBox.Visible = true;
					this.listBox.Focus();
				}

				this.UpdateProgress(null, 100);
			}
			catch(Exception ex)
			{
				if(this.errorMsg=="") this.errorMsg = "알수없는 에러: " + ex;
				MessageBox.Show(this.errorMsg);
			}
			finally
			{
				this.progressBar.Visible = false;
				this.progressLabel.Visible = false;
			}
		}

		/// <summary>
		/// xml에서 data를 읽어들여 addressList를 구성한다.
		/// </summary>
		private void MakeAddressList(byte[] data)
		{
			// The reply is read node by node: a message element stores its text as the error and
			// stops; total sizes the list and stops when zero; x starts a new Address that y and
			// address fill in. Any failure records a parse-failure message and throws a plain
			// Exception for searchBtn_Click to report.
			try
			{
				MemoryStream ms = new MemoryStream(data);
				XmlTextReader reader = new XmlTextReader(ms);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				this.progressBar.Value = 80;
				
				int total = 0;
				int i = 0;
				
				List<Address> addressList = null;
				Address address = null;
				while(reader.Read())
				{
					if(reader.IsStartElement() && reader.Name=="message")
					{
						reader.Read();
						this.errorMsg = reader.Value;
						break;
					}
					else if(reader.IsStartElement() && reader.Name=="total")
					{
						reader.Read();
						// If the node after the start tag is named total again, the element had no
						// text, so the count is taken as 0.
						if(reader.Name=="total")
							total = 0;
						else
							total = int.Parse(reader.Value);

						addressList = new List<Address>(total);
						if(total==0)
							break;
					}
					else if(reader.IsStartElement() && reader.Name=="x")
					{
						// Only x creates an Address, so each entry's x must come before its y and
						// address elements.
						address = new Address();
						reader.Read();
						address.x = int.Parse(reader.Value);
					}
					else if(reader.IsStartElement() && reader.Name=="y")
					{
						reader.Read();
						address.y = int.Parse(reader.Value);
					}
					else if(reader.IsStartElement() && reader.Name=="address")
					{
						reader.Read();
						address.name = reader.Value;
						addressList.Add(address);

						// With total 3, reading stops right after the third address element is
						// added.
						if(++i==total)
						{
							break;
						}
					}
				}
				
				this.addressList = addressList;
			}
			catch
			{
				this.errorMsg = "전송 데이터 분석 실패";
				throw new Exception();
			}
		}

		/// <summary>
		/// 진행 상황을 화면에 보여준다.
		/// </summary>
		/// <param name="value">-1이면 기존값 변경 안함</param>
		private void UpdateProgress(string str, int value)
		{
			// 0 shows the progress controls, -1 leaves the bar value as it is.
			if(value==0)
			{
				this.progressBar.Visible = true;
				this.progressLabel.Visible = true;
			}
			if(str!=null)
			{
				this.progressLabel.Text = str;
			}
			if(value!=-1)
			{
				this.progressBar.Value = value;
			}
			// Forces an immediate repaint so the change appears while searchBtn_Click is still
			// running.
			this.progressBar.Refresh();
			this.progressLabel.Refresh();
		}

		#region HttpDownloadListener 멤버
		public void UpdateHttpDownload(int readLength, int size, string error)
		{
			if(null!=error) this.errorMsg = error;
			else
			{
				if(readLength!=-1) 
				{
					if(size>1000)
					{
						// Maps the downloaded fraction onto 20 to 70: 500 of 2000 bytes gives
						// 500*50/2000+20 = 32, a full read gives 70.
						this.progressBar.Value = readLength * 50 / size + 20;
					}
					else	//-- GZIP으로 된 서버를 사용하면, 전송량이 file.tell()의 약 반이므로 이를 보정한다.
					{
						// For small sizes the bar steps by 5 per callback and stops growing once
						// it reaches 70, so 65 becomes 70 and then holds.
						if(this.progressBar.Value<70)
							this.progressBar.Value += 5;
					}
				}
			}
		}
		#endregion

		private void ProcessKeyDown(object sender, KeyEventArgs e)
		{
			if(this.searchText == sender)
			{
				if( e.KeyCode == Keys.Down)
				{
					e.Handled = true;	//-- 컨트롤이 bell 사운드를 출력하지 않도록 이벤트 처리 완료시킴.
				}
				else if(e.KeyCode == Keys.Return)
				{
					// Enter in the text box runs the same search as the button, with null
					// arguments.
					this.searchBtn_Click(null, null);
				}
			}
			if( sender == this.listBox)
			{
				// With no row selected, no key on the list does anything.
				if(this.listBox.SelectedIndices.Count==0) return;
				int index = this.listBox.SelectedIndices[0];

				if( e.KeyCode == Keys.Return )
				{
					// The selected row's index picks the matching Address; the dialog closes with
					// DialogResult.Yes.
					main.MoveMap(this.addressList[index].x, this.addressList[index].y);
					main.Visible = true;
					this.DialogResult = DialogResult.Yes;
					this.Close();
				}
				else if( e.KeyCode == Keys.Up)
				{
					if(index==0) return;
				}
				return;
			}
		}

		#region Designer 소스코드

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		private void menuItem2_Click(object sender, EventArgs e)
		{
            this.searchText.Focus();
		}

		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label progressLabel;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox searchText;
		private System.Windows.Forms.ListView listBox;

		private void InitializeComponent()
		{
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.progressLabel = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.searchText = new System.Windows.Forms.TextBox();
            this.listBox = new System.Windows.Forms.ListView();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "닫기";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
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
            // panel2
            // 
            this.panel2.Controls.Add(this.label1);
            this.panel2.Controls.Add(this.searchText);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(240, 26);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)));
            this.label1.Location = new System.Drawing.Point(6, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 16);
            this.label1.Text = "주소 ";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // searchText
            // 
            this.searchText.Location = new System.Drawing.Point(45, 5);
            this.searchText.Name = "searchText";
            this.searchText.Size = new System.Drawing.Size(138, 21);
            this.searchText.TabIndex = 0;
            this.searchText.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
            // 
            // listBox
            // 
            this.listBox.BackColor = System.Drawing.Color.White;
            this.listBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.listBox.Location = new System.Drawing.Point(0, 28);
            this.listBox.Name = "listBox";
            this.listBox.Size = new System.Drawing.Size(240, 240);
            this.listBox.TabIndex = 2;
            this.listBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
            // 
            // SearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.progressLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.listBox);
            this.Menu = this.mainMenu1;
            this.Name = "SearchForm";
            this.Closed += new System.EventHandler(this.SearchForm_Closed);
            this.Activated += new System.EventHandler(this.SearchForm_Activated);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)	components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Released

		#region Special code for MINIDESKTOP
		/// <summary>
		/// Lays out controls relative to the form's own size and gives them one shared 9-point
		/// monospace font.
		/// </summary>
		private void InitializeComponentManually()
		{
			//-- MINIDESKTOP 패치
			this.menuItem2.Text = "입력";

			this.label1.Location = new Point(this.label1.Location.X, this.searchText.Location.Y+2);
			this.listBox.Size = new Size(this.Width, 150);
			this.listBox.View = System.Windows.Forms.View.SmallIcon;
			this.progressBar.Size = new Size(this.progressBar.Width, 16);
			// The bar sits on the form's bottom edge and the label just above it: with a Height of
			// 268 the bar goes to 252 and a 16-high label to 236.
			this.progressBar.Location = new Point(0, this.Height-this.progressBar.Size.Height);
			this.progressLabel.Size = new Size(this.Width-6, this.progressLabel.Height);
			this.progressLabel.Location = new Point(2, this.progressBar.Location.Y-this.progressLabel.Size.Height);
			Font font = new System.Drawing.Font(FontFamily.GenericMonospace,9,FontStyle.Regular);
			this.searchText.Font = this.listBox.Font = this.label1.Font = this.progressLabel.Font = font;
		}

		private void SearchForm_Activated(object sender, System.EventArgs e)
		{
			// Paired with SearchForm_Closed, so the main form is hidden only while this dialog is
			// active and shown again however it closes.
			main.Visible = false;
		}

		private void SearchForm_Closed(object sender, System.EventArgs e)
		{
			main.Visible = true;
		}	
		#endregion	

		#endregion
	}
}

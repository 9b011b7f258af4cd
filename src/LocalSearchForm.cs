/*
 * Runs a local place search against the Naver open search API and lets the user pick a result to
 * centre the main map on. A search click or Enter resets paging to the first item, while the more
 * button advances start by main.display and appends to the held list. Both go through Search,
 * which URL-encodes the query, downloads through main.logic, parses the XML into Local records
 * with MakeLocalList and rebuilds the list box. errorMsg is shared by these steps and by the
 * download callback, so whichever step fails first supplies the message shown. Enter on a row
 * moves the map and closes the form, and the main form stays hidden while this one is active.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace NeverMap
{
	public partial class LocalSearchForm : Form, HttpDownloadListener 
	{
		private MainForm main;
		/// <summary>
		/// Search start positions are 1-based; start holds the first item index of the page last
		/// requested.
		/// </summary>
		private const int _start = 1;
		private int start = _start;
		private List<Local> localList;
		private string errorMsg;
		private int resultTotalSearchCount;
		/// <summary>
		/// Once the held list reaches this many items, a further page replaces it instead of being
		/// appended.
		/// </summary>
		private const int MaxListSize = 500;
		/// <summary>
		/// Set only by the more button, so MakeLocalList appends the new page rather than replacing
		/// the list.
		/// </summary>
		private bool bMoreSearch;
		/// <summary>
		/// Row remembered when focus leaves the list through the toggle menu; -1 means none.
		/// </summary>
		private int toggleSelectedIndex = -1;

		public LocalSearchForm(MainForm main)
		{
			InitializeComponent();
			// This lays out and wires controls that InitializeComponent creates, so it must run
			// second.
			InitializeComponentManually();
			this.main = main;
			this.localList = new List<Local>();
			this.searchText.Focus();
			this.searchText.Text = "";
		}

		private void searchBtn_Click(object sender, EventArgs e)
		{
			if (searchText.Text.Trim().Length == 0) {
				MessageBox.Show("검색어를 입력하세요.");
				return;
			}

			bMoreSearch = false;
			start = _start;
			Search();

			// Enables paging only while the next page would start within the total. With display
			// 10 and total 21: 11 and 21 pass, 31 does not.
			if (start + main.display <= resultTotalSearchCount) {
				moreSearchBtn.Enabled = true;
			} else {
				moreSearchBtn.Enabled = false;
			}
		}

		private void moreSearchBtn_Click(object sender, EventArgs e)
		{
			bMoreSearch = true;
			start = start + main.display;
			Search();
			if (start + main.display <= resultTotalSearchCount) {
				moreSearchBtn.Enabled = true;
			} else {
				moreSearchBtn.Enabled = false;
			}
		}

		private void Search()
		{
			addressLabel.Text = "";
			phoneLabel.Text = "";
			descLabel.Text = "";
			errorMsg = "";

			// Value 0 makes the progress bar and label visible before the later steps update them.
			UpdateProgress(null, 0);
			UpdateProgress("데이터 전송 준비중..", 10);

			try {
				// URL 인코딩


				string searchStr = searchText.Text;
				Encoder utf8Encoder = Encoding.UTF8.GetEncoder();
                searchStr = main.logic.URLEncodeString(utf8Encoder, searchStr);
				UpdateProgress(null, 20);			

				// 서버 데이타 수신
				String requestStr = "http://openapi.naver.com/search?key="+main.naverSearchKey+"&query="
					+searchStr +"&target=local&start="+start +"&display="+main.display;
				// -1 changes only the label, leaving the bar at 20 for UpdateHttpDownload to
				// advance.
				UpdateProgress(" 데이터 전송중..", -1);
				byte[] data = main.logic.GetResponse(requestStr, this);
				if (data != null) {
					main.packet += data.Length;
				} else {
					// A null response jumps to the catch below, where an error already reported
					// through UpdateHttpDownload is shown instead of the generic text.
					throw new Exception();
				}

				// XML분석
				UpdateProgress("데이터 분석중..", 70);
				listBox.Items.Clear();
				// A selection saved on the previous list means nothing on this one.
				toggleSelectedIndex = -1;
				MakeLocalList(data);

				// 리스트 뷰 만들기
				UpdateProgress("목록 생성중..", 90);
				if (localList.Count == 0) {
					MessageBox.Show("검색결과가 없습니다.");
				} else {
					listBox.BeginUpdate();
					int i = 0;
					String listStr;
					foreach(Local local in localList) {
						// 리스트 번호
						listStr = " ";
						// Numbers run over the whole held list and are zero-padded below ten, so
						// the first row reads " 01. name" and the tenth " 10. name".
						listStr += (i<9)?"0":"";
						listStr += (i+1) +". ";
						listStr += local.name;
						i++;
						listBox.Items.Add(listStr);
					}
					listBox.EndUpdate();
					// Index start-1 is the first row of the page just fetched, so after appending
					// a page the selection lands on its first new row. A page that replaced a full
					// list starts at row 0.
					listBox.SelectedIndex = (start-1 < listBox.Items.Count) ? start-1 : 0;

					// 검색 완료, 리스트 박스로 포커스 이동
					listBox.Visible = true;
					listBox.Focus();
				}
				progressBar.Value = 100;

			}catch(Exception e) {
				// Keeps a message set by an earlier step, such as a server or parse error.
				if (errorMsg == "") {
					errorMsg = "알수없는에러: "+ e;
				}
				MessageBox.Show(errorMsg);
			} finally {
				this.progressBar.Visible = false;
				this.progressLabel.Visible = false;
			}
		}

		private void MakeLocalList(byte[] data)
		{
			try {

				MemoryStream ms = new MemoryStream(data);
				XmlTextReader xmlReader = new XmlTextReader(ms);
				// A null resolver stops the reader from fetching external DTDs or entities.
				xmlReader.XmlResolver = null;
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				progressBar.Value = 80;

				int display = 0;
				int localCount = 0;
				List<Local> page= null; 
				Local local = null;

				while (xmlReader.Read()) {
					// A message element is the API's error response; its text becomes errorMsg and
					// parsing stops.
					if (xmlReader.IsStartElement() && xmlReader.Name == "message") {
						xmlReader.Read();
						errorMsg = xmlReader.Value;
						break;
					}

					if (xmlReader.IsStartElement() && xmlReader.Name == "total") {
						xmlReader.Read();
						resultTotalSearchCount = Int32.Parse(xmlReader.Value);
						if (resultTotalSearchCount == 0) {
							page = new List<Local>(display);
							break;
						}

					} else if (xmlReader.IsStartElement() && xmlReader.Name == "display") {
						xmlReader.Read();
						display = Int32.Parse(xmlReader.Value);
						// display is the number of items in this page and sizes the page list.
						page = new List<Local>(display);
						if (display == 0) {
							break;
						}

					} else if (xmlReader.IsStartElement() && xmlReader.Name == "title") {
						xmlReader.Read();
						// title opens a new record; the later elements fill it, and mapy, read
						// last, adds it to the page.
						local = new Local();
						local.name = xmlReader.Value;

					} else if (xmlReader.IsStartElement() && xmlReader.Name == "description") {
						xmlReader.Read();
						local.desc = xmlReader.Value;
					} else if (xmlReader.IsStartElement() && xmlReader.Name == "telephone") {
						xmlReader.Read();
						local.phone = xmlReader.Value;
					} else if (xmlReader.IsStartElement() && xmlReader.Name == "address") {
						xmlReader.Read();
						local.address = xmlReader.Value;
					} else if (xmlReader.IsStartElement() && xmlReader.Name == "mapx") {
						xmlReader.Read();
						local.x = Int32.Parse(xmlReader.Value);
					} else if (xmlReader.IsStartElement() && xmlReader.Name == "mapy") {
						xmlReader.Read();
						local.y = Int32.Parse(xmlReader.Value);						
						page.Add(local);

						localCount++;
						// Stops once display items are read, so nothing after the last item is
						// parsed.
						if (localCount == display) {
							break;
						}
					}
				}

				// A more-search appends while the held list is under 500; a new search, or a list
				// already that full, takes just this page.
				if (bMoreSearch && localList.Count < MaxListSize) {
					localList.AddRange(page);
				} else {
					localList = page;
				}

			} catch {
				// Any read or parse failure replaces errorMsg and is rethrown, so Search shows
				// this message.
				errorMsg = "전송 데이터 분석 실패";
				throw(new Exception());
			}
		}

		private void UpdateProgress(String str, int value) 
		{
			if (value == 0) {
				progressBar.Visible = true;
				progressLabel.Visible = true;
			}

			if (str != null) progressLabel.Text = str;
			// -1 keeps the bar's current value.
			if (value != -1) progressBar.Value = value;

			progressBar.Refresh();
			progressLabel.Refresh();
		}

		public void UpdateHttpDownload(int readLength, int size, String error)
		{
			if (error != null) {
				errorMsg = error;
				return;
			}

			if (readLength != -1) {
				// Over 1000 bytes, bytes read map onto 20 to 70, so 2000 of 4000 gives
				// 2000*50/4000+20 = 45. Smaller sizes step by 5 while below 70.
				if (size > 1000) {
					progressBar.Value = readLength * 50 / size + 20;
				} else {
					if (progressBar.Value < 70) {
						progressBar.Value += 5;
					}
				}
			}
		}

		private void ProcessKeyDown(object sender, KeyEventArgs e)
		{
			if (searchText == sender) {
				if (e.KeyCode == Keys.Down) {
					e.Handled = true;
					this.searchBtn.Focus();
                } else if (e.KeyCode == Keys.Return) {
                    searchBtn_Click(null, null);
				}
			}

			if (sender == listBox) {
				int index = listBox.SelectedIndex;
				if (e.KeyCode == Keys.Return) {
					// Enter centres the main map at the chosen record's mapx and mapy, shows the
					// main form and closes this one with Yes.
					if (index < 0 || localList == null || index >= localList.Count) {
						return;
					}
					main.MoveMap(localList[index].x, localList[index].y);
					main.Visible = true;
					this.DialogResult = DialogResult.Yes;
					this.Close();
					return;
				} else if (e.KeyCode == Keys.Up) {
					// Up on the first row or with nothing selected clears the selection and
					// returns to the search box.
					if (index == 0 || index == -1) {
						listBox.SelectedIndex = -1;
						searchText.Focus();
						e.Handled = true;
					}
				}
			}

			// With Down from the search box to the button, arrows walk box, button, then list.
			if (sender == searchBtn && e.KeyCode == Keys.Down) {
				listBox.Focus();
				e.Handled = true;
			}
		}

		private void menuItem1_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void toggleMenu_Click(object sender, EventArgs e)
		{
			// Leaving the list saves its row and returning restores it; the menu text follows
			// through the GotFocus handlers.
			if (searchText.Focused) {
				listBox.Focus();
				listBox.SelectedIndex = toggleSelectedIndex;
				return;
			} else if (listBox.Focused) {
				searchText.Focus();
				toggleSelectedIndex = listBox.SelectedIndex;
				return ;
			}
		}

		private void listBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// List rows and localList share indexes, so the row picks the record shown in the
			// detail labels.
			if (listBox.SelectedIndex >= 0 && listBox.SelectedIndex < listBox.Items.Count) {
				Local local = localList[listBox.SelectedIndex];
				addressLabel.Text = local.address;
				phoneLabel.Text = local.phone;
				descLabel.Text = local.desc;
			}
		}

		private void searchText_TextChanged(object sender, EventArgs e)
		{
			// Paging follows the last submitted query, so editing the text disables it until a new
			// search.
			moreSearchBtn.Enabled = false;
		}

		private void LocalSearchForm_Activated(object sender, EventArgs e)
		{
			// The main form is hidden while this form is active and shown again when it closes.
			main.Visible = false;
		}

		private void LocalSearchForm_Closed(object sender, EventArgs e)
		{
			main.Visible = true;
		}

		private void searchText_GotFocus(object sender, EventArgs e)
		{
			toggleMenu.Text = "결과";
		}

		private void listBox_GotFocus(object sender, EventArgs e)
		{
			toggleMenu.Text = "입력";
		}
	}
}

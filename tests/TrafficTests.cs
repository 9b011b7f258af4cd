/*
 * Drives the bus, stop and subway search screens against a traffic database built in the temp
 * folder from traffic_schema.sql and traffic_rows.sql in the program folder. Each test first makes
 * that file with MakeDb and then picks it on the DB select screen through SelectDb, whose
 * successful check also makes it the default DB. The search screens are opened from main-form
 * menus and answered by handlers queued with Ui.When, in the order they appear. Expected lists,
 * labels and map positions all come from the test rows, so editing those SQL files changes these
 * assertions. MakeNotDb supplies a file for the failure paths.
 */
using System.Data.Common;
using System.IO;
using System.Windows.Forms;
using NeverMap;
using Xunit;

public class TrafficTests
{
    /// <summary>A traffic database made from the schema and the test rows.</summary>
    static string MakeDb()
    {
        // This fixed name in the temp folder is deleted first, so each call starts from an empty
        // database instead of adding rows to the previous run's file.
        string path = Path.Combine(Path.GetTempPath(), "traffic-test.sdf");
        File.Delete(path);
        // The provider is looked up by its invariant name, so it must be registered for the test
        // run; SQLite creates the file when the connection opens.
        using (DbConnection conn = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
        {
            conn.ConnectionString = "Data Source=" + path;
            conn.Open();
            DbCommand cmd = conn.CreateCommand();
            // The schema and the rows are joined and run as one command, so the schema file must
            // end its last statement before the rows begin.
            cmd.CommandText = File.ReadAllText(Path.Combine(Ui.ProgramDir, "traffic_schema.sql"))
                + File.ReadAllText(Path.Combine(Ui.ProgramDir, "traffic_rows.sql"));
            cmd.ExecuteNonQuery();
        }
        return path;
    }

    /// <summary>A file named as a traffic database that holds no database.</summary>
    static string MakeNotDb()
    {
        string path = Path.Combine(Path.GetTempPath(), "not-traffic.sdf");
        // The file exists but holds plain text, so a check finds a file that is not a traffic
        // database.
        File.WriteAllText(path, "no database");
        return path;
    }

    /// <summary>Opens the DB screen, picks the file through its dialog and checks it.</summary>
    static TextBox SelectDb(Ui ui, string file)
    {
        // This is filled inside the handler, which runs later on the UI thread; it is read only
        // after Until sees the main form again.
        TextBox result = null;
        ui.When<TrafficDBSelectForm>(form =>
        {
            // The file-dialog handler is queued before the open button is clicked, so it answers
            // the dialog that the click shows.
            ui.WhenFileDialog(Ui.Get<FileDialog>(form, "openFileDialog"), file);
            Ui.Get<Button>(form, "openButton").PerformClick();
            // The check runs after the file is picked and writes its counts to resultTextBox; the
            // caller reads that text box after the screen has closed.
            Ui.Get<Button>(form, "checkDBButton").PerformClick();
            result = Ui.Get<TextBox>(form, "resultTextBox");
            // Close pumps events first, so any work queued by the check has run before the screen
            // goes.
            ui.Close(form);
        });
        // The DB screen opens here and is answered by the handler queued above.
        Ui.Click(ui.Main, "menuItem18");
        ui.Until(() => ui.Main.Visible);
        return result;
    }

    [Fact]
    public void DbSelectShowsCountsAndSetsDefaultAndSubwayScreenReloadsLines()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            // Opened before any DB was chosen: the default traffic.sdf does not exist.
            // Enter in the search box does nothing while no lines have loaded.
            ui.When<LocalSubwaySearchForm>(form =>
            {
                // The test waits for the failure message that the screen raises while the default
                // DB is missing, and only then presses Enter.
                ui.Until(() => ui.Messages.Count > 0);
                Ui.Key(Ui.Get<TextBox>(form, "searchText"), Keys.Return);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "subwaySearchMenu");
            // A single message means the Enter above raised no box of its own.
            Assert.Equal(new[] { "DB 확인 실패" }, ui.Messages);

            TextBox result = SelectDb(ui, db);
            // The counts match the rows in traffic_rows.sql, and the lines are joined with CRLF.
            Assert.Equal("* 버스 노선 : 4개\r\n* 정류장 : 5개\r\n* 지하철 노선 : 2개\r\n* 지하철 역 : 3개", result.Text);
            // Messages[0] is the earlier failure, so the default-DB message is the second entry.
            Assert.Equal("기본 DB로 설정되었습니다.", ui.Messages[1]);
            // The default path is written to property.txt at once, not only when the program
            // exits.
            Assert.Contains("StartTrafficDBFIlename : " + db, File.ReadAllText(Path.Combine(Ui.ProgramDir, "property.txt")));

            ComboBox lines = null;
            ui.When<LocalSubwaySearchForm>(form =>
            {
                lines = Ui.Get<ComboBox>(form, "lineComboBox");
                // The line list fills after the screen shows, so the test waits for its three
                // items instead of reading the list at once.
                ui.Until(() => lines.Items.Count == 3);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "subwaySearchMenu");
            // The combo box is still readable after its screen has closed.
            Assert.Equal("2호선", lines.Items[2]);

            // A failed check after the lines loaded: the subway search reports it and the program goes on.
            SelectDb(ui, MakeNotDb());
            // The non-database file is now the default, so this screen and its search run against
            // a failing DB.
            ui.When<LocalSubwaySearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                text.Text = "을지로";
                Ui.Key(text, Keys.Return);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "subwaySearchMenu");
            ui.Until(() => ui.Main.Visible);
            // The first of the two messages comes from the check in SelectDb and the second from
            // the subway screen; no other box appears, and the main form shows again.
            Assert.Equal(new[] { "DB 정보 확인 실패", "DB 정보 확인 실패" }, ui.Messages.GetRange(2, ui.Messages.Count - 2));
        });
    }

    [Fact]
    public void DbSelectRejectsNoTrafficDbMissingFileAndEmptyPath()
    {
        string notDb = MakeNotDb();
        Ui.Run(ui =>
        {
            // A check on the plain-text file gives the first failure message.
            SelectDb(ui, notDb);
            ui.When<TrafficDBSelectForm>(form =>
            {
                TextBox file = Ui.Get<TextBox>(form, "fileText");
                // For a path that does not exist, the check fails with the same message and, as
                // asserted below, does not create the file.
                file.Text = Path.Combine(Path.GetTempPath(), "missing.sdf");
                Ui.Get<Button>(form, "checkDBButton").PerformClick();
                // A single space counts as no file, so the screen asks for a file instead of
                // trying to open one.
                file.Text = " ";
                Ui.Get<Button>(form, "checkDBButton").PerformClick();
                ui.Close(form);
            });
            Ui.Click(ui.Main, "menuItem18");
            ui.Until(() => ui.Main.Visible);
            Assert.Equal(new[] { "DB 정보 확인 실패", "DB 정보 확인 실패", "파일을 선택하세요." }, ui.Messages);
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "missing.sdf")));
        });
    }

    /// <summary>
    /// Copies the items into a string array so that Assert.Equal can compare whole lists; CopyTo
    /// into a string array needs every item to be a string.
    /// </summary>
    static string[] Items(ListBox list)
    {
        string[] items = new string[list.Items.Count];
        list.Items.CopyTo(items, 0);
        return items;
    }

    [Fact]
    public void BusRouteSearchInfoStopMoveAndStopScreenHandOver()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            ui.When<LocalBusSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                // All three results contain "1", and the 7000 route in the rows does not appear
                // among them.
                text.Text = "1";
                Ui.Key(text, Keys.Return);
                ListBox routes = Ui.Get<ListBox>(form, "listBox");
                Assert.Equal(new[] { "01. 150 (도봉산-석수역)", "02. 1711 (국민대-공덕동)", "03. 9401 (구미동-서울역)" }, Items(routes));
                // Enter on the route list opens the first route and switches to the info tab,
                // which is index 1.
                Ui.Key(routes, Keys.Return);
                Assert.Equal(1, Ui.Get<TabControl>(form, "tabControl1").SelectedIndex);
                Assert.Equal("150(도봉산-석수역)", Ui.Get<Label>(form, "numberLabel").Text);
                // The info lines are indented by two spaces and joined with CRLF, and their values
                // come from the route's row.
                Assert.Equal("  첫차: 04:00  막차: 23:00\r\n  운행시간: 200분   배차: 8분\r\n  정류장수: 3    간선버스",
                    Ui.Get<Label>(form, "infoLabel").Text);
                ListBox stops = Ui.Get<ListBox>(form, "stationListBox");
                Assert.Equal(new[] { "01. 시청앞", "02. 숭례문", "03. 서울역" }, Items(stops));
                // The second stop is picked, and the toggle menu hands that stop to the stop
                // search screen answered next.
                stops.SelectedIndex = 1;
                Ui.Click(form, "toggleMenu");
            });
            Label stationName = null;
            ui.When<LocalStationSearchForm>(form =>
            {
                stationName = Ui.Get<Label>(form, "stationLabel");
                ui.Close(form);
            });
            // Both handlers are queued before this click, so the bus screen is answered first and
            // the stop screen when it appears.
            Ui.Click(ui.Main, "localBusSearchMenu");
            ui.Until(() => stationName != null);
            Assert.Equal("숭례문", stationName.Text);

            // This answers the bus screen opened by the click below; Enter on the third stop
            // closes it and moves the map.
            ui.When<LocalBusSearchForm>(form =>
            {
                Ui.Get<ListBox>(form, "stationListBox").SelectedIndex = 2;
                Ui.Key(Ui.Get<ListBox>(form, "stationListBox"), Keys.Return);
            });
            ui.Until(() => ui.Main.Visible);
            Ui.Click(ui.Main, "localBusSearchMenu");
            // The map moves to the coordinates of the third stop's row, and the start panel is
            // hidden once the map is in use.
            Assert.Equal(309254, ui.Main.posX);
            Assert.Equal(550778, ui.Main.posY);
            Assert.False(Ui.Get<Panel>(ui.Main, "startPanel").Visible);
        });
    }

    [Fact]
    public void BusScreenIgnoresEnterAndToggleWithNothingSelected()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            ui.When<LocalBusSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox routes = Ui.Get<ListBox>(form, "listBox");
                TabControl tabs = Ui.Get<TabControl>(form, "tabControl1");
                // The info tab before any route: no stop to move to or hand over.
                tabs.SelectedIndex = 1;
                Ui.Key(Ui.Get<ListBox>(form, "stationListBox"), Keys.Return);
                Ui.Click(form, "toggleMenu");

                // A route selected before a search that finds nothing is not restored.
                tabs.SelectedIndex = 0;
                // A search runs first so that the route list has an item at index 2 for the helper
                // to select.
                text.Text = "1";
                Ui.Key(text, Keys.Return);
                // The helper asserts that the selection is gone after the empty search, and that
                // search raises the no-results box checked below.
                ui.ToggleBackAfterSearchFindingNothing(form, text, routes, "없는노선");
                ui.Close(form);
            });
            Ui.Click(ui.Main, "localBusSearchMenu");
            // Messages[0] is the default-DB message from SelectDb, so the no-results message is
            // the second entry.
            Assert.Equal("검색결과가 없습니다.", ui.Messages[1]);
        });
    }

    [Fact]
    public void StopScreenIgnoresEnterAndToggleWithNothingSelected()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            ui.When<LocalStationSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox stops = Ui.Get<ListBox>(form, "listBox");
                // Enter in the result list before any search.
                Ui.Key(stops, Keys.Return);

                // A stop without buses: Enter in its empty bus list.
                text.Text = "남대문";
                Ui.Key(text, Keys.Return);
                Ui.Key(stops, Keys.Return);
                // With no buses at this stop the bus list stays empty, so the Enter below has
                // nothing to hand over.
                Assert.Equal("  정차 버스: 0대", Ui.Get<Label>(form, "infoLabel").Text);
                Ui.Key(Ui.Get<ListBox>(form, "busListBox"), Keys.Return);

                // A stop selected before a search that finds nothing is not restored.
                Ui.Get<TabControl>(form, "tabControl1").SelectedIndex = 0;
                text.Text = "";
                // Empty text with a distance choice searches by distance; index 10 returns the
                // three stops asserted below.
                Ui.Get<ComboBox>(form, "distanceComboBox").SelectedIndex = 10;
                Ui.Key(text, Keys.Return);
                Assert.Equal(3, stops.Items.Count);
                ui.ToggleBackAfterSearchFindingNothing(form, text, stops, "없는정류장");
                ui.Close(form);
            });
            Ui.Click(ui.Main, "localStationSearchMenu");
            // Messages[0] again comes from SelectDb, so the no-results box is the second entry.
            Assert.Equal("검색결과가 없습니다.", ui.Messages[1]);
        });
    }

    [Fact]
    public void StopSearchByNameAndDistanceInfoMapAndBusHandOver()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            Label routeName = null;
            ui.When<LocalStationSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox stops = Ui.Get<ListBox>(form, "listBox");
                text.Text = "서울";
                Ui.Key(text, Keys.Return);
                // This is a name search; as the expected text shows, distances appear as metres
                // (681m) or kilometres (1.3Km).
                Assert.Equal(new[] { "01. 서울역  (W-681m  S-1.3Km)" }, Items(stops));

                text.Text = "";
                // Empty text with distance index 1 searches by distance and leaves only one stop.
                Ui.Get<ComboBox>(form, "distanceComboBox").SelectedIndex = 1;
                Ui.Key(text, Keys.Return);
                Assert.Equal(new[] { "01. 시청앞  (W-5m  S-13m)" }, Items(stops));

                // Enter opens the stop's info tab, which fills the name label, the bus count and
                // the bus list.
                Ui.Key(stops, Keys.Return);
                Assert.Equal("시청앞", Ui.Get<Label>(form, "stationLabel").Text);
                Assert.Equal("  정차 버스: 2대", Ui.Get<Label>(form, "infoLabel").Text);
                ListBox buses = Ui.Get<ListBox>(form, "busListBox");
                Assert.Equal(new[] { "01. 150 (도봉산-석수역)", "02. 1711 (국민대-공덕동)" }, Items(buses));
                // Enter on the second bus hands 1711 over to the bus screen, which the next
                // handler answers.
                buses.SelectedIndex = 1;
                Ui.Key(buses, Keys.Return);
            });
            ui.When<LocalBusSearchForm>(form =>
            {
                routeName = Ui.Get<Label>(form, "numberLabel");
                ui.Close(form);
            });
            Ui.Click(ui.Main, "localStationSearchMenu");
            ui.Until(() => routeName != null);
            Assert.Equal("1711(국민대-공덕동)", routeName.Text);

            // The button does what the Enter combo does not: here it moves the map.
            ui.When<LocalStationSearchForm>(form =>
            {
                Ui.Get<TabControl>(form, "tabControl1").SelectedIndex = 0;
                // Focus goes to the result list before the button becomes enabled, so the test
                // waits for that before clicking.
                Ui.Get<ListBox>(form, "listBox").Focus();
                ui.Until(() => Ui.Get<Button>(form, "enterToggleButton").Enabled);
                Ui.Get<Button>(form, "enterToggleButton").PerformClick();
            });
            ui.Until(() => ui.Main.Visible);
            Ui.Click(ui.Main, "localStationSearchMenu");
            // The map moves to the position of 시청앞 from the rows.
            Assert.Equal(309930, ui.Main.posX);
            Assert.Equal(552070, ui.Main.posY);
        });
    }

    /// <summary>
    /// Collects the child controls' texts in Controls order, so the expected arrays depend on the
    /// order in which the screen adds its controls.
    /// </summary>
    static string[] Texts(Control panel)
    {
        string[] texts = new string[panel.Controls.Count];
        for (int i = 0; i < texts.Length; i++) texts[i] = panel.Controls[i].Text;
        return texts;
    }

    [Fact]
    public void SubwayStationSearchTabsLinksAndMap()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            string stopSearch = null;
            ui.When<LocalSubwaySearchForm>(form =>
            {
                ComboBox lines = Ui.Get<ComboBox>(form, "lineComboBox");
                // The test waits for the line list to load before it searches.
                ui.Until(() => lines.Items.Count == 3);
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox stations = Ui.Get<ListBox>(form, "listBox");
                text.Text = "시청";
                Ui.Key(text, Keys.Return);
                Assert.Equal(new[] { "01. 시청 (1호선)", "02. 시청 (2호선)" }, Items(stations));
                // Index 1 limits the search to one line and drops the 2호선 station.
                lines.SelectedIndex = 1;
                Ui.Key(text, Keys.Return);
                Assert.Equal(new[] { "01. 시청 (1호선)" }, Items(stations));

                Ui.Key(stations, Keys.Return);
                Assert.Equal("시청(1호선)", Ui.Get<Label>(form, "infoLabel1").Text);
                // Only some indexes are asserted; the controls in between are not checked here.
                string[] usage = Texts(Ui.Get<Panel>(form, "p1"));
                Assert.Equal("- 주소: 중구 태평로1가", usage[0]);
                Assert.Equal("- 전화번호: 02-000-0101", usage[1]);
                Assert.Equal("플랫폼: 섬식", usage[3]);
                Assert.Equal(new[] { "- 최단환승", "2호선 성수방면", "1-1" }, new[] { usage[9], usage[10], usage[11] });
                Assert.Equal("1번 출구\r\n   서울시청\r\n   덕수궁\r\n\r\n", Ui.Get<TextBox>(form, "infoTextBox2").Text);
                Assert.Equal("서울역방면  첫차\r\n   05:30 서울역\r\n   05:40 서울역\r\n\r\n", Ui.Get<TextBox>(form, "infoTextBox4").Text);
                Panel traffic = Ui.Get<Panel>(form, "p3");
                Assert.Equal(new[] { "- 1번 출구", "시청앞", "150", "1711" }, Texts(traffic));
                // OnClick is invoked by reflection on the stop entry, which opens the stop search
                // screen for that stop.
                Ui.Call(traffic.Controls[1], "OnClick", System.EventArgs.Empty);
            });
            ui.When<LocalStationSearchForm>(form =>
            {
                // The search text and the first result are captured to show that the stop screen
                // searched by that name as it opened.
                stopSearch = Ui.Get<TextBox>(form, "searchText").Text + " " + Items(Ui.Get<ListBox>(form, "listBox"))[0];
                ui.Close(form);
            });
            Ui.Click(ui.Main, "subwaySearchMenu");
            ui.Until(() => stopSearch != null);
            Assert.Equal("시청앞 01. 시청앞  (W-5m  S-13m)", stopSearch);

            Label route = null;
            ui.When<LocalSubwaySearchForm>(form =>
            {
                Ui.Key(Ui.Get<ListBox>(form, "listBox"), Keys.Return);
                // The fourth traffic entry is the 1711 route, and clicking it opens the bus screen
                // answered by the next handler.
                Ui.Call(Ui.Get<Panel>(form, "p3").Controls[3], "OnClick", System.EventArgs.Empty);
            });
            ui.When<LocalBusSearchForm>(form => { route = Ui.Get<Label>(form, "numberLabel"); ui.Close(form); });
            ui.Until(() => ui.Main.Visible);
            Ui.Click(ui.Main, "subwaySearchMenu");
            ui.Until(() => route != null);
            Assert.Equal("1711(국민대-공덕동)", route.Text);

            ui.When<LocalSubwaySearchForm>(form =>
            {
                Ui.Key(Ui.Get<ListBox>(form, "listBox"), Keys.Return);
                // The toggle menu carries this text once a station is open, and clicking it moves
                // the map to that station.
                Assert.Equal("지도 보기", Ui.Get<MenuItem>(form, "toggleMenu").Text);
                Ui.Click(form, "toggleMenu");
            });
            ui.Until(() => ui.Main.Visible);
            Ui.Click(ui.Main, "subwaySearchMenu");
            // The map moves to the position of the 시청 station from the rows.
            Assert.Equal(309845, ui.Main.posX);
            Assert.Equal(552012, ui.Main.posY);
        });
    }

    [Fact]
    public void SubwayTimetableFollowsTimetableCountNotExitCount()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            ui.When<LocalSubwaySearchForm>(form =>
            {
                ui.Until(() => Ui.Get<ComboBox>(form, "lineComboBox").Items.Count == 3);
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                ListBox stations = Ui.Get<ListBox>(form, "listBox");
                text.Text = "종각";
                Ui.Key(text, Keys.Return);
                Ui.Key(stations, Keys.Return);
                // 종각 has no exit rows but one timetable row, so the two boxes are filled from
                // separate counts.
                Assert.Equal("출구정보가 없습니다.", Ui.Get<TextBox>(form, "infoTextBox2").Text);
                Assert.Equal("청량리방면  막차\r\n   00:30 청량리\r\n\r\n", Ui.Get<TextBox>(form, "infoTextBox4").Text);

                text.Text = "시청";
                // Index 2 selects the other line; this 시청 has an exit row but no timetable rows.
                Ui.Get<ComboBox>(form, "lineComboBox").SelectedIndex = 2;
                Ui.Key(text, Keys.Return);
                Ui.Key(stations, Keys.Return);
                Assert.Equal("5번 출구\r\n   서울광장\r\n\r\n", Ui.Get<TextBox>(form, "infoTextBox2").Text);
                Assert.Equal("열차시각정보가 없습니다.", Ui.Get<TextBox>(form, "infoTextBox4").Text);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "subwaySearchMenu");
        });
    }

    [Fact]
    public void BusRouteWithoutStopsShowsItsInfo()
    {
        string db = MakeDb();
        Ui.Run(ui =>
        {
            SelectDb(ui, db);
            ui.When<LocalBusSearchForm>(form =>
            {
                TextBox text = Ui.Get<TextBox>(form, "searchText");
                text.Text = "7000";
                Ui.Key(text, Keys.Return);
                // A route with no stops still opens its info tab with an empty stop list.
                Ui.Key(Ui.Get<ListBox>(form, "listBox"), Keys.Return);
                Assert.Equal("7000(차고지-차고지)", Ui.Get<Label>(form, "numberLabel").Text);
                Assert.Empty(Items(Ui.Get<ListBox>(form, "stationListBox")));
                Assert.Equal(1, Ui.Get<TabControl>(form, "tabControl1").SelectedIndex);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "localBusSearchMenu");
        });
    }
}

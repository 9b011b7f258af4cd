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
        string path = Path.Combine(Path.GetTempPath(), "traffic-test.sdf");
        File.Delete(path);
        using (DbConnection conn = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection())
        {
            conn.ConnectionString = "Data Source=" + path;
            conn.Open();
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = File.ReadAllText(Path.Combine(Ui.ProgramDir, "traffic_schema.sql"))
                + File.ReadAllText(Path.Combine(Ui.ProgramDir, "traffic_rows.sql"));
            cmd.ExecuteNonQuery();
        }
        return path;
    }

    /// <summary>Opens the DB screen, picks the file through its dialog and checks it.</summary>
    static TextBox SelectDb(Ui ui, string file)
    {
        TextBox result = null;
        ui.When<TrafficDBSelectForm>(form =>
        {
            ui.WhenFileDialog(Ui.Get<FileDialog>(form, "openFileDialog"), file);
            Ui.Get<Button>(form, "openButton").PerformClick();
            Ui.Get<Button>(form, "checkDBButton").PerformClick();
            result = Ui.Get<TextBox>(form, "resultTextBox");
            ui.Close(form);
        });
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
            ui.When<LocalSubwaySearchForm>(form => { ui.Until(() => ui.Messages.Count > 0); ui.Close(form); });
            Ui.Click(ui.Main, "subwaySearchMenu");
            Assert.Equal(new[] { "DB 확인 실패" }, ui.Messages);

            TextBox result = SelectDb(ui, db);
            Assert.Equal("* 버스 노선 : 3개\r\n* 정류장 : 4개\r\n* 지하철 노선 : 2개\r\n* 지하철 역 : 3개", result.Text);
            Assert.Equal("기본 DB로 설정되었습니다.", ui.Messages[1]);
            Assert.Contains("StartTrafficDBFIlename : " + db, File.ReadAllText(Path.Combine(Ui.ProgramDir, "property.txt")));

            ComboBox lines = null;
            ui.When<LocalSubwaySearchForm>(form =>
            {
                lines = Ui.Get<ComboBox>(form, "lineComboBox");
                ui.Until(() => lines.Items.Count == 3);
                ui.Close(form);
            });
            Ui.Click(ui.Main, "subwaySearchMenu");
            Assert.Equal("2호선", lines.Items[2]);
        });
    }

    [Fact]
    public void DbSelectRejectsNoTrafficDbMissingFileAndEmptyPath()
    {
        string notDb = Path.Combine(Path.GetTempPath(), "not-traffic.sdf");
        File.WriteAllText(notDb, "no database");
        Ui.Run(ui =>
        {
            SelectDb(ui, notDb);
            ui.When<TrafficDBSelectForm>(form =>
            {
                TextBox file = Ui.Get<TextBox>(form, "fileText");
                file.Text = Path.Combine(Path.GetTempPath(), "missing.sdf");
                Ui.Get<Button>(form, "checkDBButton").PerformClick();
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
}

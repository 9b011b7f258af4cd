/*
 * Starts the program through Ui.Run and checks the start screen, the info message, and the options
 * and exit paths that write property.txt in the program folder. Each restart check builds a second
 * MainForm, which reads that file back. These checks therefore depend on Ui.Run deleting the file
 * before each test.
 */
using System.IO;
using System.Windows.Forms;
using NeverMap;
using Xunit;

public class StartAndSettingsTests
{
    [Fact]
    public void StartShowsStartPanelVersionMenusAndDefaults()
    {
        // Ui.Run has already shown the form and pumped events for 300 ms, so these checks see the
        // form as it stands after its start code has run.
        Ui.Run(ui =>
        {
            Assert.True(Ui.Get<Panel>(ui.Main, "startPanel").Visible);
            Assert.Equal("(1.30B)", Ui.Get<Label>(ui.Main, "versionLabel").Text);
            Assert.Equal("지도", ui.Main.Menu.MenuItems[0].Text);
            Assert.Equal("메뉴", ui.Main.Menu.MenuItems[1].Text);
            // These are the values from a start with no property.txt, because Ui.Run deletes that
            // file before it creates MainForm.
            Assert.Equal(309935, ui.Main.posX);
            Assert.Equal(2, ui.Main.zoom);
        });
    }

    [Fact]
    public void InfoShowsPacketCountAndVersion()
    {
        Ui.Run(ui =>
        {
            // The info item raises a message box, and Ui records its text in Messages and closes
            // it, so the text is read from Messages[0] rather than from a dialog.
            Ui.Click(ui.Main, "info");
            Assert.Contains("패킷 : 0 byte", ui.Messages[0]);
            Assert.Contains("버전 : 1.30B 1028", ui.Messages[0]);
        });
    }

    [Fact]
    public void OptionsPickMapFolderSaveAndReadBackAfterRestart()
    {
        Ui.Run(ui =>
        {
            // The handler is queued before the menu click that opens the screen, and Ui answers
            // queued handlers in order as screens appear.
            ui.When<OptionForm>(form =>
            {
                FileDialog dialog = Ui.Get<FileDialog>(form, "openFileDialog");
                // This is queued inside the options handler so it answers the file dialog opened
                // by the select button; the look callback checks the filter and starting folder
                // before the file name is typed.
                ui.WhenFileDialog(dialog, "map_select.dummy", d =>
                {
                    Assert.Equal("MapSelectDummy|map_select.dummy", d.Filter);
                    Assert.Equal(Ui.ProgramDir, d.InitialDirectory);
                });
                Ui.Get<Button>(form, "saveMapSelectButton").PerformClick();
                Ui.Get<CheckBox>(form, "saveMapCheckBox").CheckState = CheckState.Checked;
                Ui.Click(form, "saveMenu");
                ui.Close(form);
            });
            // The options screen opens here, and Until waits for the main form to show again after
            // that screen has closed.
            Ui.Click(ui.Main, "menuItem23");
            ui.Until(() => ui.Main.Visible);
            // Exactly one message means saving raised no other box.
            Assert.Equal(new[] { "저장되었습니다." }, ui.Messages);
            Assert.Equal(Ui.ProgramDir, ui.Main.saveMapPath);
            Assert.True(File.Exists(Path.Combine(Ui.ProgramDir, "property.txt")));

            // A new MainForm reads property.txt again, which proves that the folder and the flag
            // survived a restart.
            MainForm restarted = new MainForm();
            Assert.Equal(Ui.ProgramDir, restarted.saveMapPath);
            Assert.True(restarted.saveMapFlag);
            restarted.Dispose();
        });
    }

    [Fact]
    public void SaveMapWithoutFolderAsksForFolder()
    {
        Ui.Run(ui =>
        {
            // From a start the folder is the program's own (an empty MapPath is joined onto it);
            // the message shows only while the path is empty.
            ui.Main.saveMapPath = "";
            // With the path emptied, checking the box is refused; the flag asserted below stays
            // false.
            ui.When<OptionForm>(form =>
            {
                Ui.Get<CheckBox>(form, "saveMapCheckBox").CheckState = CheckState.Checked;
                ui.Close(form);
            });
            Ui.Click(ui.Main, "menuItem23");
            ui.Until(() => ui.Messages.Count > 0);
            Assert.Equal("폴더를 선택하세요.", ui.Messages[0]);
            Assert.False(ui.Main.saveMapFlag);
        });
    }

    [Fact]
    public void ExitSavesSettingsAndCloses()
    {
        Ui.Run(ui =>
        {
            // Values are changed before exit so that the saved file can be told apart from the
            // defaults.
            ui.Main.posX = 310000;
            ui.Main.logic.trafficDBFilename = "교통.sdf";
            // The test waits on Visible rather than a fixed delay, so the settings are written
            // before the file is read.
            Ui.Click(ui.Main, "menuItem6");
            ui.Until(() => !ui.Main.Visible);
            Assert.Contains("StartX : 310000", File.ReadAllText(Path.Combine(Ui.ProgramDir, "property.txt")));
            Assert.False(ui.Main.Visible);

            MainForm restarted = new MainForm();
            Assert.Equal(310000, restarted.posX);
            Assert.Equal("교통.sdf", restarted.logic.trafficDBFilename);
            restarted.Dispose();
        });
    }
}

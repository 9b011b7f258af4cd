/*
 * Drives the main form through its menus and keys and checks its public fields, its controls and
 * the drawn bitmap. The cases are the first drawing and its enabled menus, panning by key and
 * click, each map kind's zoom limits and check marks, and white space beyond Google's world. They
 * also cover saving the screen as PNG, reading saved tiles from disk, and full screen.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NeverMap;
using Xunit;

public class MapTests
{
    static Bitmap Shown(Ui ui)
    {
        return (Bitmap)Ui.Get<PictureBox>(ui.Main, "pictureBox").Image;
    }

    [Fact]
    public void ShowMapDrawsTilesWithCrossAndEnablesMenus()
    {
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            Assert.Empty(ui.Messages);
            Assert.False(Ui.Get<Panel>(ui.Main, "startPanel").Visible);
            foreach (string item in new[] { "zoomout", "zoomin", "fullScreenMenu", "coordInfoMenu", "saveMenu" })
                Assert.True(Ui.Get<MenuItem>(ui.Main, item).Enabled, item);
            Assert.True(ui.Main.packet > 0);
            Bitmap map = Shown(ui);
            // The pixel 10 px above the centre must be pure red, part of the cross drawn over the
            // map. The corner must not be white, so tiles were drawn there.
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), map.GetPixel(map.Width / 2, map.Height / 2 - 10).ToArgb());
            Assert.NotEqual(Color.White.ToArgb(), map.GetPixel(10, 10).ToArgb());
        });
    }

    [Fact]
    public void ArrowKeysPanAndClickCentres()
    {
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            Ui.Key(ui.Main, Keys.Right);
            Ui.Key(ui.Main, Keys.Up);
            // Each arrow key moves the centre 200 units: Right raises X and Up raises Y.
            Assert.Equal(309935 + 200, ui.Main.posX);
            Assert.Equal(552083 + 200, ui.Main.posY);
            Bitmap map = Shown(ui);
            PictureBox box = Ui.Get<PictureBox>(ui.Main, "pictureBox");
            // A press 10 px right of and 20 px below the centre recentres there at two units per
            // pixel. X gains 20, and Y loses 40 because screen y grows downward.
            Ui.Call(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, map.Width / 2 + 10, map.Height / 2 + 20, 0));
            Assert.Equal(309935 + 200 + 20, ui.Main.posX);
            Assert.Equal(552083 + 200 - 40, ui.Main.posY);
            Assert.Empty(ui.Messages);
        });
    }

    [Fact]
    public void ZoomKeysStayWithinEachMapKindsLimits()
    {
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            // D2 zooms in, towards smaller numbers. 1 is Naver's finest, so a second D2 changes
            // nothing and zoomin is disabled.
            Ui.Key(ui.Main, Keys.D2);
            Assert.Equal(1, ui.Main.zoom);
            Assert.False(Ui.Get<MenuItem>(ui.Main, "zoomin").Enabled);
            Ui.Key(ui.Main, Keys.D2);
            Assert.Equal(1, ui.Main.zoom);
            // Twelve D1 presses are two more than the ten steps from 1 to 11, so zooming out must
            // stop at 11.
            for (int i = 0; i < 12; i++) Ui.Key(ui.Main, Keys.D1);
            Assert.Equal(11, ui.Main.zoom);
            Assert.False(Ui.Get<MenuItem>(ui.Main, "zoomout").Enabled);
            // Switching to Cyworld with D6 brings zoom 11 down to 9, which is still its coarsest,
            // so zoomout stays off. Google, via D3, can go coarser and enables it again.
            Ui.Key(ui.Main, Keys.D6);
            Assert.Equal(9, ui.Main.zoom);
            Assert.False(Ui.Get<MenuItem>(ui.Main, "zoomout").Enabled);
            Ui.Key(ui.Main, Keys.D3);
            Assert.True(Ui.Get<MenuItem>(ui.Main, "zoomout").Enabled);
            Assert.Empty(ui.Messages);
        });
    }

    [Fact]
    public void MapKindKeysRedrawFromEachKindsTilesWithCheckMark()
    {
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            var kinds = new[] {
                new { key = Keys.D5, kind = MainForm.MapKind.CONG, menu = "congMenu" },
                new { key = Keys.D6, kind = MainForm.MapKind.CYWORLD, menu = "cyworldMenu" },
                new { key = Keys.D3, kind = MainForm.MapKind.GOOGLE, menu = "googleMapMenu" },
                new { key = Keys.D4, kind = MainForm.MapKind.NAVER, menu = "naverMenu" } };
            foreach (var k in kinds)
            {
                // Naver is checked last so that its tiles are the ones from the first drawing.
                int packet = ui.Main.packet;
                Ui.Key(ui.Main, k.key);
                Assert.Equal(k.kind, ui.Main.mapKind);
                Assert.True(Ui.Get<MenuItem>(ui.Main, k.menu).Checked);
                // Naver's tiles of the first drawing are still in the memory cache.
                if (k.kind != MainForm.MapKind.NAVER) Assert.True(ui.Main.packet > packet, k.menu);
            }
            // The check mark must leave Google's item once Naver is chosen.
            Assert.False(Ui.Get<MenuItem>(ui.Main, "googleMapMenu").Checked);
            Assert.Empty(ui.Messages);
        });
    }

    [Fact]
    public void GoogleAtCoarsestZoomLeavesRowsOutsideTheWorldWhite()
    {
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            // Full screen comes first so the view is taller than 400 px for the white check at the
            // top.
            Ui.Click(ui.Main, "fullScreenMenu");
            ui.Until(() => ui.Main.Height > 400);
            Ui.Key(ui.Main, Keys.D3);
            for (int i = 0; i < 17; i++) Ui.Key(ui.Main, Keys.D1);
            Assert.Equal(17, ui.Main.zoom);
            Assert.Empty(ui.Messages);
            // Seoul lies in the top row of the two, so the screen's top edge is above the world.
            Bitmap map = Shown(ui);
            Assert.Equal(Color.White.ToArgb(), map.GetPixel(map.Width / 2, 2).ToArgb());
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), map.GetPixel(map.Width / 2, map.Height / 2 - 10).ToArgb());
        });
    }

    [Fact]
    public void SaveScreenWritesChosenFormatUnderChosenName()
    {
        string dir = Path.Combine(Path.GetTempPath(), "map-shot");
        // Emptying the folder first lets GetFiles below prove that exactly one file was written.
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "seoul.png");
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            FileDialog dialog = Ui.Get<FileDialog>(ui.Main, "saveFileDialog");
            // Mono's dialog opens in the last folder its home settings keep, else the Desktop,
            // and refuses a save while that folder is missing: start it in a folder that is there.
            dialog.InitialDirectory = dir;
            // Item 2 of the file-type list picks PNG, which the 0x89 'P' 'N' 'G' signature check
            // below confirms.
            ui.WhenFileDialog(dialog, file, d => Ui.Get<ComboBox>(d, "fileTypeComboBox").SelectedIndex = 2);
            Ui.Click(ui.Main, "saveMenu");
            // The one message must name the chosen file path.
            Assert.Equal(new[] { "이미지를 " + file + "에 저장하였습니다." }, ui.Messages);
        });
        Assert.Equal(new[] { file }, Directory.GetFiles(dir));
        byte[] head = new byte[4];
        using (FileStream s = File.OpenRead(file)) s.Read(head, 0, 4);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, head);
    }

    [Fact]
    public void SavedTilesAreWrittenUnderFolderAndReadBackInsteadOfNetwork()
    {
        string dir = Path.Combine(Path.GetTempPath(), "map-tiles");
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        Ui.Run(ui =>
        {
            ui.Main.saveMapPath = dir;
            // Only the first form gets saveMapFlag. The second gets just saveMapPath and must
            // still read the saved tiles.
            ui.Main.saveMapFlag = true;
            Ui.Click(ui.Main, "connectMenu");
            Assert.True(File.Exists(Path.Combine(dir, "Naver/LEVEL02/00006-00010/00605-01078.png")));

            MainForm again = new MainForm();
            again.saveMapPath = dir;
            again.Show();
            Ui.Click(again, "connectMenu");
            // The second form must draw the map, hiding startPanel, with packet still 0.
            Assert.Equal(0, again.packet);
            Assert.False(Ui.Get<Panel>(again, "startPanel").Visible);
            again.Dispose();
        });
    }

    [Fact]
    public void FullScreenMaximisesWithoutMenuAndReturnRestores()
    {
        Ui.Run(ui =>
        {
            Ui.Click(ui.Main, "connectMenu");
            MainMenu menu = ui.Main.Menu;
            Ui.Click(ui.Main, "fullScreenMenu");
            // Full screen removes the menu and keeps the progress bar hidden. Return must put back
            // the same MainMenu object, not a new one.
            Assert.Null(ui.Main.Menu);
            Assert.False(Ui.Get<ProgressBar>(ui.Main, "progressBar").Visible);
            ui.Until(() => ui.Main.Width > 300);
            Ui.Key(ui.Main, Keys.Return);
            Assert.Same(menu, ui.Main.Menu);
            Assert.False(Ui.Get<ProgressBar>(ui.Main, "progressBar").Visible);
            Assert.Empty(ui.Messages);
        });
    }
}

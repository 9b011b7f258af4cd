/*
 * Checks the coordinate path end to end. A KATEC point on the Bessel ellipsoid must reach WGS84
 * inside the bounds below and come back within a metre. The Cong, Google and Cyworld start tiles
 * must hold the Naver centre, and the coordinate screen must show the centre after one pan.
 */
using System;
using NeverMap;
using Xunit;

public class CoordTests
{
    [Fact]
    public void KatecConvertsToWgs84AndBack()
    {
        GeoCoordConv naver2google = new GeoCoordConv(new GeoEllips(0), new GeoSystem(4), new GeoEllips(1), new GeoSystem(0));
        GeoCoordConv google2naver = new GeoCoordConv(new GeoEllips(1), new GeoSystem(0), new GeoEllips(0), new GeoSystem(4));
        // 309935, 552083 is also the centre MapTests counts its pans from.
        Coord geo = naver2google.Conv(new Coord(309935, 552083), new Coord());
        Assert.InRange(geo.x, 126.977, 126.979);
        Assert.InRange(geo.y, 37.565, 37.567);
        Coord back = google2naver.Conv(geo, new Coord());
        // Both ranges allow ±1 m around the starting easting and northing.
        Assert.InRange(back.x, 309934, 309936);
        Assert.InRange(back.y, 552082, 552084);
    }

    /// <summary>
    /// Sets mapKind and zoom on the main form directly, then returns the indexX and indexY of the
    /// StartImage that GetStartImageIndex gives for them.
    /// </summary>
    static int[] StartTile(Ui ui, MainForm.MapKind kind, int zoom)
    {
        ui.Main.mapKind = kind;
        ui.Main.zoom = zoom;
        MainForm.StartImage start = (MainForm.StartImage)Ui.Call(ui.Main, "GetStartImageIndex");
        return new[] { start.indexX, start.indexY };
    }

    [Fact]
    public void OtherMapKindsStartOnTheTileOfTheNaverCentre()
    {
        Ui.Run(ui =>
        {
            // Seoul City Hall: in the Korean TM middle belt about (198000, 451900), so Cong's
            // 512 m tiles at zoom 2 are (386, 882); at 37.5663N 126.9779E Google's tile at
            // zoom 3 is (27941, 12689), and Cyworld's at zoom 2 (522, 865).
            Assert.Equal(new[] { 386, 882 }, StartTile(ui, MainForm.MapKind.CONG, 2));
            Assert.Equal(new[] { 27941, 12689 }, StartTile(ui, MainForm.MapKind.GOOGLE, 3));
            Assert.Equal(new[] { 522, 865 }, StartTile(ui, MainForm.MapKind.CYWORLD, 2));
        });
    }

    [Fact]
    public void CoordInfoShowsTheCentreAfterTheMapHasMoved()
    {
        Ui.Run(ui =>
        {
            string shown = null;
            ui.When<CoordInfoForm>(form =>
            {
                // Filled in when the screen is activated.
                ui.Until(() => Ui.Get<System.Windows.Forms.Label>(form, "naverLabel").Text != "");
                shown = Ui.Get<System.Windows.Forms.Label>(form, "naverLabel").Text + " "
                    + Ui.Get<System.Windows.Forms.Label>(form, "geoLabel").Text;
                ui.Close(form);
            });
            Ui.Click(ui.Main, "connectMenu");
            Ui.Key(ui.Main, System.Windows.Forms.Keys.Right);
            Ui.Click(ui.Main, "coordInfoMenu");
            // One Right key adds 200 to X, 309935 + 200 = 310135, while Y stays 552083.
            Assert.StartsWith("- 네이버 좌표\r\n   X : 310135\r\n   Y : 552083 - 경위도 (WGS84)\r\n   경도 : 126.98", shown);
            Assert.Contains("\r\n   위도 : 37.56", shown);
            Assert.Empty(ui.Messages);
        });
    }
}

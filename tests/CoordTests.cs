using System;
using NeverMap;
using Xunit;

public class CoordTests
{
    [Fact]
    public void DefaultCentreIsCentralSeoul()
    {
        GeoCoordConv naver2google = new GeoCoordConv(new GeoEllips(0), new GeoSystem(4), new GeoEllips(1), new GeoSystem(0));
        Coord geo = naver2google.Conv(new Coord(309935, 552083), new Coord());
        Assert.InRange(geo.x, 126.977, 126.979);
        Assert.InRange(geo.y, 37.565, 37.567);
    }
}

/*
 * A Windows Forms main window that shows a tile map centered on posX/posY, drawn from one of four
 * tile sets chosen by mapKind. PaintMap asks GetStartImageIndex for the tile under the center and
 * that tile's screen position, converting the position first for every kind but NAVER. It then
 * fetches the center tile and the neighbours needed to fill the window through GetImage, which
 * looks in a memory cache, then a local folder, then the network. The tiles are drawn clipped into
 * the offImage bitmap, which the picture box shows. Menus, keys and taps change the position, zoom
 * or kind and then repaint, while zoomChange keeps zoom inside each kind's bounds.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace NeverMap
{
    /// <summary>
    /// Owns the view state (position, zoom, kind), the tile cache and the offscreen bitmap, and
    /// creates the helper objects and child forms that all receive this form.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        private const string programName = "네버맵";
        private const string version = "1.30B";
        private const string buildNumber = "1028";
        private const string homepage = "http://nevermap-cafe.example/";

        private const string naverPrefix = "http://imap.local.naver.com/themap/";
        private const string googlePrefix = "http://kh.google.com/kh?n=404&v=21&t=";
        private const string congPrefix = "http://imap.daum.net/staticmap/mapdata/";
        
        /// <summary>
        /// Edge length in pixels of every tile. It is also the unit for screen offsets, the
        /// cropping in DrawPartialImage and the Google world-size math.
        /// </summary>
        private const int TILE_SIZE = 256;
        /// <summary>
        /// Capacity given to the cache hashtable and queue. GetImage also derives its eviction
        /// threshold from this value.
        /// </summary>
        private const int bufferSize = 25;

        /// <summary>
        /// One row per MapKind, indexed by (int)mapKind, holding the {minimum, maximum} zoom for
        /// that kind. zoomChange clamps zoom to the row for the current kind.
        /// </summary>
        private int[,] zoomMinMax = {{1,11}, {0,11}, {0,9}, {0,17}};

        /// <summary>
        /// Used only by the GOOGLE-kind tile math. A Google zoom z spans 1 &lt;&lt; (MAX_ZOOM - z)
        /// tiles per side, so zoom 17 gives 2 tiles and zoom 0 gives 262144.
        /// </summary>
        private const int MAX_ZOOM = 18;
        /// <summary>
        /// Offsets passed to the four-argument GetImage. UP is +1 because NAVER, CONG and CYWORLD
        /// tile rows count upward, and GetImage subtracts the vertical offset for GOOGLE, whose
        /// rows count downward.
        /// </summary>
        private const int LEFT = -1;
        private const int RIGHT = 1;
        private const int UP = 1;
        private const int DOWN = -1;

        public string DB_ERROR = "DB 정보 확인 실패";
        
        /// <summary>
        /// Map units per screen pixel, indexed by zoom and doubling at each step. At zoom 3 one
        /// pixel is 4 units, so a 256-pixel tile spans 1024 units. Tile math, key panning and tap
        /// recentering all scale by this value.
        /// </summary>
        private double[] meterOfPixel = {0.5, 1, 2, 4, 8, 16, 32, 64, 128, 256, 512, 1024, 2048, 4096, 8192, 16384, 
										   32768, 65536, 131072, 262144, 524288};

        /// <summary>
        /// One character per MapKind in enum order. GetImage puts it at the start of cache keys,
        /// and saveMenu_Click puts it at the start of the suggested file name.
        /// </summary>
        private string[] mapKindChar = {"네", "콩", "싸", "구"};

        public enum MapKind {
            NAVER,
            CONG,
            CYWORLD,
            GOOGLE
        }

        /// <summary>
        /// Parallel to mapKindArray: entry i of this array names entry i of that one. The two
        /// lookup methods rely on this pairing and on the shared order.
        /// </summary>
        private string[] mapKindString = {"Naver", "Cong", "Cyworld", "Google"};
        private MapKind[] mapKindArray = {MapKind.NAVER, MapKind.CONG, MapKind.CYWORLD, MapKind.GOOGLE};
        
        public string naverSearchKey = "YOUR_NAVER_SEARCH_KEY";
        public string naverMapKey = "YOUR_NAVER_MAP_KEY";

        public int moveLength = 100;

        /// <summary>
        /// Current map center in the coordinate system that naver2google converts from. Y grows
        /// northward: the Up key adds to posY, and a tap above the center raises it.
        /// </summary>
        public int posX = 309935;
        public int posY = 552083;

        public int display = 20;
        /// <summary>
        /// Index into meterOfPixel and the CYWORLD tables. A larger value shows more area: zoomout
        /// increments it and zoomin decrements it.
        /// </summary>
        public int zoom = 1;
        public string saveMapPath = "";
        public System.Drawing.Font TOTAL_FONT = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9, System.Drawing.FontStyle.Regular);

        /// <summary>
        /// When true and saveMapPath is not empty, GetImage writes each downloaded tile under
        /// saveMapPath so later paints find it locally.
        /// </summary>
        public bool saveMapFlag = false;

        private Toggle toggle;
        private MapHandle map;
        private SearchForm searchForm;
        private LocalSearchForm localSearchForm;
        private CoordInfoForm coordInfoForm;
        public LocalBusSearchForm localBusSearchForm;
        public LocalStationSearchForm localStationSearchForm;
        public LocalSubwaySearchForm localSubwaySearchForm;
        public OptionForm optionForm;
        private TrafficDBSelectForm trafficDBSelectForm;
        private LocalUserDBSearchForm localUserDBSearchForm;

        public Logic logic;
        public GeoCoordConv naver2google;
        public GeoCoordConv google2cong;
        public PropertyHandle propertyHandle;

        /// <summary>
        /// hash maps each cache key to its Bitmap, and queue records the keys in insertion order so
        /// GetImage can evict the oldest.
        /// </summary>
        private System.Collections.Generic.Queue<string> queue;
        private System.Collections.Hashtable hash;
        /// <summary>
        /// Offscreen canvas for PaintMap and the image the picture box shows. saveMenu_Click saves
        /// this bitmap, and MainForm_Resize replaces it when the size changes.
        /// </summary>
        private Bitmap offImage;

        /// <summary>
        /// Position before the last MoveMap. PaintMap's failure handler compares against it to
        /// restore the previous view, and treats oldX == 0 as having no previous position.
        /// </summary>
        private int oldX, oldY;
        private bool bShowMap;
        /// <summary>
        /// When set, the next PaintMap calls Refresh before drawing and then clears the flag.
        /// Zooming, switching kind and closing a dialog set it.
        /// </summary>
        private bool bPaintAfterRepaint = true;

        /// <summary>
        /// Running total of downloaded tile bytes, added in GetImage and shown by infoMenu_Click.
        /// </summary>
        public int packet;

        /// <summary>
        /// indexX/indexY name the tile under the window center. positionX/positionY give the window
        /// pixel where that tile's top-left corner is drawn, and can be negative.
        /// </summary>
        public struct StartImage
        {
            public int indexX, indexY;
            public int positionX, positionY;
        }

        /// <summary>
        /// Number of CYWORLD tiles per row at each zoom. GetCyworldPath turns a row and column into
        /// a single index as y * length + x.
        /// </summary>
        private int[] cyworld_zoom_tile_length = {7267,3633,1816,908,454,227,113,56,28,14};
        /// <summary>
        /// Width of one CYWORLD tile, in the scaled units computed in GetStartImageIndex, for each
        /// zoom. Each entry is twice the one before it.
        /// </summary>
        private double[] cyworld_zoom_tile_width = {
                                                     55.04,
                                                     110.08,
                                                     220.16,
                                                     440.32,
                                                     880.64,
                                                     1761.28,
                                                     3522.56,
                                                     7045.12,
                                                     14090.24,
                                                     28180.48,
                                                     56360.96,
                                                     112721.92
                                                  };

        private System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem info;
        private System.Windows.Forms.MenuItem menuItem6;
        private System.Windows.Forms.MenuItem menuItem11;
        private System.Windows.Forms.MenuItem zoomin;
        private System.Windows.Forms.MenuItem zoomout;
        private System.Windows.Forms.MenuItem menuItem8;
        private System.Windows.Forms.MenuItem connectMenu;
        private System.Windows.Forms.MenuItem menuItem10;
        private System.Windows.Forms.MenuItem menuItem12;
        private System.Windows.Forms.MenuItem coordInfoMenu;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.MenuItem saveMenu;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label versionLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel startPanel;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.MenuItem googleMapMenu;
        private System.Windows.Forms.MenuItem menuItem5;
        private System.Windows.Forms.MenuItem naverMenu;
        private System.Windows.Forms.MenuItem congMenu;
        private System.Windows.Forms.MenuItem cyworldMenu;
        private System.Windows.Forms.MenuItem menuItem7;
        private System.Windows.Forms.MenuItem menuItem9;
        private System.Windows.Forms.MenuItem localBusSearchMenu;
        private System.Windows.Forms.MenuItem fullScreenMenu;
        private System.Windows.Forms.MenuItem localStationSearchMenu;
        private System.Windows.Forms.MenuItem subwaySearchMenu;
        private System.Windows.Forms.MenuItem menuItem18;
        private System.Windows.Forms.MenuItem menuItem19;
        private System.Windows.Forms.MenuItem menuItem23;
        private System.Windows.Forms.MenuItem menuItem13;
        private System.Windows.Forms.MenuItem localUserDBSearchMenu;
        public bool bAfterForm = false; //예를들면 맵에서 지오코딩으로 갔을때 뒤로가는데... 이 후 폼을 만든다 True False 구별
        public System.Windows.Forms.Form afterForm = null;
        public object afterFormParam = null;
        private System.Windows.Forms.Form recentSearchForm = null;  // 검색 폼에서 엔터를 눌렀을때 MainForm으로 복귀되게 다시 Show 해줌
        public MainForm.MapKind mapKind;
        private bool bUnvisibleProgress = false;

        /// <summary>
        /// InitializeComponent must run first because the other two steps use the controls it
        /// creates. initialize builds the helpers and loads properties, and
        /// InitializeComponentVariable then reads the mapKind in effect at that point.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();

            InitializeComponentManually();
            initialize();
        }

        /// <summary>
        /// Creates each child form and helper once, passing this form so they can reach its public
        /// fields. The forms are reused for every later ShowChildDialog call.
        /// </summary>
        private void initialize()
        {
            this.toggle = new Toggle(this);
            this.map = new MapHandle(this);
            this.searchForm = new SearchForm(this);
            this.localSearchForm = new LocalSearchForm(this);
            this.coordInfoForm = new CoordInfoForm(this);
            this.logic = new Logic(this);
            this.localBusSearchForm = new LocalBusSearchForm(this);
            this.localStationSearchForm = new LocalStationSearchForm(this);
            this.localSubwaySearchForm = new LocalSubwaySearchForm(this);
            this.optionForm = new OptionForm(this);
            this.propertyHandle = new PropertyHandle(this);
            this.localUserDBSearchForm = new LocalUserDBSearchForm(this);

            // Two converters that GetStartImageIndex chains: naver2google turns posX/posY into the
            // coordinates used for the GOOGLE and CYWORLD kinds, and google2cong turns that result
            // into CONG coordinates.
            this.naver2google = new GeoCoordConv(new GeoEllips(0), new GeoSystem(4), new GeoEllips(1), new GeoSystem(0));
            this.google2cong = new GeoCoordConv(new GeoEllips(1), new GeoSystem(0), new GeoEllips(0), new GeoSystem(2));
            
            hash = new System.Collections.Hashtable(bufferSize);
            queue = new System.Collections.Generic.Queue<string>(bufferSize);
            // Sized from the form at construction. MainForm_Resize keeps it matched to later
            // sizes.
            offImage = new Bitmap(this.Width, this.Height);
            
            // Loads saved settings before InitializeComponentVariable marks the menu for the
            // current mapKind.
            this.propertyHandle.LoadProperty();
            
            InitializeComponentVariable();
        }

        /// <summary>
        /// Only records the new center and keeps the previous one for rollback. It does not paint,
        /// so callers that need a redraw use MovePaintMap or call PaintMap.
        /// </summary>
        public void MoveMap(int posX, int posY)
        {
            this.oldX = this.posX;
            this.oldY = this.posY;

            this.posX = posX;
            this.posY = posY;
        }

        private void MovePaintMap(int posX, int posY)
        {
            MoveMap(posX, posY);
            PaintMap();
        }

        /// <summary>
        /// Exact, case-sensitive match against mapKindString. An unknown string falls back to the
        /// first kind, NAVER.
        /// </summary>
        public MainForm.MapKind GetMapKindFromString(string str) {
            for(int i = 0; i < this.mapKindString.Length; i++)
                if(str == this.mapKindString[i]) return this.mapKindArray[i];

            return this.mapKindArray[0];
        }

        /// <summary>
        /// Reverse of GetMapKindFromString. A kind missing from mapKindArray would fall back to the
        /// first name.
        /// </summary>
        public string GetMapKindStringFromValue()
        {
            for (int i = 0; i < this.mapKindArray.Length; i++)
            {
                if(this.mapKind == this.mapKindArray[i]) return this.mapKindString[i];
            }
            return this.mapKindString[0];
        }

        /// <summary>
        /// Turns the center into a tile index and a screen position for the current kind. For NAVER
        /// at zoom 1 a tile spans 256 units, so posX 309935 gives indexX 1210 with remainder 175,
        /// and posY 552083 gives indexY 2156 with remainder 147. On a form 240 pixels wide and 268
        /// high, positionX = 120 - 175 = -55. positionY = 12 - (134 - 147) = 25, which puts the
        /// tile's bottom-up offset 147 exactly at the vertical center, 134. Any other kind leaves
        /// all fields at zero.
        /// </summary>
        private StartImage GetStartImageIndex() {
            StartImage startImage = new StartImage();

            if(mapKind == MapKind.NAVER) {
                startImage.indexX = (int)(this.posX / (this.meterOfPixel[zoom] * TILE_SIZE));
                startImage.indexY = (int)(this.posY / (this.meterOfPixel[zoom] * TILE_SIZE));

				// 이미지의 영역이고 img 길이를 벗어나는 좌표이다.
                int ax = (int)(this.posX % (this.meterOfPixel[zoom] * TILE_SIZE));
                int ay = (int)(this.posY % (this.meterOfPixel[zoom] * TILE_SIZE));
        			        
                startImage.positionX = (int)((this.Width / 2) - (ax / this.meterOfPixel[zoom]));
                startImage.positionY = (int)(this.Height - TILE_SIZE - (this.Height / 2 - (ay / this.meterOfPixel[zoom])));

            } else if (mapKind == MapKind.CONG) {
                // CONG shifts posX by -10 before converting through the Google-kind coordinates
                // into CONG coordinates. From there it uses the same bottom-up tile math as NAVER.
                Coord point = new Coord(this.posX - 10, this.posY);
				Coord googleCoord = new Coord();

                googleCoord = naver2google.Conv(point, googleCoord);

                Coord congCoord = new Coord();
				congCoord = google2cong.Conv(googleCoord, congCoord);

				double convX = congCoord.x; 
				double convY = congCoord.y;

				startImage.indexX = (int)(convX / (this.meterOfPixel[zoom] * TILE_SIZE));
                startImage.indexY = (int)(convY / (this.meterOfPixel[zoom] * TILE_SIZE));
			
				int ax = (int)(convX % (this.meterOfPixel[zoom] * TILE_SIZE));
                int ay = (int)(convY % (this.meterOfPixel[zoom] * TILE_SIZE));
        				
                startImage.positionX = (int)((this.Width / 2) - (ax / this.meterOfPixel[zoom]));
                startImage.positionY = (int)(this.Height - TILE_SIZE - (this.Height / 2 - (ay / this.meterOfPixel[zoom])));
                
            } else if (mapKind == MapKind.CYWORLD) {
                Coord naverCoord = new Coord(this.posX, this.posY);
                Coord googleCoord = new Coord();

                googleCoord = naver2google.Conv(naverCoord, googleCoord);

                double convX = googleCoord.x;
                double convY = googleCoord.y;

				double initialX = 4456260.72;
				double initialY = 1161720;
                double xl = 123.78323;
                double yb = 32.27345;
                double mapScale = 112721.92;
				
				// initialX and initialY are added here and subtracted again below, so tileX and
				// tileY depend only on the offsets xl/yb and the scale.
				convX = (convX-xl)*mapScale/3.1308+initialX;
				convY = (convY-yb)*mapScale/3.1308+initialY;
				double tileX = convX-initialX;
				double tileY = convY-initialY;
				double realScale = this.cyworld_zoom_tile_width[zoom];

				startImage.indexX = (int)(tileX/realScale);
				startImage.indexY = (int)(tileY/realScale);

				// Remainder inside the tile, converted from tile-width units to pixels. realScale
				// units map onto TILE_SIZE pixels.
				int ax = (int)((tileX % realScale)*TILE_SIZE/realScale);
				int ay = (int)((tileY % realScale)*TILE_SIZE/realScale);

				startImage.positionX = (this.Width / 2) - ax;
				startImage.positionY = this.Height - TILE_SIZE - (this.Height / 2 - ay);

            } else if (mapKind == MapKind.GOOGLE) {
                Coord naverCoord = new Coord(this.posX, this.posY);
                Coord googleCoord = new Coord();

                googleCoord = naver2google.Conv(naverCoord, googleCoord);
                // coord2tile takes longitude then latitude, while getPixelOffsetInTile below takes
                // latitude then longitude. The two calls therefore swap the argument order.
                Point point = this.coord2tile(googleCoord.x, googleCoord.y, zoom);

                startImage.indexX = point.X;
                startImage.indexY = point.Y;

                point = getPixelOffsetInTile(googleCoord.y, googleCoord.x, zoom);
                int ax = point.X;
                int ay = point.Y;

                startImage.positionX = (this.Width / 2) - ax;
                // GOOGLE rows grow downward, so the pixel offset is subtracted from the center
                // directly, without the bottom-up flip the other kinds use.
                startImage.positionY = (this.Height / 2) - ay;
            }

            return startImage;
        }

        /// <summary>
        /// 좌표에 대한 픽셀 오프셋 계산 있
        /// </summary>
        /// <param name="lat">위도</param>
        /// <param name="lng">Long</param>
        /// <param name="zoom">줌</param>
        /// <returns>Point pt</returns>
        private static System.Drawing.Point getPixelOffsetInTile(double lat, double lng, int zoom)
        {
            // The longitude is wrapped to at most 180 and then mapped to a fraction of the world
            // width. The latitude goes through the Mercator formula to a fraction measured from
            // the top. Both fractions are multiplied by the world size 2^(18 - zoom) * 256 and
            // taken modulo TILE_SIZE. At zoom 17 the world is 512 pixels, so longitude 0 and
            // latitude 0 both give offset 0.
            if (lng > 180)
            {
                lng = lng - 360;
            }

            lng = lng / 360.0 + 0.5;
            lat = 0.5 - Math.Log(Math.Tan((Math.PI / 4) + (lat * Math.PI) / 360.0)) / Math.PI / 2;

            double MapSize = (1 << (MAX_ZOOM - zoom)) * TILE_SIZE;

            return new System.Drawing.Point((int)(lng * MapSize) % TILE_SIZE, (int)(lat * MapSize) % TILE_SIZE);
        }

        /// <summary>
        /// Returns the Google tile column and row for a longitude and latitude at level z. The
        /// world is 2^(26 - z) pixels wide, because MAX_ZOOM (18) is added to log2(TILE_SIZE) = 8.
        /// </summary>
        private System.Drawing.Point coord2tile(double lon, double lat, int z)
        {
            // x counts pixels eastward from -180. Clamping sinLat to ±0.9999 keeps the logarithm
            // finite near the poles. At z = 17 the world is 512 pixels, so longitude 0 and
            // latitude 0 give x = y = 256 and tile (1, 1).
            double MercatorLimitX = Math.Pow(2, (MAX_ZOOM + Math.Log(TILE_SIZE) / Math.Log(2)) - z);
            double MercatorLimitY = MercatorLimitX / 2;
            double lonFromWest = Math.Abs(-180 - lon);
            double xDeltaPerLon = MercatorLimitX / 360;
            double deltaAtLat = MercatorLimitX / (2 * Math.PI);

            double x = lonFromWest * xDeltaPerLon;
            double xTileNum = x / TILE_SIZE;
            double xTileId = Math.Floor(xTileNum);

            double sinLat = Math.Sin(lat * (Math.PI / 180));
            if (sinLat > 0.9999)
            {
                sinLat = 0.9999;
            }
            if (sinLat < -0.9999)
            {
                sinLat = -0.9999;
            }
            double y = (MercatorLimitY + 0.5 * Math.Log((1 + sinLat) / (1 - sinLat)) * (-deltaAtLat));
            double yTileNum = Math.Floor(y / TILE_SIZE);

            y = Math.Round(y);
            x = Math.Round(x);

            return new System.Drawing.Point((int)xTileId, (int)yTileNum);
        }

        /// <summary>
        /// Builds a quadtree key that starts with "t" and adds one letter per level from 17 down to
        /// z: q for top-left, r for top-right, t for bottom-left, s for bottom-right. At z = 16
        /// with x = 3 and y = 2, the first level picks s (x and y become 1 and 0) and the second
        /// picks r, giving "tsr". The local form is the key under saveMapPath\Google without an
        /// extension.
        /// </summary>
        private string GetGooglePath(int x, int y, bool isNetwork) {
            string path = "";

            if (isNetwork)	path = googlePrefix;
            else			path = this.saveMapPath + "\\Google\\";

            int z = zoom;
            string t = "t";
            int tileRange = 1 << (MAX_ZOOM - z);

            if (y < 0 || (tileRange - 1) < y) {
                return "";
            }

            // Columns wrap around the world, including negative ones, so panning past longitude
            // ±180 continues seamlessly. Rows outside the world return "" above.
            if (x < 0 || (tileRange - 1) < x) {
                x = x % tileRange;
                if (x < 0) {
                    x += tileRange;
                }
            }

            for (int i = 17; i >= z; --i) {
                tileRange = tileRange / 2;
                if (y < tileRange) {
                    if (x < tileRange) {
                        t += "q";
                    }
                    else {
                        t += "r";
                        x -= tileRange;
                    }
                }
                else {
                    if (x < tileRange) {
                        t += "t";
                        y -= tileRange;
                    }
                    else {
                        t += "s";
                        x -= tileRange;
                        y -= tileRange;
                    }
                }
            }

            return path + t;
        }

        /// <summary>
        /// Builds LEVEL plus a two-digit zoom, then a folder named from x/100 and y/100, then a
        /// file named from x and y. Values under 10000 are padded to five digits. Zoom 1 with x =
        /// 1210 and y = 2156 gives LEVEL01/00012-00021/01210-02156.png. The local copy uses
        /// backslashes under saveMapPath\Naver.
        /// </summary>
        private string GetNaverPath(int x, int y, bool isNetwork) {
            string path = "";
            string pad;
            if (isNetwork) {
                path += "http://imap.local.naver.com/themap/LEVEL";
                pad = "/";
            }
            else {
                path = this.saveMapPath + "\\Naver\\LEVEL";
                pad = "\\";
            }

            if(zoom < 10)
                path += "0" + zoom;
            else
                path += zoom;

            path += pad;

            int xFolder = x / 100;
            int yFolder = y / 100;

            if(xFolder < 10) path += "0000" + xFolder;
            else if (xFolder < 100) path += "000" + xFolder;
            else if (xFolder < 1000) path += "00" + xFolder;
            else if (xFolder < 10000) path += "0" + xFolder;
            path += "-";
            
            if(yFolder < 10) path += "0000" + yFolder;
            else if (yFolder < 100) path += "000" + yFolder;
            else if (yFolder < 1000) path += "00" + yFolder;
            else if (yFolder < 10000) path += "0" + yFolder;

            path += pad;

            if(x < 10) path += "0000" + x;
            else if (x < 100) path += "000" + x;
            else if (x < 1000) path += "00" + x;
            else if (x < 10000) path += "0" + x;
            path += "-";
            
            if(y < 10) path += "0000" + y;
            else if (y < 100) path += "000" + y;
            else if (y < 1000) path += "00" + y;
            else if (y < 10000) path += "0" + y;
            path += ".png";

            return path;
        }

        /// <summary>
        /// The level is zoom + 1, followed by the row and then the column, without padding. Zoom 0
        /// with y = 5 and x = 7 gives L1/5/7.png.
        /// </summary>
        private string GetCongPath(int x, int y, bool isNetwork) {
            string path = "";
            string pad;
            if (isNetwork) {
                path += "http://imap.daum.net/staticmap/mapdata/L";
                pad = "/";
            }
            else {
                path = this.saveMapPath + "\\Cong\\L";
                pad = "\\";
            }
            
            path += "" + ((zoom) + 1);
            path += pad;
            path += "" + (y);
            path += pad;            
            path += "" + (x);
            path += ".png";

            return path;
        }

        /// <summary>
        /// The level folder is zoom + 1, then a folder for each block of 1000 tile indices, then
        /// the index itself. At zoom 0, row 2 and column 10 give index 2 * 7267 + 10 = 14544, so
        /// the file is 1/14000/14544.png. Indices up to 999 go in folder 0.
        /// </summary>
        private string GetCyworldPath(int x, int y, bool isNetwork) {
            string path = "";
            string pad = "";

            if (isNetwork) {
                path += "http://mapimg.cyworld.nate.com/";
                pad = "/";
            }
            else {
                path = this.saveMapPath + "\\Cyworld\\";
                pad = "\\";
            }

            path += (zoom+1) + pad;

            // cyworld_zoom_tile_length has 10 entries, so zoom must stay between 0 and 9.
            // zoomMinMax caps Cyworld at 9.
            int index = y*cyworld_zoom_tile_length[zoom] + x;

            if (index > 999) {
                path += (index / 1000) + "000" + pad;
            }
            else {
                path += (index / 1000) + pad;
            }
            
            path += index + ".png";

            return path;
        }

        /// <summary>
        /// Applies a neighbour offset to the center tile. For GOOGLE the vertical offset is
        /// subtracted, so UP moves to row - 1; the other kinds add it, so UP moves to row + 1.
        /// </summary>
        private Bitmap GetImage(int indexX, int indexY, int horizontal, int vertical)
        {
            if (this.mapKind == MapKind.NAVER || this.mapKind == MapKind.CONG || this.mapKind == MapKind.CYWORLD)
                return GetImage(indexX + horizontal, indexY + vertical);

            else if (this.mapKind == MapKind.GOOGLE)
                return GetImage(indexX + horizontal, indexY - vertical); // 구글은 왼쪽 상단에서 시작하므로 역수로...

            return GetImage(indexX + horizontal, indexY + vertical);
        }

        /// <summary>
        /// Looks for a tile first in the memory cache, then in the local folder, then on the
        /// network. Returns null for a row outside the world, and throws when the network gives
        /// no data.
        /// </summary>
        private Bitmap GetImage(int x, int y) {
            Bitmap bitmap = null;

            // The key combines kind, zoom, column and row, so tiles from different kinds or zoom
            // levels never share a cache slot. Cached bitmaps are returned as-is and stay owned by
            // the cache, which disposes them when they are evicted.
            String key = this.mapKindChar[(int)this.mapKind] + "_" + this.zoom + "_" + x + "_" + y;
            if (this.hash.Contains(key))
            {
                return (Bitmap)this.hash[key];
            }
            // 일단 존재 여부를 확인한다.
            string path = "";
            if (this.mapKind == MapKind.NAVER)   path = this.GetNaverPath(x, y, false);
            else if (this.mapKind == MapKind.CONG)   path = this.GetCongPath(x, y, false);
            else if (this.mapKind == MapKind.CYWORLD) path = this.GetCyworldPath(x, y, false);
            else if (this.mapKind == MapKind.GOOGLE) path = this.GetGooglePath(x, y, false);

            // A row outside the world has no tile: nothing is requested and nothing is drawn.
            if (path == "")
                return bitmap;

            byte[] data;

            // The local copy is always preferred. The network is asked only when no file exists at
            // the local path.
            if (!System.IO.File.Exists(path)) {

                string networkPath = null;

                if (this.mapKind == MapKind.NAVER)   networkPath = this.GetNaverPath(x, y, true);
                else if (this.mapKind == MapKind.CONG)   networkPath = this.GetCongPath(x, y, true);
                else if (this.mapKind == MapKind.CYWORLD) networkPath = this.GetCyworldPath(x, y, true);
                else if (this.mapKind == MapKind.GOOGLE) networkPath = this.GetGooglePath(x, y, true);

                data = this.logic.GetResponse(networkPath, null);

                if(data != null)
                    this.packet += data.Length;

                // No data from the network fails the paint, which reports it.
                if (data == null)
                    throw new Exception();

                // Downloaded tiles are written to disk only when saving is enabled and a folder is
                // set. A write error removes the partly written file and is otherwise ignored, so
                // the tile is still shown.
                if (saveMapFlag && saveMapPath != "") {
                    System.IO.FileStream fs = null;
                    try {
                        string dirPath = System.IO.Path.GetDirectoryName(path);
                        if(!System.IO.Directory.Exists(dirPath))
                            System.IO.Directory.CreateDirectory(dirPath);

                        fs = new System.IO.FileStream(path, System.IO.FileMode.Create);
                        fs.Write(data, 0, data.Length);
                        fs.Flush();
                        fs.Close();
                    }
                    catch {
                        if(fs != null) {
                            fs.Close();
                            System.IO.File.Delete(path);
                        }
                    }
                    finally {
                        if(fs != null) fs.Close();
                    }
                }
                
            }
            else {
                // A single Read may return fewer bytes than requested, so the loop keeps reading
                // until the buffer holds the whole file.
                System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open);
                data = new byte[fs.Length];

                int bytes = 0;
                do {
                    bytes += fs.Read(data, bytes, data.Length - bytes);
                } while(data.Length > bytes);

                fs.Close();
            }

            System.IO.MemoryStream ms;

            ms = new System.IO.MemoryStream(data);
            bitmap = new Bitmap(ms);

            if (bitmap == null)
            {
                return bitmap;
            }
            this.hash.Add(key, bitmap);
            this.queue.Enqueue(key);

            // The queue evicts in first-in, first-out order once the cache holds more than
            // bufferSize - 3 tiles. It therefore keeps at most 22 bitmaps, and drops and disposes
            // the oldest one regardless of use.
            if (this.queue.Count > bufferSize - 3)
            {
                string oldest = this.queue.Dequeue();
                ((Bitmap)this.hash[oldest]).Dispose();
                this.hash.Remove(oldest);
            }
            return bitmap;
        }

        /// <summary>
        /// Runs once, after the first successful paint. zoomChange sets the zoom menu items for the
        /// current kind, and the items that need a map are enabled.
        /// </summary>
        private void MapLoaded() {
            this.bShowMap = true;
            zoomChange();

            connectMenu.Enabled = false;
            saveMenu.Enabled = true;
            startPanel.Enabled = false;
            startPanel.Visible = false;
            fullScreenMenu.Enabled = true;
            coordInfoMenu.Enabled = true;
        }

        /// <summary>
        /// Crops a tile to the form's bounds and draws only the visible part. A tile at x = -55
        /// draws its source columns 55 to 255, which is 201 pixels, at x = 0. On a form 240 wide, a
        /// tile at x = 201 draws only its first 39 columns. A null image, such as a row outside the
        /// GOOGLE world, draws nothing.
        /// </summary>
        private void DrawPartialImage(System.Drawing.Graphics g, Image img, int x, int y)
        {
            if (img == null) return;
            int width = 0;
            int height = 0;

            int map_x = 0;
            int map_y = 0;

            if (x < 0) {
                map_x = -x;
                width = TILE_SIZE + x;
                x = 0;
            }
            else if (x >= 0 && x + TILE_SIZE < this.Width) {
                map_x = 0;
                width = TILE_SIZE;
            }
            else if (x + TILE_SIZE >= this.Width) {
                map_x = 0;
                width = this.Width - x;
            }
           
            
            if (y < 0) {
                map_y = -y;
                height = TILE_SIZE + y;
                y = 0;
            } 
            else if (y >= 0 && y + TILE_SIZE < this.Height) {
                map_y = 0;
                height = TILE_SIZE;
            }
            else if (y + TILE_SIZE >= this.Height) {
                map_y = 0;
                height = this.Height-y;
            }

            g.DrawImage(img, x, y, new Rectangle(map_x, map_y, width, height), System.Drawing.GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Repaints the whole view. The window is cleared to white and the center tile is drawn.
        /// Each side tile is drawn only when the center tile leaves a gap on that side, and each
        /// corner only when both adjoining gaps exist. Any exception lands in the catch, and the
        /// finally always hands offImage, drawn or not, to the picture box and hides the progress
        /// bar.
        /// </summary>
        private void PaintMap() {
            if (this.bPaintAfterRepaint)
            {
                this.Refresh();
                this.bPaintAfterRepaint = false;
            }

            this.progressBar.Value = 10;
            // bUnvisibleProgress hides the bar for a single paint only and is then cleared.
            if (this.bUnvisibleProgress)
            {
                this.bUnvisibleProgress = false;
            }
            else
            {
                this.progressBar.Visible = true;
            }
            this.progressBar.Refresh();

            Graphics g = System.Drawing.Graphics.FromImage(this.offImage);

            StartImage startImage = GetStartImageIndex();
            int indexX = startImage.indexX;
            int indexY = startImage.indexY;
            int x = startImage.positionX;
            int y = startImage.positionY;
            
            Bitmap bitmap = null;

            try {
                g.FillRectangle(Brushes.White, new Rectangle(0, 0, this.Width, this.Height));

                // 중심 Img를 그림
                bitmap = this.GetImage(indexX, indexY);               
                this.DrawPartialImage(g, bitmap, x, y);    
                this.progressBar.Value = 20;
                
                //left
                if (x > 0) {                   
                    bitmap = this.GetImage(indexX, indexY, LEFT, 0);
                    DrawPartialImage(g, bitmap, x - TILE_SIZE, y);
                    this.progressBar.Value = 30;

                    //up
                    if (y > 0) {
                        bitmap = this.GetImage(indexX, indexY, LEFT, UP);
                        DrawPartialImage(g, bitmap, x - TILE_SIZE, y - TILE_SIZE);
                    }

                    //down
                    if (y + TILE_SIZE < this.Height) {
                        bitmap = this.GetImage(indexX, indexY, LEFT, DOWN);
                        DrawPartialImage(g, bitmap, x - TILE_SIZE, y + TILE_SIZE);
                    }
                }
                this.progressBar.Value = 40;

                // Right
                if (x + TILE_SIZE < this.Width) {

                    bitmap = this.GetImage(indexX, indexY, RIGHT, 0);

                    DrawPartialImage(g, bitmap, x + TILE_SIZE, y);
                    this.progressBar.Value = 50;

                    //up
                    if (y > 0) {
                        bitmap = this.GetImage(indexX, indexY, RIGHT, UP);
                        DrawPartialImage(g, bitmap, x + TILE_SIZE, y - TILE_SIZE);
                    }

                    //down
                    if (y + TILE_SIZE < this.Height) {
                        bitmap = this.GetImage(indexX, indexY, RIGHT, DOWN);
                        DrawPartialImage(g, bitmap, x + TILE_SIZE, y + TILE_SIZE);
                    }
                }
                this.progressBar.Value = 60;

                //up           
                if (y > 0) {

                    bitmap = this.GetImage(indexX, indexY, 0, UP);

                    DrawPartialImage(g, bitmap, x, y - TILE_SIZE);
                    this.progressBar.Value = 70;

                    //left
                    if (x > 0) {
                        bitmap = this.GetImage(indexX, indexY, LEFT, UP);
                        DrawPartialImage(g, bitmap, x - TILE_SIZE, y - TILE_SIZE);
                    }

                    //right
                    if (x + TILE_SIZE < this.Width) {
                        bitmap = this.GetImage(indexX, indexY, RIGHT, UP);
                        DrawPartialImage(g, bitmap, x + TILE_SIZE, y - TILE_SIZE);
                    }
                }
                this.progressBar.Value = 80;

                // Down
                if (y + TILE_SIZE < this.Height) {

                    bitmap = this.GetImage(indexX, indexY, 0, DOWN);

                    DrawPartialImage(g, bitmap, x, y + TILE_SIZE);
                    this.progressBar.Value = 90;

                    //left
                    if (x > 0) {
                        bitmap = this.GetImage(indexX, indexY, LEFT, DOWN);
                        DrawPartialImage(g, bitmap, x - TILE_SIZE, y + TILE_SIZE);
                    }

                    //right
                    if (x + TILE_SIZE < this.Width) {
                        bitmap = this.GetImage(indexX, indexY, RIGHT, DOWN);
                        DrawPartialImage(g, bitmap, x + TILE_SIZE, y + TILE_SIZE);
                    }
                }
                
                this.progressBar.Value = 100;                

                // 가운데 십자표시함
                int len = 20;
                g.DrawLine(Pens.Red, this.Width / 2, this.Height / 2 - len, this.Width / 2, this.Height / 2 + len);
                g.DrawLine(Pens.Red, this.Width / 2 - len, this.Height / 2, this.Width / 2 + len, this.Height / 2);
                
                if(!this.bShowMap)
                   MapLoaded();
            }
            catch
            {
                if(!this.bShowMap)
                    g.FillRectangle(Brushes.White, new Rectangle(0, 0, this.Width, this.Height));
                
                // If the view did not move, or there is no previous position, the failure is
                // reported as a network error. Otherwise the previous center is restored without
                // repainting, so the next paint starts from the last working position.
                if(posX == oldX && posY == oldY || oldX == 0) {
                    MessageBox.Show("네트워크 전송 실패");
                }
                else {
                    MessageBox.Show("이미지 얻기 실패");
                    posX = oldX;
                    posY = oldY;
                }
            }
            finally
            {
                g.Dispose();
                this.pictureBox.Image = offImage;

                this.progressBar.Visible = false;
            }
            
        }

        /// <summary>
        /// Stores a form and a parameter to show when this form next gets focus, through
        /// MainForm_GotFocus and ShowAfterForm.
        /// </summary>
        public void SetAfterForm(System.Windows.Forms.Form form, object obj) {
            this.afterForm = form;
            this.afterFormParam = obj;
            this.bAfterForm = true;
        }

        public bool IsExistAfterForm()
        {
            return this.bAfterForm;
        }

        /// <summary>
        /// Shows the form modally. Only a Yes result repaints the map and remembers the form, so
        /// that Enter in ProcessKeyDown can reopen it.
        /// </summary>
        private void ShowChildDialog(System.Windows.Forms.Form form) {
            DialogResult result = form.ShowDialog();

            if(result != DialogResult.Yes) {
                return;
            }
            Visible = true;
            this.Refresh();
            
            this.bPaintAfterRepaint = true;
            PaintMap();
            this.recentSearchForm = form;
        }

        private void MainForm_Resize(object sender, System.EventArgs e)
        {
            // Resize can fire while InitializeComponent sets the client size, before initialize
            // creates offImage. The null check skips that early call.
            if(this.offImage == null) return;

            if (this.Width != this.offImage.Width || this.Height != this.offImage.Height) {
                this.offImage = new Bitmap(this.Width, this.Height);
            }
        }

        /// <summary>
        /// A tap recenters the map on the tapped pixel. The offset from the window center is scaled
        /// to map units and Y is negated because map Y grows northward. At zoom 1 on a 240 by 268
        /// window, a tap at (200, 100) moves the center by +80 in X and +34 in Y. CYWORLD uses its
        /// tile width divided by 256 as the scale.
        /// </summary>
        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if(!this.bShowMap) return;
            int offsetX = 0;
            int offsetY = 0;
            double mapScale = meterOfPixel[zoom];
            if (this.mapKind == MapKind.CYWORLD)
                mapScale = this.cyworld_zoom_tile_width[zoom]/TILE_SIZE;
           
            if(zoom != -1) {
                offsetX = (int)(((e.X) - (this.offImage.Width / 2))*mapScale);
                offsetY = -(int)(((e.Y) - (this.offImage.Height / 2))*mapScale);
            }
            else {
                offsetX = ((e.X) - (this.offImage.Width / 2))/2;
                offsetY = -((e.Y) - (this.offImage.Height / 2))/2;
            }

            this.MovePaintMap(posX + offsetX, posY + offsetY);
        }

        private void connectMenu_Click(object sender, System.EventArgs e)
        {
            this.bPaintAfterRepaint = true;
            PaintMap();
        }

        private void zoomin_Click(object sender, System.EventArgs e)
        {
            // A lower zoom index shows more detail. If zoomChange reports the new value out of
            // range, it has already restored a bound and the map is not repainted.
            zoom--;
            if (zoomChange()) {
                this.bPaintAfterRepaint = true;
                MovePaintMap(this.posX, this.posY);
            }
        }

        /// <summary>
        /// Clamps zoom to the current kind's row of zoomMinMax and enables the zoom items to match:
        /// at the maximum only zoom-in works, and at the minimum only zoom-out. It returns false
        /// only when it had to clamp. For NAVER, whose row is {1, 11}, zoom 0 becomes 1 with
        /// zoom-in disabled, and the result is false.
        /// </summary>
        private bool zoomChange() {
            int index = (int)this.mapKind;

            if (zoom > this.zoomMinMax[index, 1])
            {
                zoom = this.zoomMinMax[index, 1];
                zoomin.Enabled = true;
                zoomout.Enabled = false;
                return false;
            }
            else if (zoom == this.zoomMinMax[index, 1]) {
                zoomin.Enabled = true;
                zoomout.Enabled = false;
            }
            else if (zoom == this.zoomMinMax[index, 0]) {
                zoomin.Enabled = false;
                zoomout.Enabled = true;
            }
            else if (zoom < this.zoomMinMax[index, 0])  {
                zoom = this.zoomMinMax[index, 0];
                zoomin.Enabled = false;
                zoomout.Enabled = true;
                return false;
            }
            else {
                zoomin.Enabled = true;
                zoomout.Enabled = true;
            }
            return true; 
        }

        private void zoomout_Click(object sender, System.EventArgs e)
        {
            
            // Mirror of zoomin_Click: a higher index shows more area, and values past the kind's
            // maximum are clamped without repainting.
            zoom++;
            if (zoomChange()) {
                this.bPaintAfterRepaint = true;
                MovePaintMap(this.posX, this.posY);
            }

        }

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(searchForm);
        }

        private void menuItem12_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(localSearchForm);
        }

        private void menuItem6_Click(object sender, System.EventArgs e)
        {
            // Settings are saved before Application.Exit so they are written before the
            // application shuts down.
            this.propertyHandle.SaveProperty();
            Application.Exit();
        }

        private void saveMenu_Click(object sender, System.EventArgs e)
        {
            // The suggested name joins the kind character, zoom and center with underscores, for
            // example kind_1_309935_552083.
            string mapStr = mapKindChar[(int)mapKind];

            this.saveFileDialog.FileName = mapStr+"_"+zoom+"_"+posX+"_"+posY;
            this.saveFileDialog.Filter = "Jpeg files (*.jpg)|*.jpg|Gif files (*.gif)|*.gif|Png files (*.png)|*.png|Bmp files (*.bmp)|*.bmp" +
                                         "|All files (*.*)|*.*";
            this.saveFileDialog.FilterIndex = 1;

            DialogResult result = saveFileDialog.ShowDialog();

            if (result == DialogResult.Cancel) {
                return;
            }
            string path = this.saveFileDialog.FileName;

            // FilterIndex is 1-based: 2, 3 and 4 select GIF, PNG and BMP. Index 1 and the
            // all-files entry, 5, both keep JPEG.
            System.Drawing.Imaging.ImageFormat format = System.Drawing.Imaging.ImageFormat.Jpeg;
            if (this.saveFileDialog.FilterIndex == 2)
                format = System.Drawing.Imaging.ImageFormat.Gif;
            if (this.saveFileDialog.FilterIndex == 3)
                format = System.Drawing.Imaging.ImageFormat.Png;
            if (this.saveFileDialog.FilterIndex == 4)
                format = System.Drawing.Imaging.ImageFormat.Bmp;

            try {                
                this.offImage.Save(path, format);
                MessageBox.Show("이미지를 "+path + "에 저장하였습니다." );
            }
            catch {
                MessageBox.Show("이미지 저장에 실패하였습니다.");
            }
        }

        private void infoMenu_Click(object sender, System.EventArgs e)
        {
            // The kilobyte figure uses integer division, so 5000 bytes show as 4 Kb.
            string str = "패킷 : " + this.packet + " byte " + "\n          (" + this.packet/1024 + " Kb)";

            str += "\n버전 : " + version + " " + buildNumber;
            str += "\n\nMore Info : "+homepage;

            MessageBox.Show(str);
        }

        private void coordInfoMenu_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(coordInfoForm);
        }

        /// <summary>
        /// Unchecks all four kind items and checks the sender. Choosing the current kind does
        /// nothing. Otherwise zoomChange fits the carried-over zoom into the new kind's range
        /// before the repaint: switching from GOOGLE at zoom 15 to CYWORLD gives zoom 9. A sender
        /// other than the four items selects NAVER with nothing checked.
        /// </summary>
        private void mapSelectMenu_Click(object sender, System.EventArgs e)
        {
            MapKind changedMap = MapKind.NAVER;

            this.googleMapMenu.Checked = false;
            this.naverMenu.Checked = false;
            this.congMenu.Checked = false;
            this.cyworldMenu.Checked = false;
            
            if(sender == this.naverMenu) {
                changedMap = MainForm.MapKind.NAVER;
                this.naverMenu.Checked = true;
            }
            else if(sender == this.congMenu) { 
                changedMap = MainForm.MapKind.CONG;
                this.congMenu.Checked = true;
            }
            else if(sender == this.cyworldMenu) {
                changedMap = MainForm.MapKind.CYWORLD;
                this.cyworldMenu.Checked = true;
            }
            else if(sender == this.googleMapMenu) {
                changedMap = MainForm.MapKind.GOOGLE;
                this.googleMapMenu.Checked = true;
            }
            
            if(this.mapKind == changedMap) {
                return;
            }
            this.mapKind = changedMap;
            zoomChange();
            this.bPaintAfterRepaint = true;
            PaintMap();
        }

        private void ProcessKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if(!this.bShowMap) return;

            // Each arrow pans by moveLength pixels converted with meterOfPixel. With moveLength
            // 100 at zoom 1, the center moves 100 units.
            if (e.KeyCode == Keys.Up)   MovePaintMap(this.posX, (int)(this.posY + this.moveLength * meterOfPixel[zoom]));
            if (e.KeyCode == Keys.Down) MovePaintMap(this.posX, (int)(this.posY - this.moveLength * meterOfPixel[zoom]));
            if (e.KeyCode == Keys.Left) MovePaintMap((int)(this.posX - this.moveLength * meterOfPixel[zoom]), this.posY);
            if (e.KeyCode == Keys.Right) MovePaintMap((int)(this.posX + this.moveLength * meterOfPixel[zoom]), this.posY);

            // Enter first leaves full screen. If the window is not full screen, it reopens the
            // last search dialog that closed with Yes.
            if(e.KeyCode == Keys.Return) {
                if(toggle.isFull()) {
                    toggle.ToggleFull();
                    bUnvisibleProgress = true;
                    PaintMap();
                }
                else {
                    if(recentSearchForm != null)
                        ShowChildDialog(recentSearchForm);
                }
            }
            
            // Digit shortcuts call the same handlers as the menu. They act only while the matching
            // menu item is enabled, so they follow the zoom limits that zoomChange sets.
            if(e.KeyCode == Keys.D1 && this.zoomout.Enabled == true) zoomout_Click(this.zoomout, null);
            if(e.KeyCode == Keys.D2 && this.zoomin.Enabled == true) zoomin_Click(this.zoomin, null);
            if(e.KeyCode == Keys.D3 && this.googleMapMenu.Enabled == true) mapSelectMenu_Click(this.googleMapMenu, null);
            if(e.KeyCode == Keys.D4 && this.naverMenu.Enabled == true) mapSelectMenu_Click(this.naverMenu, null);
            if(e.KeyCode == Keys.D5 && this.congMenu.Enabled == true) mapSelectMenu_Click(this.congMenu, null);
            if(e.KeyCode == Keys.D6 && this.cyworldMenu.Enabled == true) mapSelectMenu_Click(this.cyworldMenu, null);
        }


        private void localBusSearchMenu_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(localBusSearchForm);
        }

        private void fullScreenMenu_Click(object sender, System.EventArgs e)
        {
            // The progress bar is suppressed for the repaint that follows the window-mode change.
            toggle.ToggleFull();
            bUnvisibleProgress = true;
            PaintMap();
        }

        private void localStationSearchMenu_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(localStationSearchForm);
        }

        /// <summary>
        /// Runs through BeginInvoke, after the focus event has finished. It shows the form stored
        /// by SetAfterForm if there is one.
        /// </summary>
        private void ShowAfterForm(object sender, EventArgs e) {
            if(this.afterForm != null) {
                ShowChildDialog(this.afterForm);
            }
        }
        private void MainForm_GotFocus(object sender, EventArgs e)
        {
            // BeginInvoke queues ShowAfterForm on the UI thread instead of opening a modal dialog
            // inside the GotFocus handler.
            EventHandler eh = new EventHandler(ShowAfterForm); 
            this.BeginInvoke(eh);
        }

        private void subwaySearchMenu_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(localSubwaySearchForm);
        }

        private void menuItem18_Click(object sender, System.EventArgs e)
        {
            // Created on first use instead of in initialize, and reused for every later call.
            if(trafficDBSelectForm == null) trafficDBSelectForm = new TrafficDBSelectForm(this);
            ShowChildDialog(trafficDBSelectForm);
        }

        private void menuItem23_Click(object sender, System.EventArgs e)
        {
            ShowChildDialog(this.optionForm);
        }

        private void localUserDBSearchMenu_Click(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Releases the designer's components only when called from Dispose(). The base class
            // then releases the form itself.
            if( disposing )
            {
                if (components != null) 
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
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.connectMenu = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.zoomout = new System.Windows.Forms.MenuItem();
            this.zoomin = new System.Windows.Forms.MenuItem();
            this.fullScreenMenu = new System.Windows.Forms.MenuItem();
            this.coordInfoMenu = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.localBusSearchMenu = new System.Windows.Forms.MenuItem();
            this.localStationSearchMenu = new System.Windows.Forms.MenuItem();
            this.subwaySearchMenu = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.naverMenu = new System.Windows.Forms.MenuItem();
            this.congMenu = new System.Windows.Forms.MenuItem();
            this.cyworldMenu = new System.Windows.Forms.MenuItem();
            this.googleMapMenu = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.saveMenu = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.info = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.label1 = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.startPanel = new System.Windows.Forms.Panel();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.localUserDBSearchMenu = new System.Windows.Forms.MenuItem();
            this.startPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem4);
            // 
            // menuItem1
            // 
            this.menuItem1.MenuItems.Add(this.connectMenu);
            this.menuItem1.MenuItems.Add(this.menuItem10);
            this.menuItem1.MenuItems.Add(this.zoomout);
            this.menuItem1.MenuItems.Add(this.zoomin);
            this.menuItem1.MenuItems.Add(this.fullScreenMenu);
            this.menuItem1.MenuItems.Add(this.coordInfoMenu);
            this.menuItem1.MenuItems.Add(this.menuItem8);
            this.menuItem1.MenuItems.Add(this.menuItem7);
            this.menuItem1.MenuItems.Add(this.menuItem9);
            this.menuItem1.MenuItems.Add(this.menuItem2);
            this.menuItem1.MenuItems.Add(this.menuItem5);
            this.menuItem1.Text = "지도";
            // 
            // connectMenu
            // 
            this.connectMenu.Text = "지도 표시";
            this.connectMenu.Click += new System.EventHandler(this.connectMenu_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Text = "-";
            // 
            // zoomout
            // 
            this.zoomout.Enabled = false;
            this.zoomout.Text = "축소";
            this.zoomout.Click += new System.EventHandler(this.zoomout_Click);
            // 
            // zoomin
            // 
            this.zoomin.Enabled = false;
            this.zoomin.Text = "확대";
            this.zoomin.Click += new System.EventHandler(this.zoomin_Click);
            // 
            // fullScreenMenu
            // 
            this.fullScreenMenu.Enabled = false;
            this.fullScreenMenu.Text = "전체 화면";
            this.fullScreenMenu.Click += new System.EventHandler(this.fullScreenMenu_Click);
            // 
            // coordInfoMenu
            // 
            this.coordInfoMenu.Enabled = false;
            this.coordInfoMenu.Text = "좌표 정보";
            this.coordInfoMenu.Click += new System.EventHandler(this.coordInfoMenu_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.Text = "-";
            // 
            // menuItem7
            // 
            this.menuItem7.MenuItems.Add(this.menuItem3);
            this.menuItem7.MenuItems.Add(this.menuItem12);
            this.menuItem7.Text = "네트워크 검색";
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "주소";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Text = "명칭";
            this.menuItem12.Click += new System.EventHandler(this.menuItem12_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.MenuItems.Add(this.menuItem18);
            this.menuItem9.MenuItems.Add(this.menuItem19);
            this.menuItem9.MenuItems.Add(this.localBusSearchMenu);
            this.menuItem9.MenuItems.Add(this.localStationSearchMenu);
            this.menuItem9.MenuItems.Add(this.subwaySearchMenu);
            this.menuItem9.Text = "로컬교통 검색";
            // 
            // menuItem18
            // 
            this.menuItem18.Text = "DB 선택";
            this.menuItem18.Click += new System.EventHandler(this.menuItem18_Click);
            // 
            // menuItem19
            // 
            this.menuItem19.Text = "-";
            // 
            // localBusSearchMenu
            // 
            this.localBusSearchMenu.Text = "버스";
            this.localBusSearchMenu.Click += new System.EventHandler(this.localBusSearchMenu_Click);
            // 
            // localStationSearchMenu
            // 
            this.localStationSearchMenu.Text = "정류장";
            this.localStationSearchMenu.Click += new System.EventHandler(this.localStationSearchMenu_Click);
            // 
            // subwaySearchMenu
            // 
            this.subwaySearchMenu.Text = "지하철";
            this.subwaySearchMenu.Click += new System.EventHandler(this.subwaySearchMenu_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "-";
            // 
            // menuItem5
            // 
            this.menuItem5.MenuItems.Add(this.naverMenu);
            this.menuItem5.MenuItems.Add(this.congMenu);
            this.menuItem5.MenuItems.Add(this.cyworldMenu);
            this.menuItem5.MenuItems.Add(this.googleMapMenu);
            this.menuItem5.Text = "맵 선택";
            // 
            // naverMenu
            // 
            this.naverMenu.Text = "네이버";
            this.naverMenu.Click += new System.EventHandler(this.mapSelectMenu_Click);
            // 
            // congMenu
            // 
            this.congMenu.Text = "콩나물";
            this.congMenu.Click += new System.EventHandler(this.mapSelectMenu_Click);
            // 
            // cyworldMenu
            // 
            this.cyworldMenu.Text = "싸이월드";
            this.cyworldMenu.Click += new System.EventHandler(this.mapSelectMenu_Click);
            // 
            // googleMapMenu
            // 
            this.googleMapMenu.Text = "구글 위성사진";
            this.googleMapMenu.Click += new System.EventHandler(this.mapSelectMenu_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.MenuItems.Add(this.saveMenu);
            this.menuItem4.MenuItems.Add(this.menuItem23);
            this.menuItem4.MenuItems.Add(this.info);
            this.menuItem4.MenuItems.Add(this.menuItem11);
            this.menuItem4.MenuItems.Add(this.menuItem6);
            this.menuItem4.Text = "메뉴";
            // 
            // saveMenu
            // 
            this.saveMenu.Enabled = false;
            this.saveMenu.Text = "화면 저장";
            this.saveMenu.Click += new System.EventHandler(this.saveMenu_Click);
            // 
            // menuItem23
            // 
            this.menuItem23.Text = "환경 설정";
            this.menuItem23.Click += new System.EventHandler(this.menuItem23_Click);
            // 
            // info
            // 
            this.info.Text = "정보";
            this.info.Click += new System.EventHandler(this.infoMenu_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.Text = "-";
            // 
            // menuItem6
            // 
            this.menuItem6.Text = "끝내기";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.White;
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(240, 268);
            // 
            // progressBar
            // 
            this.progressBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar.Location = new System.Drawing.Point(0, 252);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(240, 16);
            this.progressBar.Visible = false;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(300, 25);
            this.label1.Text = "Never Map";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // versionLabel
            // 
            this.versionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.versionLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.versionLabel.ForeColor = System.Drawing.Color.Black;
            this.versionLabel.Location = new System.Drawing.Point(0, 25);
            this.versionLabel.Name = "versionLabel";
            this.versionLabel.Size = new System.Drawing.Size(300, 65);
            this.versionLabel.Text = "()";
            this.versionLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label3.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label3.ForeColor = System.Drawing.Color.Red;
            this.label3.Location = new System.Drawing.Point(0, 67);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(300, 23);
            this.label3.Text = "전화접속시 과금에 주의하세요!!!!";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // startPanel
            // 
            this.startPanel.Controls.Add(this.label3);
            this.startPanel.Controls.Add(this.versionLabel);
            this.startPanel.Controls.Add(this.label1);
            this.startPanel.Location = new System.Drawing.Point(14, 46);
            this.startPanel.Name = "startPanel";
            this.startPanel.Size = new System.Drawing.Size(300, 90);
            // 
            // menuItem13
            // 
            this.menuItem13.MenuItems.Add(this.localUserDBSearchMenu);
            this.menuItem13.Text = "사용자 검색";
            // 
            // localUserDBSearchMenu
            // 
            this.localUserDBSearchMenu.Text = "DB";
            this.localUserDBSearchMenu.Click += new System.EventHandler(this.localUserDBSearchMenu_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.startPanel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.pictureBox);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "MainForm";
            this.Text = programName;
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.GotFocus += new System.EventHandler(this.MainForm_GotFocus);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProcessKeyDown);
            this.startPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Adds what the designer code does not: AutoScroll is turned off and taps on the picture
        /// box are routed to pictureBox_MouseDown.
        /// </summary>
        private void InitializeComponentManually()
        {
            this.AutoScroll = false;
            this.pictureBox.MouseDown += new MouseEventHandler(pictureBox_MouseDown);
        }

        /// <summary>
        /// Runs after properties are loaded. It sets the shared title, writes the version into the
        /// start panel, stretches that panel to the form width and centers it, and checks the menu
        /// item for the current mapKind.
        /// </summary>
        private void InitializeComponentVariable()
        {
            this.Text = this.localSearchForm.Text = this.searchForm.Text = this.coordInfoForm.Text =  programName;
            versionLabel.Text = "(" + version + ")";

            startPanel.Size = new System.Drawing.Size(Width, startPanel.Size.Height);
            startPanel.Location = new System.Drawing.Point((Width-startPanel.Width)/2, 30);

            // 기본 네이버맵
            if(this.mapKind == MapKind.NAVER) {
                this.naverMenu.Checked = true;
            }
            
            else if(this.mapKind == MapKind.CONG) {
                this.congMenu.Checked = true;
            }           
            else if (this.mapKind == MapKind.CYWORLD) {
                this.cyworldMenu.Checked = true;
            }
            else if (this.mapKind == MapKind.GOOGLE) {
                this.googleMapMenu.Checked = true;
            }
        }
    }
}

using System;
using System.Net;
using System.IO;
using System.Text;

namespace NeverMap
{
    public class Logic
    {
        private MainForm main;
        public String trafficDBFilename;
        public Boolean bLoadTraffic;	        //버스 및 지하철 정보를 DB에서 읽기 여부

        public Logic(MainForm main)
        {
            this.main = main;
        }

        /** 문자열을 URL 코딩
         * @param query 인코딩할 문자열
         * @param encoder (e.g. new System.Text.UTF8Encoding())
         * @return URL로 안전하게 전송할 코드로 바꾼 문자열
         */
        public String URLEncodeString(Encoder enc, String query)
        {
            // Every byte is escaped, letters included: "a b" in UTF-8 gives "%61%20%62". An empty
            // query returns an empty string.
            String result = "";

            char[] cs = query.ToCharArray();
            int byteCnt = enc.GetByteCount(cs, 0, cs.Length, false);
            byte[] bytes = new byte[byteCnt];
            enc.GetBytes(cs, 0, cs.Length, bytes, 0, true);

            foreach (byte b in bytes)
            {
                result += "%";
                result += b.ToString("X2");
            }
            return result;
        }


        /** DB파일을 표현하는 문자열(Connection String) 가져오기
         * @return DB파일을 표현하는 문자열
         */
        public String GetConnectString()
        {
            // trafficDBFilename must be set first. A null name gives just "Data Source=".
            return "Data Source=" + this.trafficDBFilename;
        }

        // 버스 종류 알기
        public String GetBusType(int mode)
        {
            // Codes 11 to 14 are the only ones mapped. Any other code gives an empty string.
            if (mode == 11)
                return "간선버스";
            else if (mode == 12)
                return "지선버스";
            else if (mode == 13)
                return "순환버스";
            else if (mode == 14)
                return "광역버스";
            return "";
        }

        /** HTTP로 해당 문서 다운로드 하기
         * @param url 다운로드할 문서의 URL
         * @param listener 다운로드 진행상황 리스너(null일 경우 리스너 없이 실행)
         * @return byte[](헤더는 짤리고 본문 내용만 반환함), 다운로드 실패시 null 반환 
         */
        public byte[] GetResponse(String url, HttpDownloadListener listener)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;

            Stream stream = null;
            MemoryStream memoryStream = null;

            byte[] data = null;

            try
            {
                //reqeust, response 생성
                request = (HttpWebRequest)HttpWebRequest.Create(url);
                request.Method = "GET";
                response = (HttpWebResponse)request.GetResponse();

                //전체 데이터 크기
                stream = response.GetResponseStream();
                // ContentLength is a long and is -1 when the header is missing. The cast to int
                // keeps that -1.
                int totalLength = (int)response.ContentLength;

                //totalLength가 -1이라면 "Content-Length"가 헤더에 포함 안되어 있는 경우이기 때문에
                //전체 크기를 알 수 없다. 이 경우엔 진행이 되고 있음을 표시하기 위해
                //불특정한 숫자를 전달해준다.
                if (listener != null)
                    listener.UpdateHttpDownload(-1, totalLength, null);

                //데이터 읽어서 저장
                memoryStream = new MemoryStream();
                byte[] buffer = new byte[1024 * 4];
                int read = 0;
                int total = 0;
                do
                {
                    // The last pass reads 0 bytes, so the listener is told the final total twice.
                    read = stream.Read(buffer, 0, 1024 * 4);
                    total += read;

                    memoryStream.Write(buffer, 0, read);
                    if (listener != null)
                        listener.UpdateHttpDownload(total, totalLength, null);

                } while (read > 0);

                //헤더 부분은 짜르고 내용만 반환함
                data = memoryStream.ToArray();

                //헤더에 "Content-Length"가 명시돼있는 경우가 아니라면
                //퍼센티지를 표시할 수 없으므로 강제로 100%로 바꾸어줌
                if (totalLength == -1)
                {
                    if (listener != null)
                        listener.UpdateHttpDownload(total, total, null);
                }

            }
            catch
            {
                // Any exception, whether while connecting or while reading, ends in null data and
                // a (-1, -1) report carrying the failure message.
                data = null;
                if (listener != null)
                    listener.UpdateHttpDownload(-1, -1, "네트워트 전송 실패");
            }
            finally
            {
                // This runs on success and on failure. The data array was already copied out, so
                // closing memoryStream does not affect it.
                if (response != null)
                    response.Close();
                if (stream != null)
                    stream.Close();
                if (memoryStream != null)
                    memoryStream.Close();
            }

            return data;
        }
    }
}

/*
 * Wraps HttpWebRequest for simple GET and POST calls that return the response body as a string.
 * HttpGet passes every failure up to the caller. HttpPost catches failures and returns either the
 * server's error body or the exception text, so the return value alone does not tell success from
 * error.
 */
using System;
using System.Text;
using System.Net;
using System.IO;


namespace UploadFile
{
    public class WebApiHelper
    {
        /// <summary>
        /// Reads the whole body with StreamReader's default encoding detection. Network errors and
        /// HTTP error statuses reach the caller as exceptions.
        /// </summary>
        public static string HttpGet(string Url)
        {
            try
            {
                string str = string.Empty;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "GET";
                request.ContentType = "text/html;charset=UTF-8";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream);
                str = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();
                return str;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string HttpPost(string Url, string postDataStr, string contentType)
        {
            string str = string.Empty;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = contentType;
                // The 3000 ms limit applies to obtaining the request stream and the response. A
                // timeout becomes a WebException with no Response, so the exception text is
                // returned.
                request.Timeout = 3000;
                // Counts UTF-8 bytes, which matches StreamWriter's default UTF-8 encoding, so
                // multibyte characters do not break the declared length.
                request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                Stream myRequestStream = request.GetRequestStream();
                StreamWriter myStreamWriter = new StreamWriter(myRequestStream);
                myStreamWriter.Write(postDataStr);
                // Closing the writer flushes the body and closes the request stream, and this must
                // happen before GetResponse.
                myStreamWriter.Close();

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream myResponseStream = response.GetResponseStream();
                StreamReader myStreamReader = new StreamReader(myResponseStream);
                str = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                myResponseStream.Close();
            }
            catch (Exception e)
            {
                // An exact type check. Only a WebException that carries a response, such as a 4xx
                // or 5xx reply, has its body read and returned.
                if (e.GetType() == typeof(System.Net.WebException) && ((WebException)e).Response != null)
                {
                    WebResponse errResp = ((WebException)e).Response;
                    System.IO.Stream respStream = errResp.GetResponseStream();
                    StreamReader myStreamReader = new StreamReader(respStream);
                    str = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                    respStream.Close();
                }
                else
                {
                    // Any other failure returns the full exception text, including the stack
                    // trace.
                    str = e.ToString();
                }
            }
            return str;
        }
    }
}

/*
 * xUnit tests for UploadFileHelper, WebApiHelper and LogHelper. They run against OneReplyServer,
 * which is built with one reply body and an optional status, exposes its Url, and through Received
 * gives the body it was sent. FreeUrl supplies an address with no server behind it, used for the
 * no-server cases.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Xunit;

// LogHelper's test reads the log file that every test writes to.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UploadFile.Tests
{
    public class UploadFileHelperTests
    {
        /// <summary>
        /// Writes known text to a temp file so the upload test can find those bytes in the request
        /// the server received.
        /// </summary>
        private static string PictureFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "picture bytes");
            return file;
        }

        [Fact]
        public async Task UploadFile_SendsFileAndPrefixesReplyCode()
        {
            // UploadFile returns the reply's code value followed by the whole raw reply, so the
            // expected result is "1" plus this JSON.
            const string reply = "{\"code\":\"1\",\"msg\":\"\",\"name\":\"a.png\",\"response\":\"http://pic/a.png\"}";
            using OneReplyServer server = new OneReplyServer(reply);
            Assert.Equal("1" + reply, new UploadFileHelper().UploadFile(server.Url, PictureFile()));
            Assert.Contains("picture bytes", await server.Received);
        }

        [Fact]
        public void UploadFile_NonJsonReplyOrNoServerStartsWithZero()
        {
            using OneReplyServer server = new OneReplyServer("<html>busy</html>");
            // An HTML reply, which is not JSON, gives a result starting with "0".
            Assert.StartsWith("0", new UploadFileHelper().UploadFile(server.Url, PictureFile()));
            // With nothing listening, the result also starts with "0" instead of throwing.
            Assert.StartsWith("0", new UploadFileHelper().UploadFile(OneReplyServer.FreeUrl(), PictureFile()));
        }

        [Fact]
        public async Task HttpPost_ForwardsDataAndReturnsReplyCode()
        {
            using OneReplyServer server = new OneReplyServer("{\"code\":\"1\",\"message\":\"ok\"}");
            // The input names the target url and a data object. Only data is sent as the body, and
            // the reply's code and message come back renamed to ErrorCode and ErrorMessage.
            string result = new UploadFileHelper().HttpPost("{\"url\":\"" + server.Url + "\",\"data\":{\"id\":7,\"name\":\"pen\"}}");
            Assert.Equal("{\"ErrorCode\":\"1\",\"ErrorMessage\":\"ok\"}", result);
            Assert.Equal("{\"id\":7,\"name\":\"pen\"}", await server.Received);
        }

        [Fact]
        public void HttpPost_WithoutUrlGivesZero()
        {
            // Input with no url property gives ErrorCode "0".
            Assert.StartsWith("{\"ErrorCode\":\"0\"", new UploadFileHelper().HttpPost("{\"data\":{}}"));
        }

        /// <summary>
        /// Neither a reply with no code nor one with only capitalised Code fields, numeric or
        /// nested under Status, counts as a code; both give "0".
        /// </summary>
        [Theory]
        [InlineData("{\"message\":\"ok\"}")]
        [InlineData("{\"Code\":2,\"Status\":[{\"Code\":\"1\",\"Remark\":null,\"Text\":\"密码错误\"}]}")]
        public void HttpPost_ReplyWithoutLowercaseCodeGivesZero(string reply)
        {
            using OneReplyServer server = new OneReplyServer(reply);
            Assert.StartsWith("{\"ErrorCode\":\"0\"", new UploadFileHelper().HttpPost("{\"url\":\"" + server.Url + "\",\"data\":{}}"));
        }
    }

    public class WebApiHelperTests
    {
        [Fact]
        public async Task HttpPost_SendsWholeUtf8BodyAndReturnsReply()
        {
            using OneReplyServer server = new OneReplyServer("done");
            // Chinese text must reach the server unchanged, so the whole body is sent as UTF-8.
            Assert.Equal("done", WebApiHelper.HttpPost(server.Url, "名称=钢笔", "text/plain"));
            Assert.Equal("名称=钢笔", await server.Received);
        }

        [Fact]
        public void HttpPost_ErrorStatusReturnsBodyAndNoServerReturnsException()
        {
            using OneReplyServer server = new OneReplyServer("{\"code\":\"0\",\"message\":\"bad\"}", 400);
            // A 400 status still returns the response body rather than throwing.
            Assert.Equal("{\"code\":\"0\",\"message\":\"bad\"}", WebApiHelper.HttpPost(server.Url, "{}", "application/json"));
            // With no server, HttpPost returns the exception's text, which begins with its type
            // name.
            Assert.StartsWith("System.Net.WebException", WebApiHelper.HttpPost(OneReplyServer.FreeUrl(), "{}", "application/json"));
        }

        [Fact]
        public void HttpGet_ReturnsBody()
        {
            using OneReplyServer server = new OneReplyServer("<p>图片</p>");
            Assert.Equal("<p>图片</p>", WebApiHelper.HttpGet(server.Url));
        }

        [Fact]
        public void HttpGet_NoServerThrows()
        {
            // Unlike HttpPost, HttpGet lets the WebException escape to the caller.
            Assert.Throws<WebException>(() => WebApiHelper.HttpGet(OneReplyServer.FreeUrl()));
        }
    }

    public class LogHelperTests
    {
        [Fact]
        public void WriteLog_AppendsTimestampedLineToDatedFileInLogFolder()
        {
            // Expected log path: a Log folder under the base directory, with a file named
            // UploadFile plus today's yyyyMMdd.
            string file = Path.Combine(AppContext.BaseDirectory, "Log", "UploadFile" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            string message = "log test " + Guid.NewGuid();
            LogHelper.WriteLog(message);
            string[] lines = File.ReadAllLines(file);
            // The newest line must be a millisecond timestamp, a tab, then the message.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\t" + message + "$", lines[lines.Length - 1]);
            // No file directly in the base directory may have a backslash in its name, so the log
            // must land inside the Log folder.
            Assert.DoesNotContain(Directory.GetFiles(AppContext.BaseDirectory), f => f.Contains('\\'));

            // An empty message must add no line to the file.
            LogHelper.WriteLog("");
            Assert.Equal(lines.Length, File.ReadAllLines(file).Length);
        }
    }
}

/*
 * Sends files and JSON payloads to remote HTTP endpoints and turns each reply into a string that
 * carries a status code. UploadFile posts a local file with WebClient, reads the code from the
 * reply and puts it in front of the raw body. HttpPost unpacks a url/data envelope and forwards
 * the data through WebApiHelper.HttpPost. It then wraps the reply's code and message in a
 * serialized ResultClass. Both methods log their input and output through LogHelper and report
 * failures as code "0" instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using Newtonsoft.Json;

namespace UploadFile
{
    public class UploadFileHelper
    {
        public string UploadFile(string url, string filename)
        {
            string res = string.Empty;
            WebClient wb = new WebClient();

            LogHelper.WriteLog(url + "  " + filename);

            try
            {
                // The file goes out as a POST upload, and the whole reply body comes back as bytes
                // that are decoded as UTF-8.
                Byte[] responseArray = wb.UploadFile(url, "POST", filename);
                res = System.Text.Encoding.UTF8.GetString(responseArray);
                PicRespone pic = JsonConvert.DeserializeObject<PicRespone>(res);
                // The result is the code text followed by the raw body. For example, code "1" and
                // body {"code":"1",...} give "1{"code":"1",...}", so callers can read the leading
                // character.
                res = pic.code + res;
            }
            catch (Exception ex)
            {
                // On any failure the result is "0" followed by the full exception text, in line
                // with 0 meaning failure.
                res = "0" + ex.ToString();
            }
            LogHelper.WriteLog(res);
            return res;
            
        }
        /// <summary>
        /// Shape of the upload server's JSON reply. Only code is read here.
        /// </summary>
        public class PicRespone
        {
            private string _code;
            private string _msg;
            private string _name;
            private string _response;
            /// <summary>
            /// 上传文件状态code;1:上传成功, 0:上传异常失败
            /// </summary>
            public string code
            {
                get { return _code; }
                set { _code = value; }
            }
            /// <summary>
            /// 错误信息提示
            /// </summary>
            public string msg
            {
                get { return _msg; }
                set { _msg = value; }
            }
            /// <summary>
            /// 图片上传后的名称
            /// </summary>
            public string name
            {
                get { return _name; }
                set { _name = value; }
            }
            /// <summary>
            /// 图片的图片服务器的返回的地址
            /// </summary>
            public string response
            {
                get { return _response; }
                set { _response = value; }
            }
        }

        /// <summary>
        /// A missing url or data key throws KeyNotFoundException, which the outer catch turns into
        /// code 0.
        /// </summary>
        public string HttpPost(string json)
        {
            //注意data格式{"url":"","data":{}}
            ResultClass Result = new ResultClass();
            string ErrorCode = string.Empty;
            string ErrorMessage = string.Empty;
            try
            {
                LogHelper.WriteLog("HttpPost入参:" + json);
                Dictionary<string, object> reqMsgDict = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                string url = string.Empty;
                string data = string.Empty;
                string res = string.Empty;
                url = reqMsgDict["url"].ToString();
                // data is serialized again from the parsed object, so it is sent as JSON text
                // whatever its original layout.
                data = JsonConvert.SerializeObject(reqMsgDict["data"]);
                // For most failures this returns an error body or exception text rather than
                // throwing, so res may not be JSON and can land in the inner catch.
                res = WebApiHelper.HttpPost(url,data,"application/json");
                Dictionary<string, string> resDict;
                //此处是兼容返回格式{"Code":2,"Status":[{"Code":"1","Remark":null,"Text":"密码错误"}]}
                try
                {
                    // A value that is an array or object, such as Status in the format above,
                    // makes this throw into the inner catch. An empty body yields null here, and
                    // ContainsKey then throws.
                    resDict = JsonConvert.DeserializeObject<Dictionary<string, string>>(res);
                    // The lookup is case-sensitive, so "Code" does not match and falls to the else
                    // branch.
                    if (resDict.ContainsKey("code"))
                    {
                        ErrorCode = resDict["code"].ToString();
                        // If code is present, message must also be present. Otherwise
                        // KeyNotFoundException sends this to the inner catch with code 0.
                        ErrorMessage = resDict["message"].ToString();
                    }
                    else
                    {
                        // A reply without a code key is reported as 0 with an empty message.
                        ErrorCode = "0";
                        ErrorMessage = "";
                    }
                }
                catch (Exception ex)
                {
                    ErrorCode = "0";
                    ErrorMessage = ex.Message;
                }

            }
            catch (Exception ex)
            {
                ErrorCode = "0";
                ErrorMessage = ex.Message;
                // Only outer failures are logged on their own. Inner failures appear only in the
                // output log line.
                LogHelper.WriteLog(ErrorMessage);
            }
            Result.ErrorCode = ErrorCode;
            Result.ErrorMessage = ErrorMessage;
            LogHelper.WriteLog("HttpPost出参:" + JsonConvert.SerializeObject(Result));
            // The output has the form {"ErrorCode":"...","ErrorMessage":"..."}.
            return JsonConvert.SerializeObject(Result); 
        }

        /// <summary>
        /// Envelope that HttpPost returns as JSON. Both properties are assigned on every call.
        /// </summary>
        [Serializable]
        
        public class ResultClass
        {
            private string _ErrorCode;
            private string _ErrorMessage;
            /// <summary>
            /// 上传文件状态code;1:上传成功, 0:上传异常失败
            /// </summary>
            public string ErrorCode
            {
                get { return _ErrorCode; }
                set { _ErrorCode = value; }
            }
            /// <summary>
            /// 错误信息提示
            /// </summary>
            public string ErrorMessage
            {
                get { return _ErrorMessage; }
                set { _ErrorMessage = value; }
            }
        }

    }
}

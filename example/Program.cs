/*
 * Dispatches on the first argument: upload posts a file to a URL, post forwards a JSON request,
 * and get fetches a URL. Each prints the helper's result; any other verb or argument count prints
 * the usage line.
 */
using System;

namespace UploadFile.Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            //上传文件: upload <url> <file>
            if (args.Length == 3 && args[0] == "upload")
                Console.WriteLine(new UploadFileHelper().UploadFile(args[1], args[2]));
            //转发请求: post {"url":"","data":{}}
            else if (args.Length == 2 && args[0] == "post")
                Console.WriteLine(new UploadFileHelper().HttpPost(args[1]));
            else if (args.Length == 2 && args[0] == "get")
                Console.WriteLine(WebApiHelper.HttpGet(args[1]));
            else
                Console.WriteLine("usage: Example upload <url> <file> | post <json> | get <url>");
        }
    }
}

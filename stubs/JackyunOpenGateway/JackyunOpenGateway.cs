// 开放平台网关的替身（stand-in），不是SDK的一部分：在本机回环地址上为一个应用（appkey/appsecret）服务，
// 依次检查appkey、签名和bizcontent，成功时把method和bizcontent放回resultData。
// dotnet run --project stubs/JackyunOpenGateway -- http://127.0.0.1:8790/ demo-key demo-secret
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class JackyunOpenGateway
{
    public static void Main(string[] args)
    {
        Start(args[0], args[1], args[2]);
        Console.WriteLine("Stand-in gateway listening on " + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(string prefix, string appkey, string appsecret)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                Answer(await listener.GetContextAsync(), appkey, appsecret);
            }
        });
        return listener;
    }

    private static void Answer(HttpListenerContext context, string appkey, string appsecret)
    {
        var request = context.Request;
        string form = request.HttpMethod == "GET"
            ? request.Url.Query
            : new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        NameValueCollection parameters = HttpUtility.ParseQueryString(form);
        var answer = new JsonObject { ["success"] = false };
        JsonNode bizcontent = null;
        if (parameters["appkey"] != appkey)
        {
            answer["errorCode"] = "INVALID_APPKEY";
            answer["errorMsg"] = "unknown appkey: " + parameters["appkey"];
        }
        else if (parameters["sign"] != Sign(parameters, appsecret))
        {
            answer["errorCode"] = "INVALID_SIGN";
            answer["errorMsg"] = "sign does not match";
        }
        else if (!TryParse(parameters["bizcontent"], out bizcontent))
        {
            answer["errorCode"] = "INVALID_BIZCONTENT";
            answer["errorMsg"] = "bizcontent is not JSON";
        }
        else
        {
            answer["success"] = true;
            answer["resultData"] = new JsonObject { ["method"] = parameters["method"], ["bizcontent"] = bizcontent };
        }
        byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
        context.Response.StatusCode = (bool)answer["success"] ? 200 : 400;
        context.Response.ContentType = "application/json;charset=utf-8";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    // 与客户端相同：除sign和token外的参数按名称排序，名称接值，前后加appsecret，转小写后取MD5
    private static string Sign(NameValueCollection parameters, string appsecret)
    {
        var text = new StringBuilder(appsecret);
        foreach (string key in parameters.AllKeys.Where(k => k != "sign" && k != "token").OrderBy(k => k, StringComparer.Ordinal))
        {
            text.Append(key + parameters[key]);
        }
        text.Append(appsecret);
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text.ToString().ToLower())));
    }

    private static bool TryParse(string json, out JsonNode node)
    {
        try
        {
            node = JsonNode.Parse(json ?? "");
            return true;
        }
        catch (JsonException)
        {
            node = null;
            return false;
        }
    }
}

/*
 * Command-line sample that makes the same "demo.order.get" call twice. The first call uses typed
 * OrderGetBizData and reads a JackyunResponse. The second uses a raw JSON string and reads a bool
 * with the raw body or debug log. Fewer than three arguments throw IndexOutOfRangeException before
 * any call.
 */
using JALNERO.Open.SDKData.Data;
using JALNERO.Open.SDKData.Data.core;
using JALNERO.Open.SDKService;
using JALNERO.Open.SDKService.core;
using System;

namespace JALNERO.Open.Example
{
    /// <summary>
    /// 示例业务数据
    /// </summary>
    public class OrderGetBizData : BaseRequestBizData
    {
        public string StartModified { get; set; }
        public string EndModified { get; set; }
        public int PageSize { get; set; }
    }

    public class Program
    {
        /// <summary>
        /// 参数：网关地址 appkey appsecret
        /// </summary>
        public static void Main(string[] args)
        {
            // GATEWAY is static, so it must be set before the client makes its first call.
            JackyunOpenHttpUtils.GATEWAY = args[0];
            string appkey = args[1];
            string appsecret = args[2];
            var client = new JackyunOpenClientService();

            // The dates are passed as plain strings in "yyyy-MM-dd HH:mm:ss" form.
            var bizData = new OrderGetBizData { StartModified = "2026-12-01 00:00:00", EndModified = "2026-12-11 00:00:00", PageSize = 20 };
            JackyunResponse p = client.call(appkey, appsecret, "demo.order.get", "v1.0", null, bizData);
            if (p.Success)
            {
                // ResultData is typed object, so it is serialized again for printing.
                Console.WriteLine("Success: " + JsonUtils.ToJson(p.ResultData));
            }
            else
            {
                Console.WriteLine("Failed: " + p.ErrorCode + " " + p.ErrorMsg);
            }

            string debuglog = null;
            string rspstr = null;
            // Passing null as the token mirrors the typed call. On false, debuglog holds the
            // failure text and rspstr is not printed.
            if (client.call(appkey, appsecret, "demo.order.get", "v1.0", null, "{\"pageIndex\":1,\"pageSize\":20}", ref debuglog, ref rspstr))
            {
                Console.WriteLine("true: " + rspstr);
            }
            else
            {
                Console.WriteLine("false: " + debuglog);
            }
        }
    }
}

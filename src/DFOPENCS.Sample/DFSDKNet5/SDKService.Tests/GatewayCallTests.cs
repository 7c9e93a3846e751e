/*
 * Runs JackyunOpenClientService end to end against a local HTTP gateway that accepts only appkey
 * "demo-key" with secret "demo-secret". Each test first points the static
 * JackyunOpenHttpUtils.GATEWAY at a URL, then asserts on the success flag, the error code or the
 * echoed bizcontent.
 */
using JALNERO.Open.SDKData.Data;
using JALNERO.Open.SDKData.Data.core;
using JALNERO.Open.SDKService.core;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace JALNERO.Open.SDKService.Tests
{
    // 所有改动GATEWAY的测试都在这个类里，避免并行时互相影响
    public class GatewayCallTests
    {
        /// <summary>
        /// The static initializer runs once, so one listener on one port serves every test in the
        /// class.
        /// </summary>
        private static readonly string StandIn = StartStandIn();

        private static string StartStandIn()
        {
            // Port 0 lets the OS pick a free loopback port. The probe is stopped so that
            // HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            JackyunOpenGateway.Start(prefix, "demo-key", "demo-secret");
            return prefix;
        }

        private class OrderBizData : BaseRequestBizData
        {
            public string OrderNo { get; set; }
            public int Quantity { get; set; }
        }

        [Fact]
        public void TypedCallReturnsGatewayAnswer()
        {
            // The path sits under the listener prefix, so the listener also receives requests to
            // it.
            JackyunOpenHttpUtils.GATEWAY = StandIn + "open/openapi/do";
            var bizData = new OrderBizData { OrderNo = "A001", Quantity = 3 };

            // The gateway echoes method and the parsed bizcontent back in resultData. This lets
            // the test check that bizData arrived with its property names unchanged ("OrderNo").
            JackyunResponse p = new JackyunOpenClientService().call("demo-key", "demo-secret", "demo.order.get", "v1.0", null, bizData);
            Assert.True(p.Success);
            var data = (JObject)p.ResultData;
            Assert.Equal("demo.order.get", (string)data["method"]);
            Assert.Equal("A001", (string)data["bizcontent"]["OrderNo"]);
            Assert.Equal(3, (int)data["bizcontent"]["Quantity"]);

            // The appkey is right but the secret differs, so the request passes the appkey check
            // and fails only the sign check.
            p = new JackyunOpenClientService().call("demo-key", "wrong-secret", "demo.order.get", "v1.0", null, bizData);
            Assert.False(p.Success);
            Assert.Equal("INVALID_SIGN", p.ErrorCode);
        }

        [Fact]
        public void StringCallReturnsGatewayAnswer()
        {
            JackyunOpenHttpUtils.GATEWAY = StandIn + "open/openapi/do";
            string debuglog = null;
            string rspstr = null;

            // This overload returns a bool and puts the raw response body in rspstr. The gateway
            // leaves token out of the signature, so "t1" does not affect the sign.
            Assert.True(new JackyunOpenClientService().call("demo-key", "demo-secret", "demo.order.get", "v1.0", "t1", "{\"orderNo\":\"B002\"}", ref debuglog, ref rspstr));
            Assert.Equal("B002", (string)JObject.Parse(rspstr)["resultData"]["bizcontent"]["orderNo"]);
            // 表单值中的 & = + % 要经过URL编码
            Assert.True(new JackyunOpenClientService().call("demo-key", "demo-secret", "demo.order.get", "v1.0", "t&1", "{\"note\":\"a+b&c=d 100%\"}", ref debuglog, ref rspstr));
            Assert.Equal("a+b&c=d 100%", (string)JObject.Parse(rspstr)["resultData"]["bizcontent"]["note"]);
        }

        [Fact]
        public void CallsReportClientExceptionWhenNothingListens()
        {
            // Nothing is expected to listen on loopback port 1, so both overloads fail before any
            // gateway answer exists.
            JackyunOpenHttpUtils.GATEWAY = "http://127.0.0.1:1/open/openapi/do";
            string debuglog = null;
            string rspstr = null;

            JackyunResponse p = new JackyunOpenClientService().call("demo-key", "demo-secret", "demo.order.get", "v1.0", null, new OrderBizData());
            Assert.False(p.Success);
            Assert.Equal("CLIENT_EXCEPTION", p.ErrorCode);
            Assert.NotEmpty(p.ErrorMsg);
            Assert.False(new JackyunOpenClientService().call("demo-key", "demo-secret", "demo.order.get", "v1.0", null, "{}", ref debuglog, ref rspstr));
            Assert.StartsWith("CLIENT_EXCEPTION-", debuglog);
        }

        [Fact]
        public void GetRequestReturnsErrorStatusBody()
        {
            // A GET makes the gateway read its parameters from the query string. The unknown
            // appkey gives a 400, and the test expects Request to return that error body rather
            // than throw.
            string body = JackyunOpenHttpUtils.Request(StandIn + "open/openapi/do", "appkey=other-key", "GET", null, null, null, 0, null, null, null);
            Assert.Contains("unknown appkey: other-key", body);
        }
    }
}

using JALNERO.Open.SDKData.Data;
using JALNERO.Open.SDKData.Data.core;
using JALNERO.Open.SDKService.core;
using System;

namespace JALNERO.Open.SDKService
{
    /// <summary>
    /// Client entry point. One overload returns a deserialized JackyunResponse, and the other
    /// returns the raw JSON through ref parameters.
    /// </summary>
    public class JackyunOpenClientService
    {
        /// <summary>
        /// 用bizData是对象方式入参形式说明：
        ///     需要参考开放平台文档将参数值传入，比如调用订单接口时，那么用作BizData的对象需要继承至SDKData中的OrderGetBizData类，
        ///     然后将对应的参数值传入，比如时间范围等等，这种方式调用该方法只需要传入BizData即可
        /// 返回值class类型说明：
        ///     返回的class，将是JackyunResponse类型，客户端需要先强制类型转换成JackyunResponse
        ///     if Success=ture ,then p.ResultData to String and then Json.toList 二次转换成List to get detail information
        ///     else to view p.ErrorMsg 
        /// 调用示例
        ///      JackyunResponse p = new JackyunOpenClientService().call(appkey, appsecret, method, version, token, new OrderGetBizData());
        ///      if (p.Success)
        ///      {
        ///          var orderlist = JsonUtils.deJsonList(p.ResultData);
        ///      } else
        ///      {
        ///          MessageBox.Show(p.ErrorMsg);
        ///      }
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="appsecret"></param>
        /// <param name="method"></param>
        /// <param name="version"></param>
        /// <param name="token"></param>
        /// <param name="bizData">传入的业务数据，传入的业务数据类型都是继承至BaseRequestBizData的派生类</param>
        /// <returns></returns>
        public JackyunResponse call(string appkey, string appsecret, string method, string version, string token, BaseRequestBizData bizData)
        {
            String responseString = null;
            try
            {
                // Only exceptions raised while serializing or posting are caught here. A failure
                // in JsonUtils.DeJson below still reaches the caller as an exception.
                responseString = JackyunOpenHttpUtils.Post(appkey, appsecret, method, version, token, bizData);
            } catch (Exception ex)
            {               
                // Local failures come back as a response with the code "CLIENT_EXCEPTION" instead
                // of being thrown, so callers can check one object for both local and server
                // errors.
                var jresponse = new JackyunResponse();
                jresponse.onFail(ex.Message, "CLIENT_EXCEPTION");
                return jresponse;
            }            
            // HTTP error statuses that carry a body also arrive here, because GetResponse returns
            // those responses. Their body is deserialized the same way as a success.
            return JsonUtils.DeJson<JackyunResponse>(responseString);
        }

        /// <summary>
        /// 用BizDataString直接以json字符串传入bizdata
        /// 使用方法如下
        ///    string debuglog = null;//返回调试信息，包括异常信息，在失败时建议一定要检查这里的字符串
        ///    string rspObjDataString = null;//返回的json字符串结果
        ///    bool isOk = call(……, Json.toString(new OnlineOrderGetBizData{创建订单时，对应的属性赋值}), ref debuglog, ref rspObjDataString);
        ///    if (isOk)
        ///    {
        ///            MessageBox.Show("返回值：" + rspObjDataString);
        ///    }
        ///    else
        ///    {
        ///          Trace.WriteLine("==============进入异常报错"+isOk);      
        ///          MessageBox.Show("返回调用参数调用返回值调试信息：" + debuglog); 
        ///    }
        /// 
        /// </summary>
        /// <param name="appkey"></param>
        /// <param name="appsecret"></param>
        /// <param name="method"></param>
        /// <param name="version"></param>
        /// <param name="token"></param>
        /// <param name="bizDataAsJson">业务数据为Json字符串</param>
        /// <param name="debuglog">返回调试信息，包括异常文本在这里</param>
        /// <param name="rspstr">接口返回的以Json字符串格式，在返回失败时为空</param>
        /// <returns></returns>
        public bool call(string appkey, string appsecret, string method, string version, string token, string bizDataAsJson, ref string debuglog, ref string rspstr)
        {
            string responseString = null;
            try
            {
                responseString = JackyunOpenHttpUtils.Post(appkey, appsecret, method, version, token, bizDataAsJson);               
            }
            catch (Exception ex)
            {
                // On failure rspstr keeps whatever value the caller passed in. debuglog is written
                // only on this path.
                debuglog = "CLIENT_EXCEPTION-" + ex.Message;
                return false;
            }
            // True means only that the HTTP exchange finished. Any server-side business error is
            // inside rspstr.
            rspstr = responseString;
            return true;
        }
    }
}

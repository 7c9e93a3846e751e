/*
 * Carries the outcome of one gateway call: a success flag, the returned business data, and an
 * error code and message when it fails.
 */
namespace JALNERO.Open.SDKData.Data
{
    /// <summary>
    /// 开放平台网关的返回值
    /// </summary>
    public class JackyunResponse
    {
        public bool Success { get; set; }

        /// <summary>
        /// 返回的业务数据（Json），需要时再转换成字符串或List
        /// </summary>
        public object ResultData { get; set; }

        public string ErrorCode { get; set; }

        public string ErrorMsg { get; set; }

        /// <summary>
        /// Marks the call failed and stores the message and code. ResultData is left unchanged.
        /// </summary>
        public void onFail(string errorMsg, string errorCode)
        {
            Success = false;
            ErrorMsg = errorMsg;
            ErrorCode = errorCode;
        }
    }
}

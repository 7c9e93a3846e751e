namespace JALNERO.Open.SDKData.Data.core
{
    /// <summary>
    /// 业务数据的基类，各接口的业务数据类都继承至此类，序列化后作为bizcontent传入
    /// </summary>
    public abstract class BaseRequestBizData
    {
    }
}

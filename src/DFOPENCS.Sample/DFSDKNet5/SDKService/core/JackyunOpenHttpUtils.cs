/*
 * Sends signed, form-encoded POST calls to the gateway held in GATEWAY, and provides Json.NET
 * helpers. Post turns business data into JSON, puts the fixed parameters into a key-sorted map,
 * signs them with MD5 wrapped in the app secret, adds sign and token, URL-encodes the whole map as
 * the body and posts it. The send path runs postData, then Request, then CreateHttpWebRequest,
 * WriteBytes and ResponseString, which reads the body through GetResponse. The response text is
 * returned even for HTTP error statuses that carry a response. GATEWAY is a writable static field,
 * so a change to it affects every later call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.Specialized;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using System.Net.Security;
using JALNERO.Open.SDKData.Data.core;

namespace JALNERO.Open.SDKService.core
{
    public static partial class JackyunOpenHttpUtils
    {
        
        /// <summary>
        /// 开放平台网关地址，调用方可以指向其他地址
        /// </summary>
        public static string GATEWAY = "https://open.jackyun.com/open/openapi/do";

        /// <summary>
        /// Serializes bizData through JsonUtils.ToJson before sending; a null bizData becomes an
        /// empty bizcontent, and a string passes through as-is.
        /// </summary>
        public static string Post(string appkey,string appsecret,string method,String version, string token,
        BaseRequestBizData bizData)
        {
            return Post(appkey, appsecret, method, version, token, JsonUtils.ToJson(bizData));
        }

        //http post 
        public static string Post(string appkey, string appsecret, string method, String version, string token,
        string bizDataAsJson)
        {
            //step1/2 assmeble for bizcontent 
            SortedDictionary<string, string> paramsMap = new SortedDictionary<string, string>();
            // The map keeps keys in sorted order, so both the signature and the body list
            // parameters as appkey, bizcontent, contenttype, method, timestamp, version, whatever
            // the insertion order.
            paramsMap.Add("method", method);
            paramsMap.Add("appkey", appkey);
            paramsMap.Add("version", version);
            paramsMap.Add("contenttype", "json");
            // Local time to the second; it is part of the signed text, so it must be set before
            // the signature is built.
            paramsMap.Add("timestamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            paramsMap.Add("bizcontent", bizDataAsJson); 
            


            //step2/2 assmeble for sign
            StringBuilder signBuilder = new StringBuilder(appsecret);
            // The signed text is secret + key1value1 + key2value2 + ... + secret, with no
            // separators.
            foreach (KeyValuePair<String, String> pair in paramsMap)
            {
                signBuilder.Append(pair.Key + pair.Value);
            }
            signBuilder.Append(appsecret);

            // The whole string, secret and JSON included, is lowercased before hashing.
            String sign = MakeMD5(signBuilder.ToString().ToLower(),Encoding.UTF8);
            // sign and token are added after hashing, so neither is covered by the signature; they
            // still land in sorted position in the body.
            paramsMap.Add("sign", sign);
            paramsMap.Add("token", token);

            StringBuilder parambuil = new StringBuilder();
            foreach (KeyValuePair<String, String> kvp in paramsMap)
            {
                // Only values are URL-encoded; keys are fixed lowercase names.
                parambuil.Append("&").Append(kvp.Key).Append("=").Append(WebUtility.UrlEncode(kvp.Value));
            }
            // Drops the leading "&"; the map is never empty here, so Substring(1) has a character
            // to remove.
            String postEntity = parambuil.ToString().Substring(1);

            return postData(GATEWAY, postEntity);
        }
        

        /// <summary>
        /// Returns the 32-character lowercase hex MD5 of the encoded text.
        /// </summary>
        public static string MakeMD5(string original,Encoding encoding)
        {
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

            byte[] hashedDataBytes = md5Hasher.ComputeHash(encoding.GetBytes(original));
            StringBuilder tmp = new StringBuilder(32);
            for (int i = 0, j = hashedDataBytes.Length; i < j; i++)
            {
                // "x" drops a leading zero, so PadLeft restores it: byte 0x0a gives "a", padded to
                // "0a".
                tmp.Append(hashedDataBytes[i].ToString("x").PadLeft(2, '0'));
            }
            return tmp.ToString();
        }

        /// <summary>
        /// Uses UTF-8 and a 300000 ms (five minute) timeout.
        /// </summary>
        public static string postData(string url, string data)
        {
            return postData(url, data, Encoding.UTF8, 300000);
        }

        public static string postData(string url, string postData, Encoding encoding, int timeOut)
        {
            return Request(url, postData, "POST", null, null, null, timeOut, null, encoding, null);
        }

        /// <summary>
        /// A null encoding falls back to UTF-8, and a timeout of zero or below becomes 60000 ms.
        /// </summary>
        public static string Request(string url, string postData, string method,
                                       string accept, string contentType,
                                       string host, int timeout,
                                       NameValueCollection headers,
                                       Encoding en, SecurityProtocolType? spType)
        {
            if (en == null)
            {
                en = Encoding.UTF8;
            }
            if (timeout <= 0)
            {
                timeout = 60 * 1000;
            }
            // For GET, data goes into the query string, joined with "&" if the URL already has a
            // "?" after its first character, otherwise with "?".
            if (method.ToUpper().Equals("GET"))
            {
                if (!string.IsNullOrEmpty(postData))
                {
                    if (url.IndexOf("?") > 0)
                    {
                        url += "&" + postData;
                    }
                    else
                    {
                        url += "?" + postData;
                    }
                }
            }
            var request = CreateHttpWebRequest(url, method, accept, contentType,
                                               host, timeout, headers, en, spType);
            // Only non-GET requests with data get a body; otherwise nothing is written.
            if (!method.ToUpper().Equals("GET") && !string.IsNullOrEmpty(postData))
            {
                WriteBytes(request, postData, en);
            }
            return ResponseString(request, en);
        }

        private static HttpWebRequest CreateHttpWebRequest(string url, string method,
                                                           string accept, string contentType,
                                                           string host, int timeout,
                                                           NameValueCollection headers,
                                                           Encoding en, SecurityProtocolType? spType)
        {
            if (spType.HasValue)
            {
                // SecurityProtocol is process-wide, so the lock only serializes assignments; it
                // does not stop other requests already running from seeing the new value.
                lock (__LOCK__)
                {
                    ServicePointManager.SecurityProtocol = spType.Value;
                }
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.Timeout = timeout;
            // With no explicit content type, the request is sent as a form with the encoding's web
            // name, e.g. "application/x-www-form-urlencoded;charset=utf-8".
            request.ContentType = string.IsNullOrEmpty(contentType)
                ? "application/x-www-form-urlencoded;charset=" + en.WebName
                : contentType;
            if (!string.IsNullOrEmpty(accept))
            {
                request.Accept = accept;
            }
            if (!string.IsNullOrEmpty(host))
            {
                request.Host = host;
            }
            if (headers != null)
            {
                request.Headers.Add(headers);
            }
            return request;
        }

        private static void WriteBytes(HttpWebRequest request, string postData, Encoding en)
        {
            if (postData == null) { return; }
            var requestBytes = en.GetBytes(postData);
            // ContentLength must be set before GetRequestStream; HttpWebRequest rejects it once
            // the stream is open.
            request.ContentLength = requestBytes.Length;
            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(requestBytes, 0, requestBytes.Length);
            }
        }

        private static string ResponseString(HttpWebRequest request, Encoding en)
        {
            using (var response = GetResponse(request))
            {
                // When the encoding is null or UTF-32, the charset reported by the response is
                // used instead.
                if (en == null || en == Encoding.UTF32)
                {
                    en = Encoding.GetEncoding(response.CharacterSet);
                }
                using (var stream = response.GetResponseStream())
                using (var streamReader = new StreamReader(stream, en))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// An HTTP error that carries a response, such as a 407, is returned as a normal response;
        /// only errors without one are rethrown.
        /// </summary>
        private static HttpWebResponse GetResponse(HttpWebRequest request)
        {
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex)
            {
                /*
                 * If Proxy authentication failed, a WebException(the remote server returns error: (407) Proxy Authentication Required)
                 * will be throwed by request.GetResponse(), so we need catch the WebException to get the HttpWebResponse.
                 */
                response = (HttpWebResponse)ex.Response;
                if (response == null)
                {
                    throw;
                }
            }
            return response;
        }

        /// <summary>
        /// Shared by all threads to guard the SecurityProtocol assignment.
        /// </summary>
        private static readonly object __LOCK__ = new object();

    }

    /// <summary>
    /// Thin wrappers over Json.NET used to build bizcontent and read replies.
    /// </summary>
    public class JsonUtils
    {
        /// <summary>
        /// bean对象序列化成json 字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static string ToJson(object obj)
        {
            // Null gives an empty string rather than "null".
            if (obj == null)
                return string.Empty;
            var json = string.Empty;
            // Strings and chars are returned raw, not quoted, so a prepared JSON string is not
            // encoded a second time.
            if (obj is string || obj is char)
            {
                json = obj.ToString();
            }else
            {
                // Properties whose value is null are left out of the output.
                json = Newtonsoft.Json.JsonConvert.SerializeObject(obj,
                           new Newtonsoft.Json.JsonSerializerSettings()
                           {
                               NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
                           });
            }
            return json;
        }

        /// <summary>
        /// 属性值全部小写，解决大小写自动转换问题
        /// </summary>
        public class LowercaseContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            /// <summary>
            /// Lowercases every property name, e.g. "OrderNo" becomes "orderno".
            /// </summary>
            protected override string ResolvePropertyName(string propertyName)
            {
                return propertyName.ToLower();
            }
        }
        
        /// <summary>
        /// Deserializes into the given type using Json.NET's default settings.
        /// </summary>
        public static T DeJson <T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }

       
        /// <summary>
        /// Untyped result; a JSON object comes back as a Json.NET JObject.
        /// </summary>
        public static object DeJson(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(json);
        }


    }
}

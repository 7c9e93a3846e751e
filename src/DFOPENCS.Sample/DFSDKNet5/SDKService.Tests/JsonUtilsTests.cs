/*
 * Checks JsonUtils. Null becomes "", and a string passes through as it is instead of being quoted.
 * Objects round-trip through DeJson<T>, and untyped DeJson yields a JObject.
 */
using JALNERO.Open.SDKService.core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JALNERO.Open.SDKService.Tests
{
    public class JsonUtilsTests
    {
        private class Item
        {
            public string Name { get; set; }
            public string Remark { get; set; }
        }

        [Fact]
        public void ToJsonAndDeJson()
        {
            Assert.Equal("", JsonUtils.ToJson(null));
            Assert.Equal("{\"a\":1}", JsonUtils.ToJson("{\"a\":1}"));

            string json = JsonUtils.ToJson(new Item { Name = "A1" });
            // Remark is null and missing from the output, so ToJson drops null properties.
            Assert.Equal("{\"Name\":\"A1\"}", json);
            Assert.Equal("A1", JsonUtils.DeJson<Item>(json).Name);
            Assert.Equal("A1", (string)((JObject)JsonUtils.DeJson(json))["Name"]);

            // With plain settings plus this resolver, names are lowercased and null properties are
            // written out.
            var settings = new JsonSerializerSettings { ContractResolver = new JsonUtils.LowercaseContractResolver() };
            Assert.Equal("{\"name\":\"A1\",\"remark\":null}", JsonConvert.SerializeObject(new Item { Name = "A1" }, settings));
        }
    }
}

/*
 * Checks that the U8C delete request serializes under the property names the service uses, and
 * that a U8C reply deserializes into U8CReturn field by field.
 */
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WyglClass.Charge.Entity;
using Xunit;

namespace WyglClass.Tests
{
    public class U8CModelTests
    {
        private static string[] Names(JToken body)
        {
            // The names are sorted, so the checks do not depend on the order in which the
            // serializer writes properties. The cast requires a JSON object.
            return ((JObject)body).Properties().Select(property => property.Name).OrderBy(name => name).ToArray();
        }

        [Fact]
        public void DeleteRequest_HasTheServicesNames_AndTheReplyReadsBack()
        {
            JObject request = JObject.Parse(JsonConvert.SerializeObject(new VoucherU8CBillDeleteModel
            {
                deleteinfo = new U8Cdeleteinfo { coperator = "admin", date_delete = "2026-12-14" },
                queryinfo = new U8Cqueryinfo { djbh_from = "0001", djbh_to = "0009", page_now = "1", page_size = "20" },
                trantype = "D2"
            }));
            Assert.Equal(new[] { "deleteinfo", "queryinfo", "trantype" }, Names(request));
            Assert.Equal(new[] { "coperator", "date_delete" }, Names(request["deleteinfo"]));
            // All fourteen queryinfo names appear although only four were set, because Json.NET
            // writes unset null properties by default.
            Assert.Equal(new[] { "deptid", "djbh_from", "djbh_to", "djrq_from", "djrq_to", "djzt", "dwbm", "hbbm", "lrr", "page_now", "page_size", "shr", "wldx", "ywybm" },
                Names(request["queryinfo"]));
            Assert.Equal("2026-12-14", (string)request["deleteinfo"]["date_delete"]);
            Assert.Equal("0001", (string)request["queryinfo"]["djbh_from"]);

            // data is a JSON string holding "[]", not an array, and reads back as that text.
            U8CReturn reply = JsonConvert.DeserializeObject<U8CReturn>("{\"status\":\"success\",\"data\":\"[]\",\"taskNumber\":\"7\",\"errorcode\":\"0\",\"errormsg\":\"ok\"}");
            Assert.Equal(new[] { "success", "[]", "7", "0", "ok" }, new[] { reply.status, reply.data, reply.taskNumber, reply.errorcode, reply.errormsg });
        }
    }
}

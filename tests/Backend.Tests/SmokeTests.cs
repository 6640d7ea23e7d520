using Brivivia.CSPAdapter.BizMenZhen.OSP;
using Xunit;

namespace Backend.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void YuYueGH_without_card_or_id()
        {
            Assert.Equal(-1003, new OSPMenZhen().YuYueGH("{}").ErrorCode);
            Assert.Equal("9999", System.Configuration.ConfigurationManager.AppSettings["CAOZUOYDM"]);
        }
    }
}

using JalsaLia;
using Xunit;

namespace CaltaLia.Tests
{
    // The labels that enum elements carry for the screen (EnumLabelAttribute).
    public class EnumLabelTests
    {
        enum Kind
        {
            [EnumLabel("写真")]
            Image,
            Other,
        }

        [Fact]
        public void ElementWithoutLabelGivesEmptyString()
        {
            Assert.Equal("写真", EnumLabelAttribute.GetLabel(typeof(Kind), 0));
            Assert.Equal("", EnumLabelAttribute.GetLabel(typeof(Kind), 1));
        }
    }
}

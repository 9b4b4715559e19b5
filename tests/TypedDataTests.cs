using System;
using Xunit;

namespace VALNOLIA.SharePoint.Workflow.Tests
{
    [Serializable]
    public class Approval
    {
        public string Approver { get; set; }
        public int Days { get; set; }
    }

    public class TypedDataTests
    {
        [Theory]
        [InlineData(SerializationMode.Xml)]
        [InlineData(SerializationMode.Binary)]
        public void ConfigurationDataRoundTripsTypedData(SerializationMode mode)
        {
            ConfigurationData data = ConfigurationData.CreateUsingTypedData(new Approval { Approver = "ann", Days = 3 }, mode);

            Approval back = ConfigurationData.CreateUsingStringData(data.NativeData).GetTypedData<Approval>(mode);

            Assert.Equal("ann", back.Approver);
            Assert.Equal(3, back.Days);
            Assert.Equal(mode == SerializationMode.Xml, data.NativeData.StartsWith("<?xml", StringComparison.Ordinal));
        }
    }
}

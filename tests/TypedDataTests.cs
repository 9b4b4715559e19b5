/*
 * Round-trips typed objects through ConfigurationData and ModificationData without a site, in both
 * serialization modes. It also checks how null and empty strings are handled. Only Xml mode
 * produces text that starts with an XML declaration.
 */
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

        [Fact]
        public void EmptyDataReadsAsNullAndNullDataIsRefused()
        {
            // Null and empty strings read as a null object instead of throwing, in either mode.
            Assert.Null(ConfigurationData.CreateUsingStringData(null).GetTypedData<Approval>());
            Assert.Null(ModificationData.CreateUsingStringData(string.Empty).GetTypedData<Approval>(SerializationMode.Binary));
            Assert.Throws<ArgumentNullException>(() => ConfigurationData.CreateUsingTypedData<Approval>(null));
            Assert.Throws<ArgumentNullException>(() => ModificationData.CreateUsingTypedData<Approval>(null, SerializationMode.Binary));

            // Data built from null can be given a typed object later and read back in the same
            // mode.
            ModificationData data = ModificationData.CreateUsingStringData(null);
            data.AssignTypedData(new Approval { Days = 4 }, SerializationMode.Binary);
            Assert.Equal(4, data.GetTypedData<Approval>(SerializationMode.Binary).Days);
        }
    }
}

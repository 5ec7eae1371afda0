using System;
using System.Runtime.Serialization;
using Ralsanex.Kernos;

namespace Ralsanex.Fip.Api.Serialization.TestConfigs
{
    /// <summary>
    /// Stores Key and Hidden under the short names "key" and "hid". The constructor and
    /// GetObjectData must use the same names, or data written earlier can no longer be read back.
    /// </summary>
    [Serializable]
    class TestConfigInfo : ISerializableInfo
    {
        private const string KeyName = "key";
        private const string HiddenName = "hid";

        #region Public Properties

        public string Key { get; set; }

        public bool Hidden { get; set; }

        #endregion

        public TestConfigInfo() { }

        protected TestConfigInfo(ISerializationInfo info, StreamingContext context)
        {
            try
            {
                // Key is read first, so if "key" is missing the exception also skips "hid" and
                // Hidden stays false.
                Key = info.GetString(KeyName);
                Hidden = info.GetBoolean(HiddenName);
            }
            catch (SerializationException) { } // rather than wait for BasicConfig to get updated to the changed serialized field names,
                                               // we'll just ignore the ones we cannot find
        }

        #region ISerializable Members

        public void GetObjectData(ISerializationInfo info, StreamingContext context)
        {
            info.AddValue(KeyName, Key);
            info.AddValue(HiddenName, Hidden);
        } 

        #endregion
    }
}
